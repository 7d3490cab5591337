/*
 * Code-behind for the update dialog. The container-supplied view model is set as the DataContext
 * after the XAML loads.
 */
namespace QualaRix.Update.Views
{
    using QualaRix.Update.ViewModels;
    using System.Windows.Controls;

    /// <summary>
    /// UpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateView : UserControl
    {
        public UpdateView(UpdateViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
