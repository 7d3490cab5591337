/*
 * Drives the check-update dialog. On navigation it copies the web update info from the shared
 * AppContext. The update command switches the layout to the progress bar on a background task and
 * then starts the update service. ProUpdateEvent publications then feed the percentage and speed
 * properties. Cancel publishes CancellProUpdateEvent. Close cancels, closes the dialog region and,
 * when the device is not connected, navigates onward based on whether it has ever connected.
 */
namespace QualaRix.Update.ViewModels
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using CommonServiceLocator;
    using QualaRix.Common;
    using QualaRix.Infrastructure;
    using QualaRix.IService.DefineEvents;
    using QualaRix.IService.Update;
    using QualaRix.Model.Client.DefineEventArgs;
    using QualaRix.Model.Server;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// 检查更新视图Model
    /// </summary>
    public class CheckUpdateViewModel : DialogRegionViewModel
    {
        readonly IRegionManager _regionManager;
        readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Taken from the service locator rather than injected, so it is whatever instance the
        /// module registered.
        /// </summary>
        readonly IAppUpdateService appUpdateService;

        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="regionManager"></param>
        public CheckUpdateViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            // Throws during construction if IAppUpdateService has not been registered yet.
            appUpdateService=ServiceLocator.Current.GetInstance<IAppUpdateService>();
            _updateCommand = new DelegateCommand(Comfirm);
            cancellCommand = new DelegateCommand(Cancell);

            // Uses Prism's default Subscribe, so ProProgress runs on whichever thread publishes
            // the event, and the subscription holds this view model only weakly.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ProUpdateEvent>().Subscribe(this.ProProgress);
        }
        /// <summary>
        /// 取消更新
        /// </summary>
        private void Cancell()
        {
            // Only the request is sent, with cancell set to true; stopping the download is left to
            // the subscribers of CancellProUpdateEvent.
            CancellProUpdateEventArgscs args = new CancellProUpdateEventArgscs();
            args.cancell = true;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<CancellProUpdateEvent>().Publish(args);
        }

        WebUpdateInfo webUpdateInfo;
        /// <summary>
        /// 应用程序web端信息
        /// </summary>
        public WebUpdateInfo WebUpdateInfo
        {
            get { return webUpdateInfo; }
            set
            {
                // Notification fires only when the != comparison finds a different value, so
                // assigning the same info again raises nothing.
                if (value != webUpdateInfo)
                {
                    webUpdateInfo = value;
                    this.RaisePropertyChanged(() => WebUpdateInfo);
                }
            }
        }

        DelegateCommand _updateCommand;
        /// <summary>
        /// 更新命令
        /// </summary>
        public DelegateCommand UpdateCommand
        {
            get { return _updateCommand; }
        }

        DelegateCommand cancellCommand;
        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand CancellCommand
        {
            get { return cancellCommand; }
        }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                // Each read of the property builds a new command that wraps Close.
                return new DelegateCommand(Close);
            }
        }
        private void Close()
        {
            // Any running update is cancelled first; both branches below then close the dialog,
            // and only the not-connected branch navigates afterwards.
            Cancell();

            AppContext context = ServiceLocator.Current.GetInstance<AppContext>();
            if (context.IsConnect == Model.Client.DefineEventArgs.ConnectStatus.Success)
            {//已经连接，什么也不做
                RegionViewsManager.CloseDialogRegion();
                return;
            }
            else
            {//反之关闭对话框后导航到未连接视图或者Connect视图
                // The dialog region is closed before navigating because ConnectView is requested
                // into that same DialogRegion.
                RegionViewsManager.CloseDialogRegion();
                ConnectAndNavigationToIndexPage();
                return;
            }
        }

        /// <summary>
        /// 如果没有连接过设备，尝试一下
        /// </summary>
        private void ConnectAndNavigationToIndexPage()
        {

            // HasConnected true opens UnConnectView in the content region; false opens ConnectView
            // as a new dialog so that a connection is attempted.
            if (ServiceLocator.Current.GetInstance<AppContext>().HasConnected)
            {//曾经连接过，直接进入未连接视图
                System.Uri uri = new System.Uri(ViewNames.UnConnectView, System.UriKind.Relative);
                _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
            }
            else  //没有连接过.尝试连接
            {
                System.Uri uri = new System.Uri(ViewNames.ConnectView, System.UriKind.Relative);
                _regionManager.RequestNavigate(RegionNames.DialogRegion, uri);
            }
        }



        /// <summary>
        /// Starts collapsed; only Comfirm makes the progress bar visible.
        /// </summary>
        Visibility _isProgressShow = Visibility.Collapsed;
        /// <summary>
        /// 是否显示进度条
        /// </summary>
        public Visibility IsProgressShow
        {
            get { return _isProgressShow; }
            set
            {
                if (_isProgressShow != value)
                {
                    _isProgressShow = value;
                    this.RaisePropertyChanged(() => IsProgressShow);
                }
            }
        }

        /// <summary>
        /// Defaults to Visible, the zero value of Visibility, so the confirm controls show until an
        /// update starts.
        /// </summary>
        Visibility _isNoProgressShow;
        /// <summary>
        ///是否显示更新确定
        /// </summary>
        public Visibility IsNoProgressShow
        {
            get { return _isNoProgressShow; }
            set
            {
                if (_isNoProgressShow != value)
                {
                    _isNoProgressShow = value;
                    this.RaisePropertyChanged(() => IsNoProgressShow);
                }
            }
        }

        double downloadPercent;
        /// <summary>
        ///下载更新百分比
        /// </summary>
        public double DownloadPercent
        {
            get { return downloadPercent; }
            set
            {
                if (downloadPercent != value)
                {
                    downloadPercent = value;
                    this.RaisePropertyChanged(() => DownloadPercent);
                }
            }
        }

        string downloaSpeed;
        /// <summary>
        /// 下载更新速度
        /// </summary>
        public string DownloadSpeed
        {
            get { return downloaSpeed; }
            set
            {
                if (downloaSpeed != value)
                {
                    downloaSpeed = value;
                    this.RaisePropertyChanged(() => DownloadSpeed);
                }
            }
        }
        /// <summary>
        /// 更新进度
        /// </summary>
        /// <param name="obj"></param>
        private void ProProgress(ProUpdateEventArgs obj)
        {
            // Both values are copied as published; speedDouble is assigned to the string
            // DownloadSpeed, so it carries text.
            DownloadPercent = obj.percentDouble;
            DownloadSpeed = obj.speedDouble;
        }

        /// <summary>
        /// 开启更新进度
        /// </summary>
        private void Comfirm()
        {
            // Runs on a thread-pool task, so the visibility setters raise PropertyChanged off the
            // UI thread, and UpdateStart blocks only that task. The layout flips before
            // UpdateStart is called, so the bar is visible while it runs.
            Task.Factory.StartNew(() =>
            {
                IsProgressShow = Visibility.Visible;
                IsNoProgressShow = Visibility.Collapsed;
                appUpdateService.UpdateStart();
            });
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Read again on every navigation, after the base handling has run.
            WebUpdateInfo=ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo;
        }
    }
}
