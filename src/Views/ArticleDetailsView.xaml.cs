/*
 * Code-behind of the article page that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Dial.PlugIns.Gold.Offline.Views
{
    public partial class ArticleDetailsView : UserControl
    {
        public ArticleDetailsView()
        {
            InitializeComponent();
        }
    }
}
