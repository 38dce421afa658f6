/*
 * Turns mouse events on each tile into calls on the PictureSearchViewModel set as DataContext;
 * with any other DataContext the events are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dial.PlugIns.Gold.Offline.ViewModel;

namespace Dial.PlugIns.Gold.Offline.Views
{
    /// <summary>
    /// Hands the mouse entering and leaving a tile to the view model's commands.
    /// </summary>
    public partial class PictureSearchView : UserControl
    {
        public PictureSearchView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tile's own DataContext is the parameter here; leaving a tile passes null.
        /// </summary>
        private void Tile_MouseEnter(object sender, MouseEventArgs e)
        {
            (DataContext as PictureSearchViewModel)?.MouseEnterCommand.Execute(((FrameworkElement)sender).DataContext);
        }

        private void Tile_MouseLeave(object sender, MouseEventArgs e)
        {
            (DataContext as PictureSearchViewModel)?.MouseLeaveCommand.Execute(null);
        }
    }
}
