// Stand-in for the maker's update detection (Dial.Catalogues.UpdateDetection). The stand-in's
// update index holds the database timestamp of the newest catalogue as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Dial.Infrastructure.Logging;

namespace Dial.Catalogues.UpdateDetection
{
    public interface IDatabaseMetadataReader
    {
        long GetTimestamp();
    }

    public interface IUpdateDetector
    {
        /// <summary>True when an update is there, false when not, null when that can't be told.</summary>
        bool? CheckForDatabaseUpdate();
    }

    public class UriBasedUpdateDetector : IUpdateDetector
    {
        private readonly string _databaseUpdateIndexUri;
        private readonly IDatabaseMetadataReader _metadataReader;
        private readonly ILogger _logger;

        /// <param name="catalogueUpdateIndexUri">The program's own update index, which the stand-in does not read.</param>
        /// <param name="productVersion">The program's version, which the stand-in does not send.</param>
        public UriBasedUpdateDetector(string databaseUpdateIndexUri, string catalogueUpdateIndexUri, IDatabaseMetadataReader metadataReader, string productVersion, ILogger logger)
        {
            _databaseUpdateIndexUri = databaseUpdateIndexUri;
            _metadataReader = metadataReader;
            _logger = logger;
        }

        /// <summary>Compares the index's timestamp with the local database's.</summary>
        public bool? CheckForDatabaseUpdate()
        {
            long timestamp;
            try
            {
                using (var client = new WebClient())
                {
                    timestamp = long.Parse(client.DownloadString(_databaseUpdateIndexUri).Trim());
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Can't read the update index {_databaseUpdateIndexUri}: {e.Message}");
                return null;
            }
            return timestamp > _metadataReader.GetTimestamp();
        }
    }

    public class CompositeUpdateDetector : IUpdateDetector
    {
        private readonly List<IUpdateDetector> _detectors;

        /// <summary>Raised with each detector's result.</summary>
        public event Action<bool?> IsUpdateAvailable;

        public CompositeUpdateDetector(List<IUpdateDetector> detectors)
        {
            _detectors = detectors;
        }

        /// <summary>True when any detector finds an update, else null when any can't tell, else false.</summary>
        public bool? CheckForDatabaseUpdate()
        {
            var results = _detectors.Select(d => d.CheckForDatabaseUpdate()).Select(r =>
            {
                IsUpdateAvailable?.Invoke(r);
                return r;
            }).ToList();
            return results.Contains(true) ? true : results.Contains(null) ? (bool?)null : false;
        }
    }
}
