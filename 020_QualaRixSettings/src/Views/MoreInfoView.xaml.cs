/*
 * More-info view code-behind: the injected MoreInfoViewModel becomes its data context.
 */
using QualaRix.Settings.ViewModels;

namespace QualaRix.Settings.Views
{
    public partial class MoreInfoView
    {
        public MoreInfoView(MoreInfoViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
