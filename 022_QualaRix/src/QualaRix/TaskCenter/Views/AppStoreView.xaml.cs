using System;
using Microsoft.Practices.Prism.Events;
using QualaRix.IService.DefineEvents;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.TaskCenter.ViewModels;

namespace QualaRix.TaskCenter.Views
{
    /// <summary>
    /// 应用商店页：在程序的浏览器（callbackObj 接下载链接）中打开视图模型算出的商店地址
    /// </summary>
    public partial class AppStoreView
    {
        public AppStoreView(AppStoreViewModel viewModel, IEventAggregator eventAggregator)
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
            eventAggregator.GetEvent<ShowTaskCenterEvent>().Subscribe(ShowBrowser);
            eventAggregator.GetEvent<CloseApplicationEvent>().Subscribe(FreeBrowser);
        }

        /// <summary>
        /// The browser is a WinForms control, drawn over any WPF element above it, so it is hidden
        /// while the task centre, the search box or an exit dialog is open over the store.
        /// </summary>
        private void ShowBrowser(ShowTaskCenterEventArgs e)
        {
            Dispatcher.Invoke(new Action(() => browser.Visible = e.IsAppStoreShow));
        }

        private void FreeBrowser(CloseApplicationEventArgs e)
        {
            Dispatcher.Invoke(new Action(browser.Free));
        }
    }
}
