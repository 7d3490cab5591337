/*
 * Index page code-behind: the injected IndexPageViewModel becomes its data context.
 */
using QualaRix.Settings.ViewModels;

namespace QualaRix.Settings.Views
{
    public partial class IndexPage
    {
        public IndexPage(IndexPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
