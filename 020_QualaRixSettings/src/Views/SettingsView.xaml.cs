/*
 * Settings view code-behind: the injected SettingsViewModel becomes its data context.
 */
using QualaRix.Settings.ViewModels;

namespace QualaRix.Settings.Views
{
    public partial class SettingsView
    {
        public SettingsView(SettingsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
