/*
 * Main page code-behind: the injected MainPageViewModel becomes its data context.
 */
using QualaRix.Settings.ViewModels;

namespace QualaRix.Settings.Views
{
    public partial class MainPage
    {
        public MainPage(MainPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
