// Stand-in for the maker's statistics client (Dial.Css.Api.Client). The statistics server can't
// be had: the client appends each entry to a local file instead of sending it.
using System;
using System.Collections.Generic;
using System.IO;
using Dial.Css.Api.Client.PlugIns.Enums;

namespace Dial.Css.Api.Client.PlugIns.Enums
{
    public enum PlugInAction
    {
        SendToDIALUX,
        PhotometryExported,
        UldExported,
        TechnicalDataSheetExported,
        UniXmlDataSheetExported
    }
}

namespace Dial.Css.Api.Client.PlugIns
{
    public class StatisticsClient
    {
        private static readonly object WriteLock = new object();
        private readonly string _entryFilePath;

        public StatisticsClient(string entryFilePath)
        {
            _entryFilePath = entryFilePath;
        }

        /// <summary>One line per entry: time, action and the articles it covers.</summary>
        public void SendEntry(PlugInAction action, IEnumerable<string> articles)
        {
            lock (WriteLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_entryFilePath));
                File.AppendAllText(_entryFilePath, $"{DateTime.Now:O}\t{action}\t{string.Join(";", articles)}{Environment.NewLine}");
            }
        }
    }
}
