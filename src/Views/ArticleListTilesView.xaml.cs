/*
 * Passes tile mouse and context menu events to an ArticleListTilesViewModel held as DataContext,
 * and does nothing under any other DataContext. Each tile's own DataContext is its item. Entering
 * a tile hands that item over, leaving hands null, and opening the menu hands the item's
 * BaseArticle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugIns.Gold.Offline.ViewModel;

namespace Dial.PlugIns.Gold.Offline.Views
{
    /// <summary>
    /// Hands the mouse on a tile and the opening of its context menu to the view model's commands.
    /// </summary>
    public partial class ArticleListTilesView : UserControl
    {
        public ArticleListTilesView()
        {
            InitializeComponent();
        }

        private void Tile_MouseEnter(object sender, MouseEventArgs e)
        {
            (DataContext as ArticleListTilesViewModel)?.MouseEnterCommand.Execute(((FrameworkElement)sender).DataContext);
        }

        private void Tile_MouseLeave(object sender, MouseEventArgs e)
        {
            (DataContext as ArticleListTilesViewModel)?.MouseLeaveCommand.Execute(null);
        }

        private void Tile_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Each tile's DataContext must be an ExtendedResultListArticle: the hard cast throws
            // on any other type, and a null DataContext fails at BaseArticle.
            var tile = (ExtendedResultListArticle)((FrameworkElement)sender).DataContext;
            (DataContext as ArticleListTilesViewModel)?.ContextMenuOpenedCommand.Execute(tile.BaseArticle);
        }
    }
}
