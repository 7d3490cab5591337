/*
 * About page code-behind: the injected AboutUsPageViewModel becomes its data context.
 */
using QualaRix.Settings.ViewModels;

namespace QualaRix.Settings.Views
{
    public partial class AboutUsPage
    {
        public AboutUsPage(AboutUsPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
