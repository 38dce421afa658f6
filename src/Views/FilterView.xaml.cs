/*
 * Code-behind that only loads the control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace Dial.PlugIns.Gold.Offline.Views
{
    public partial class FilterView : UserControl
    {
        public FilterView()
        {
            InitializeComponent();
        }
    }
}
