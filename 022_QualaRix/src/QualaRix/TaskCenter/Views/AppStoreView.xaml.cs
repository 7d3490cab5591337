using QualaRix.TaskCenter.ViewModels;

namespace QualaRix.TaskCenter.Views
{
    /// <summary>
    /// 应用商店页：打开视图模型算出的商店地址
    /// </summary>
    public partial class AppStoreView
    {
        public AppStoreView(AppStoreViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.OnNavigatedAction = url => browser.Navigate(url);
        }
    }
}
