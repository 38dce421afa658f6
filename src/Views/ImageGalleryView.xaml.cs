/*
 * Code-behind of the picture gallery control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Dial.PlugIns.Gold.Offline.Views
{
    public partial class ImageGalleryView : UserControl
    {
        public ImageGalleryView()
        {
            InitializeComponent();
        }
    }
}
