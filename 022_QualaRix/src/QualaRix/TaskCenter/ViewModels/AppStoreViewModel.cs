/*
 * Sizes the app store page to fit the shell window and hands it the URL to load on each
 * navigation. The constructor reads the initial size from the main window, then hooks the shell's
 * key, state and size events and the shared WindowStateChangeEvent. Each of these ends up setting
 * Width and Height to the window size less 200 and 60. OnNavigatedTo chooses a search URL, a
 * passed-in URL or the configured store home, and passes it to OnNavigatedAction. The home page is
 * loaded only once.
 */
using QualaRix.Common;
using QualaRix.Model.Client;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Windows;
using System.Windows.Input;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.IService.DefineEvents;
using QualaRix.Infrastructure;
using System.Web;

namespace QualaRix.TaskCenter.ViewModels
{
    public class AppStoreViewModel : BaseViewModel
    {
        #region 常量、字段

        bool _isAppStoreLoaded = false; //是否应用商店页面已经加载
        /// <summary>
        /// Main window captured in the constructor. The three handlers attached there read its
        /// state, and nothing in this class detaches them.
        /// </summary>
        Window _shellWindow;

        #endregion

        #region 属性

        double _width;
        /// <summary>
        /// Content width, kept 200 less than the window: a 1200-wide window gives 1000. Height
        /// below keeps a 60 margin the same way.
        /// </summary>
        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                RaisePropertyChanged(() => Width);
            }
        }
        double _height;
        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                RaisePropertyChanged(() => Height);
            }
        }

        /// <summary>
        /// 当前页面完整地址
        /// </summary>
        public string CurrentUrl { get; set; }
        #endregion

        #region 构造


        readonly IRegionManager _regionManager;
        readonly IEventAggregator _eventAggregator;
        public AppStoreViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            // Application.Current.MainWindow must already be set when this view model is built,
            // because the size and the event hooks below all read it.
            Width = Application.Current.MainWindow.Width - 200;
            Height = Application.Current.MainWindow.Height - 60;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _shellWindow = Application.Current.MainWindow;

            _eventAggregator.GetEvent<WindowStateChangeEvent>().Subscribe(OnWindowsStateChange);
            _shellWindow.KeyDown += new System.Windows.Input.KeyEventHandler(_shellWindow_KeyDown);
            _shellWindow.StateChanged += new EventHandler(_shellWindow_StateChanged);
            _shellWindow.SizeChanged += new SizeChangedEventHandler(_shellWindow_SizeChanged); 
        }

        /// <summary>
        /// Receives the chosen URL, and whoever assigns it does the loading. While it is null the
        /// URL is dropped, yet OnNavigatedTo still marks the store as loaded.
        /// </summary>
        public Action<string> OnNavigatedAction { get; set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            NavigationUri nc = (NavigationUri)navigationContext.Uri;

            if (nc.ContainsParameter(ParameterKey.APPSTORE))//搜索软件
            {

                var model = nc.GetParamater<string, string>(ParameterKey.APPSTORE);
                // UrlEncode makes the term safe for a query, for example turning a space into '+',
                // and string.Format places it in the configured search URL template.
                string APPStoreUrl1 = string.Format(AppConfig.SearchAppStoreUrl, HttpUtility.UrlEncode(model));//大小写敏感 
                if (OnNavigatedAction != null)
                {
                    OnNavigatedAction(APPStoreUrl1);
                }
            }
            else if (nc.ContainsParameter(ParameterKey.CURRENT_URL))//弹出窗口打开
            {
                var url = nc.GetParamater<string, string>(ParameterKey.CURRENT_URL);
                if (OnNavigatedAction != null)
                {
                    OnNavigatedAction(url);
                }
            }
            else
            {
                // A plain navigation after any earlier one returns here. The page already shown is
                // kept, even a search or passed-in URL, instead of going back to the store home.
                if (_isAppStoreLoaded)
                {
                    return;
                }
                string APPStoreUrl = AppConfig.AppStoreUrl;

                if (OnNavigatedAction != null)
                {
                    this.OnNavigatedAction(APPStoreUrl);
                }
            }
            _isAppStoreLoaded = true;
        }

        /// <summary>
        /// 当窗口大小改变的时候触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _shellWindow_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // In Normal state any resize is undone by writing the configured size back to the
            // window. Width and Height are not recomputed on this path.
            if (_shellWindow.WindowState == WindowState.Normal) 
            {
                _shellWindow.Height = AppConfig.WindowHeight;
                _shellWindow.Width = AppConfig.WindowWidth;
            }
            else if (_shellWindow.WindowState == WindowState.Maximized)
            {
                // When maximized, the new size from the event drives the content size, so
                // 1920x1040 gives 1720x980.
                Width = e.NewSize.Width - 200;
                Height = e.NewSize.Height - 60;
            }
        }

        /// <summary>
        /// 当窗口状态改变的时候触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _shellWindow_StateChanged(object sender, EventArgs e)
        {
            // Builds the same args the shared event carries and calls the handler directly instead
            // of publishing, so no other subscriber hears of state changes made on the window
            // itself.
            WindowStateChangeEventArgs ws = new WindowStateChangeEventArgs();
            ws.WindowState = _shellWindow.WindowState;
            ws.IsReadingPageChange = false;
            OnWindowsStateChange(ws);
        }

        private void _shellWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape only requests Normal through the shared event and does not change the window
            // itself. This view model's own subscription also receives that request.
            if (e.Key == Key.Escape && _shellWindow.WindowState == WindowState.Maximized)
            {
                WindowStateChangeEventArgs ws = new WindowStateChangeEventArgs();
                ws.WindowState = WindowState.Normal;
                ws.IsReadingPageChange = false;
                _eventAggregator.GetEvent<WindowStateChangeEvent>().Publish(ws);
            }
        }

        /// <summary>
        /// Maximized takes the window's actual size and Normal its set size, less the same margins;
        /// Minimized leaves the last size unchanged.
        /// </summary>
        private void OnWindowsStateChange(WindowStateChangeEventArgs args)
        {
            switch (args.WindowState)
            {
                case WindowState.Maximized:
                    Width = System.Windows.Application.Current.MainWindow.ActualWidth - 200;
                    Height = System.Windows.Application.Current.MainWindow.ActualHeight - 60;
                    break;
                case WindowState.Normal:
                    Width = System.Windows.Application.Current.MainWindow.Width - 200;
                    Height = System.Windows.Application.Current.MainWindow.Height - 60;
                    break;
            }
        }
        #endregion
    }
}
