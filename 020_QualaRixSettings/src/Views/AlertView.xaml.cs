/*
 * Alert view code-behind: the injected AlertViewModel becomes its data context.
 */
using QualaRix.Service;

namespace QualaRix.Settings.Views
{
    public partial class AlertView
    {
        public AlertView(AlertViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
