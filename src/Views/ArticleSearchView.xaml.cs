using System.Windows.Controls;
using Dial.PlugIns.Gold.Offline.ViewModel;

namespace Dial.PlugIns.Gold.Offline.Views
{
    /// <summary>
    /// Sorts again when the sort choice changes from one entry to another; the first selection
    /// that the binding makes is none.
    /// </summary>
    public partial class ArticleSearchView : UserControl
    {
        public ArticleSearchView()
        {
            InitializeComponent();
        }

        private void Sorting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                (DataContext as ArticleSearchViewModel)?.SortArticleListCommand.Execute(null);
            }
        }
    }
}
