/*
 * Checks how the DatabaseAccess singleton loads several catalogues built by TestCatalogues, merges
 * their regions and group elements, survives a catalogue that can't be read, finds articles and
 * DBA instances by database label, loads images, and picks the manufacturer info. Each test builds
 * its catalogues through the instance fields and then calls TestCatalogues.Load. Load's first
 * argument names the database for the manufacturer info. The following arguments are the databases
 * to load. Because DatabaseAccess is shared, each test loads again before it asserts anything.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugIns.Gold.Offline.Resources;
using Dial.PlugIns.Models;
using Xunit;

namespace Dial.PlugIns.Gold.Offline.Tests
{
    public class DatabaseAccessTests
    {
        /// <summary>
        /// Catalogue A has a timestamp status and one maker. File 1 has both a full and a reduced
        /// image, and file 2 has only a full one. Together they cover both branches of
        /// LoadImageFile.
        /// </summary>
        private const string FilesOfA =
            "<Status Name=\"DBTimestamp\" Value=\"42\" /><ManufacturerInfo Name=\"Maker A\" />" +
            "<File Id=\"1\" Path=\"full.png\" Reduced=\"reduced.png\" /><File Id=\"2\" Path=\"only-full.png\" />";

        /// <summary>
        /// Maps image file names to their contents. The image test decodes BinaryContent as UTF-8
        /// and compares it with these texts.
        /// </summary>
        private static readonly Dictionary<string, string> ImagesOfA = new Dictionary<string, string>
        {
            { "full.png", "full 1" }, { "reduced.png", "reduced 1" }, { "only-full.png", "full 2" }
        };

        /// <summary>
        /// A has the region Europe and group element 10 under key 1 (the group "Group1"). Articles
        /// 100 and 101 are both named Alpha and both sit in element 10, but only article 100 is in
        /// Europe.
        /// </summary>
        private readonly SearchTableLocationInformation _a = TestCatalogues.Create("A", "a", FilesOfA,
            "<Region Id=\"1\" Name=\"Europe\" /><GroupElement Id=\"10\" Key=\"1\" Name=\"Office\" />" +
            TestCatalogues.Article(100, "Alpha", regions: "1", groups: "10") + TestCatalogues.Article(101, "Alpha", groups: "10"),
            ImagesOfA);

        /// <summary>
        /// B's region "EUROPE" differs from A's region only in case. Its "Office" element shares
        /// A's key and name but has another id. Its article 100 repeats an id from A, so only the
        /// database label tells the two apart.
        /// </summary>
        private readonly SearchTableLocationInformation _b = TestCatalogues.Create("B", "b", "<ManufacturerInfo Name=\"Maker B\" />",
            "<Region Id=\"7\" Name=\"EUROPE\" /><Region Id=\"8\" Name=\"Asia\" /><GroupElement Id=\"20\" Key=\"1\" Name=\"Office\" />" +
            "<GroupElement Id=\"21\" Key=\"1\" Name=\"Retail\" />" + TestCatalogues.Article(100, "Beta", regions: "7 8", groups: "20 21"));

        /// <summary>
        /// The shared singleton keeps its state between tests, so every test calls Load again
        /// rather than relying on an earlier test.
        /// </summary>
        private static DatabaseAccess DatabaseAccess => DatabaseAccess.GetInstance();

        [Fact]
        public void TheConfiguredCatalogueLoadsAllItsDatabasesAtOnce()
        {
            var config = LocalizedConfiguration.Load(Resource.Configuration);
            foreach (var database in config.Databases)
            {
                // The configured search-table paths are relative and use backslashes. Rebasing
                // them onto the output directory with forward slashes lets them resolve on any
                // platform.
                database.SearchTablePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, database.SearchTablePath.Replace('\\', '/'));
            }

            Assert.Equal(1, TestCatalogues.Load(config.DatabaseForManufacturerInfo, config.Databases.ToArray()));

            // Every configured database label must occur on at least one loaded article.
            Assert.Equal(config.Databases.Select(d => d.DatabaseLabel).OrderBy(l => l), DatabaseAccess.Articles.Select(a => a.Database.Label).Distinct().OrderBy(l => l));
            Assert.Equal(new[] { "Europe", "North America" }, DatabaseAccess.Regions.Select(r => r.Name).OrderBy(n => n));
            Assert.Equal("Sample Lighting", DatabaseAccess.GetManufacturerInfo().Name);
        }

        [Fact]
        public void MultipleDatabasesMergeRegionsWithoutCaseAndGroupElementsByName()
        {
            Assert.Equal(1, TestCatalogues.Load("a", _a, _b));

            // Load has returned, so loading is expected to be finished and no longer busy.
            Assert.False(DatabaseAccess.IsBusy);
            // The expected 3 are A's articles 100 and 101 plus B's article 100. The repeated id
            // 100 is kept twice, not merged.
            Assert.Equal(3, DatabaseAccess.Articles.Count);
            var europe = Assert.Single(DatabaseAccess.Regions, r => r.Name.ToLower() == "europe");
            // Only A's article 100 and B's article are in Europe, so the merged region lists Alpha
            // once and Beta once.
            Assert.Equal(new[] { "Alpha", "Beta" }, europe.UsedInArticles.Select(a => a.Name).OrderBy(n => n));
            Assert.Contains(DatabaseAccess.Regions, r => r.Name == "Asia");

            var elements = DatabaseAccess.Groups["Group1"].Elements;
            Assert.Equal(new[] { "Office", "Retail" }, elements.Select(e => e.Name).OrderBy(n => n));
            // The merged Office element counts A's articles 100 and 101 and B's article 100, which
            // makes 3.
            Assert.Equal(3, elements.Single(e => e.Name == "Office").UsedInArticles.Count);
        }

        [Fact]
        public void ADatabaseWhoseSearchTableCantBeReadStillLetsTheOthersFinishLoading()
        {
            // xUnit builds a new class instance for each test, so deleting B's search table here
            // affects only this test.
            System.IO.File.Delete(_b.SearchTablePath);

            Assert.Equal(1, TestCatalogues.Load("a", _a, _b));
            // Only A's two Alpha articles remain, and Load still returns normally.
            Assert.Equal(new[] { "Alpha", "Alpha" }, DatabaseAccess.Articles.Select(a => a.Name));
        }

        [Fact]
        public void GetArticlesMatchesTheLabelWhenThereIsOne()
        {
            TestCatalogues.Load("a", _a, _b);

            var withLabel = DatabaseAccess.GetArticles(new List<ArticleIdentifier>
            {
                new ArticleIdentifier { ArticleId = 100, DatabaseLabel = "B" },
                new ArticleIdentifier { ArticleId = 101, DatabaseLabel = "A" }
            });
            // The results follow the order of the identifiers asked for, not the database order.
            Assert.Equal(new[] { "Beta", "Alpha" }, withLabel.Select(a => a.Name));

            // Without a label, article 101 matches because it exists only in A.
            var withoutLabel = Assert.Single(DatabaseAccess.GetArticles(new List<ArticleIdentifier> { new ArticleIdentifier { ArticleId = 101 } }));
            Assert.Equal("A", withoutLabel.Database.Label);
            // Pairing article 101 with label B matches nothing, and the call is expected to throw.
            Assert.Throws<System.InvalidOperationException>(() => DatabaseAccess.GetArticles(new List<ArticleIdentifier> { new ArticleIdentifier { ArticleId = 101, DatabaseLabel = "B" } }));
        }

        [Fact]
        public void GetDbaTakesTheFirstDatabaseForABlankLabel()
        {
            TestCatalogues.Load("a", _a, _b);

            // A label made only of whitespace counts as blank and gives the first repository
            // entry.
            Assert.Same(DatabaseAccess.DbaRepository.First().Dba, DatabaseAccess.GetDba(" "));
            Assert.Same(DatabaseAccess.DbaRepository.Single(r => r.DatabaseLabel == "B").Dba, DatabaseAccess.GetDba("B"));
        }

        [Fact]
        public void LoadImageFilePrefersTheReducedImageAndFallsBackToTheFullOne()
        {
            TestCatalogues.Load("a", _a, _b);

            Assert.Equal("reduced 1", Encoding.UTF8.GetString(DatabaseAccess.LoadImageFile(1, "A").BinaryContent));
            Assert.Equal("full 2", Encoding.UTF8.GetString(DatabaseAccess.LoadImageFile(2, "A").BinaryContent));
            // Node 0 has no File element, so the expected result is null rather than an exception.
            Assert.Null(DatabaseAccess.LoadImageFile(0, "A"));
        }

        [Fact]
        public void GetManufacturerInfoComesFromTheConfiguredDatabaseElseTheFirst()
        {
            TestCatalogues.Load("b", _a, _b);
            Assert.Equal("Maker B", DatabaseAccess.GetManufacturerInfo().Name);

            // A label that matches no database falls back to the first database's maker.
            TestCatalogues.Load("unknown", _a, _b);
            Assert.Equal(DatabaseAccess.DbaRepository.First().Dba.GetManufacturerInfoList(false)[0].Name, DatabaseAccess.GetManufacturerInfo().Name);
        }
    }
}
