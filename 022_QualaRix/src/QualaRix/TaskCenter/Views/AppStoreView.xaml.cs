using QualaRix.TaskCenter.ViewModels;

namespace QualaRix.TaskCenter.Views
{
    /// <summary>
    /// 应用商店页：在程序的浏览器（callbackObj 接下载链接）中打开视图模型算出的商店地址
    /// </summary>
    public partial class AppStoreView
    {
        public AppStoreView(AppStoreViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // The browser opens pages once it has loaded in the window; an address asked for
            // before that is opened when it is ready.
            string address = null;
            browser.ComponentInitializedEventHandler += (sender, e) => { if (address != null) { browser.OpenUrl(address); } };
            viewModel.OnNavigatedAction = url =>
            {
                address = url;
                browser.OpenUrl(url);
            };
        }
    }
}
