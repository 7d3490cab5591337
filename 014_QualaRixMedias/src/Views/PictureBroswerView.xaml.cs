using QualaRix.Medias.ViewModels;
using System.Windows.Controls;

namespace QualaRix.Medias.Views
{
    public partial class PictureBroswerView : UserControl
    {
        public PictureBroswerView(PictureBroswerViewModel viewModel)
        {
            this.InitializeComponent();
            // The injected view model becomes the XAML's binding source.
            this.DataContext = viewModel;
        }
    }
}
