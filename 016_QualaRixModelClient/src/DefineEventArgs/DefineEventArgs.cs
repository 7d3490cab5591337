using System.Collections.ObjectModel;
using QualaRix.Common;
using QualaRix.Model.Client;
using System;

namespace QualaRix.Model.Client.DefineEventArgs
{
    /// <summary>
    /// 取消推荐软件更新
    /// </summary>
    public class CancellProUpdateEventArgscs
    {
        public bool cancell { get; set; }
    }

    /// <summary>
    /// 关闭搜索弹出窗口事件
    /// </summary>
    public class SearchResultDialogEventArgs
    {
        /// <summary>
        /// 显示窗口
        /// </summary>
        public bool IsShow { get; set; }
    }

    /// <summary>
    /// 添加到本地软件列表
    /// </summary>
    public class AddLocalAppEventArgs
    {
        /// <summary>
        /// 软件
        /// </summary>
        public string App { get; set; }
    }

    /// <summary>
    /// 应用程序已下载完成
    /// </summary>
    public class AppDownloadCompleteEventArgs
    {
        /// <summary>
        /// 是否下载完成
        /// </summary>
        public bool DownloadCompleted { get; set; }

        public string msg { get; set; }
    }

    /// <summary>
    /// 应用程序安装完成（成功或失败）
    /// </summary>
    public class AppInstallCompleteEventArgs
    {
        /// <summary>
        /// 是否安装完成
        /// </summary>
        public bool InstallCompleted { get; set; }

        public TaskSource _TaskSource { get; set; }

        public string msg { get; set; }

        public string AppPkgName { get; set; }

        public int VersionCode { get; set; }

        public int UnCompleteTaskCount { get; set; }

        public int CompleteTaskCount { get; set; }
    }

    /// <summary>
    /// 应用程序批量操作
    /// 第一步：批量下载应用完成之后
    /// 第二步：确认批量安装弹出窗体之后
    /// </summary>
    public class BatchOperateAppEventArgs
    {
        /// <summary>
        /// 批量操作
        /// 单个应用详细
        /// </summary>
        public AppDetail AppDetail { get; set; }
    }

    /// <summary>
    /// 通讯录参数
    /// </summary>
    public class ContactsEventArgs
    {
        /// <summary>
        /// 联系人号码
        /// </summary>
        public string ContactsNumber { get; set; }

        /// <summary>
        /// 联系人集合
        /// </summary>
        public ClientResult<ObservableCollection<Contacts>> ContactsList { get; set; }

        public bool IsLastView { get; set; }
    }

    /// <summary>
    /// 推荐软件升级进度
    /// </summary>
    public class ProUpdateEventArgs
    {
        /// <summary>
        /// 升级进度
        /// </summary>
        public double percentDouble { get; set; }

        /// <summary>
        /// 升级速度
        /// </summary>
        public string speedDouble { get; set; }
    }

    /// <summary>
    /// 短信通讯录参数
    /// </summary>
    public class SmsServiceEventArgs
    {
        /// <summary>
        /// 短信通讯录列表（JSon格式）
        /// </summary>
        public string jsonSMS { get; set; }
    }

    /// <summary>
    /// 任务中心参数
    /// </summary>
    public class TaskCenterEventArgs
    {
        /// <summary>
        /// 工作类型
        /// </summary>
        public TaskCenterWorkType WorkType { get; set; }

        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsComplete { get; set; }

        public DownloadTask downloadTask { get; set; }

        public int downloadTaskCount { get; set; }

        public int completeTaskCount { get; set; }
    }

    /// <summary>
    /// Generic payload for a media transfer, carrying the phone-side path, the PC-side path and
    /// typed data.
    /// </summary>
    public class MediasEventArgs<T> : EventArgs
    {
        /// <summary>
        /// 远程文件路径
        /// </summary>
        public string remotepath { get; set; }

        /// <summary>
        /// 本地文件路径
        /// </summary>
        public string localpath { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; }
    }

    /// <summary>
    /// 初始化连接事件参数
    /// </summary>
    public class ConnectProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 进度
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// 显示消息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 仅显示消息
        /// </summary>
        public bool OnlyMessage { get; set; }

        /// <summary>
        /// 连接状态
        /// </summary>
        public ConnectStatus Status { get; set; }
    }

    /// <summary>
    /// 手机通讯参数
    /// </summary>
    public class PhoneCommunicateEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Data has no change notification; the payload is read once by the handler.
        /// </summary>
        private T _data;

        /// <summary>
        /// 通讯类型
        /// </summary>
        public PhoneMessageType phoneMessageType { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public T Data 
        {
            get { return _data; }
            set { _data = value; } 
        }
    }

    /// <summary>
    /// 手机连接状态改变事件参数
    /// </summary>
    public class PhoneConnectStatusEventArgs : EventArgs
    {
        /// <summary>
        /// 是否连接
        /// </summary>
        public bool IsConnect { get; set; }
    } 

    /// <summary>
    /// T depends on the search. IsHeader switches between a contact-ownership lookup and a
    /// pinyin-type result.
    /// </summary>
    public class SearchTypeEventArgs<T> : EventArgs
    { 
        /// <summary>
        /// 搜索类型（全部/软件/歌曲/图片/视频）
        /// </summary>
        public SearchType SearchType { get; set; }

        /// <summary>
        /// 查询联系人归属或返回联系人拼音类型
        /// </summary>
        public bool IsHeader { get; set; }
        
        /// <summary>
        /// 数据类型
        /// </summary>
        public T Data { get; set; }
    }

    /// <summary>
    /// 任务中心显示参数
    /// </summary>
    public class ShowTaskCenterEventArgs
    {
        /// <summary>
        /// 推荐软件界面显示任务中心
        /// </summary>
        public bool IsAppStoreShow { get; set; }
    }

    /// <summary>
    /// 窗口状态改变参数
    /// </summary>
    public class WindowStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Starts as true, so a new instance reports true until the setter is called.
        /// </summary>
        private bool _isReadingPageChange = true;

        /// <summary>
        /// 窗口状态改变
        /// </summary>
        public System.Windows.WindowState WindowState { get; set; }

        /// <summary>
        /// 是否为阅读大小页面更改
        /// </summary>
        public bool IsReadingPageChange
        {
            get { return _isReadingPageChange; }
            set { _isReadingPageChange = value; }
        }
    }
    /// <summary>
    /// 关闭应用程序参数
    /// </summary>
    public class CloseApplicationEventArgs
    {
    }
}
