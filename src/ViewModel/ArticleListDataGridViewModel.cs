/*
 * Shows an article list as data grid rows. ShowArticles wraps each Article in a
 * DataGridViewArticle, publishes the rows and selects the first one. The grid's selection decides
 * whether the article page button is enabled, and it is enabled only for exactly one row. A
 * double-click turns the selected row back into a database Article and raises the base class's
 * ShowArticle event. A sort request from the grid is passed on as the ArticleListSorting event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Models;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    internal class ArticleListDataGridViewModel : ArticleListViewModelBase
    {
        /// <summary>
        /// Rows bound to the grid. The field stays null until the first ShowArticles call finishes.
        /// </summary>
        private IEnumerable<DataGridViewArticle> _articles;
        /// <summary>
        /// True only while exactly one row is selected. SelectionChanged keeps it in step with the
        /// grid.
        /// </summary>
        private bool _articlePageButtonEnabled;
        public IEnumerable<DataGridViewArticle> Articles
        {
            get => _articles;
            set
            {
                _articles = value;
                RaisePropertyChanged(nameof(Articles));
            }
        }
        public bool ArticlePageButtonEnabled
        {
            get => _articlePageButtonEnabled;
            set
            {
                _articlePageButtonEnabled = value;
                RaisePropertyChanged(nameof(ArticlePageButtonEnabled));
            }
        }
        public ICommand SelectionChangedCommand { get; set; }
        public ICommand DoubleClickCommand { get; set; }
        public ICommand ListSortingCommand { get; set; }
        
        public ArticleListDataGridViewModel(DatabaseAccess databaseAccess, LocalizedConfiguration config, LoggingController loggingController, StatisticsController statisticsController, bool demoMode) : base(databaseAccess, config, loggingController, statisticsController, demoMode)
        {
            // SelectionChanged receives the command parameter, which is expected to be the grid's
            // selected items. The other two commands ignore their parameter.
            SelectionChangedCommand = new RelayCommand(SelectionChanged);
            DoubleClickCommand = new RelayCommand(param => ArticleDoubleClicked());
            ListSortingCommand = new RelayCommand(param => InvokeArticleListSorting());
        }

        /// <summary>
        /// The raw list is stored before the await, so GetArticleStructureArticles returns the new
        /// list even while rows are still being built on the thread pool. The first row is selected
        /// only when the list is not empty. Rows of a list that a newer one has replaced meanwhile
        /// are dropped.
        /// </summary>
        public override async void ShowArticles(List<Article> articles)
        {
            _articleStructureArticles = articles;
            var rows = await Task.Run(() => articles.Select(article => new DataGridViewArticle(article)).ToList());
            // The check compares references. Calling again with the same list instance is not seen
            // as newer, so both calls publish their rows.
            if (_articleStructureArticles != articles)
            {
                return;
            }

            Articles = rows;

            if (Articles.Any())
            {
                SelectedItem = Articles.First();
            }
        }

        private void SelectionChanged(object value)
        {
            // For example, two selected rows give Count 2 and a disabled button. A parameter that
            // is not an ICollection, such as null, leaves the button as it was.
            if (value is ICollection selectedItems)
            {
                ArticlePageButtonEnabled = (selectedItems.Count == 1);
            }
        }

        private void ArticleDoubleClicked()
        {
            // Nothing happens when no row is selected or when SelectedItem is not a grid row.
            if (SelectedItem is DataGridViewArticle selectedArticle)
            {
                // A label limits the match to articles of that database. Without one, the first
                // article with the node id wins. First throws when nothing matches.
                var dbArticle = selectedArticle.DatabaseLabel != null
                        ? _databaseAccess.Articles.First(a => a.NodeId == selectedArticle.ArticleId
                                                              && a.Database.Label.Equals(selectedArticle.DatabaseLabel))
                        : _databaseAccess.Articles.First(a => a.NodeId == selectedArticle.ArticleId);

                InvokeShowArticle(dbArticle);
            }
        }
        /// <summary>
        /// Raised with no arguments, so the subscriber must do the sorting itself.
        /// </summary>
        public event Action ArticleListSorting;
        private void InvokeArticleListSorting()
        {
            ArticleListSorting?.Invoke();
        }
    }
}
