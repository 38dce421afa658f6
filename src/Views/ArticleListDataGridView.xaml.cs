/*
 * Forwards the data grid's events to the commands of an ArticleListDataGridViewModel set as
 * DataContext; under any other DataContext, each handler does nothing. Selection changes and
 * context menu openings pass the grid's SelectedItems, while double clicks and sorting pass null,
 * so for those two the view model must work out the affected rows itself.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Dial.PlugIns.Gold.Offline.ViewModel;

namespace Dial.PlugIns.Gold.Offline.Views
{
    /// <summary>
    /// Hands the grid's selection, double click, column sorting and context menu to the view
    /// model's commands.
    /// </summary>
    public partial class ArticleListDataGridView : UserControl
    {
        public ArticleListDataGridView()
        {
            InitializeComponent();
        }

        private ArticleListDataGridViewModel ViewModel => DataContext as ArticleListDataGridViewModel;

        private void ArticleGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel?.SelectionChangedCommand.Execute(ArticleGrid.SelectedItems);
        }

        private void ArticleGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel?.DoubleClickCommand.Execute(null);
        }

        /// <summary>
        /// The command runs before the grid applies the new sort order. The grid's own sort still
        /// happens because e.Handled is left false.
        /// </summary>
        private void ArticleGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            ViewModel?.ListSortingCommand.Execute(null);
        }

        private void ArticleGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ViewModel?.ContextMenuOpenedCommand.Execute(ArticleGrid.SelectedItems);
        }
    }
}
