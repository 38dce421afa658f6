using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    /// <summary>
    /// The filter of the specification search: one list of choosable values for each
    /// specification that the data grid shows. An article is shown when, in every list with a
    /// choice, one of the chosen values is its own.
    /// </summary>
    internal class FilterViewModel : ViewModelBase
    {
        /// <summary>
        /// The value of each specification, as the data grid row gives it, and its unit.
        /// </summary>
        private static readonly Dictionary<string, (Func<DataGridViewArticle, object> Value, string Unit)> Specifications = new Dictionary<string, (Func<DataGridViewArticle, object>, string)>
        {
            { Translations.MountingType, (a => a.MountingType, "") },
            { Translations.ColorTemperature, (a => a.Cct, " K") },
            { Translations.Power, (a => a.Power, " W") },
            { Translations.LuminousFlux, (a => a.Flux, " lm") }
        };

        private readonly DatabaseAccess _databaseAccess;
        private readonly RegionController _regionController;
        private List<Article> _articles;
        private List<DataGridViewArticle> _rows;
        private Dictionary<string, List<FilterOption>> _filters;

        /// <summary>
        /// The choosable values by specification name.
        /// </summary>
        public Dictionary<string, List<FilterOption>> Filters
        {
            get { return _filters; }
            set
            {
                _filters = value;
                RaisePropertyChanged("Filters");
            }
        }

        public ICommand ResetFiltersCommand { get; set; }

        public event Action<List<Article>> ShowResult;

        public event Action ResetArticleSearch;

        public FilterViewModel(DatabaseAccess databaseAccess, RegionController regionController, LocalizedConfiguration config, LoggingController loggingController)
        {
            _databaseAccess = databaseAccess;
            _regionController = regionController;
            ResetFiltersCommand = new RelayCommand(param => ResetFilters(true));
        }

        /// <summary>
        /// All articles when the first region entry is chosen, else those of the chosen region.
        /// </summary>
        public List<Article> GetArticlesFromSelectedRegion()
        {
            if (_regionController.SelectedRegion == Translations.Region)
            {
                return _databaseAccess.Articles;
            }

            return _databaseAccess.Regions.First(r => r.Name.Equals(_regionController.SelectedRegion)).UsedInArticles;
        }

        public void InitializeFilterViewModel()
        {
            InitializeFilterViewModel(GetArticlesFromSelectedRegion());
        }

        /// <summary>
        /// Makes the given articles the ones the filter narrows, and offers their values, unchosen.
        /// Values of 0 stand for none and are not offered.
        /// </summary>
        public void InitializeFilterViewModel(List<Article> articles)
        {
            _articles = articles;
            _rows = articles.Select(a => new DataGridViewArticle(a)).ToList();
            Filters = Specifications.ToDictionary(s => s.Key, s => _rows.Select(s.Value.Value)
                .Where(v => v != null && v.ToString() != "0")
                .Distinct()
                .OrderBy(v => v)
                .Select(v => new FilterOption(v, v + s.Value.Unit, ApplyFilters))
                .ToList());
        }

        public void ResetFilters(bool showArticles)
        {
            InitializeFilterViewModel(_articles);
            if (showArticles)
            {
                InvokeShowResult(_articles);
            }
        }

        /// <summary>
        /// Goes back to all articles of the chosen region.
        /// </summary>
        public void ResetSearch()
        {
            InitializeFilterViewModel();
            InvokeResetArticleSearch();
            InvokeShowResult(_articles);
        }

        public void RegionSelectionChanged()
        {
            ResetSearch();
        }

        private void ApplyFilters()
        {
            // _rows[i] is the grid row of _articles[i].
            var result = _articles.Where((article, i) => Filters.All(filter => !filter.Value.Any(o => o.IsSelected)
                || filter.Value.Any(o => o.IsSelected && o.Value.Equals(Specifications[filter.Key].Value(_rows[i]))))).ToList();
            InvokeShowResult(result);
        }

        private void InvokeShowResult(List<Article> articles)
        {
            ShowResult?.Invoke(articles);
        }

        private void InvokeResetArticleSearch()
        {
            ResetArticleSearch?.Invoke();
        }
    }

    /// <summary>
    /// A choosable value of the filter; choosing it or not applies the filter at once.
    /// </summary>
    internal class FilterOption : ViewModelBase
    {
        private readonly Action _selectionChanged;
        private bool _isSelected;

        public object Value { get; private set; }

        public string Text { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
                _selectionChanged();
            }
        }

        public FilterOption(object value, string text, Action selectionChanged)
        {
            Value = value;
            Text = text;
            _selectionChanged = selectionChanged;
        }
    }
}
