/*
 * Base class for the article list views. It holds the database access, the exporter, the
 * statistics controller, the current article list and the selection. ContextMenuOpened stores the
 * identifiers of the affected articles, and the four export commands read them later, so the menu
 * has to open before an export runs. Sending and exporting load the articles, ask for confirmation
 * when there are more than ten, hand them on, then write a statistics entry. The view commands
 * raise ShowArticle, ShowImage or ShowLdc for the host. Subclasses override ShowArticles and store
 * each incoming list in _articleStructureArticles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.Export;
using Dial.PlugIns.Models;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Dial.Css.Api.Client.PlugIns.Enums;

namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    internal class ArticleListViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Protected so that subclasses can turn selected rows back into Article objects.
        /// </summary>
        protected readonly DatabaseAccess _databaseAccess;
        private readonly StatisticsController _statisticsController;
        /// <summary>
        /// Set by the subclasses' ShowArticles and returned by GetArticleStructureArticles. It
        /// stays null before the first call.
        /// </summary>
        internal List<Article> _articleStructureArticles;

        /// <summary>
        /// Set once in the constructor from the configuration, and it raises no change
        /// notification.
        /// </summary>
        public Visibility ExportIesXmlVisibility { get; set; }

        public ICommand SendToDialuxCommand { get; set; }
        public ICommand ExportPhotometryCommand { get; set; }
        public ICommand ExportUldCommand { get; set; }
        public ICommand ExportDataSheetCommand { get; set; }
        public ICommand ExportIesXmlCommand { get; set; }
        public ICommand ViewArticleCommand { get; set; }
        public ICommand ViewImageCommand { get; set; }
        public ICommand ViewLdcCommand { get; set; }

        public ICommand ContextMenuOpenedCommand { get; set; }

        private readonly Exporter _exporter;
        private LocalizedConfiguration _config;
        private object _selectedItem;
        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Filled by ContextMenuOpened. The export methods call Any on it, so they need it set
        /// first.
        /// </summary>
        private List<ArticleIdentifier> _selectedArticleIds;
        public ArticleListViewModelBase(DatabaseAccess databaseAccess, LocalizedConfiguration config, LoggingController loggingController, StatisticsController statisticsController, bool demoMode)
        {
            _exporter = new Exporter(databaseAccess, config, loggingController, demoMode);
            _databaseAccess = databaseAccess;
            _statisticsController = statisticsController;
            _config = config;

            // Collapsed rather than Hidden, so the element takes no layout space when UniXml
            // export is off.
            ExportIesXmlVisibility = config.IsUsingUniXmlExport ? Visibility.Visible : Visibility.Collapsed;

            // SendToDialux and the view commands use the command parameter. The export commands
            // ignore it and read _selectedArticleIds instead.
            SendToDialuxCommand = new RelayCommand(SendToDialux);
            ExportPhotometryCommand = new RelayCommand(param => ExportPhotometry());
            ExportUldCommand = new RelayCommand(param => ExportUld());
            ExportDataSheetCommand = new RelayCommand(param => ExportDataSheet());
            ExportIesXmlCommand = new RelayCommand(param => ExportIesXml());
            ViewArticleCommand = new RelayCommand(ViewArticle);
            ViewImageCommand = new RelayCommand(ViewImage);
            ViewLdcCommand = new RelayCommand(ViewLdc);

            ContextMenuOpenedCommand = new RelayCommand(ContextMenuOpened);
        }

        /// <summary>
        /// Does nothing here. Each list view overrides it to build its own items.
        /// </summary>
        public virtual async void ShowArticles(List<Article> articles)
        {

        }

        /// <summary>
        /// Returns the stored list instance itself, not a copy, or null before the first
        /// ShowArticles call.
        /// </summary>
        public List<Article> GetArticleStructureArticles()
        {
            return _articleStructureArticles;
        }

        private List<ArticleIdentifier> GetArticleIdsFromObject(object value)
        {
            var articleIds = new List<ArticleIdentifier>();
            // Every element is cast to DataGridViewArticle, and an empty collection gives an empty
            // list.
            if (value is System.Collections.IEnumerable selectedItems)
            {
                foreach (DataGridViewArticle article in selectedItems)
                {
                    articleIds.Add(new ArticleIdentifier
                    {
                        ArticleId = article.ArticleId,
                        DatabaseLabel = article.DatabaseLabel
                    });
                }
            }
            else
            {
                // Any value that is not enumerable is read as a single id with no database label.
                // Convert.ToInt32 returns 0 for null, and SendToDialux skips that id.
                var itemId = Convert.ToInt32(value);
                articleIds.Add(new ArticleIdentifier
                {
                    ArticleId = itemId
                });
            }


            return articleIds;
        }

        private void SendToDialux(object value)
        {
            // A single Article skips the count check and is sent at once.
            if (value is Article article)
            {
                SendToDialux(article);
                return;
            }

            var articleIds = GetArticleIdsFromObject(value);

            // With ten or fewer ids no dialog appears. For 11 ids the warning is shown, and any
            // answer other than Cancel continues.
            if ((articleIds.Count <= 10) || (MessageBox.Show(Translations.MoreThanTenArticlesAreSelectedToSendToDialux, _config.ManufacturerDisplayName, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.Cancel))
            {
                foreach (var articleIdentifier in articleIds)
                {
                    // Ids of 0 or less are skipped, including the 0 that comes from a null
                    // parameter.
                    if (articleIdentifier.ArticleId > 0)
                    {
                        // Same lookup as the grid's double-click: the label narrows the match to
                        // one database, and First throws when no article matches.
                        var dbArticle = articleIdentifier.DatabaseLabel != null
                        ? _databaseAccess.Articles.First(a => a.NodeId == articleIdentifier.ArticleId
                                                              && a.Database.Label.Equals(articleIdentifier.DatabaseLabel))
                        : _databaseAccess.Articles.First(a => a.NodeId == articleIdentifier.ArticleId);

                        SendToDialux(dbArticle);
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per article, so sending n selected articles writes n statistics entries.
        /// </summary>
        private void SendToDialux(Article article)
        {
            _databaseAccess.SendToDialux(article);
           _statisticsController.SendStatisticEntry(PlugInAction.SendToDIALUX, article);
        }

        private void ContextMenuOpened(object value)
        {
            // An Article from a tile becomes one identifier carrying its database label. Anything
            // else goes through GetArticleIdsFromObject.
            if (value is Article article)
            {
                var articleIdentifier = new ArticleIdentifier
                {
                    ArticleId = article.NodeId,
                    DatabaseLabel = article.Database.Label
                };
                _selectedArticleIds = new List<ArticleIdentifier> { articleIdentifier };
            }
            else
            {
                _selectedArticleIds = GetArticleIdsFromObject(value);
            }
        }

        private void ExportPhotometry()
        {
            // An empty selection does nothing. More than ten identifiers ask for confirmation, and
            // Cancel aborts before anything is loaded.
            if (_selectedArticleIds.Any())
            {
                if (_selectedArticleIds.Count > 10 && MessageBox.Show(Translations.MoreThanTenArticlesAreSelectedToExportPhotometry, _config.ManufacturerDisplayName, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }

                // All the identifiers are loaded in one call. The whole list goes to the exporter
                // at once, followed by a single statistics entry for the batch.
                var articles = _databaseAccess.GetArticles(_selectedArticleIds);
                _exporter.ExportPhotometry(articles);
                _statisticsController.SendStatisticEntry(PlugInAction.PhotometryExported, articles);
            }
        }

        /// <summary>
        /// Same flow as ExportPhotometry, handing the articles to the exporter's ULD export.
        /// </summary>
        private void ExportUld()
        {
            if (_selectedArticleIds.Any())
            {
                if (_selectedArticleIds.Count > 10 && MessageBox.Show(Translations.MoreThanTenArticlesAreSelectedToExportPhotometry, _config.ManufacturerDisplayName, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }

                var articles = _databaseAccess.GetArticles(_selectedArticleIds);
                _exporter.ExportUld(articles);
                _statisticsController.SendStatisticEntry(PlugInAction.UldExported, articles);
            }
        }

        /// <summary>
        /// Same flow as ExportPhotometry, handing the articles to the exporter's data sheet export.
        /// </summary>
        private void ExportDataSheet()
        {
            if (_selectedArticleIds.Any())
            {
                if (_selectedArticleIds.Count > 10 && MessageBox.Show(Translations.MoreThanTenArticlesAreSelectedToExportPhotometry, _config.ManufacturerDisplayName, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }

                var articles = _databaseAccess.GetArticles(_selectedArticleIds);
                _exporter.ExportDatasheet(articles);
                _statisticsController.SendStatisticEntry(PlugInAction.TechnicalDataSheetExported, articles);
            }
        }

        /// <summary>
        /// Same flow as ExportPhotometry for the UniXml export. Its menu entry is shown only when
        /// the configuration enables it.
        /// </summary>
        private void ExportIesXml()
        {
            if (_selectedArticleIds.Any())
            {
                if (_selectedArticleIds.Count > 10 && MessageBox.Show(Translations.MoreThanTenArticlesAreSelectedToExportPhotometry, _config.ManufacturerDisplayName, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }

                var articles = _databaseAccess.GetArticles(_selectedArticleIds);
                _exporter.ExportIesXml(articles);
                _statisticsController.SendStatisticEntry(PlugInAction.UniXmlDataSheetExported, articles);
            }
        }

        /// <summary>
        /// An Article is shown directly. A grid row is first turned back into a database Article by
        /// node id and, when present, database label. Any other value is ignored.
        /// </summary>
        private void ViewArticle(object value)
        {
            if (value is Article article)
            {
                InvokeShowArticle(article);
            }
            else if (value is DataGridViewArticle selectedArticle)
            {
                var dbArticle = selectedArticle.DatabaseLabel != null
                    ? _databaseAccess.Articles.First(a => a.NodeId == selectedArticle.ArticleId
                                                          && a.Database.Label.Equals(selectedArticle.DatabaseLabel))
                    : _databaseAccess.Articles.First(a => a.NodeId == selectedArticle.ArticleId);
                
                InvokeShowArticle(dbArticle);
            }
        }

        /// <summary>
        /// Only Article values are handled here, and grid rows are ignored.
        /// </summary>
        private void ViewImage(object value)
        {
            if (value is Article article)
            {
                InvokeShowImage(article);
            }
        }

        private void ViewLdc(object value)
        {
            if (value is Article article)
            {
                InvokeShowLdc(article);
            }
        }

        public event Action<Article> ShowArticle;
        /// <summary>
        /// Protected so that the data grid's double-click can raise it as well.
        /// </summary>
        protected void InvokeShowArticle(Article article)
        {
            ShowArticle?.Invoke(article);
        }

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
    }
}
