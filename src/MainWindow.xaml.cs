using System.Windows;
using System.Windows.Controls;
using Dial.PlugIns.Gold.Offline.ViewModel;

namespace Dial.PlugIns.Gold.Offline
{
    /// <summary>
    /// The main window. The pickers hand a choice to their commands only when it is the user's,
    /// not when the view model sets the selection.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void DatabasePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Before the first catalogue is read there is no data access to hand the choice to.
            var viewModel = (MainContentViewModel)DataContext;
            if (viewModel.NavigationFrame != null && (DatabasePicker.IsDropDownOpen || DatabasePicker.IsKeyboardFocusWithin))
            {
                viewModel.DatabaseSelectionChangedCommand?.Execute(DatabasePicker.SelectedItem);
            }
        }

        private void RegionPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (RegionPicker.IsDropDownOpen || RegionPicker.IsKeyboardFocusWithin)
            {
                ((MainContentViewModel)DataContext).RegionSelectionChangedCommand?.Execute(RegionPicker.SelectedItem);
            }
        }
    }
}
