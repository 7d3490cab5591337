/*
 * Code-behind for the busy dialog. Its injected view model becomes the DataContext right after the
 * XAML is loaded.
 */
namespace QualaRix.Update.Views
{
    using QualaRix.Update.ViewModels;
    using System.Windows.Controls;

    /// <summary>
    /// UpdateBusyView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateBusyView : UserControl
    {
        public UpdateBusyView(UpdateBusyViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
