/*
 * Shows an article list as tiles. ShowArticles converts each Article with
 * ArticleToResultListArticleConverter, pairs the result with its source Article, publishes the
 * tiles and selects the first one. The first list published only marks the view as loaded. Each
 * later one also makes the notification visible. Mouse enter and leave over a tile are passed on
 * as the ShowInfo and HideInfo events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dial.PlugIns.Backend.ResultList;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Models;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    internal class ArticleListTilesViewModel : ArticleListViewModelBase
    {
        /// <summary>
        /// One converter instance serves every call, and it runs inside Task.Run on a thread pool
        /// thread.
        /// </summary>
        private readonly ArticleToResultListArticleConverter _articleConverter;

        /// <summary>
        /// Stays false until the first list is published. It decides whether later lists show the
        /// notification.
        /// </summary>
        private bool _loaded;

        /// <summary>
        /// Starts as Hidden. Nothing in this class sets it back, so once it is visible it stays
        /// visible here.
        /// </summary>
        private Visibility _notificationVisibility;
        private IEnumerable<ExtendedResultListArticle> _articles;
        public Visibility NotificationVisibility
        {
            get => _notificationVisibility;
            set
            {
                _notificationVisibility = value;
                RaisePropertyChanged(nameof(NotificationVisibility));
            }
        }
        public IEnumerable<ExtendedResultListArticle> Articles
        {
            get => _articles;
            set
            {
                _articles = value;
                RaisePropertyChanged(nameof(Articles));
            }
        }
        public ICommand MouseEnterCommand { get; set; }
        public ICommand MouseLeaveCommand { get; set; }

        public ArticleListTilesViewModel(DatabaseAccess databaseAccess, LocalizedConfiguration config, LoggingController loggingController, StatisticsController statisticsController, bool demoMode) : base(databaseAccess, config, loggingController, statisticsController, demoMode)
        {
            NotificationVisibility = Visibility.Hidden;
            _articleConverter = new ArticleToResultListArticleConverter();

            // MouseEnterCommand passes its parameter to ShowInfo unchanged, while
            // MouseLeaveCommand ignores its parameter.
            MouseEnterCommand = new RelayCommand(InvokeShowInfo);
            MouseLeaveCommand = new RelayCommand(param => InvokeHideInfo());
        }

        public override async void ShowArticles(List<Article> articles)
        {
            _articleStructureArticles = articles;
            // Conversion runs off the UI thread. The assignment after the await runs back on the
            // calling context, so the property change is raised there. Tiles of a list that a
            // newer one has replaced meanwhile are dropped.
            var tiles = await Task.Run(() => articles.Select(article => new ExtendedResultListArticle(_articleConverter.ConvertArticle(article), article)).ToList());
            if (_articleStructureArticles != articles)
            {
                return;
            }

            Articles = tiles;

            if (Articles.Any())
            {
                SelectedItem = Articles.First();
            }

            // For example, the first published list only sets _loaded to true and the notification
            // stays hidden. The second list makes it visible. Lists dropped as stale return
            // earlier and do not count.
            if (_loaded)
            {
                NotificationVisibility = Visibility.Visible;
            }
            else
            {
                _loaded = true;
            }
        }

        /// <summary>
        /// The argument is whatever object MouseEnterCommand received.
        /// </summary>
        public event Action<object> ShowInfo;
        private void InvokeShowInfo(object article)
        {
            ShowInfo?.Invoke(article);
        }

        public event Action HideInfo;
        private void InvokeHideInfo()
        {
            HideInfo?.Invoke();
        }
    }
}
