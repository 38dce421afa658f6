/*
 * Describes one navigation entry for a WPF view: the view model it shows, its caption, click
 * command, colours, cursor and visibility.
 */
using Dial.PlugIns.Gold.Offline.ViewModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Dial.PlugIns.Gold.Offline.Model
{
    internal class NavigationFrameModel
    {
        public ViewModelBase ViewModel { get; set; }
        public string Name { get; set; }
        public ICommand ClickCommand { get; set; }
        public SolidColorBrush Color { get; set; }
        public SolidColorBrush TextColor { get; set; }
        public Cursor Cursor { get; set; }
        public Visibility Visibility { get; set; }

        public NavigationFrameModel(ViewModelBase viewModel, string name, ICommand clickCommand, Visibility visibility)
        {
            ViewModel = viewModel;
            Name = name;
            ClickCommand = clickCommand;
            // Color and TextColor are not set here and stay null until a caller assigns them.
            Visibility = visibility;
            // Only entries with a command get the hand cursor; with a null command Cursor stays
            // null and the element keeps its usual cursor.
            if (clickCommand != null)
                Cursor = Cursors.Hand;
        }
    }
}
