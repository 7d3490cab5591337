using QualaRix.Settings.ViewModels;

namespace QualaRix.Settings.Views
{
    public partial class NavigationPage
    {
        public NavigationPage(NavigationPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
