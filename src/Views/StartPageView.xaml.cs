/*
 * Code-behind that only loads this control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace Dial.PlugIns.Gold.Offline.Views
{
    public partial class StartPageView : UserControl
    {
        public StartPageView()
        {
            InitializeComponent();
        }
    }
}
