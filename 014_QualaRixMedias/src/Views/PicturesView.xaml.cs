/*
 * Loads the control's markup, then makes the given PicturesViewModel its data context for
 * bindings.
 */
using QualaRix.Medias.ViewModels;
using System.Windows.Controls;

namespace QualaRix.Medias.Views {
    public partial class PicturesView : UserControl {
        public PicturesView(PicturesViewModel viewModel) {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
