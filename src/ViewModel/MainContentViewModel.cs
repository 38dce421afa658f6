/*
 * Top-level view model of the plug-in window. It sets up header size, logo and links from the
 * localized configuration, offers database and region selection, hosts the navigation frame, and
 * controls an image-viewer overlay. The constructor handles layout and commands only.
 * InitializeArticleSearch must follow with a DatabaseAccess before database changes, region
 * selection or navigation are used, because it assigns _databaseAccess and _regionController and
 * builds the search view models. Those view models' ShowImage and ShowLdc events fill the
 * overlay's two article properties, and CloseImageViewer clears both. A database picked in the
 * drop-down is not applied here; it is only passed on through DatabaseSelected.
 */
namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Dial.PlugIns.Gold.Offline.Controller;
    using Dial.PlugIns.Gold.Offline.DataAccess;
    using Dial.PlugIns.Gold.Offline.Updater;
    using Dial.PlugIns.Models;
    using Dial.Infrastructure.Logging;
    using PlugInComponents.Model;

    class MainContentViewModel : ViewModelBase
    {
        private NavigationFrameViewModel _navigationFrame;

        /// <summary>
        /// Visibility of the image-viewer overlay. The constructor starts it collapsed, and
        /// ShowImage or ShowLdc makes it visible.
        /// </summary>
        private Visibility _imageViewerVisibility;

        /// <summary>
        /// The image article and the LDC article are set independently, so both can be filled at
        /// once; closing the viewer clears both.
        /// </summary>
        private Article _imageViewerImageArticle;

        private Article _imageViewerLdcArticle;

        private readonly LocalizedConfiguration _config;

        private readonly LoggingController _loggingController;

        private readonly StatisticsController _statisticsController;

        /// <summary>
        /// Offered in the database drop-down when there is more than one entry, and also handed to
        /// ArticleSearchViewModel.
        /// </summary>
        private readonly List<SearchTableLocationInformation> _searchTablePaths;

        private readonly ILogger _logger;

        /// <summary>
        /// Null until InitializeArticleSearch runs. DatabaseSelectionChanged dereferences it, so
        /// that command must not fire earlier.
        /// </summary>
        private DatabaseAccess _databaseAccess;

        private RegionController _regionController;

        private ICommand _regionSelectionChangedCommand;

        private Visibility _regionVisibility;

        private List<string> _regions;

        private string _selectedRegion;

        private SearchTableLocationInformation _selectedDatabase;

        /// <summary>
        /// Chooses the logo source and is passed on to every search and start-page view model.
        /// </summary>
        private readonly bool _demoMode;

        public NavigationFrameViewModel NavigationFrame
        {
            get { return _navigationFrame; }
            set
            {
                _navigationFrame = value;
                RaisePropertyChanged("NavigationFrame");
            }
        }

        public ImageSource Logo { get; set; }

        public double MinHeight{ get; set; }

        public double HeaderHeight { get; set; }

        public Thickness LogoMargin { get; set; }

        public double LogoHeight { get; set; }

        public ICommand LogoLinkCommand { get; set; }

        public ICommand AboutUsCommand { get; set; }

        public ICommand UpdateCommand { get; set; }

        public ICommand CloseImageViewerCommand { get; set; }

        public Visibility AboutLinkVisibility { get; set; }

        public Visibility ImageViewerVisibility
        {
            get { return _imageViewerVisibility; }
            set
            {
                _imageViewerVisibility = value;
                RaisePropertyChanged("ImageViewerVisibility");
            }
        }

        public Article ImageViewerImageArticle
        {
            get { return _imageViewerImageArticle; }
            set
            {
                _imageViewerImageArticle = value;
                RaisePropertyChanged("ImageViewerImageArticle");
            }
        }

        public Article ImageViewerLdcArticle
        {
            get { return _imageViewerLdcArticle; }
            set
            {
                _imageViewerLdcArticle = value;
                RaisePropertyChanged("ImageViewerLdcArticle");
            }
        }

        public string WindowTitle { get; set; }

        public ICommand DatabaseSelectionChangedCommand { get; set; }

        public ICommand RegionSelectionChangedCommand
        {
            get
            {
                return _regionSelectionChangedCommand;
            }
            set
            {
                _regionSelectionChangedCommand = value;
                RaisePropertyChanged("RegionSelectionChangedCommand");
            }
        }

        public Visibility DatabaseVisibility { get; set; }

        public Visibility RegionVisibility
        {
            get
            {
                return _regionVisibility;
            }
            set
            {
                _regionVisibility = value;
                RaisePropertyChanged("RegionVisibility");
            }
        }

        public List<string> Regions
        {
            get
            {
                return _regions;
            }
            set
            {
                _regions = value;
                RaisePropertyChanged("Regions");
            }
        }

        public string SelectedRegion
        {
            get
            {
                return _selectedRegion;
            }
            set
            {
                _selectedRegion = value;
                RaisePropertyChanged("SelectedRegion");
            }
        }

        public List<SearchTableLocationInformation> Databases { get; set; }

        public SearchTableLocationInformation SelectedDatabase
        {
            get
            {
                return _selectedDatabase;
            }
            set
            {
                _selectedDatabase = value;
                RaisePropertyChanged("SelectedDatabase");
            }
        }

        public event Action<SearchTableLocationInformation> DatabaseSelected;

        /// <summary>
        /// config must not be null, since its values are read immediately. The demoMode flag is
        /// stored before anything else.
        /// </summary>
        public MainContentViewModel(LocalizedConfiguration config, LoggingController loggingController, StatisticsController statisticsController, PlugInUpdater updater, List<SearchTableLocationInformation> searchTablePaths, bool demoMode)
        {
            _demoMode = demoMode;
            WindowTitle = config.ManufacturerDisplayName;

            // A fixed base of 713 plus the configured header height; for example, a header of 87
            // gives a minimum height of 800.
            MinHeight = 713 + config.HeaderHeight;
            HeaderHeight = config.HeaderHeight;
            LogoMargin = new Thickness(config.LogoMarginLeft, config.LogoMarginTop, 0, 0);
            LogoHeight = config.LogoHeight;

            // Runs before _config is assigned, which works because LoadLogo uses only its demoMode
            // argument.
            LoadLogo(demoMode);

            _config = config;
            _loggingController = loggingController;
            _statisticsController = statisticsController;
            _searchTablePaths = searchTablePaths;
            _logger = loggingController.Factory.CreateForType<MainContentViewModel>();

            // These commands capture the config parameter directly. An empty link makes OpenLink
            // do nothing.
            LogoLinkCommand = new RelayCommand(param => { OpenLink(config.WebsiteLink); });
            AboutUsCommand = new RelayCommand(param => { OpenLink(config.AboutPageLink); });
            UpdateCommand = new RelayCommand(param => { updater.UpdateAll(); });
            CloseImageViewerCommand = new RelayCommand(param => { CloseImageViewer(); });
            ImageViewerVisibility = Visibility.Collapsed;

            SetAboutLinkVisibility(config);

            // With comprehensive search the picker stays hidden, so Databases stays null and
            // DatabaseSelectionChangedCommand is never created.
            if (config.ComprehensiveSearch)
            {
                DatabaseVisibility = Visibility.Collapsed;
            }
            else
            {
                LoadDatabaseSelection(_searchTablePaths);
            }
        }

        private void LoadLogo(bool demoMode)
        {
            if (demoMode)
            {
                // In demo mode the logo is read from Config/Logo.png next to the executing
                // assembly's file; otherwise it is loaded from the application's embedded
                // resource.
                Uri uri = new Uri(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Config/Logo.png"));
                Logo = new BitmapImage(uri);
            }
            else
            {
                Logo = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Logo.png", UriKind.Absolute));
            }
        }

        /// <summary>
        /// Must be called once a database is open. The order matters: fields and region selection
        /// are set first, then the search view models are built and wired, then menu entries are
        /// added, and the frame is published last.
        /// </summary>
        public void InitializeArticleSearch(DatabaseAccess databaseAccess)
        {
            _databaseAccess = databaseAccess;
            _regionController = new RegionController(databaseAccess);

            if (Databases != null && Databases.Count > 0)
            {
                // Syncs the drop-down with the open database. First throws
                // InvalidOperationException if no entry's label matches
                // _databaseAccess.DatabaseLabel.
                SelectedDatabase = Databases.First(x => x.DatabaseLabel.Equals(_databaseAccess.DatabaseLabel));
            }

            // Fills the region list and selection from the region controller before any search
            // view model subscribes to RegionSelection.
            LoadRegionSelection();

            var navigationFrame = new NavigationFrameViewModel(databaseAccess, _config);
            var pictureSearchViewModel = new PictureSearchViewModel(databaseAccess, _config, _regionController, _loggingController, _statisticsController, _demoMode);
            // Both search view models route picture and LDC requests to the overlay on this
            // window.
            pictureSearchViewModel.ShowLdc += ShowLdc;
            pictureSearchViewModel.ShowImage += ShowImage;
            // A region change resets the picture search and, further down, updates the article
            // filter.
            _regionController.RegionSelection += pictureSearchViewModel.ResetPictureSearch;

            var articleSearchViewModel = new ArticleSearchViewModel(databaseAccess, _config, _regionController, _loggingController, _statisticsController, _searchTablePaths, _demoMode);
            articleSearchViewModel.ShowImage += ShowImage;
            articleSearchViewModel.ShowLdc += ShowLdc;
            var filter = articleSearchViewModel.Filter;
            // The filter is initialized before it subscribes to region changes.
            filter.InitializeFilterViewModel();
            _regionController.RegionSelection += filter.RegionSelectionChanged;

            // When enabled, the start page is added first and becomes the first menu entry. Its
            // button is shown only if ShowStartPageInMenu is set.
            if (_config.ShowStartPage)
            {
                navigationFrame.AddViewModel(new StartPageViewModel(databaseAccess, _loggingController, _demoMode), "Home", _config.ShowStartPageInMenu);
            }

            navigationFrame.AddViewModel(pictureSearchViewModel, Dial.PlugInComponents.Translations.Translations.SearchByApplication, true);
            navigationFrame.AddViewModel(articleSearchViewModel, Dial.PlugInComponents.Translations.Translations.SearchBySpecifications, true);
            // Shows the first entry that has a view model, without resetting any search.
            navigationFrame.LoadFirst();

            // Assigned last, so the view binds to a frame that already holds all its entries.
            NavigationFrame = navigationFrame;
        }

        private void LoadDatabaseSelection(List<SearchTableLocationInformation> searchTablePaths)
        {
            // The picker appears only for two or more databases. With one or none it stays
            // collapsed, and its command stays null.
            if (searchTablePaths.Count > 1)
            {
                Databases = searchTablePaths;
                DatabaseVisibility = Visibility.Visible;
                DatabaseSelectionChangedCommand = new RelayCommand(DatabaseSelectionChanged);
                return;
            }

            DatabaseVisibility = Visibility.Collapsed;
        }

        private void DatabaseSelectionChanged(object value)
        {
            // Selections are ignored while the database access reports it is busy.
            if (_databaseAccess.IsBusy)
            {
                return;
            }

            if (value != null)
            {
                // The command parameter must be a SearchTableLocationInformation; any other type
                // throws InvalidCastException.
                var selectedDatabase = (SearchTableLocationInformation)value;
                InvokeDatabaseSelected(selectedDatabase);
            }
        }

        private void LoadRegionSelection()
        {
            Regions = _regionController.Regions;

            // The handler is attached before LoadLastRegion so that a region set during loading
            // can reach SelectedRegion.
            _regionController.SetSelectedRegion += (region) => { SelectedRegion = region; };
            _regionController.LoadLastRegion();
            // The region picker is shown only when there are more than two regions; with exactly
            // two it is collapsed.
            RegionVisibility = _regionController.Regions.Count() > 2 ? Visibility.Visible : Visibility.Collapsed;
            RegionSelectionChangedCommand = new RelayCommand(_regionController.RegionSelectionChanged);
        }

        private void SetAboutLinkVisibility(LocalizedConfiguration config)
        {
            // The About link is hidden when its URL is empty or whitespace.
            AboutLinkVisibility = string.IsNullOrWhiteSpace(config.AboutPageLink) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OpenLink(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            try
            {
                // Any exception from starting the process is caught and logged without details, so
                // a bad link never reaches the UI.
                Process.Start(new ProcessStartInfo(url));
            }
            catch
            {
                _logger.Error("Can't open url.");
            }
        }

        private void ShowImage(Article article)
        {
            // Only the image article is replaced; an LDC article already shown stays set.
            ImageViewerImageArticle = article;
            ImageViewerVisibility = Visibility.Visible;
        }

        private void ShowLdc(Article article)
        {
            ImageViewerLdcArticle = article;
            ImageViewerVisibility = Visibility.Visible;
        }

        private void CloseImageViewer()
        {
            // Collapses the overlay first, then clears both articles.
            ImageViewerVisibility = Visibility.Collapsed;
            ImageViewerImageArticle = null;
            ImageViewerLdcArticle = null;
        }

        private void InvokeDatabaseSelected(SearchTableLocationInformation database)
        {
            DatabaseSelected?.Invoke(database);
        }
    }
}
