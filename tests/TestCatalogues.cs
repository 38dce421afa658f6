using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Models;
using Xunit;

// DatabaseAccess is one instance for the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dial.PlugIns.Gold.Offline.Tests
{
    /// <summary>
    /// Writes small catalogues in the stand-in's format and loads them as the program does.
    /// </summary>
    internal static class TestCatalogues
    {
        /// <summary>
        /// A folder with Catalogue.dxb (header and body) and its search table (body), plus the given files.
        /// </summary>
        public static SearchTableLocationInformation Create(string label, string internalName, string header, string body, Dictionary<string, string> files = null)
        {
            var folder = Path.Combine(Path.GetTempPath(), "GoldOfflineTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Catalogue.dxb"), $"<Catalogue Label=\"{label}\">{header}{body}</Catalogue>");
            File.WriteAllText(Path.Combine(folder, "SearchTable.xml"), $"<SearchTable Label=\"{label}\">{body}</SearchTable>");
            foreach (var file in files ?? new Dictionary<string, string>())
            {
                File.WriteAllText(Path.Combine(folder, file.Key), file.Value);
            }

            return new SearchTableLocationInformation
            {
                SearchTablePath = Path.Combine(folder, "SearchTable.xml"),
                DatabaseLabel = label,
                DatabaseInternalName = internalName
            };
        }

        public static string Article(int id, string name, string mountingType = "Recessed", string regions = "", string groups = "",
            double power = 10, double flux = 1000, string cct = "3000")
        {
            return $"<Article Id=\"{id}\" Name=\"{name}\" Number=\"{name}-{id}\" Power=\"{power}\" Flux=\"{flux}\" Regions=\"{regions}\" Groups=\"{groups}\">" +
                   $"<MountingType>{mountingType}</MountingType><Equipment SortNo=\"0\"><Lamp ColorTemperature=\"{cct}\" /></Equipment></Article>";
        }

        /// <summary>
        /// Initialises the data access for the catalogues and waits until it is no longer busy.
        /// Returns how often ArticlesRead was raised.
        /// </summary>
        public static int Load(string databaseForManufacturerInfo, params SearchTableLocationInformation[] databases)
        {
            var databaseAccess = DatabaseAccess.GetInstance();
            var articlesRead = 0;
            Action handler = () => Interlocked.Increment(ref articlesRead);
            databaseAccess.ArticlesRead += handler;
            try
            {
                databaseAccess.InitializeMultiDatabaseAccess(new List<SearchTableLocationInformation>(databases),
                    new LoggingController(), new LanguageController(), databaseForManufacturerInfo);
                Assert.True(SpinWait.SpinUntil(() => !databaseAccess.IsBusy, TimeSpan.FromSeconds(20)), "the catalogues were not read");
                return articlesRead;
            }
            finally
            {
                databaseAccess.ArticlesRead -= handler;
            }
        }
    }
}
