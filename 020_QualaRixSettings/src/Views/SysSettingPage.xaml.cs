/*
 * System-settings menu code-behind: the injected SysSettingViewModel becomes its data context,
 * which is where its commands come from.
 */
using QualaRix.Settings.ViewModels;

namespace QualaRix.Settings.Views
{
    public partial class SysSettingPage
    {
        public SysSettingPage(SysSettingViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
