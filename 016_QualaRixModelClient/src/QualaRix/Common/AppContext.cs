/*
 * Holds the shared application state for the connected phone: connection flags, device and phone
 * details, and bindable collections of SMS, apps, contacts, call history and download tasks. The
 * collection properties raise change notifications through Prism's NotificationObject when a
 * different instance is assigned. The scalar properties and the GetDataStatus load flags are plain
 * auto-properties. Clear resets the per-connection part of this state, setting some collections to
 * null and emptying others in place, and returns every load flag to None.
 */
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Microsoft.Practices.Prism.ViewModel;
using QualaRix.Model.Client;
using QualaRix.Common.Tools;
using QualaRix.Model.Server;

namespace QualaRix.Common
{
    /// <summary>
    /// 应用程序信息上下文
    /// </summary>
    public class AppContext : NotificationObject
    {
        #region 属性

        /// <summary>
        /// Backing fields for the notifying collection properties. Each setter compares by
        /// reference, so reassigning the same collection raises nothing, and changes inside a
        /// collection are reported only by the collection itself.
        /// </summary>
        private ObservableCollection<SMS> _SmsList;
        private ObservableCollection<AppDetail> _SysAppList;
        private ObservableCollection<AppDetail> _MyAppList;
        private ObservableCollection<AppDetail> _CanUpdateAppList;
        private ObservableCollection<Contacts> _ContastsList;
        private ObservableCollection<CallHistory> _CallHistoryList;
        private ObservableCollection<DownloadTask> unCompleteTaskList;

        /// <summary>
        /// 任务栏托盘图标
        /// </summary>
        public System.Windows.Forms.NotifyIcon NotifyIcon { get; set; }

        /// <summary>
        /// 连接状态
        /// </summary>
        public QualaRix.Model.Client.DefineEventArgs.ConnectStatus IsConnect { get; set; }

        /// <summary>
        /// 维持当前用户是否成功连接过手机
        /// </summary>
        public bool HasConnected { get; set; }
     
        /// <summary>
        /// 当前设备的设备ID
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// 是否已经开始预连接
        /// </summary>
        public bool PreConnectFlag { get; set; }

        /// <summary>
        /// 推荐软件更新信息
        /// </summary>
        public WebUpdateInfo WebUpdateInfo { get; set; }

        /// <summary>
        /// 当前连接设备的设备型号信息
        /// </summary>
        public QualaRix.Model.Client.DeviceCode CurrentDevice { get; set; }

        /// <summary>
        /// 当前连接的手机信息
        /// </summary>
        public PNPInfo CurrentPNP { get; set; }

        /// <summary>
        /// 可反馈的手机信息
        /// </summary>
        public PNPInfo FeedBackPNP { get; set; }

        /// <summary>
        /// One load-progress flag per data set. They raise no change notification, so code that
        /// depends on them must read them directly.
        /// </summary>
        public GetDataStatus GetMyAppStatus { get; set; }

        public GetDataStatus GetUpdateAppStatus { get; set; }

        public GetDataStatus GetSystemAppStatus { get; set; }

        public GetDataStatus GetSMSListStatus { get; set; }

        public GetDataStatus GetCallHistoryAppStatus { get; set; }

        public GetDataStatus GetContastsStatus { get; set; }

        /// <summary>
        /// 连接的手机基本信息
        /// </summary>
        public AboutPhone AboutPhoneInfo { get; set; }

        /// <summary>
        /// 手机内存信息
        /// </summary>
        public PhoneMemory PhoneMemoryInfo { get; set; }

        /// <summary>
        /// 短信集合
        /// </summary>
        public ObservableCollection<SMS> SmsList 
        {
            get { return _SmsList; }
            set
            {
                if (_SmsList != value)
                {
                    _SmsList = value;
                    RaisePropertyChanged(() => SmsList);
                }
            }
        }

        /// <summary>
        /// 本地应用列表
        /// </summary>
        public ObservableCollection<AppDetail> SysAppList
        {
            get { return _SysAppList; }
            set
            {
                if (_SysAppList != value)
                {
                    _SysAppList = value;
                    RaisePropertyChanged(() => SysAppList);
                }
            }
        }

