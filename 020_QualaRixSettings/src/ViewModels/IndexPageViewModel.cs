/*
 * Drives the main shell window: it tracks the minimize, maximize and restore state, adjusts
 * margins and the maximize button's images to match, and keeps a tray icon that lets the window
 * leave the taskbar or the app exit. State changes arrive from the window's own StateChanged event
 * and from WindowStateChangeEvent on the event aggregator, and both end in OnWindowsStateChange.
 * The isClickClose flag, set by the close and minimize commands, decides there whether a minimized
 * window keeps its taskbar button. Exiting, from the close command or the tray menu, asks for
 * confirmation, publishes CloseApplicationEvent, kills the adb processes and ends the process. It
 * also shows a count of unfinished download tasks, and returns the content region to the
 * unconnected view when the phone disconnects.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using System;
using System.Diagnostics;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Common;
using QualaRix.IService.DefineEvents;
using QualaRix.Infrastructure;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;
using QualaRix.Common.Tools;
using System.Windows.Forms;
using QualaRix.Model.Client;
using QualaRix.IService;
using Drawing = System.Drawing;
using QualaRix.Common.ADB;
using System.Linq;
using QualaRix.StatisticalAnalysis;
using QualaRix.Model.Service;

namespace QualaRix.Settings.ViewModels
{
    public class IndexPageViewModel : BaseViewModel
    {
        /// <summary>
        /// True after CloseCommand minimizes the window and false after MinimizeCommand;
        /// OnWindowsStateChange reads it to decide whether a minimized window drops its taskbar
        /// button and shows the one-time tray balloon.
        /// </summary>
        private bool isClickClose = false;
        /// <summary>
        /// Tray icon built by InitNotify and also stored on AppContext; it stays visible until an
        /// exit path hides it.
        /// </summary>
        private NotifyIcon _notifyIcon;

        #region 字段

        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        IMessageBoxService _messageBoxService;
        QualaRix.IService.TaskCenter.IAppDownloadService _appDownloadService;
        /// <summary>
        /// Taken once from Application.Current.MainWindow in the constructor, so the main window
        /// must exist before this view model is resolved; every window command acts on this
        /// reference.
        /// </summary>
        private Window _shellWindow;

        #endregion

        #region 属性

        /// <summary>
        /// 系统设置按钮是否可见
        /// </summary>
        private Visibility _sysSettingVisible;
        /// <summary>
        /// The backing value starts at the enum default, Visibility.Visible, and both the maximize
        /// and restore branches keep it visible.
        /// </summary>
        public Visibility SysSettingVisible
        {
            get { return _sysSettingVisible; }
            private set
            {
                _sysSettingVisible = value;
                RaisePropertyChanged(() => SysSettingVisible);
            }
        }

        /// <summary>
        /// Order matters: ChangeMaxImageSource uses entries 0-2 (normal, pressed, hover) while the
        /// window is normal and entries 3-5 while it is maximized.
        /// </summary>
        private readonly string[] maxImageSource = new string[]
            {
                "/QualaRix.Resources;component/Images/homepage/dachuangkou_icon.png",
                "/QualaRix.Resources;component/Images/homepage/dachuangkou_icon_按下.png",
                "/QualaRix.Resources;component/Images/homepage/dachuangkou_icon_悬浮.png",
                "/QualaRix.Resources;component/Images/homepage/huanyuan_icon.png",
                "/QualaRix.Resources;component/Images/homepage/huanyuan_icon_按下.png",
                "/QualaRix.Resources;component/Images/homepage/huanyuan_icon_悬浮.png"
            };

        /// <summary>
        /// Main grid margin applied when restoring from maximized; zero on every side.
        /// </summary>
        private Thickness _mainGridMarginNormal = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Main grid margin applied while maximized; the constructor raises it to 3 on every side
        /// only when the OS version is exactly 5.1.
        /// </summary>
        private Thickness _mainGridMarginMax = new Thickness(0);

        private Thickness _mainGridMargin = new Thickness(0, 0, 0, 0);
        public Thickness MainGridMargin
        {
            get { return _mainGridMargin; }
            set
            {
                _mainGridMargin = value;
                RaisePropertyChanged(() => MainGridMargin);
            }
        }

        /// <summary>
        /// Dialog region margin applied when restoring; maximizing instead copies the maximized
        /// main grid margin into the dialog region.
        /// </summary>
        private Thickness _initDialogRegionMargin = new Thickness(0);

        private Thickness _dialogRegionMargin = new Thickness(0);
        public Thickness DialogRegionMargin
        {
            get { return _dialogRegionMargin; }
            set
            {
                _dialogRegionMargin = value;
                RaisePropertyChanged(() => DialogRegionMargin);
            }
        }

        /// <summary>
        /// Badge for unfinished download tasks: collapsed until the constructor or ShowTasks finds
        /// a count above zero.
        /// </summary>
        private Visibility taskInfoVisibility = Visibility.Collapsed;
        public Visibility TaskInfoVisibility
        {
            get { return taskInfoVisibility; }
            set
            {
                taskInfoVisibility = value;
                RaisePropertyChanged(() => TaskInfoVisibility);
            }
        }

        /// <summary>
        /// Number shown in the badge; ShowTasks overwrites it with each matching event's
        /// downloadTaskCount, even when that count hides the badge.
        /// </summary>
        private int taskNumber = 0;
        public int TaskNumber
        {
            get { return taskNumber; }
            set
            {
                taskNumber = value;
                RaisePropertyChanged(() => TaskNumber);
            }
        }

       

        /// <summary>
        /// 最大化按钮Normal状态背景图
        /// </summary>
        private string _maximizeNormalImageSource = "/QualaRix.Resources;component/Images/homepage/dachuangkou_icon.png";
        public string MaximizeNormalImageSource
        {
            get { return _maximizeNormalImageSource; }
            set
            {
                _maximizeNormalImageSource = value;
                RaisePropertyChanged(() => MaximizeNormalImageSource);
            }
        }
        /// <summary>
        /// 最大化按钮Pressed状态背景图
        /// </summary>
        private string _maximizePressedImageSource = "/QualaRix.Resources;component/Images/homepage/dachuangkou_icon_按下.png";
        public string MaximizePressedImageSource
        {
            get { return _maximizePressedImageSource; }
            set
            {
                _maximizePressedImageSource = value;
                RaisePropertyChanged(() => MaximizePressedImageSource);
            }
        }
        /// <summary>
        /// 最大化按钮Hover状态背景图
        /// </summary>
        private string _maximizeHoverImageSource = "/QualaRix.Resources;component/Images/homepage/dachuangkou_icon_悬浮.png";
        public string MaximizeHoverImageSource
        {
            get { return _maximizeHoverImageSource; }
            set
            {
                _maximizeHoverImageSource = value;
                RaisePropertyChanged(() => MaximizeHoverImageSource);
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// Wires the window's key, state and size events, builds the tray icon, seeds the task
        /// badge from the download service, then subscribes to phone-connect and task-center
        /// events.
        /// </summary>
        public IndexPageViewModel(IRegionManager regionManager, 
            IEventAggregator eventAggregator,
            QualaRix.IService.TaskCenter.IAppDownloadService appDownloadService,
            IMessageBoxService messageBoxService)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _messageBoxService = messageBoxService;
            _appDownloadService = appDownloadService;
            _shellWindow = System.Windows.Application.Current.MainWindow;
            //响应窗口状态改变事件
            this._eventAggregator.GetEvent<WindowStateChangeEvent>().Subscribe(OnWindowsStateChange);

            _shellWindow.KeyDown += new System.Windows.Input.KeyEventHandler(_shellWindow_KeyDown);
            _shellWindow.StateChanged += new EventHandler(_shellWindow_StateChanged);
            _shellWindow.SizeChanged += new SizeChangedEventHandler(_shellWindow_SizeChanged);

            //主屏窗口右下角图标，最小化的时候执行的逻辑
            InitNotify();

            //判断低版本操作系统（Windows7为6.1）
            var osVersion = Environment.OSVersion.Version;
            // Only version 5.1 exactly changes the maximized margin; 6.1 or 5.2, for example, keep
            // zero.
            if (osVersion.Major == 5 && osVersion.Minor == 1)
                _mainGridMarginMax = new Thickness(3);
            // With two pending downloads TaskNumber becomes 2 and the badge shows; with zero the
            // badge stays collapsed and TaskNumber stays 0.
            if(this._appDownloadService.GetUnCompleteTaskCount() > 0)
            {
                this.TaskNumber = this._appDownloadService.GetUnCompleteTaskCount();
                this.TaskInfoVisibility = Visibility.Visible;
            }
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<IService.DefineEvents.PhoneConnectEvent>().Subscribe(MobileConnectStatusChanged);
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<TaskCenterEvent>().Subscribe(ShowTasks);
        }

        /// <summary>
        /// Acts only on disconnects: closes any open dialog and progress regions first so nothing
        /// is left over the content, then navigates the content region to the unconnected view.
        /// Connect notices change nothing here.
        /// </summary>
        private void MobileConnectStatusChanged(PhoneConnectStatusEventArgs args)
        {
            if (!args.IsConnect)
            {
                NavigationUri uriStart = new NavigationUri(ViewNames.UnConnectView, UriKind.Relative);

                RegionViewsManager.CloseDialogRegion();
                RegionViewsManager.CloseProgressRegion();

                //导航到连接页面
                _regionManager.RequestNavigate(RegionNames.ContentRegion, uriStart);
            }
        }

        private void ShowTasks(TaskCenterEventArgs obj)
        {
            // Queues the update on the UI dispatcher, so the bound properties change on the UI
            // thread whatever thread publishes the event.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
            {
                if (!obj.IsComplete)
                {
                    // Only incomplete events for app download, app update or file-to-phone work
                    // touch the badge; completed events and other work types leave it as it is.
                    if (obj.WorkType == TaskCenterWorkType.DownLoadApp || obj.WorkType == TaskCenterWorkType.UpdateApp
                    || obj.WorkType == TaskCenterWorkType.FileToPhone)
                    {
                        this.TaskNumber = obj.downloadTaskCount;
                        // Example: a count of 3 shows the badge with 3; a count of 0 sets
                        // TaskNumber to 0 and collapses the badge.
                        if (obj.downloadTaskCount>0)
                        {
                            this.TaskInfoVisibility = Visibility.Visible;
                            
                        }
                        else
                        {
                            this.TaskInfoVisibility = Visibility.Collapsed;
                        }
                    }
                }
            }));
        }

        private void _shellWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // In the normal state every size change is reset to AppConfig's fixed width and
            // height, so a resize snaps back; a maximized size is left alone.
            if (_shellWindow.WindowState == System.Windows.WindowState.Normal)
            {
                _shellWindow.Height = AppConfig.WindowHeight;
                _shellWindow.Width = AppConfig.WindowWidth;
            }
        }

        void _shellWindow_StateChanged(object sender, EventArgs e)
        {
            // Hands the state the window already has straight to OnWindowsStateChange, without
            // publishing WindowStateChangeEvent, with IsReadingPageChange false.
            WindowStateChangeEventArgs args = new WindowStateChangeEventArgs();
            args.WindowState = _shellWindow.WindowState;
            args.IsReadingPageChange = false;
            OnWindowsStateChange(args);
        }

        /// <summary>
        /// 窗体移动事件
        /// </summary>
        private DelegateCommand _dragMoveCommand;
        public DelegateCommand DragMoveCommand
        {
            get
            {
                // Built on first access and then cached, the same pattern the other commands here
                // follow.
                if (_dragMoveCommand == null)
                {
                    _dragMoveCommand = new DelegateCommand(delegate
                    {
                        if (_shellWindow != null)
                        {
                            _shellWindow.DragMove();
                        }
                    });
                }
                return _dragMoveCommand;
            }
        }
        /// <summary>
        /// 跳转系统设置页面
        /// </summary>
        private DelegateCommand _sysSettingCommand;
        public DelegateCommand SysSettingCommand
        {
            get
            {
                if (_sysSettingCommand == null)
                {
                    _sysSettingCommand = new DelegateCommand(delegate
                    {
                        // Publishes ShowTaskCenterEvent with IsAppStoreShow false before
                        // navigating the system settings region, the same notice both exit paths
                        // send before their confirmation dialog.
                        ShowTaskCenterEventArgs args=new ShowTaskCenterEventArgs();
                        args.IsAppStoreShow = false;
                        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish(args);
                        NavigationUri uri = new NavigationUri(ViewNames.SysSettingPage, UriKind.Relative);
                        _regionManager.RequestNavigate(RegionNames.SysSettingRegion, uri);
                    });
                }
                return _sysSettingCommand;
            }
        }

        /// <summary>
        /// 反馈
        /// </summary>
        private DelegateCommand _feedBackCommand;
        public DelegateCommand FeedBackCommand
        {
            get
            {
                if (_feedBackCommand == null)
                {
                    _feedBackCommand = new DelegateCommand(delegate
                    {
                        // Starts the configured feedback address through Process.Start, handing it
                        // to whatever the system associates with it.
                        Process.Start(AppConfig.HomePageFeedbackUrl);
                    });
                }
                return _feedBackCommand;
            }
        }
        /// <summary>
        /// 任务面板打开
        /// </summary>
        private DelegateCommand _taskCenterCommand;
        public DelegateCommand TaskCenterCommand
        {
            get
            {
                if (_taskCenterCommand == null)
                {
                    _taskCenterCommand = new DelegateCommand(delegate
                    {
                        NavigationUri uri = new NavigationUri(ViewNames.TaskCenterView, UriKind.Relative);
                        // Opens the task center view in the dialog region.
                        _regionManager.RequestNavigate(RegionNames.DialogRegion, uri);
                    });
                }
                return _taskCenterCommand;
            }
        }
        /// <summary>
        /// 关闭窗体
        /// </summary>
        private ICommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(delegate
                    {
                        bool isCloseApp = false;
                        // The first SettingsInfo row in the local database decides the behavior;
                        // with no row isCloseApp stays false, which takes the minimize-to-tray
                        // path below.
                        var model = LocalDbHelper.GetList<SettingsInfo>().FirstOrDefault();
                        if (model != null)
                        {
                            isCloseApp = model.IsCloseApp;
                        }
                        if (isCloseApp)
                        {
                            // Exit path: on OK it clears web state through CloseApplicationEvent,
                            // hides the tray icon, kills the adb and adbZh processes, runs
                            // ValidateSystemVersion and ends the process; any other dialog result
                            // leaves the app running.
                            ShowTaskCenterEventArgs args = new ShowTaskCenterEventArgs();
                            args.IsAppStoreShow = false;
                            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish(args);
                            _messageBoxService.ShowDialog("确定要退出程序吗？", "警告", delegate(Model.Client.DialogResult dialogResult)
                            {
                                if (dialogResult == Model.Client.DialogResult.OK)
                                {
                                    ClearWebCache();
                                    if (_notifyIcon != null)
                                    {
                                        _notifyIcon.Visible = false;
                                    }
                                    ADBCommand.KillProcess("adb");
                                    ADBCommand.KillProcess("adbZh");
                                    ValidateSystemVersion();
                                    this.Close();
                                }
                            });
                            return;
                        }
                        // Set before the state change so the StateChanged handler sees it and
                        // removes the taskbar button.
                        isClickClose = true;
                        if (_shellWindow != null)
                        {
                            // An already minimized window is restored instead; isClickClose stays
                            // true for the next minimize.
                            if (_shellWindow.WindowState == WindowState.Minimized)
                            {
                                _shellWindow.WindowState = WindowState.Normal;
                                return;
                            }
                            // Set true before minimizing; OnWindowsStateChange then sets it false
                            // because isClickClose is true.
                            _shellWindow.ShowInTaskbar = true;
                            _shellWindow.WindowState = WindowState.Minimized;
                        }
                    });
                }
                return _closeCommand;
            }
        }
        /// <summary>
        /// 最小化窗体
        /// </summary>
        private DelegateCommand _minimizeCommand;
        public DelegateCommand MinimizeCommand
        {
            get
            {
                if (_minimizeCommand == null)
                {
                    _minimizeCommand = new DelegateCommand(delegate
                    {
                        if (_shellWindow != null)
                        {
                            // Cleared so the Minimized branch of OnWindowsStateChange keeps the
                            // taskbar button.
                            isClickClose=false;
                            if (_shellWindow.WindowState == WindowState.Minimized)
                            {
                                _shellWindow.WindowState = WindowState.Normal;
                                return;
                            }
                            _shellWindow.ShowInTaskbar = true;
                            _shellWindow.WindowState = WindowState.Minimized;
                        }
                    });
                }
                return _minimizeCommand;
            }
        }
        /// <summary>
        /// 最大化窗体
        /// </summary>
        private DelegateCommand _maximizeCommand;
        public DelegateCommand MaximizeCommand
        {
            get
            {
                if (_maximizeCommand == null)
                {
                    _maximizeCommand = new DelegateCommand(delegate
                    {
                        if (_shellWindow != null)
                        {
                            // Toggles: maximized goes to normal, anything else goes to maximized;
                            // the StateChanged handler then updates margins and button images.
                            if (_shellWindow.WindowState == WindowState.Maximized)
                            {
                                _shellWindow.WindowState = WindowState.Normal;
                                return;
                            }
                            _shellWindow.WindowState = WindowState.Maximized;
                        }
                    });
                }
                return _maximizeCommand;
            }
        }

        /// <summary>
        /// 窗体状态发生变化的逻辑
        /// </summary>
        /// <param name="args"></param>
        private void OnWindowsStateChange(WindowStateChangeEventArgs args)
        {
            // Serves both the window's StateChanged notice and published WindowStateChangeEvent
            // requests: it applies the requested state, then syncs margins, tray behavior and the
            // maximize button images.
            var shellWindow = _shellWindow;
            if (shellWindow != null)
            {
                switch (args.WindowState)
                {
                    //最大窗口
                    case WindowState.Maximized:
                        MainGridMargin = _mainGridMarginMax;
                        // Copies the maximized margin just assigned to MainGridMargin, so both
                        // regions use the same margin.
                        DialogRegionMargin = _mainGridMargin;
                        SysSettingVisible = Visibility.Visible;
                        shellWindow.WindowState = WindowState.Maximized;
                        break;
                    //正常窗口
                    case WindowState.Normal:
                        // Acts only while the window is still maximized, as when Escape publishes
                        // a Normal request; a StateChanged notice that arrives after the window is
                        // already normal skips this branch and leaves the margins as they were.
                        if (shellWindow.WindowState == WindowState.Maximized)
                        {
                            MainGridMargin = _mainGridMarginNormal;
                            DialogRegionMargin = _initDialogRegionMargin;
                            SysSettingVisible = Visibility.Visible;
                            shellWindow.WindowState = WindowState.Normal;
                        }
                        break;
                    //最小窗口
                    case WindowState.Minimized:
                        // The tray icon is made visible on every minimize, whichever path caused
                        // it.
                        _notifyIcon.Visible = true;
                        if (isClickClose)
                        {
                            shellWindow.ShowInTaskbar = false;
                            // The balloon shows at most once while AppContext's HasShowMinMessage
                            // flag remains set; 10000 is the requested display time in
                            // milliseconds.
                            if (!ServiceLocator.Current.GetInstance<AppContext>().HasShowMinMessage)
                            {
                                ServiceLocator.Current.GetInstance<AppContext>().HasShowMinMessage = true;
                                _notifyIcon.ShowBalloonTip(10000, "苏宁助手消息", "隐藏到系统托盘", ToolTipIcon.Info);
                            }
                        }
                        else
                        {
                            shellWindow.ShowInTaskbar = true;
                        }
                        break;
                }
                // Uses the window's actual state after the switch; for a minimized window neither
                // case matches and the images stay as they were.
                ChangeMaxImageSource(shellWindow.WindowState);
            }
        }
        /// <summary>
        /// 根据窗体状态改变最大化还原按钮背景图
        /// </summary>
        private void ChangeMaxImageSource(WindowState windowState)
        {
            switch (windowState)
            {
                //最大窗口
                case WindowState.Maximized:
                    MaximizeNormalImageSource = maxImageSource[3];
                    MaximizePressedImageSource = maxImageSource[4];
                    MaximizeHoverImageSource = maxImageSource[5];
                    break;
                //正常窗口
                case WindowState.Normal:
                    MaximizeNormalImageSource = maxImageSource[0];
                    MaximizePressedImageSource = maxImageSource[1];
                    MaximizeHoverImageSource = maxImageSource[2];
                    break;
            }
        }
        /// <summary>
        /// 隐藏地区
        /// </summary>
        public DelegateCommand HideRegionCommand
        {
            get
            {
                return new DelegateCommand(delegate
                {
                });
            }
        }

        // 退出沉浸模式
        void _shellWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape matters only while maximized; it goes through the event aggregator, so
            // OnWindowsStateChange receives a Normal request while the window is still maximized
            // and restores the margins as well as the state.
            if (e.Key == Key.Escape && _shellWindow.WindowState == WindowState.Maximized)
            {
                WindowStateChangeEventArgs args = new WindowStateChangeEventArgs();
                args.WindowState = WindowState.Normal;
                args.IsReadingPageChange = false;
                _eventAggregator.GetEvent<WindowStateChangeEvent>().Publish(args);
            }
        }

        /// <summary>
        /// 右下角图标，最小化的时候执行的逻辑
        /// </summary>
        void InitNotify()
        {
            // Loads 48.ico from the application's base directory, shows the icon at once, attaches
            // a one-item context menu wired to menuItem_Click, and publishes the icon on
            // AppContext.
            _notifyIcon = new NotifyIcon();
            //ToolTip Text
            _notifyIcon.Text = "苏宁助手";
            //物理图片位置,可使用相对路径
            String filename = AppDomain.CurrentDomain.BaseDirectory + "48.ico";
            //图片对象
            _notifyIcon.Icon = new Drawing.Icon(filename);
            _notifyIcon.Visible = true;                                             //可见属性  
            System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();

            System.Windows.Forms.MenuItem menuItem = new System.Windows.Forms.MenuItem("退出");
            menuItem.Click += new EventHandler(menuItem_Click);
            menu.MenuItems.Add(menuItem);
            _notifyIcon.ContextMenu = menu;

            // Left clicks toggle the window through nIcon_MouseClick; exiting goes through the
            // menu item.
            _notifyIcon.Click += new EventHandler(nIcon_MouseClick);

            ServiceLocator.Current.GetInstance<AppContext>().NotifyIcon = _notifyIcon;
        }

        private void menuItem_Click(object sender, EventArgs e)
        {
            // Restores the window before asking, then runs the same exit steps as CloseCommand,
            // except that ValidateSystemVersion runs before the adb processes are killed.
            _shellWindow.WindowState = WindowState.Normal;
            _shellWindow.ShowActivated = true;
            ShowTaskCenterEventArgs args = new ShowTaskCenterEventArgs();
            args.IsAppStoreShow = false;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish(args);
            _messageBoxService.ShowDialog("确定要退出程序吗？", "警告", delegate(Model.Client.DialogResult dialogResult)
            {
                if (dialogResult == Model.Client.DialogResult.OK)
                {
                    ClearWebCache();
                    if (_notifyIcon != null)
                    {
                        _notifyIcon.Visible = false;
                    }
                    ValidateSystemVersion();
                    //adb.exe
                    ADBCommand.KillProcess("adb");
                    //adbZh.exe
                    ADBCommand.KillProcess("adbZh");
                    Close();
                }
            });
        }

        void nIcon_MouseClick(object sender, EventArgs e)
        {
            // NotifyIcon passes mouse details as MouseEventArgs; other argument types and other
            // buttons are ignored.
            System.Windows.Forms.MouseEventArgs mouseEvent = e as System.Windows.Forms.MouseEventArgs;
            if (mouseEvent != null && mouseEvent.Button == MouseButtons.Left)
            {
                if (_shellWindow.WindowState == WindowState.Minimized)
                {
                    // ShowInTaskbar is set before restoring; the StateChanged pass for Normal does
                    // not touch it.
                    _shellWindow.ShowInTaskbar = true;
                    _shellWindow.WindowState = WindowState.Normal;
                    return;
                }
                if (_shellWindow.WindowState == WindowState.Normal || _shellWindow.WindowState == WindowState.Maximized)
                {
                    // Minimizing fires StateChanged first, whose Minimized branch sets
                    // ShowInTaskbar true when isClickClose is false; the next line then hides the
                    // taskbar button in every case.
                    _shellWindow.WindowState = WindowState.Minimized;
                    _shellWindow.ShowInTaskbar = false;
                    return;
                }
            }
        }

        /// <summary>
        /// 清除Web缓存
        /// </summary>
        private void ClearWebCache()
        {


            CloseApplicationEventArgs args = new CloseApplicationEventArgs();

            // Publishing CloseApplicationEvent is all this method does; its subscribers decide
            // what gets cleared.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<CloseApplicationEvent>().Publish(args);

        }


        /// <summary>
        /// 判断操作系统版本并导航到对应页面
        /// </summary>
        private void ValidateSystemVersion()
        {
            // Navigates only on Windows XP: StartPage when AppContext reports Connected,
            // UnConnectView otherwise; on other systems it does nothing.
            if (SystemVersion.IsWindowsXP)
            {
                LoggingHelper.Debug("IsWindowsXP:True");
                if (ServiceLocator.Current.GetInstance<AppContext>().IsConnect == Model.Client.DefineEventArgs.ConnectStatus.Connected)
                {
                    NavigationUri uri = new NavigationUri(ViewNames.StartPage, UriKind.Relative);
                    _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
                }
                else
                {
                    NavigationUri uri = new NavigationUri(ViewNames.UnConnectView, UriKind.Relative);
                    _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
                }
            }
        }

        private void Close()
        {
            // Uploads statistics with a false argument, then ends the process with exit code 0
            // whatever Upload returns.
            var flag=StatisticalAnalysisHelper.Instance.Upload(false);
            if (flag)
            {
                Environment.Exit(0);
            }
            Environment.Exit(0);
        }

        #endregion
    }
}
