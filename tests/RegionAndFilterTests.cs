/*
 * Exercises region selection and article filtering together against a three-article, two-region
 * catalogue that the constructor rebuilds for each test. The filter publishes each narrowed list
 * through ShowResult, stored as sorted names in _results, and ResetArticleSearch calls are counted
 * in _resets. Tests make choices or change region, then check the last stored list.
 */
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Properties;
using Dial.PlugIns.Gold.Offline.ViewModel;
using Dial.PlugIns.Models;
using Xunit;

namespace Dial.PlugIns.Gold.Offline.Tests
{
    public class RegionAndFilterTests
    {
        private readonly RegionController _regionController;
        private readonly FilterViewModel _filter;
        private readonly List<List<string>> _results = new List<List<string>>();
        private int _resets;

        public RegionAndFilterTests()
        {
            // One and Two are Recessed and Three is Surface. One is in region 1 only, Two in
            // regions 1 and 2, and Three in region 2 only. One alone has 10 W and 3000 K, which is
            // what lets the filters tell the articles apart.
            TestCatalogues.Load("", TestCatalogues.Create("A", "a", "", "<Region Id=\"1\" Name=\"Europe\" /><Region Id=\"2\" Name=\"Asia\" />" +
                TestCatalogues.Article(1, "One", "Recessed", "1", power: 10, flux: 1000, cct: "3000") +
                TestCatalogues.Article(2, "Two", "Recessed", "1 2", power: 20, flux: 2000, cct: "4000") +
                TestCatalogues.Article(3, "Three", "Surface", "2", power: 20, flux: 3000, cct: "4000")));

            var databaseAccess = DatabaseAccess.GetInstance();
            _regionController = new RegionController(databaseAccess);
            // The saved region lives in shared settings, so it is cleared so that no test inherits
            // a region chosen by another.
            Settings.Default.LastRegion = "";
            _regionController.LoadLastRegion();
            _filter = new FilterViewModel(databaseAccess, _regionController, new LocalizedConfiguration(), new LoggingController());
            // Sorting makes the assertions independent of the order the filter returns articles
            // in.
            _filter.ShowResult += articles => _results.Add(articles.Select(a => a.Name).OrderBy(n => n).ToList());
            _filter.ResetArticleSearch += () => _resets++;
            _filter.InitializeFilterViewModel();
        }

        /// <summary>
        /// Single throws unless exactly one option has that text, so a mistyped option fails the
        /// test.
        /// </summary>
        private FilterOption Option(string specification, string text)
        {
            return _filter.Filters[specification].Single(o => o.Text == text);
        }

        [Fact]
        public void TheRegionsFollowTheEntryForNoRegion()
        {
            // The no-region entry comes first. The region names after it are compared sorted
            // because their order is not asserted.
            Assert.Equal(Translations.Region, _regionController.Regions.First());
            Assert.Equal(new[] { "Asia", "Europe" }, _regionController.Regions.Skip(1).OrderBy(r => r));
        }

        [Fact]
        public void LoadLastRegionRestoresTheSavedRegionIfItIsThere()
        {
            string set = null;
            _regionController.SetSelectedRegion += region => set = region;

            Settings.Default.LastRegion = "Asia";
            _regionController.LoadLastRegion();
            Assert.Equal("Asia", _regionController.SelectedRegion);
            Assert.Equal("Asia", set);

            // A saved region missing from the catalogue falls back to the no-region entry.
            Settings.Default.LastRegion = "Atlantis";
            _regionController.LoadLastRegion();
            Assert.Equal(Translations.Region, set);
        }

        [Fact]
        public void ChoosingARegionSavesItAndRaisesRegionSelection()
        {
            var raised = 0;
            _regionController.RegionSelection += () => raised++;

            _regionController.RegionSelectionChanged("Europe");

            Assert.Equal(1, raised);
            Assert.Equal("Europe", _regionController.SelectedRegion);
            Assert.Equal("Europe", Settings.Default.LastRegion);
        }

        [Fact]
        public void ChoicesNarrowTheArticlesWithinAListByAnyAndAcrossListsByAll()
        {
            Assert.Equal(new[] { "Recessed", "Surface" }, _filter.Filters[Translations.MountingType].Select(o => o.Text));
            Assert.Equal(new[] { "1000 lm", "2000 lm", "3000 lm" }, _filter.Filters[Translations.LuminousFlux].Select(o => o.Text));

            // Choices within one list combine by any: Recessed gives One and Two, and adding
            // Surface widens the result to all three.
            Option(Translations.MountingType, "Recessed").IsSelected = true;
            Assert.Equal(new[] { "One", "Two" }, _results.Last());

            Option(Translations.MountingType, "Surface").IsSelected = true;
            Assert.Equal(new[] { "One", "Three", "Two" }, _results.Last());

            // Choices across lists combine by all: 4000 K and 20 W both exclude One, so Two and
            // Three remain.
            Option(Translations.ColorTemperature, "4000 K").IsSelected = true;
            Option(Translations.Power, "20 W").IsSelected = true;
            Assert.Equal(new[] { "Three", "Two" }, _results.Last());
        }

        [Fact]
        public void ResetFiltersClearsTheChoicesAndShowsTheArticlesOnlyWhenAsked()
        {
            Option(Translations.MountingType, "Surface").IsSelected = true;

            // False clears every choice without publishing, so _results still holds only the entry
            // from selecting Surface.
            _filter.ResetFilters(false);
            Assert.Single(_results);
            Assert.DoesNotContain(_filter.Filters.SelectMany(f => f.Value), o => o.IsSelected);

            Option(Translations.MountingType, "Surface").IsSelected = true;
            _filter.ResetFilters(true);
            Assert.Equal(new[] { "One", "Three", "Two" }, _results.Last());
        }

        [Fact]
        public void TheFilterNarrowsTheArticlesItWasGiven()
        {
            var found = DatabaseAccess.GetInstance().Articles.Where(a => a.Name != "One").ToList();
            // Options are built from the given articles only: without One, 3000 K is no longer
            // offered and Recessed matches just Two.
            _filter.InitializeFilterViewModel(found);

            Assert.Equal(new[] { "4000 K" }, _filter.Filters[Translations.ColorTemperature].Select(o => o.Text));
            Option(Translations.MountingType, "Recessed").IsSelected = true;
            Assert.Equal(new[] { "Two" }, _results.Last());
        }

        [Fact]
        public void ANewRegionResetsTheSearchToItsArticles()
        {
            Option(Translations.MountingType, "Surface").IsSelected = true;

            // The controller switches to region 2, then the filter resets once, clears the Surface
            // choice, and publishes Two and Three.
            _regionController.RegionSelectionChanged("Asia");
            _filter.RegionSelectionChanged();

            Assert.Equal(1, _resets);
            Assert.Equal(new[] { "Three", "Two" }, _results.Last());
            Assert.Equal(new[] { "4000 K" }, _filter.Filters[Translations.ColorTemperature].Select(o => o.Text));
            Assert.DoesNotContain(_filter.Filters.SelectMany(f => f.Value), o => o.IsSelected);
        }
    }
}