        /// <summary>
        /// 我的应用列表
        /// </summary>
        public ObservableCollection<AppDetail> MyAppList
        {
            get { return _MyAppList; }
            set
            {
                if (_MyAppList != value)
                {
                    _MyAppList = value;
                    RaisePropertyChanged(() => MyAppList);
                }
            }
        }

        /// <summary>
        /// 可升级应用列表
        /// </summary>
        public ObservableCollection<AppDetail> CanUpdateAppList
        {
            get { return _CanUpdateAppList; }
            set
            {
                if (_CanUpdateAppList != value)
                {
                    _CanUpdateAppList = value;
                    RaisePropertyChanged(() => CanUpdateAppList);
                }
            }
        }

        /// <summary>
        /// 联系人集合
        /// </summary>
        public ObservableCollection<Contacts> ContastsList
        {
            get { return _ContastsList; }
            set
            {
                if (_ContastsList != value)
                {
                    _ContastsList = value;
                    RaisePropertyChanged(() => ContastsList);
                }
            }
        }

        /// <summary>
        /// 通话记录
        /// </summary>
        public ObservableCollection<CallHistory> CallHistoryList
        {
            get { return _CallHistoryList; }
            set
            {
                if (_CallHistoryList != value)
                {
                    _CallHistoryList = value;
                    RaisePropertyChanged(() => CallHistoryList);
                }
            }
        }

        /// <summary>
        /// Only this download task list notifies when it is replaced; CompleteTaskList is a plain
        /// auto-property.
        /// </summary>
        public ObservableCollection<DownloadTask> UnCompleteTaskList
        {
            get { return unCompleteTaskList; }
            set
            {
                if (unCompleteTaskList != value)
                {
                    unCompleteTaskList = value;
                    RaisePropertyChanged(() => UnCompleteTaskList);
                }
            }
        }

        public ObservableCollection<DownloadTask> CompleteTaskList { get; set; }

        #endregion

        #region 公共方法

        /// <summary>
        /// 清除连接时保存的缓存变量
        /// </summary>
        public void Clear()
        {
            // Clear leaves HasConnected, CurrentDevice, FeedBackPNP, WebUpdateInfo, NotifyIcon,
            // HasShowMinMessage and both download task lists untouched, so their values remain
            // after this reset.
            IsConnect = QualaRix.Model.Client.DefineEventArgs.ConnectStatus.Failure;
            PreConnectFlag = false;
            CurrentPNP = null;
            DeviceId = string.Empty;
            AboutPhoneInfo = null;
            PhoneMemoryInfo = null;
            // The SMS, contacts and call history lists are replaced with null. Because the value
            // differs, this raises a property change, and readers of these properties must handle
            // null.
            SmsList = null;
            // The three app lists are emptied in place instead. The same instances stay, so
            // collection bindings keep working and no property change is raised. A list that is
            // still null stays null.
            if (SysAppList != null)
            {
                SysAppList.Clear();
            }
            if (MyAppList != null)
            {
                MyAppList.Clear();
            }
            if (CanUpdateAppList != null)
            {
                CanUpdateAppList.Clear();
            }
            ContastsList = null;
            CallHistoryList = null;

            // Setting every flag to None marks each data set as not loaded.
            GetMyAppStatus = GetDataStatus.None;
            GetUpdateAppStatus = GetDataStatus.None;
            GetSystemAppStatus = GetDataStatus.None;
            GetSMSListStatus = GetDataStatus.None;
            GetCallHistoryAppStatus = GetDataStatus.None;
            GetContastsStatus = GetDataStatus.None;
        }

        #endregion

        public bool HasShowMinMessage { get; set; }

        public bool IsKeywordsFocused { get; set; }

        /// <summary>
        /// Several names share one value: LOADING equals Running (1), and both LOADED and Success
        /// equal Completed (2). A comparison with any alias therefore matches, and ToString on such
        /// a value may return any one of its names.
        /// </summary>
        public enum GetDataStatus
        {
            None,
            Running,
            Completed,
            LOADING = Running,
            LOADED = Completed,
            Success = Completed
        }
    }
}
