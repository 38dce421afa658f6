/*
 * Runs an article search screen. A filter view model delivers search results, which are sorted by
 * the selected sort definition and shown in one of two list view models, tiles or data grid, that
 * the user can switch between. Both list view models are created once and kept for the life of
 * this object. Their article, image and LDC events go to the same handlers, so the active view
 * makes no difference. Opening an article creates a fresh details view model, and showing results,
 * re-sorting, switching views or resetting the search closes it by setting ArticleDetails to null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;

using Dial.PlugInComponents.Model;
using Dial.PlugIns.Backend.ResultList;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    internal class ArticleSearchViewModel : ViewModelBase
    {
        #region Fields

        private readonly DatabaseAccess _databaseAccess;
        private readonly LoggingController _loggingController;
        private readonly StatisticsController _statisticsController;
        private readonly LocalizedConfiguration _config;
        private readonly ArticleSorter _articleSorter;

        private ArticleListTilesViewModel _articleListTiles;
        private ArticleListDataGridViewModel _articleListDataGrid;
        private ArticleListViewModelBase _articleList;
        /// <summary>
        /// Unsorted articles from the most recent filter result, kept so ChangeSortOrder can
        /// re-sort them without a new search; null until ShowArticles first runs.
        /// </summary>
        private List<Article> _articles;

        private SortDefinition _selectedSortDefinition;
        private ArticleDetailsViewModel _articleDetails;
        private bool _viewIsDataGrid;
        /// <summary>
        /// True only while SortOrderChangedByDataGrid resets the selected sort definition, so that
        /// ChangeSortOrder does nothing if it runs during that reset and the grid's own order stays
        /// on screen.
        /// </summary>
        private bool _sortOrderChangedByDataGrid;

        private bool _demoMode;

        #endregion

        #region Commands

        public ICommand SortArticleListCommand { get; set; }
        public ICommand SwitchArticleListViewCommand { get; set; }

        #endregion

        #region Properties

        public ArticleListViewModelBase ArticleList
        {
            get { return _articleList; }
            set 
            { 
                _articleList = value;
                RaisePropertyChanged("ArticleList");
            }
        }
        public FilterViewModel Filter { get; set; }

        public List<SortDefinition> Sorting { get; set; }
        public SortDefinition SelectedSortDefinition
        {
            get { return _selectedSortDefinition; }
            set
            {
                _selectedSortDefinition = value;
                RaisePropertyChanged("SelectedSortDefinition");
            }
        }

        public ArticleDetailsViewModel ArticleDetails
        {
            get { return _articleDetails; }
            set
            {
                _articleDetails = value;
                RaisePropertyChanged("ArticleDetails");
            }
        }

        public bool ViewIsDataGrid
        {
            get { return _viewIsDataGrid; }
            set
            {
                _viewIsDataGrid = value;
                RaisePropertyChanged("ViewIsDataGrid");
            }
        }

        #endregion

        #region Events

        public event Action<Article> ShowImage;
        private void InvokeShowImage(Article article)
        {
            ShowImage?.Invoke(article);
        }

        public event Action<Article> ShowLdc;
        private void InvokeShowLdc(Article article)
        {
            ShowLdc?.Invoke(article);
        }

        public event Action ResetTextSearchTextBox;
        private void InvokeResetTextSearchTextBox()
        {
            ResetTextSearchTextBox?.Invoke();
        }

        #endregion

        #region Constructor and initialization

        public ArticleSearchViewModel(DatabaseAccess databaseAccess, LocalizedConfiguration config, RegionController regionController, LoggingController loggingController, StatisticsController statisticsController, List<SearchTableLocationInformation> searchTablePaths, bool demoMode)
        {
            _databaseAccess = databaseAccess;
            _config = config;
            _loggingController = loggingController;
            _statisticsController = statisticsController;
            _demoMode = demoMode;

            // The sorter and sort list are set up before the lists and filter, so
            // SelectedSortDefinition has a value by the time any result arrives.
            _articleSorter = new ArticleSorter();
            LoadSorting();

            InitializeCommands();
            InitializeArticleList();
            LoadFilter(regionController);
        }

        private void InitializeCommands()
        {
            SortArticleListCommand = new RelayCommand(param =>
            {
                ChangeSortOrder();
            }); 

            SwitchArticleListViewCommand = new RelayCommand(param =>
            {
                SwitchArticleListView();
            });
        }

        private void InitializeArticleList()
        {
            _articleListTiles = new ArticleListTilesViewModel(_databaseAccess, _config, _loggingController, _statisticsController, _demoMode);
            _articleListTiles.ShowArticle += ShowArticleDetails;
            _articleListTiles.ShowImage += InvokeShowImage;
            _articleListTiles.ShowLdc += InvokeShowLdc;

            _articleListDataGrid = new ArticleListDataGridViewModel(_databaseAccess, _config, _loggingController, _statisticsController, _demoMode);
            _articleListDataGrid.ShowArticle += ShowArticleDetails;
            _articleListDataGrid.ShowImage += InvokeShowImage;
            _articleListDataGrid.ShowLdc += InvokeShowLdc;
            // Only the data grid reports its own sorting; the tiles view has no such event.
            _articleListDataGrid.ArticleListSorting += SortOrderChangedByDataGrid;

            // Tiles is the starting view, which matches ViewIsDataGrid being false by default.
            ArticleList = _articleListTiles;
        }

        private void LoadFilter(RegionController regionController)
        {
            Filter = new FilterViewModel(_databaseAccess, regionController, _config, _loggingController);
            Filter.ShowResult += ShowArticles;
            Filter.ResetArticleSearch += ResetArticleSearch;
        }

        private void LoadSorting()
        {
            var articleSortOrder = new ArticleSortOrder();
            Sorting = articleSortOrder.SortOrder;

            // The first definition is the default, and SortOrderChangedByDataGrid also resets to
            // it; First throws if the list is empty.
            SelectedSortDefinition = Sorting.First();
        }

        #endregion

        #region Event Handling

        public void ShowArticles(List<Article> articles)
        {
            // The unsorted list is stored, and only the sorted copy goes to the view, so later
            // sort changes start again from the filter's order.
            _articles = articles;

            var sortedArticles = _articleSorter.SortArticles(articles, SelectedSortDefinition);
            ArticleList.ShowArticles(sortedArticles);
            ArticleDetails = null;
        }

        private void ShowArticleDetails(Article article)
        {
            var articleDetails = new ArticleDetailsViewModel(_databaseAccess, article, _config, _loggingController, _statisticsController, _demoMode);
            // The details panel closes itself by clearing the property this view model exposes.
            articleDetails.Close += () => ArticleDetails = null;
            articleDetails.ShowLdc += InvokeShowLdc;
            articleDetails.ShowImage += InvokeShowImage;

            ArticleDetails = articleDetails;
        }

        /// <summary>
        /// Clears only the details panel and the text search box; the current article list stays
        /// shown.
        /// </summary>
        private void ResetArticleSearch()
        {
            ArticleDetails = null;
            InvokeResetTextSearchTextBox();
        }

        private void ChangeSortOrder()
        {
            // Skipped while the data grid's own sorting is resetting the selection, so the grid's
            // order is not replaced by the default sort.
            if(_sortOrderChangedByDataGrid) return;

            // Sorts the stored unsorted result by the now-selected definition and replaces what
            // the active list shows.
            var sortedArticles = _articleSorter.SortArticles(_articles, SelectedSortDefinition);
            ArticleList.ShowArticles(sortedArticles);
            ArticleDetails = null;
        }

        /// <summary>
        /// When the user sorts by a grid column, the selection drop-down is moved back to the first
        /// definition. For example, if the third definition was selected, it becomes the first,
        /// while the grid keeps its column order.
        /// </summary>
        private void SortOrderChangedByDataGrid()
        {
            _sortOrderChangedByDataGrid = true;

            SelectedSortDefinition = Sorting.First();

            _sortOrderChangedByDataGrid = false;
        }

        #endregion

        private void SwitchArticleListView()
        {
            // Articles are read from the outgoing list before the swap, so the new view shows the
            // same set without re-running the search or the sorter.
            var articles = ArticleList.GetArticleStructureArticles();

            // If the active list is neither known type, ArticleList stays as it is and its own
            // articles are shown again.
            if (ArticleList is ArticleListTilesViewModel)
            {
                ArticleList = _articleListDataGrid;
                ViewIsDataGrid = true;
            }
            else if (ArticleList is ArticleListDataGridViewModel)
            {
                ArticleList = _articleListTiles;
                ViewIsDataGrid = false;
            }

            ArticleList.ShowArticles(articles);
            ArticleDetails = null;
        }
    }
}
