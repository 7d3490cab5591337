/*
 * Backs a dialog that lists in-progress and completed download tasks and lets the user select,
 * pause, resume, restart and delete them. On navigation it reads both lists from the download
 * service. If the content region's active view is the app store view, it publishes an event to
 * hide that view and remembers to show it again when the dialog closes. After loading,
 * TaskCenterEvent messages are handled on the UI dispatcher to update, insert or remove items and
 * refresh the counts. The select-all flags and the delete and start-all button flags are
 * recomputed after each load, selection change or delete, while restart, pause and start-all
 * service calls run on thread-pool tasks that log their exceptions.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IService;
using QualaRix.IService.DefineEvents;
using QualaRix.IService.TaskCenter;
using QualaRix.Infrastructure;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using TaskStatus = QualaRix.Common.TaskStatus;

namespace QualaRix.TaskCenter.ViewModels
{
    /// <summary>
    /// The dialog is closed in CloseWindow through RegionViewsManager.CloseDialogRegion, and the
    /// class's own state is held in the private fields below.
    /// </summary>
    public class TaskCenterViewModel : DialogRegionViewModel
    {
        #region Fields

        /// <summary>
        /// Read only in OnNavigatedTo, to find out which view is active in the content region.
        /// </summary>
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Shows the OK/cancel delete confirmations and the success or failure messages after
        /// deleting.
        /// </summary>
        private readonly IMessageBoxService _messageBoxService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Supplies both task lists, carries out restart, pause, resume and delete, and sets each
        /// task's button state through TaskButtonState.
        /// </summary>
        private readonly QualaRix.IService.TaskCenter.IAppDownloadService iAppDownloadService;
        /// <summary>
        /// Used only by ShowDownDirCommand to open the download folder.
        /// </summary>
        private readonly QualaRix.IService.TaskCenter.ITaskCenterService iTaskCenterService;

        /// <summary>
        /// Replaced as a whole by LoadDownloadTask and changed in place by ShowTasks, so bindings
        /// see both kinds of change.
        /// </summary>
        private ObservableCollection<DownloadTask> ocDownloadTasks;
        /// <summary>
        /// Replaced by LoadCompleteTask and changed in place by ShowTasks when an event has
        /// IsComplete set.
        /// </summary>
        private ObservableCollection<DownloadTask> ocCompleteTasks;
        /// <summary>
        /// Bound to the in-progress select-all checkbox, and UnCompleteAllCheck copies its current
        /// value onto each eligible item.
        /// </summary>
        private bool unCompleteAllCheckStatus;
        private bool completeAllCheckStatus;
        /// <summary>
        /// Set from the collection's Count on load, but from the event's downloadTaskCount in
        /// ShowTasks, so it can differ from the number of items actually held.
        /// </summary>
        private int unCompleteTaskCount;
        private int completeTaskCount;
        /// <summary>
        /// Every code path that sets this flag sets allStartCommandBtnEnable to the same value, so
        /// the delete and start-all buttons are enabled together.
        /// </summary>
        private bool unCompleteDelBtnEnable = false;
        private bool completeDelBtnEnable = false;
        private bool allStartCommandBtnEnable = false;
        /// <summary>
        /// True only while this dialog has hidden the app store view; CloseWindow uses it to decide
        /// whether to publish the event that shows it again.
        /// </summary>
        private bool hideAppStoreFlag = false;

        /// <summary>
        /// Created once in the constructor and exposed through read-only properties, so bound
        /// controls keep the same command instances.
        /// </summary>
        private readonly DelegateCommand closeWindowCommand;
        private readonly DelegateCommand getUnCompleteCommand;
        private readonly DelegateCommand getCompleteCommand;
        private readonly DelegateCommand allStartCommand;
        private readonly DelegateCommand unCompleteAllCheckCommand;
        private readonly DelegateCommand completeAllCheckCommand;
        private readonly DelegateCommand unCompleteMulDeleteCommand;
        private readonly DelegateCommand completeMulDeleteCommand;
        /// <summary>
        /// The generic commands receive the DownloadTask of the row that invoked them.
        /// </summary>
        private DelegateCommand<DownloadTask> reStartCommnd;
        private DelegateCommand<DownloadTask> pauseDownloadCommnd;
        private DelegateCommand<DownloadTask> resumeDownloadCommnd;
        private DelegateCommand<DownloadTask> deleteDownloadCommnd;
        private DelegateCommand<DownloadTask> completeItemCheckCommand;
        private DelegateCommand<DownloadTask> unCompleteItemCheckCommand;
        #endregion
        #region Override Methods

        /// <summary>
        /// Runs on each navigation to the dialog: it hides the app store if needed, then reloads
        /// both lists from the service. Any exception is logged, and the lists keep whatever they
        /// held before.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            try
            {
                // The cast requires the navigation URI to be a NavigationUri; any other type
                // throws InvalidCastException, which the catch below logs.
                NavigationUri uri = (NavigationUri)navigationContext.Uri;
                if (uri.ContainsParameter(ParameterKey.PARA_KEY_LIST_FILE.ToString()))
                {
                    var list = uri.GetParamater<string, List<string>>(ParameterKey.PARA_KEY_LIST_FILE);
                }

                // For a view type that does not override ToString, this string is the view's full
                // type name, which is compared with the app store view's name.
                string activeView = _regionManager.Regions[RegionNames.ContentRegion].ActiveViews.FirstOrDefault().ToString();
                if (activeView.CompareTo("QualaRix.TaskCenter.Views.AppStoreView") == 0)
                {
                    ShowTaskCenterEventArgs args = new ShowTaskCenterEventArgs();
                    args.IsAppStoreShow = false;
                    IEventAggregator _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                    // Publishing IsAppStoreShow = false asks subscribers to hide the app store
                    // while the task center is open; the flag makes CloseWindow show it again.
                    _eventAggregator.GetEvent<ShowTaskCenterEvent>().Publish(args);
                    hideAppStoreFlag = true;
                }
                else 
                {
                    // Cleared here so that closing the dialog does not show an app store that this
                    // dialog never hid.
                    hideAppStoreFlag = false;
                }
                
                // Both loads replace the collections with fresh ones from the service, so items
                // added earlier by events are replaced by the service's current lists.
                this.LoadDownloadTask();
                this.LoadCompleteTask();
            }
            catch (Exception ex)
            {
                // Logs the exception type and message together with the exception itself.
                LoggingHelper.Error(String.Format("Exception Type:{0}\nException Message:{1}", ex.GetType().ToString(), ex.Message), ex, true);
            }
        }

        #endregion

        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        public TaskCenterViewModel(IEventAggregator eventAggregator,
                                    IRegionManager regionManager,
                                    QualaRix.IService.TaskCenter.IAppDownloadService AppDownloadService,
                                    QualaRix.IService.TaskCenter.ITaskCenterService TaskCenterService,
                                    IMessageBoxService messageBoxService)
        {
            // Stores the injected services. The remaining fields are set up by the command
            // creation below.
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this.iAppDownloadService = AppDownloadService;
            this.iTaskCenterService = TaskCenterService;
            this._messageBoxService = messageBoxService;

            // The parameterless commands act on the checked items of a whole list, while the
            // generic commands further down act on a single row.
            this.allStartCommand = new DelegateCommand(new Action(this.AllStart));
            this.unCompleteAllCheckCommand = new DelegateCommand(new Action(this.UnCompleteAllCheck));
            this.completeAllCheckCommand = new DelegateCommand(new Action(this.CompleteAllCheck));
            this.unCompleteMulDeleteCommand = new DelegateCommand(new Action(this.UnCompleteMulDelete));
            this.completeMulDeleteCommand = new DelegateCommand(new Action(this.CompleteMulDelete));
            this.getUnCompleteCommand = new DelegateCommand(LoadDownloadTask);
            this.getCompleteCommand = new DelegateCommand(LoadCompleteTask);
            this.closeWindowCommand = new DelegateCommand(CloseWindow);
            // Each row command receives the DownloadTask of its row.
            this.reStartCommnd = new DelegateCommand<DownloadTask>(RestartTask);
            this.deleteDownloadCommnd = new DelegateCommand<DownloadTask>(DeleteDownload);
            this.pauseDownloadCommnd = new DelegateCommand<DownloadTask>(PauseDownload);
            this.completeItemCheckCommand = new DelegateCommand<DownloadTask>(this.CmpCheckClick);
            this.unCompleteItemCheckCommand = new DelegateCommand<DownloadTask>(this.UnCmpCheckClick);
            this.resumeDownloadCommnd = new DelegateCommand<DownloadTask>(ResumeDownload);

            //订阅任务实体刷新任务列表事件
            IEventAggregator _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            // Prism runs the handler on the publishing thread by default, which is why ShowTasks
            // moves its work onto the UI dispatcher.
            _eventAggregator.GetEvent<TaskCenterEvent>().Subscribe(ShowTasks);
        }

        #endregion
        #region  属性
        /// <summary>
        /// 正在下载任务实体集合
        /// </summary>
        public ObservableCollection<DownloadTask> OcDownloadTasks
        {
            get
            {
                return this.ocDownloadTasks;
            }

            set
            {
                // Assigning a new collection raises the change, so list controls rebind to the new
                // instance instead of watching the old one.
                this.ocDownloadTasks = value;
                RaisePropertyChanged(() => this.OcDownloadTasks);
            }
        }
        /// <summary>
        /// 已完成任务实体集合
        /// </summary>
        public ObservableCollection<DownloadTask> OcCompleteTasks
        {
            get
            {
                return this.ocCompleteTasks;
            }

            set
            {
                this.ocCompleteTasks = value;
                RaisePropertyChanged(() => this.OcCompleteTasks);
            }
        }
        /// <summary>
        /// 正在下载全选状态
        /// </summary>
        public bool UnCompleteAllCheckStatus
        {
            get
            {
                return this.unCompleteAllCheckStatus;
            }

            set
            {
                // Written by the checkbox binding and by code; raising the change keeps the
                // checkbox in step when code ticks or clears it.
                this.unCompleteAllCheckStatus = value;
                RaisePropertyChanged(() => this.UnCompleteAllCheckStatus);
            }
        }
        /// <summary>
        /// 已完成全选状态
        /// </summary>
        public bool CompleteAllCheckStatus
        {
            get
            {
                return this.completeAllCheckStatus;
            }

            set
            {
                this.completeAllCheckStatus = value;
                RaisePropertyChanged(() => this.CompleteAllCheckStatus);
            }
        }
        /// <summary>
        /// 正在下载任务计数
        /// </summary>
        public int UnCompleteTaskCount
        {
            get
            {
                return this.unCompleteTaskCount;
            }

            set
            {
                // Raising the change refreshes the in-progress count shown in the dialog, whether
                // it came from the list on load or from an event.
                this.unCompleteTaskCount = value;
                RaisePropertyChanged(() => this.UnCompleteTaskCount);
            }
        }
        /// <summary>
        /// 已完成任务计数
        /// </summary>
        public int CompleteTaskCount
        {
            get
            {
                return this.completeTaskCount;
            }

            set
            {
                this.completeTaskCount = value;
                RaisePropertyChanged(() => this.CompleteTaskCount);
            }
        }
        /// <summary>
        /// 正在下载删除按钮可用
        /// </summary>
        public bool UnCompleteDelBtnEnable
        {
            get
            {
                return this.unCompleteDelBtnEnable;
            }

            set
            {
                // Enabled when at least one in-progress item is checked after a selection change.
                // LoadDownloadTask enables it only when every item is checked.
                this.unCompleteDelBtnEnable = value;
                RaisePropertyChanged(() => this.UnCompleteDelBtnEnable);
            }
        }
        /// <summary>
        /// 已完成删除按钮可用
        /// </summary>
        public bool CompleteDelBtnEnable
        {
            get
            {
                return this.completeDelBtnEnable;
            }

            set
            {
                // Follows whether any completed item is checked, except that LoadCompleteTask only
                // ever sets it to true.
                this.completeDelBtnEnable = value;
                RaisePropertyChanged(() => this.CompleteDelBtnEnable);
            }
        }
        /// <summary>
        /// 全部开始按钮可用
        /// </summary>
        public bool AllStartCommandBtnEnable
        {
            get
            {
                return this.allStartCommandBtnEnable;
            }

            set
            {
                // Always set together with UnCompleteDelBtnEnable, so start-all and delete become
                // available at the same moments.
                this.allStartCommandBtnEnable = value;
                RaisePropertyChanged(() => this.AllStartCommandBtnEnable);
            }
        }
        /// <summary>
        /// 隐藏应用商店界面标记
        /// </summary>
        public bool HideAppStoreFlag
        {
            get
            {
                return this.hideAppStoreFlag;
            }
            set
            {
                // CloseWindow and OnNavigatedTo write the backing field directly, so those changes
                // raise no notification.
                this.hideAppStoreFlag = value;
                RaisePropertyChanged(() => this.HideAppStoreFlag);
            }
        }
        #endregion

        #region  命令
        /// <summary>
        /// 关闭窗体
        /// </summary>
        public DelegateCommand CloseWindowCommand
        {
            get
            {
                return this.closeWindowCommand;
            }
        }
        /// <summary>
        /// 获取正在下载任务
        /// </summary>
        public DelegateCommand GetUnCompleteCommand
        {
            get
            {
                return this.getUnCompleteCommand;
            }
        }
        /// <summary>
        /// 获取已完成任务
        /// </summary>
        public DelegateCommand GetCompleteCommand
        {
            get
            {
                return this.getCompleteCommand;
            }
        }
        /// <summary>
        /// 全部开始
        /// </summary>
        public DelegateCommand AllStartCommand
        {
            get
            {
                return this.allStartCommand;
            }
        }
        /// <summary>
        ///  正在下载全选
        /// </summary>
        public DelegateCommand UnCompleteAllCheckCommand
        {
            get
            {
                return this.unCompleteAllCheckCommand;
            }
        }
        /// <summary>
        ///  已完成全选
        /// </summary>
        public DelegateCommand CompleteAllCheckCommand
        {
            get
            {
                return this.completeAllCheckCommand;
            }
        }
        /// <summary>
        ///正在下载批量删除
        /// </summary>
        public DelegateCommand UnCompleteMulDeleteCommand
        {
            get
            {
                return this.unCompleteMulDeleteCommand;
            }
        }
        /// <summary>
        /// 已完成批量删除
        /// </summary>
        public DelegateCommand CompleteMulDeleteCommand
        {
            get
            {
                return this.completeMulDeleteCommand;
            }
        }

        /// <summary>
        /// 打开任务下载路径
        /// </summary>
        public DelegateCommand ShowDownDirCommand
        {
            get
            {
                // Returns a new command on each read of the property, and runs the folder call
                // synchronously on the invoking thread.
                return new DelegateCommand(() =>
                {
                    this.iTaskCenterService.ShowDownLoadDir();
                });
            }
        }


        /// <summary>
        /// ReStart
        /// </summary>
        public DelegateCommand<DownloadTask> ReStartCommnd
        {
            get
            {
                return this.reStartCommnd;
            }
        }

        /// <summary>
        /// PauseDownload
        /// </summary>
        public DelegateCommand<DownloadTask> PauseDownloadCommnd
        {
            get
            {
                return this.pauseDownloadCommnd;
            }
        }

        /// <summary>
        /// ResumeDownload
        /// </summary>
        public DelegateCommand<DownloadTask> ResumeDownloadCommnd
        {
            get
            {
                return this.resumeDownloadCommnd;
            }
        }

        /// <summary>
        /// DeleteDownload
        /// </summary>
        public DelegateCommand<DownloadTask> DeleteDownloadCommnd
        {
            get
            {
                return this.deleteDownloadCommnd;
            }
        }
        /// <summary>
        /// 已完成任务单项选择命令
        /// </summary>
        public DelegateCommand<DownloadTask> CompleteItemCheckCommand
        {
            get
            {
                return this.completeItemCheckCommand;
            }
        }
        /// <summary>
        /// 正在下载任务单项选择命令
        /// </summary>
        public DelegateCommand<DownloadTask> UnCompleteItemCheckCommand
        {
            get
            {
                return this.unCompleteItemCheckCommand;
            }
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// 加载正在下载任务
        /// </summary>
        private void LoadDownloadTask()
        {
            // A null result from the service is replaced by an empty collection, so the Count, the
            // loop and the LINQ below never see null.
            this.OcDownloadTasks = this.iAppDownloadService.GetDownloadTasks();
            if (this.OcDownloadTasks == null)
            {
                this.OcDownloadTasks = new ObservableCollection<DownloadTask>();
            }
            this.UnCompleteTaskCount = this.OcDownloadTasks.Count;
            foreach (DownloadTask item in this.OcDownloadTasks)
            {
                // Each item gets its display status from the enum's description, and its buttons
                // are set by the service according to that status.
                item.TaskStatusName = EnumService.GetDescription(item.CurrentStatus);
                this.iAppDownloadService.TaskButtonState(item);
            }

            // The select-all box and both buttons are on only when every item is checked. For
            // example, 3 of 3 checked turns them on, but 2 of 3 turns them off even though some
            // items are checked. Without the non-empty test, an empty list would give 0 == 0 and
            // tick select-all.
            if (this.OcDownloadTasks.ToList().Where(ele => ele.IsChecked).ToList().Count == this.OcDownloadTasks.ToList().Count && this.OcDownloadTasks.ToList().Count != 0)
            {
                this.UnCompleteAllCheckStatus = true;
                this.UnCompleteDelBtnEnable = true;
                this.AllStartCommandBtnEnable = true;
            }
            else
            {
                this.UnCompleteAllCheckStatus = false;
                this.UnCompleteDelBtnEnable = false;
                this.AllStartCommandBtnEnable = false;
            }

        }
        /// <summary>
        /// 加载已完成任务
        /// </summary>
        private void LoadCompleteTask()
        {
            // Unlike the in-progress load, this sets no status names or button states on the
            // items.
            this.OcCompleteTasks = this.iAppDownloadService.GetCompleteTasks();
            if (this.OcCompleteTasks == null)
            {
                this.OcCompleteTasks = new ObservableCollection<DownloadTask>();
            }
            this.CompleteTaskCount = this.OcCompleteTasks.Count;
            // Both flags are set only when every completed item is checked and the list is not
            // empty; otherwise they keep their previous values.
            if (this.OcCompleteTasks.ToList().Where(ele => ele.IsChecked).ToList().Count == this.OcCompleteTasks.ToList().Count && this.OcCompleteTasks.ToList().Count != 0)
            {
                this.CompleteAllCheckStatus = true;
                this.CompleteDelBtnEnable = true;
            }
        }
       
        /// <summary>
        /// 重新开始任务
        /// </summary>
        /// <param name="obj"></param>
        private void RestartTask(DownloadTask obj)
        {
            // The restart runs on a thread-pool task so the UI is not blocked, and failures are
            // only logged, not shown to the user.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    this.iAppDownloadService.RestartDownloadTask(obj);
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("重新开始任务失败", ex, true);
                }

            });
        }
        /// <summary>
        /// 删除指定任务
        /// </summary>
        /// <param name="obj"></param>
        private void DeleteDownload(DownloadTask obj)
        {
            // The delete runs only inside the confirmation callback and only when the user presses
            // OK. The user always gets a success or failure message, including when the service
            // throws.
            this._messageBoxService.ShowDialog("确定要删除吗？", "警告", dialogResult =>
            {
                if (dialogResult == DialogResult.OK)
                {
                    try
                    {
                        if (this.iAppDownloadService.DeleteDownloadTask(obj))
                        {
                            _messageBoxService.Show("删除成功", true);
                        }
                        else
                        {
                            _messageBoxService.Show("删除失败", true);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingHelper.Error("删除失败", ex, true);
                        _messageBoxService.Show("删除失败", true);
                    }

                    // The deleted task is left out by Id because this method does not remove it
                    // from OcDownloadTasks. For example, with 4 tasks where the deleted one is
                    // unchecked and the other 3 are checked, 3 == 3 and 3 != 0, so select-all and
                    // the buttons turn on.
                    if (this.OcDownloadTasks.Where(ele => ele.IsChecked && ele.Id != obj.Id).ToList().Count == this.OcDownloadTasks.Where(ele => ele.Id != obj.Id).ToList().Count
                        && this.OcDownloadTasks.Where(ele => ele.Id != obj.Id).ToList().Count != 0)
                    {
                        this.UnCompleteAllCheckStatus = true;
                        this.UnCompleteDelBtnEnable = true;
                        this.AllStartCommandBtnEnable = true;
                    }
                    else
                    {
                        this.UnCompleteAllCheckStatus = false;
                        this.UnCompleteDelBtnEnable = false;
                        this.AllStartCommandBtnEnable = false;
                    }
                }
            });

        }
        /// <summary>
        /// 暂停任务
        /// </summary>
        /// <param name="obj"></param>
        private void PauseDownload(DownloadTask obj)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {

                    // The pause request goes out only when the task is in the Download status; for
                    // any other status nothing happens.
                    if (obj.CurrentStatus == TaskStatus.Download)
                    {

                        iAppDownloadService.PauseDownloadTask(obj);
                    }
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("暂停失败", ex, true);
                }

            });
        }
        /// <summary>
        /// 继续下载
        /// </summary>
        /// <param name="obj"></param>
        private void ResumeDownload(DownloadTask obj)
        {
            // The thread-pool task only queues the work onto the UI dispatcher at Background
            // priority, so the resume call itself runs on the UI thread.
            Task.Factory.StartNew(() =>
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                {
                    try
                    {

                        // Only a Pausing, Waiting or LinkBroken task is resumed; for other
                        // statuses nothing happens.
                        if (obj.CurrentStatus == TaskStatus.Pausing || 
                            obj.CurrentStatus == TaskStatus.Waiting || 
                            obj.CurrentStatus == TaskStatus.LinkBroken)
                        {
                            iAppDownloadService.ResumeDownloadTask(obj);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingHelper.Error("继续失败", ex, true);
                    }
                }));
            });
        }
        /// <summary>
        /// 任务列表更新
        /// </summary>
        /// <param name="obj"></param>
        private void ShowTasks(TaskCenterEventArgs obj)
        {
            // Queued onto the UI dispatcher because this handler can be called from any publishing
            // thread, and the bound collections must be changed on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
            {
                try
                {
                    DownloadTask exitTask;
                  //正在下载任务，已完成列表
                    ObservableCollection<DownloadTask> downloadTaskList;
                    //判断是正在下载列表操作，还是已完成列表操作
                    if (obj.IsComplete)
                    {
                        downloadTaskList = OcCompleteTasks;
                    }
                    else
                    {
                        downloadTaskList = OcDownloadTasks;
                    }
                    // If the chosen list has not been loaded yet, the event is dropped and no
                    // counts are updated.
                    if (downloadTaskList == null)
                    {
                        return;
                    }
                    switch (obj.WorkType)
                    {
                        // Copies the progress fields onto the existing item found by Id, so the
                        // bound row updates without being replaced; an Id that is not in the list
                        // is ignored.
                        case TaskCenterWorkType.Update:                //更新列表
                            if (downloadTaskList != null)
                            {
                                exitTask = downloadTaskList.Where(e => e.Id == obj.downloadTask.Id).FirstOrDefault();
                                if (exitTask != null)
                                {
                                    exitTask.DownloadSize = obj.downloadTask.DownloadSize;
                                    exitTask.CurrentStatus = obj.downloadTask.CurrentStatus;
                                    exitTask.TaskStatusName = EnumService.GetDescription(exitTask.CurrentStatus);
                                    exitTask.DownloadPercent = obj.downloadTask.DownloadPercent;
                                    exitTask.AppDownloadSpeed = obj.downloadTask.AppDownloadSpeed;
                                    this.iAppDownloadService.TaskButtonState(exitTask);
                                }
                              
                            }
                            break;
                        // Inserts the new task at the top only if no item has the same Id, so a
                        // repeated Add event does not create duplicate rows.
                        case TaskCenterWorkType.Add:         //新增下载
                            exitTask = downloadTaskList.Where(e => e.Id == obj.downloadTask.Id).FirstOrDefault();
                            if (exitTask == null)
                            {
                                obj.downloadTask.TaskStatusName = EnumService.GetDescription(obj.downloadTask.CurrentStatus);
                                downloadTaskList.Insert(0, obj.downloadTask);
                                this.iAppDownloadService.TaskButtonState(obj.downloadTask);
                            }
                            break;
                        // For the in-progress list this can only tick select-all, when every
                        // remaining item is checked; it never clears it or changes the button
                        // flags.
                        case TaskCenterWorkType.ScrollUp:       //上翻
                            if (downloadTaskList != null)
                            {
                                if (obj.IsComplete == false && this.ocDownloadTasks.ToList().Count > 0)
                                {
                                    if (this.ocDownloadTasks.ToList().Where(ele => ele.IsChecked).ToList().Count == this.ocDownloadTasks.ToList().Count)
                                    {
                                        this.UnCompleteAllCheckStatus = true;
                                    }
                                }
                            }
                            break;
                        // Removes the item with the matching Id if there is one, then rechecks
                        // whether all remaining in-progress items are checked. For example,
                        // removing the only unchecked item of 3 leaves 2 of 2 checked and ticks
                        // select-all.
                        case TaskCenterWorkType.ScrollDown:     //下翻
                            if (downloadTaskList != null)
                            {
                                exitTask = downloadTaskList.Where(e => e.Id == obj.downloadTask.Id).FirstOrDefault();
                                if (exitTask != null)
                                {
                                    downloadTaskList.Remove(exitTask);
                                }

                                if (obj.IsComplete == false && this.ocDownloadTasks.ToList().Count > 0)
                                {
                                    if (this.ocDownloadTasks.ToList().Where(ele => ele.IsChecked).ToList().Count == this.ocDownloadTasks.ToList().Count)
                                    {
                                        this.UnCompleteAllCheckStatus = true;
                                    }
                                }

                            }
                            break;
                    }
                    //刷新任务数
                    if (obj.WorkType == TaskCenterWorkType.ScrollUp || obj.WorkType == TaskCenterWorkType.ScrollDown || obj.WorkType == TaskCenterWorkType.Add)
                    {
                        if (obj.IsComplete)
                        {
                            this.CompleteTaskCount = obj.completeTaskCount;
                        }
                        else
                        {
                            this.UnCompleteTaskCount = obj.downloadTaskCount;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while applying an event is logged, and the change is lost until
                    // the next full load.
                    LoggingHelper.Error("任务更新失败", ex, true);
                }
            }));
        }
        /// <summary>
        /// 正在进行全选
        /// </summary>
        private void UnCompleteAllCheck()
        {
            // Applies the select-all value to every item except those in Completed or Unknow
            // status, which keep their own IsChecked.
            try
            {
                foreach (DownloadTask item in this.OcDownloadTasks)
                {
                    if (item.CurrentStatus != TaskStatus.Completed && item.CurrentStatus != TaskStatus.Unknow)
                    {
                        item.IsChecked = this.unCompleteAllCheckStatus;
                    }
                }

                // The buttons follow whether any item is checked, including items skipped above.
                // For example, clearing select-all while one Completed item stays checked leaves
                // both buttons enabled.
                if (this.OcDownloadTasks.ToList().Where(ele => ele.IsChecked).ToList().Count > 0)
                {
                    this.UnCompleteDelBtnEnable = true;
                    this.AllStartCommandBtnEnable = true;
                }
                else
                {
                    this.UnCompleteDelBtnEnable = false;
                    this.AllStartCommandBtnEnable = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("正在进行全选失败", ex, true);
            }
        }
        /// <summary>
        /// 已完成全选
        /// </summary>
        private void CompleteAllCheck()
        {
            try
            {
                // Unlike the in-progress select-all, this applies the value to every item with no
                // status filter.
                foreach (DownloadTask item in this.OcCompleteTasks)
                {
                    item.IsChecked = this.completeAllCheckStatus;
                }
                if (this.OcCompleteTasks.ToList().Where(ele => ele.IsChecked).ToList().Count > 0)
                {
                    this.CompleteDelBtnEnable = true;
                }
                else
                {
                    this.CompleteDelBtnEnable = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("已完成全选失败", ex, true);
            }
        }
        /// <summary>
        /// 正在进行批量删除
        /// </summary>
        private void UnCompleteMulDelete()
        {
            // With nothing checked, no confirmation is shown and the command does nothing.
            if (this.OcDownloadTasks.ToList().Where(ele => ele.IsChecked).ToList().Count > 0)
            {
                this._messageBoxService.ShowDialog("确定要删除吗？", "警告", dialogResult =>
                {
                    if (dialogResult == DialogResult.OK)
                    {
                        try
                        {
                            int isCheckedTotal = 0;
                            int delSuccessTotal = 0;

                            // Counting down from the last index keeps the lower indices valid if
                            // an item leaves OcDownloadTasks while the loop runs. Checked items in
                            // Completed or Unknow status are skipped and not counted.
                            for (int i = this.OcDownloadTasks.Count - 1; i >= 0; i--)
                            {
                                if (this.OcDownloadTasks[i].IsChecked && this.OcDownloadTasks[i].CurrentStatus != TaskStatus.Unknow && this.OcDownloadTasks[i].CurrentStatus != TaskStatus.Completed)
                                {
                                    isCheckedTotal += 1;
                                    if (iAppDownloadService.DeleteDownloadTask(this.OcDownloadTasks[i]))
                                    {
                                        delSuccessTotal += 1;
                                    }
                                }
                            }
                            // It is a success only when every eligible delete returned true. For
                            // example, 3 eligible with 2 succeeding shows the failure message and
                            // leaves the selection flags as they were. With no eligible items, no
                            // message is shown.
                            if (isCheckedTotal > 0)
                            {
                                if (isCheckedTotal == delSuccessTotal)
                                {
                                    this.UnCompleteAllCheckStatus = false;
                                    this.UnCompleteDelBtnEnable = false;
                                    this.AllStartCommandBtnEnable = false;
                                    this._messageBoxService.Show("删除成功", true);
                                }
                                else
                                {
                                    this._messageBoxService.Show("删除失败", true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggingHelper.Error("正在进行批量删除失败", ex, true);
                            this._messageBoxService.Show("删除失败", true);
                        }
                    }
                });
            }

        }
        /// <summary>
        /// 已完成批量删除
        /// </summary>
        private void CompleteMulDelete()
        {
            // The confirmation appears even when nothing is checked; in that case the counts stay
            // at zero and no message follows.
            this._messageBoxService.ShowDialog("确定要删除吗？", "警告", dialogResult =>
            {
                if (dialogResult == DialogResult.OK)
                {
                    try
                    {
                        int isCheckedTotal = 0;
                        int delSuccessTotal = 0;
                        for (int i = this.OcCompleteTasks.Count - 1; i >= 0; i--)
                        {
                            // Every checked completed item is sent to DeleteCompleteTask, whatever
                            // its status, and the items are not removed from the collection here.
                            if (this.OcCompleteTasks[i].IsChecked)
                            {
                                isCheckedTotal += 1;
                                if (iAppDownloadService.DeleteCompleteTask(this.OcCompleteTasks[i]))
                                {
                                    delSuccessTotal += 1;
                                }
                            }
                        }
                        if (isCheckedTotal > 0)
                        {
                            // All deletes must succeed before the selection flags are reset and
                            // success is shown; any false return shows the failure message
                            // instead.
                            if (isCheckedTotal == delSuccessTotal)
                            {
                                this.CompleteAllCheckStatus = false;
                                this.CompleteDelBtnEnable = false;
                                this._messageBoxService.Show("删除成功", true);
                            }
                            else
                            {
                                this._messageBoxService.Show("删除失败", true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingHelper.Error("已完成批量删除失败", ex, true);
                        this._messageBoxService.Show("删除失败", true);
                    }
                }
            });
        }
        /// <summary>
        /// 正在下载任务单项选择处理
        /// </summary>
        /// <param name="obj"></param>
        private void UnCmpCheckClick(DownloadTask obj)
        {
            try
            {
                // Runs after the row's checkbox has already changed IsChecked, so the value read
                // here is the new state.
                if (obj.IsChecked == true)
                {
                    this.UnCompleteDelBtnEnable = true;
                    this.AllStartCommandBtnEnable = true;
                    // Select-all is ticked only when this check completes the set, for example the
                    // 3rd of 3 items.
                    if (this.OcDownloadTasks.ToList().Where(e => e.IsChecked).ToList().Count == this.OcDownloadTasks.ToList().Count)
                    {
                        this.UnCompleteAllCheckStatus = true;
                    }
                }
                else
                {
                    // When an item is unchecked, the buttons stay enabled while any other item is
                    // still checked. For example, unchecking 1 of 3 checked items leaves 2, so the
                    // buttons stay on and select-all is cleared below.
                    if (this.OcDownloadTasks.ToList().Where(e => e.IsChecked).ToList().Count > 0)
                    {
                        this.UnCompleteDelBtnEnable = true;
                        this.AllStartCommandBtnEnable = true;
                    }
                    else
                    {
                        this.UnCompleteDelBtnEnable = false;
                        this.AllStartCommandBtnEnable = false;
                    }

                    if (this.UnCompleteAllCheckStatus)
                    {
                        this.UnCompleteAllCheckStatus = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("正在进行单条选择失败", ex, true);
            }
        }
        /// <summary>
        /// 已完成任务单项选择处理
        /// </summary>
        /// <param name="obj"></param>
        private void CmpCheckClick(DownloadTask obj)
        {
            try
            {
                // Same rules as the in-progress single selection, but only the delete button and
                // the completed select-all box are affected.
                if (obj.IsChecked == true)
                {
                    this.CompleteDelBtnEnable = true;
                    if (this.OcCompleteTasks.ToList().Where(e => e.IsChecked).ToList().Count == this.OcCompleteTasks.ToList().Count)
                    {
                        this.CompleteAllCheckStatus = true;
                    }
                }
                else
                {
                    // After an uncheck, the delete button stays enabled while any completed item
                    // is still checked, and select-all is cleared below.
                    if (this.OcCompleteTasks.ToList().Where(e => e.IsChecked).ToList().Count > 0)
                    {
                        this.CompleteDelBtnEnable = true;
                    }
                    else
                    {
                        this.CompleteDelBtnEnable = false;
                    }

                    if (this.CompleteAllCheckStatus)
                    {
                        this.CompleteAllCheckStatus = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("已完成单条选择失败", ex, true);
            }
        }

          /// <summary>
        /// 关闭窗体
        /// </summary>
        private void CloseWindow()
        {
            try
            {
                // The dialog region is closed first. The app store is then shown again only if
                // this dialog hid it, and the flag is cleared so a later close does not publish
                // the event again.
                QualaRix.Infrastructure.RegionViewsManager.CloseDialogRegion();
                if (this.hideAppStoreFlag == true) 
                {
                    ShowTaskCenterEventArgs args = new ShowTaskCenterEventArgs();
                    args.IsAppStoreShow = true;
                    IEventAggregator _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                    _eventAggregator.GetEvent<ShowTaskCenterEvent>().Publish(args);
                    this.hideAppStoreFlag = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("关闭窗体失败", ex, true);
            }

        }
        /// <summary>
        /// 全部开始
        /// </summary>
        private void AllStart()
        {
            // Runs on a thread-pool task and calls RestartDownloadTask for every checked
            // in-progress item, whatever its status, going from the last index down. The first
            // exception stops any remaining restarts and is logged.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    for (int i = this.OcDownloadTasks.Count - 1; i >= 0; i--)
                    {
                        if (this.OcDownloadTasks[i].IsChecked)
                        {
                            iAppDownloadService.RestartDownloadTask(this.OcDownloadTasks[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("全部开始失败", ex, true);
                }
            });
        }
        #endregion
    }
}
