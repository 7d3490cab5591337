/*
 * Code-behind for the check-update dialog. The container supplies the view model through the
 * constructor, and it becomes the DataContext once the XAML loads.
 */
namespace QualaRix.Update.Views
{
    using QualaRix.Update.ViewModels;
    using System.Windows.Controls;

    /// <summary>
    /// CheckUpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckUpdateView : UserControl
    {
        public CheckUpdateView(CheckUpdateViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
