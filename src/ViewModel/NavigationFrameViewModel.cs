/*
 * Drives the window's menu. Each added view model gets a NavigationFrameModel entry whose command
 * selects it; selecting an entry recolours every button and swaps CurrentViewModel. The class also
 * runs free-text search: it resets the article filters, searches the selected region's articles
 * with TextSearch, shows the results in the registered ArticleSearchViewModel and navigates there.
 * The text-search paths use _articleSearch without a null check, so an ArticleSearchViewModel must
 * be added first.
 */
namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using Dial.PlugIns.Gold.Offline.DataAccess;
    using Dial.PlugIns.Gold.Offline.Model;
    using Dial.PlugIns.Models;
    using Dial.PlugIns.Backend.ArticleSearch;
    using Dial.PlugInComponents.Model;
    using System.Collections.Generic;

    class NavigationFrameViewModel : ViewModelBase
    {
        private SolidColorBrush _colorDeselected;

        private SolidColorBrush _colorSelected;

        private SolidColorBrush _textColorDeselected;

        private SolidColorBrush _textColorSelected;

        private ObservableCollection<NavigationFrameModel> _viewModels;

        private ViewModelBase _currentViewModel;

        private ArticleSearchViewModel _articleSearch;

        private string _searchText;

        #region Properties

        public ObservableCollection<NavigationFrameModel> ViewModels
        {
            get { return _viewModels; }
            set
            {
                _viewModels = value;
                RaisePropertyChanged("ViewModels");
            }
        }

        public ViewModelBase CurrentViewModel
        {
            get { return _currentViewModel; }
            set
            {
                _currentViewModel = value;
                RaisePropertyChanged("CurrentViewModel");
            }
        }

        public ICommand TextSearchCommand { get; set; }

        public ICommand TextSearchButtonCommand { get; set; }

        public ICommand ResetTextSearchButtonCommand { get; set; }

        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                _searchText = value;
                RaisePropertyChanged("SearchText");
            }
        }
        #endregion

        public NavigationFrameViewModel(DatabaseAccess databaseAccess, LocalizedConfiguration config)
        {
            // Menu colours are parsed from configuration strings; an invalid colour string makes
            // ColorConverter throw here.
            _colorDeselected = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.MenuButtonBackground));
            _textColorDeselected = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.MenuButtonForeground));
            _colorSelected = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.MenuButtonBackgroundSelected));
            _textColorSelected = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.MenuButtonForegroundSelected));
            ViewModels = new ObservableCollection<NavigationFrameModel>();

            TextSearchCommand = new RelayCommand(TextSearch);
            TextSearchButtonCommand = new RelayCommand(param => { SearchArticlesForText(SearchText); });
            ResetTextSearchButtonCommand = new RelayCommand(param => { ResetTextSearch(); });
        }

        /// <summary>
        /// index must be a valid position in ViewModels. Every entry is first painted as
        /// deselected, then only the one at index is highlighted.
        /// </summary>
        public void LoadViewModel(ViewModelBase viewModel, int index, bool resetSearchViewModel)
        {
            foreach (var item in ViewModels)
            {
                item.Color = _colorDeselected;
                item.TextColor = _textColorDeselected;
            }

            ViewModels[index].Color = _colorSelected;
            ViewModels[index].TextColor = _textColorSelected;

            // Refreshes the collection's default view so the bound menu items are shown with their
            // new colours.
            CollectionViewSource.GetDefaultView(ViewModels).Refresh();
            CurrentViewModel = viewModel;

            // Menu clicks pass true, so returning to a search page starts it fresh. LoadFirst and
            // text search pass false to keep the state.
            if (resetSearchViewModel)
            {
                ResetSearchMode(viewModel);
            }
        }

        private void ResetSearchMode(ViewModelBase viewModel)
        {
            // Only the two search view models are reset; other view models, such as the start
            // page, are left as they are.
            if (viewModel is ArticleSearchViewModel)
            {
                ((ArticleSearchViewModel)viewModel).Filter.ResetSearch();
            }
            else if (viewModel is PictureSearchViewModel)
            {
                ((PictureSearchViewModel)viewModel).ResetPictureSearch();
            }
        }

        public void AddViewModel(ViewModelBase view, string name, bool showInMenu = true)
        {
            // Read before Add, so it equals the new entry's position; for example, the third entry
            // added gets index 2. This holds only while entries are appended and never removed.
            var numberViewModels = ViewModels.Count;
            var menuViewVisibility = showInMenu ? Visibility.Visible : Visibility.Collapsed;

            ViewModels.Add(new NavigationFrameModel(view,
                                                    name,
                                                    new RelayCommand(param => LoadViewModel(view, numberViewModels, true)),
                                                    menuViewVisibility));

            // Remembers the article search for text search; if more than one is added, the last
            // one is used. Its reset event clears the search box.
            if (view is ArticleSearchViewModel)
            {
                _articleSearch = view as ArticleSearchViewModel;
                _articleSearch.ResetTextSearchTextBox += () => { SearchText = ""; };
            }
        }

        /// <summary>
        /// Picks the first entry with a non-null view model. If there is none, index ends up at
        /// Count and the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public void LoadFirst()
        {
            var index = 0;

            foreach (var viewModel in ViewModels)
            {
                if (viewModel.ViewModel != null)
                {
                    break;
                }

                index++;
            }

            LoadViewModel(ViewModels[index].ViewModel, index, false);
        }

        private void TextSearch(object param)
        {
            // The command runs on each input event, but it searches only while Return is held
            // down, using the text passed as the parameter.
            if (Keyboard.IsKeyDown(Key.Return))
            {
                var value = param as string;
                SearchArticlesForText(value);
            }
        }

        private void SearchArticlesForText(string searchValue)
        {
            // A blank query resets the article search instead of searching.
            if (string.IsNullOrWhiteSpace(searchValue))
            {
                _articleSearch.Filter.ResetSearch();
                return;
            }

            _articleSearch.Filter.ResetFilters(false);

            // Search only the currently selected region's articles, show the hits, then rebuild
            // the filter view model from those hits before switching pages.
            List<Article> regionArticles = _articleSearch.Filter.GetArticlesFromSelectedRegion();
            List<Article> foundResult = new TextSearch().SearchByText(regionArticles, searchValue);
            _articleSearch.ShowArticles(foundResult);
            _articleSearch.Filter.InitializeFilterViewModel(foundResult);
            NavigateToSpecificationSearch();
        }

        private void NavigateToSpecificationSearch()
        {
            // First throws if no ArticleSearchViewModel has been added.
            var navigationFrameModel = ViewModels.First(x => x.ViewModel is ArticleSearchViewModel);
            var index = ViewModels.IndexOf(navigationFrameModel);
            LoadViewModel(navigationFrameModel.ViewModel, index, false);
        }

        private void ResetTextSearch()
        {
            // The filter is reset only if text was present; the box is cleared in every case.
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                _articleSearch.Filter.ResetSearch();
            }

            SearchText = "";
        }
    }
}
