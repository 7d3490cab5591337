/*
 * Manages an app-management page that shows three bound lists of phone apps (installed, updatable
 * and system) and runs uninstall, update and move actions on single rows or on checked rows.
 * Loading goes through a shared AppContext cache: RefreshData nulls the cached lists, asks
 * IAppService for fresh lists, then polls AppContext from pool threads until data appears and
 * copies it into the bound collections on the UI thread. Each action marks the row's AppProcess,
 * calls the service off the UI thread, and later edits the lists, either directly or when
 * event-aggregator events report installs, downloads, task deletions or phone disconnects. After
 * nearly every change, BatchCanEnable and CheckBatchButton recompute the batch buttons and
 * select-all boxes for the tab chosen by SelectedIndex.
 */
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using QualaRix.Common;
using QualaRix.Infrastructure;
using QualaRix.IService;
using QualaRix.IService.App;
using QualaRix.IService.Base;
using QualaRix.IService.DefineEvents;
using QualaRix.IService.TaskCenter;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Model.Server;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WPF = System.Windows.Forms;

namespace QualaRix.Apps.ViewModels
{
    /// <summary>
    /// The bound lists and the AppContext cache can be separate collections or the same instance.
    /// After RefreshData, MyApps, SysApps and UpdateApps are the cached collections themselves.
    /// After GetMyAppList, MyApps is a separate collection that holds copied rows. Code that
    /// removes or clears rows therefore sometimes touches both lists at once.
    /// </summary>
    public class AppPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Dependencies come from the container, but the TaskCenterEvent subscription goes through
        /// an aggregator resolved from the service locator instead of the injected one. InitMethod
        /// runs last and must run before any loading path, because those paths call RunWorkerAsync
        /// on the workers it creates.
        /// </summary>
        public AppPageViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IAppService AppService,IMessageBoxService messageBoxService)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _messageBoxService = messageBoxService;
            iAppService = AppService;
            // Each command forwards to a private method. The generic commands get the bound
            // AppDetail row, or any object for SelectItem, as their parameter.
            this.addLocalApkFilesCommand = new DelegateCommand(AddLocalApkFiles);
            this.updateAppCommand = new DelegateCommand<AppDetail>(UpdateApp);
            this.unInstallAppCommand = new DelegateCommand<AppDetail>(UninstallApp);
            this.moveAppCommand = new DelegateCommand<AppDetail>(MoveApp);
            this._selectItemCommand = new DelegateCommand<object>(SelectItem);
            this.batchMoveCommand = new DelegateCommand(BatchMove);
            this.batchUninstallCommand = new DelegateCommand(BatchUninstall);
            this.batchUpdateAppCommand = new DelegateCommand(BatchUpdate);
            this.batchMoveToROMCommand = new DelegateCommand(BatchMoveToROM);
            this.batchMoveToSDCommand = new DelegateCommand(BatchMoveToSD);
            _selectAllCommand = new DelegateCommand(SelectAllData);
            refreshCommand = new DelegateCommand(RefreshData);
            // Prism subscriptions made without a thread option run on the publisher's thread. For
            // that reason the handlers below post their UI changes through the dispatcher or
            // through methods that do.
            _eventAggregator.GetEvent<AddLocalAppEvent>().Subscribe(LocalAppInstallComplete);
            _eventAggregator.GetEvent<AppDownloadCompleteEvent>().Subscribe(AppDownloadComplete);
            _eventAggregator.GetEvent<AppInstallCompleteEvent>().Subscribe(AppInstallComplete);
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<TaskCenterEvent>().Subscribe(TaskOperation);
            //手机连接状态改变
            _eventAggregator.GetEvent<PhoneConnectEvent>().Subscribe(MobileConnectStatusChanged);
            // Creates the two icon workers. RefreshData, GetMyAppList, GetSysAppList and
            // OnNavigatedTo all start them.
            InitMethod();
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        private void ClearData()
        {
            ServiceLocator.Current.GetInstance<AppContext>().MyAppList = null;
            MyApps = null;
            ServiceLocator.Current.GetInstance<AppContext>().SysAppList = null;
            SysApps = null;
            ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList = null;
            UpdateApps = null;
            UpdateAppsNum = String.Empty;
            MyAppNoDataVisibility = Visibility.Collapsed;
            SysAppNoDataVisibility = Visibility.Collapsed;
            UpdateAppNoDataVisibility = Visibility.Collapsed;
            isMyAppOK = false;
            isUpdateAppOK = false;
            isSysAppOK = false;
        }

        /// <summary>
        /// 初始化应用数据
        /// </summary>
        private void InitData()
        {
            // Clearing has to come first. Otherwise the polling loops in RefreshData could pick up
            // the previous round's lists before the new requests finish.
            ClearData();
            // Both variants of the list request go to the service. The results are read from
            // AppContext later, not from these calls.
            iAppService.GetAppList(false);
            iAppService.GetAppList(true);
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshData()
        {
            // The progress message shows only when the active view in the content region is the
            // app page, matched by type name. A refresh started by an install event while another
            // page is showing runs without a dialog. The Close calls below still run in that case.
            var content = _regionManager.Regions[RegionNames.ContentRegion].ActiveViews.FirstOrDefault();
            if(content!=null)
            {
                var name=content.GetType().Name;
                if (name == ViewNames.AppPage)
                {
                    ServiceLocator.Current.GetInstance<IProgressService>().Show("正在刷新数据，请稍等...");
                }
            }
            InitData();
            //获取已安装应用数据
            Task.Factory.StartNew(() =>
             {
                 while (ServiceLocator.Current.GetInstance<AppContext>().MyAppList == null)
                 {
                     Thread.Sleep(100);
                 }
                 // The bound list is assigned on the UI thread because the view binds to MyApps.
                 // Assigning the cached instance directly makes MyApps and AppContext.MyAppList
                 // the same collection.
                 Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                 {
                     MyApps = ServiceLocator.Current.GetInstance<AppContext>().MyAppList;
                     isMyAppOK = true;
                     if (MyApps == null||MyApps.Count==0)
                     {
                         MyAppNoDataVisibility = Visibility.Visible;
                     }
                     else
                     {
                         MyAppNoDataVisibility = Visibility.Collapsed;
                     }
                     if (isMyAppOK && isSysAppOK && isUpdateAppOK)
                     {
                         ServiceLocator.Current.GetInstance<IProgressService>().Close();
                     }
                     // RunWorkerAsync throws if the worker is still busy, so an icon load already
                     // in progress is left to finish instead of being restarted.
                     if (_backgroundWorkerForMyAppIcon.IsBusy)
                     {
                         return;
                     }
                     _backgroundWorkerForMyAppIcon.RunWorkerAsync();
                 }));
             });
            //获取可更新应用数据
            Task.Factory.StartNew(() =>
            {
                // This loader waits on the status flag rather than on null. ClearData nulls
                // CanUpdateAppList but never touches GetUpdateAppStatus.
                while (ServiceLocator.Current.GetInstance<AppContext>().GetUpdateAppStatus != AppContext.GetDataStatus.Success)
                {
                    Thread.Sleep(100);
                }
                Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    // Merges the cache into UpdateApps by packageName. If UpdateApps is null, as
                    // it is right after ClearData, the first row makes it the cached instance
                    // itself, so the later rows find themselves already present. If UpdateApps
                    // already holds A and B and the cache holds B and C, only C is appended, and
                    // the label becomes "(3)".
                    var appList = ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList;
                    if (appList != null)
                    {
                        foreach (var appDetail in appList)
                        {
                            if (UpdateApps == null)
                            {
                                UpdateApps = appList;
                                UpdateAppsNum = "(" + UpdateApps.Count.ToString() + ")";
                            }
                            else
                            {
                                var item = UpdateApps.FirstOrDefault(i => i.packageName == appDetail.packageName);
                                if (item == null)
                                {
                                    UpdateApps.Add(appDetail);
                                    UpdateAppsNum = "(" + UpdateApps.Count.ToString() + ")";
                                }
                            }
                        }
                        // The label is "(n)" for a non-empty list and empty otherwise. Only the
                        // tab header uses it.
                        if (UpdateApps == null || UpdateApps.Count == 0)
                        {
                            UpdateAppsNum = string.Empty;
                        }
                        else
                        {
                            UpdateAppsNum = "(" + UpdateApps.Count.ToString() + ")";
                        }
                    }
                    // The flag is set even when the cache list is null, so a missing updatable
                    // list does not keep the progress dialog open.
                    isUpdateAppOK = true;
                    if (UpdateApps == null || UpdateApps.Count == 0)
                    {
                        UpdateAppNoDataVisibility = Visibility.Visible;
                    }
                    else
                    {
                        UpdateAppNoDataVisibility = Visibility.Collapsed;
                    }
                    if (isMyAppOK && isSysAppOK && isUpdateAppOK)
                    {
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                    }
                }));
            });
            //获取系统应用数据
            Task.Factory.StartNew(() =>
             {
                 // Waits until the service has filled the system list, then publishes the cached
                 // instance as SysApps. Its OK flag takes part in the same three-way close of the
                 // progress dialog.
                 while (ServiceLocator.Current.GetInstance<AppContext>().SysAppList == null)
                 {
                     Thread.Sleep(100);
                 }
                 SysApps = ServiceLocator.Current.GetInstance<AppContext>().SysAppList;
                 isSysAppOK = true;
                if (SysApps == null || SysApps.Count == 0)
                {
                    SysAppNoDataVisibility = Visibility.Visible;
                }
                else
                {
                    SysAppNoDataVisibility = Visibility.Collapsed;
                }
                if (isMyAppOK && isSysAppOK && isUpdateAppOK)
                {
                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                }
                // The same busy guard as for the installed-app icon worker: a running icon load
                // for system apps is not restarted.
                if (_backgroundWorkerForSysAppIcon.IsBusy)
                 {
                   return;
                 }
                _backgroundWorkerForSysAppIcon.RunWorkerAsync();
             });
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void InitMethod()
        {
            #region 初始化已安装应用图标多线程后台操作
            // Only DoWork handlers are attached. The progress and cancellation settings have no
            // handlers or checks in this class.
            _backgroundWorkerForMyAppIcon = new BackgroundWorker();
            _backgroundWorkerForMyAppIcon.WorkerReportsProgress = true;
            _backgroundWorkerForMyAppIcon.WorkerSupportsCancellation = true;
            _backgroundWorkerForMyAppIcon.DoWork += BackgroundWorkerForMyAppIconDoWork;
            #endregion
            #region 初始化系统应用图标多线程后台操作
            _backgroundWorkerForSysAppIcon = new BackgroundWorker();
            _backgroundWorkerForSysAppIcon.WorkerReportsProgress = true;
            _backgroundWorkerForSysAppIcon.WorkerSupportsCancellation = true;
            _backgroundWorkerForSysAppIcon.DoWork += BackgroundWorkerForSysAppIconDoWork;
            #endregion
        }

        #region 全选方法

        /// <summary>
        /// 全选数据
        /// </summary>
        private void SelectAllData()
        {
            if (MyApps != null && SelectedIndex == 0)
            {
                foreach (var appDetail in MyApps)
                {
                    appDetail.IsChecked = CheckAllMyApp;
                }
            }
            else if (UpdateApps != null && SelectedIndex == 1)
            {
                foreach (var appDetail in UpdateApps)
                {
                    appDetail.IsChecked = CheckAllUpdateApp;
                }
            }
            else if (SysApps != null && SelectedIndex == 2)
            {
                foreach (var appDetail in SysApps)
                {
                    appDetail.IsChecked = CheckAllSysApp;
                }
            }
            // Row checks feed every batch-availability rule, so the buttons and the select-all box
            // are recomputed after each bulk change.
            BatchCanEnable();
            CheckBatchButton();
        }

        /// <summary>
        /// 选择数据
        /// </summary>
        /// <param name="obj"></param>
        private void SelectItem(object obj)
        {
            // Uses dynamic so any row object with a readable and writable bool IsChecked works. A
            // parameter without that property fails at runtime.
            dynamic item = obj;
            item.IsChecked = !item.IsChecked;
            BatchCanEnable();
            CheckBatchButton();
        }

        /// <summary>
        /// 按钮状态检查
        /// </summary>
        public void BatchCanEnable()
        {
            CanBatchUninstall();
            CanBatchUpdate();
            CanBatchMoveToROM();
            CanBatchMoveToSD();
        }

        /// <summary>
        /// Tab项改变
        /// </summary>
        public void SelectedIndexChanged()
        {
            if (MyApps != null && MyApps.Count > 0)
            {
                foreach (var app in MyApps)
                {
                    app.IsChecked = false;
                }
                CheckAllMyApp = false;
            }
            if (UpdateApps != null && UpdateApps.Count > 0)
            {
                foreach (var app in UpdateApps)
                {
                    app.IsChecked = false;
                }
                CheckAllUpdateApp = false;
                if (CallBack != null)
                {
                    CallBack(false);
                }
            }
            if (SysApps != null && SysApps.Count > 0)
            {
                foreach (var app in SysApps)
                {
                    app.IsChecked = false;
                }
                CheckAllSysApp = false;
                if (CallBack != null)
                {
                    CallBack(false);
                }
            }
        }

        /// <summary>
        /// 检查全选按钮是否选中
        /// </summary>
        private void CheckBatchButton()
        {
            // Each branch posts its check to the dispatcher at Background priority through a pool
            // task. The check therefore runs after row changes already queued at the same or
            // higher priority. Select-all is true only when no row is unchecked: three rows all
            // checked gives true, while one unchecked row or an empty list gives false.
            if (SelectedIndex == 0)
            {
                Task.Factory.StartNew(() =>
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        if (MyApps != null && MyApps.Count > 0)
                        {
                            var check = MyApps.Where(s => s.IsChecked == false).FirstOrDefault();
                            CheckAllMyApp = check == null ? true : false;
                        }
                        else
                        {
                            CheckAllMyApp = false;
                        }
                    }));
                });
            }
            else if (SelectedIndex == 1)
            {
                // For the updatable tab, an empty or null list forces select-all off. CallBack
                // receives the result in both branches.
                if (UpdateApps == null || UpdateApps.Count == 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                        {
                            CheckAllUpdateApp = false;
                            if (CallBack != null)
                            {
                                CallBack(CheckAllUpdateApp);
                            }
                        }));
                    });
                }
                if (UpdateApps != null && UpdateApps.Count > 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                        {
                            var check = UpdateApps.Where(s => s.IsChecked == false).FirstOrDefault();
                            CheckAllUpdateApp = check == null ? true : false;
                            if (CallBack != null)
                            {
                                CallBack(CheckAllUpdateApp);
                            }
                        }));
                    });
                }
            }
            else if (SelectedIndex == 2)
            {
                // For the system tab, an empty or null list leaves CheckAllSysApp unchanged,
                // unlike the other two tabs.
                if (SysApps != null && SysApps.Count > 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                        {
                            var check = SysApps.Where(s => s.IsChecked == false).FirstOrDefault();
                            CheckAllSysApp = check == null ? true : false;
                            if (CallBack != null)
                            {
                                CallBack(CheckAllSysApp);
                            }
                        }));
                    });
                }
            }
        }
        #endregion

        #region 普通安装本地应用
        /// <summary>
        /// 添加apk文件
        /// </summary>
        public void AddLocalApkFiles()
        {
            // Uses the WinForms file dialog with multi-select limited to .apk files. Any result
            // other than Cancel continues with the chosen names.
            var fileDialog = new WPF.OpenFileDialog();
            fileDialog.Title = "选择文件";
            fileDialog.Filter = "文件（.apk）|*.apk";
            fileDialog.FileName = string.Empty;
            fileDialog.FilterIndex = 1;
            fileDialog.Multiselect = true;
            fileDialog.RestoreDirectory = true;
            fileDialog.DefaultExt = "apk";           
            var result = fileDialog.ShowDialog();
            if(result == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            // Each file gets its own pool task that shows a toast and queues a setup task with
            // source LocalApp. The lists are not changed here. They refresh when
            // AppInstallComplete later sees a successful LocalApp install.
            var fileNames = fileDialog.FileNames.ToList<string>();
            foreach (var fileName in fileNames)
            {
                // The copy gives each task's closure its own file name.
                var name = fileName;
                Task.Factory.StartNew(() =>
                {
                    _messageBoxService.Show("正在安装本地应用！", true);
                    IService.TaskCenter.IAppDownloadService service = ServiceLocator.Current.GetInstance<IService.TaskCenter.IAppDownloadService>();
                    service.AddSetupTask(name, TaskSource.LocalApp);
                });
            }
        }
        #endregion

        #region 单个应用

        #region 卸载应用

        /// <summary>
        /// 卸载应用
        /// </summary>
        /// <param name="appDetail"></param>
        private void UninstallApp(AppDetail appDetail)
        {
            // System apps need an OK from a warning dialog before uninstalling. Cancel does
            // nothing. Other apps are uninstalled without asking.
            if (appDetail.isSystemApp)
            {
                _messageBoxService.ShowDialog("卸载系统应用可能会导致手机无法正常工作，确定要卸载吗？", "警告", dialogResult =>
                {
                    if (dialogResult == DialogResult.OK)
                    {
                        BaseUninstallApp(appDetail);
                    }
                }, DialogType.OKCancel);
            }
            else
            {
                BaseUninstallApp(appDetail);
            }
        }

        /// <summary>
        /// 基本卸载应用
        /// </summary>
        /// <param name="appDetail"></param>
        private void BaseUninstallApp(AppDetail appDetail)
        {
            // Runs on a pool thread and blocks on the uninstall task's Result. The UnInstalling
            // mark is only queued to the dispatcher, so it can show after the service call has
            // already started. On success the row is removed from every list that matches it. The
            // memory info is refreshed whatever the outcome.
            Task.Factory.StartNew(delegate()
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    appDetail.AppProcess = AppProcess.UnInstalling;
                    BatchCanEnable();
                    CheckBatchButton();
                }));
                var result = iAppService.UninstallApp(appDetail.packageName).Result;
                if (result.IsSuccess)
                {
                    // All three removals run because the same package can appear both in the
                    // installed or system list and in the updatable list.
                    RemoveMyApp(appDetail);
                    RemoveSysApp(appDetail);
                    RemoveUpdateApp(appDetail);
                    _messageBoxService.Show(appDetail.appName + "卸载成功！", true);
                }
                else
                {
                    _messageBoxService.Show(appDetail.appName + "卸载失败！", true);
                }
                //刷新内存信息
                ServiceLocator.Current.GetInstance<IGetPhoneInfoService>().GetPhoneMemoryInfo();
            });
        }

        /// <summary>
        /// 删除已安装列表中的应用
        /// </summary>
        /// <param name="appDetail"></param>
        private void RemoveMyApp(AppDetail appDetail)
        {
            // Rows are matched by appName, but the instance passed in is the one removed. Each
            // list is edited only on the UI thread.
            var item1 = MyApps.FirstOrDefault(i => i.appName == appDetail.appName);
            if (item1 != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    MyApps.Remove(appDetail);
                    appDetail.AppProcess = AppProcess.None;
                    BatchCanEnable();
                    CheckBatchButton();
                }));
            }
            // When MyApps and the cached list are the same instance, as after RefreshData, this
            // second removal targets the same collection. Remove then finds nothing and returns
            // false without error.
            var item2 = ServiceLocator.Current.GetInstance<AppContext>().MyAppList.FirstOrDefault(i => i.appName == appDetail.appName);
            if (item2 != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    ServiceLocator.Current.GetInstance<AppContext>().MyAppList.Remove(appDetail);
                    appDetail.AppProcess = AppProcess.None;
                    BatchCanEnable();
                    CheckBatchButton();
                }));
            }
        }

        /// <summary>
        /// 删除可更新应用列表中的应用
        /// </summary>
        /// <param name="appDetail"></param>
        private void RemoveUpdateApp(AppDetail appDetail)
        {
            // UpdateApps can be null after ClearData, so the lookup is guarded.
            var item1 = UpdateApps == null ? null : UpdateApps.FirstOrDefault(i => i.appName == appDetail.appName);
            if (item1 != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    UpdateApps.Remove(appDetail);
                    // The label is rewritten from the new count. Removing the last row leaves
                    // "(0)" rather than the empty string used elsewhere.
                    UpdateAppsNum = "(" + UpdateApps.Count.ToString() + ")";
                    appDetail.AppProcess = AppProcess.None;
                    BatchCanEnable();
                    CheckBatchButton();
                }));
            }
            // The cached updatable list can also be null and is checked before the search.
            if (ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList != null)
            {
                var item2 = ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList.FirstOrDefault(i=>i.appName==appDetail.appName);
                if (item2 != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList.Remove(appDetail);
                        appDetail.AppProcess = AppProcess.None;
                        BatchCanEnable();
                        CheckBatchButton();
                    }));
                }
            }
        }

        /// <summary>
        /// 删除系统应用列表中的应用
        /// </summary>
        /// <param name="appDetail"></param>
        private void RemoveSysApp(AppDetail appDetail)
        {
            // Mirrors RemoveMyApp for the system list and its cache. The match is by appName, and
            // the passed instance is removed.
            var item1 = SysApps.FirstOrDefault(i => i.appName == appDetail.appName);
            if (item1 != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    SysApps.Remove(appDetail);
                    appDetail.AppProcess = AppProcess.None;
                    BatchCanEnable();
                    CheckBatchButton();
                }));
            }
            var item2 = ServiceLocator.Current.GetInstance<AppContext>().SysAppList.FirstOrDefault(i => i.appName == appDetail.appName);
            if (item2 != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    ServiceLocator.Current.GetInstance<AppContext>().SysAppList.Remove(appDetail);
                    appDetail.AppProcess = AppProcess.None;
                    BatchCanEnable();
                    CheckBatchButton();
                }));
            }
        }

        #endregion

        #region 更新应用
        /// <summary>
        /// 更新应用
        /// </summary>
        /// <param name="appDetail"></param>
        private void UpdateApp(AppDetail appDetail)
        {
            // Marks the row Updating and starts the service update without reading any result. The
            // outcome arrives through events. An AppInstallCompleteEvent with source Upgrade goes
            // to UpdateAppUpdateInfo on success and to UpdateAppUpdateInfo1 on failure. Deleting
            // the unfinished upgrade task in the task center also reaches UpdateAppUpdateInfo1.
            Task.Factory.StartNew(delegate()
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    appDetail.AppProcess = AppProcess.Updating;
                    BatchCanEnable();
                    CheckBatchButton();
                }));
                iAppService.UpdateApp(appDetail);  
            });
        }

        /// <summary>
        /// 更新应用升级信息
        /// </summary>
        /// <param name="str"></param>
        private void UpdateAppUpdateInfo(string str)
        {
            // Finishes a successful upgrade, keyed by package name. The app leaves both the bound
            // and the cached updatable lists. Its rows in the installed and system lists return to
            // None, and their download path is cleared so batch update, which needs a non-empty
            // path, no longer selects them.
            Task.Factory.StartNew(delegate()
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate()
                {
                    //在可更新列表中寻找该应用
                    if (UpdateApps != null)
                    {
                        AppDetail itemToRemove = UpdateApps.FirstOrDefault(i => i.packageName == str);
                        if (itemToRemove != null)
                        {
                            //更新应用升级 将其从可更新列表中删除
                            UpdateApps.Remove(itemToRemove);
                            UpdateAppsNum = "(" + UpdateApps.Count.ToString() + ")";
                        }
                    }
                    //在可更新应用缓存列表中寻找该应用
                    var canUpdateAppList = ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList;
                    var appDetail1 = canUpdateAppList == null ? null : canUpdateAppList.FirstOrDefault(i => i.packageName == str);
                    if (appDetail1 != null)
                    {
                        appDetail1.AppProcess = AppProcess.None;
                        //将其从可更新应用状态列表中删除
                        ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList.Remove(appDetail1);
                    }
                    //已安装列表更新操作完成
                    var appDetail2 = MyApps.FirstOrDefault(i => i.packageName == str);
                    if (appDetail2 != null)
                    {
                        appDetail2.AppProcess = AppProcess.None;
                        appDetail2.apkDownloadPath = string.Empty;
                        // Only installed-list rows get their displayed current version set to the
                        // newly installed versionName.
                        appDetail2.currentVersionName = appDetail2.versionName;
                    }
                    //系统应用更新操作完成
                    var appDetail3 = SysApps.FirstOrDefault(i => i.packageName == str);
                    if (appDetail3 != null)
                    {
                        appDetail3.AppProcess = AppProcess.None;
                        appDetail3.apkDownloadPath = string.Empty;
                    }
                    BatchCanEnable();
                    CheckBatchButton();
                }));
            });
        }

        /// <summary>
        /// 更新应用升级信息1
        /// </summary>
        /// <param name="str"></param>
        private void UpdateAppUpdateInfo1(string str)
        {
            // Used after a failed or cancelled upgrade. It only returns the package's rows in all
            // four lists to None. The download path and the updatable-list entry stay, so the app
            // can be updated again later.
            Task.Factory.StartNew(delegate()
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate()
                {
                    var appDetail1 = UpdateApps.FirstOrDefault(i => i.packageName == str);
                    if (appDetail1 != null)
                    {
                        appDetail1.AppProcess = AppProcess.None;
                    }
                    var appDetail2 = ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList.FirstOrDefault(i => i.packageName == str);
                    if (appDetail2 != null)
                    {
                        appDetail2.AppProcess = AppProcess.None;
                    }
                    //已安装列表更新操作完成
                    var appDetail3 = MyApps.FirstOrDefault(i => i.packageName == str);
                    if (appDetail3 != null)
                    {
                        appDetail3.AppProcess = AppProcess.None;
                    }
                    //系统应用更新操作完成
                    var appDetail4 = SysApps.FirstOrDefault(i => i.packageName == str);
                    if (appDetail4 != null)
                    {
                        appDetail4.AppProcess = AppProcess.None;
                    }
                    BatchCanEnable();
                    CheckBatchButton();
                }));
            });
        }

        #endregion

        #region 搬家应用

        /// <summary>
        /// 应用搬家 
        /// </summary>
        /// <param name="appDetail"></param>
        private void MoveApp(AppDetail appDetail)
        {
            // Moves one app to the other storage. The service call gets only the row, so the
            // direction follows from where the app is now. Success is detected by the returned
            // string containing "Success". On success the row's isInInternal flag is flipped
            // through UpdateAppInstallLocation. The memory info is refreshed either way.
            Task.Factory.StartNew(delegate()
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    appDetail.AppProcess = AppProcess.Moving;
                    BatchCanEnable();
                    CheckBatchButton();
                }));
                CanMoveApp(appDetail);
                var moveResult = iAppService.MoveApp(appDetail); 
                if (moveResult.Contains("Success"))
                {
                    UpdateAppInstallLocation(appDetail);
                    _messageBoxService.Show(appDetail.appName + "搬家成功！", true);
                }
                else
                {
                    _messageBoxService.Show(appDetail.appName + "搬家失败！", true);
                }
                appDetail.AppProcess = AppProcess.None;
                //刷新内存信息
                ServiceLocator.Current.GetInstance<IGetPhoneInfoService>().GetPhoneMemoryInfo();
            });
        }

        /// <summary>
        /// 检查搬家各项状态
        /// </summary>
        /// <param name="appDetail"></param>
        /// <returns></returns>
        private bool CanMoveApp(AppDetail appDetail)
        {
            // A null row, or a row whose AppProcess is None, counts as movable. Any in-progress
            // state such as Updating, UnInstalling or Moving makes it not movable.
            if (appDetail == null)
                return true;

            switch (appDetail.AppProcess)
            {
                case AppProcess.None:
                    return true;
                default:
                    return false;
            }

        }

        /// <summary>
        /// 应用搬家到手机自带存储
        /// </summary>
        /// <param name="appDetail"></param>
        private void MoveAppToROM(AppDetail appDetail)
        {
            // An app already in internal storage is skipped. Only apps currently outside it go on
            // to MoveApp, which toggles the location.
            Task.Factory.StartNew(() =>
            {
                if (appDetail.isInInternal)
                    return;
                MoveApp(appDetail);
            });
        }

        /// <summary>
        /// 应用搬家到SD卡
        /// </summary>
        /// <param name="appDetail"></param>
        private void MoveAppToSD(AppDetail appDetail)
        {
            // The reverse filter: only apps currently in internal storage are moved, so the toggle
            // sends them outward.
            Task.Factory.StartNew(() =>
            {
                if (!appDetail.isInInternal)
                    return;
                MoveApp(appDetail);
            });
        }

        /// <summary>
        /// 更新应用搬家操作
        /// </summary>
        /// <param name="appDetail"></param>
        private void UpdateAppInstallLocation(AppDetail appDetail)
        {
            // Flips the storage flag on the first matching row only. The search goes through
            // MyApps and then UpdateApps by packageName, then SysApps by appName, and stops at the
            // first hit. If the same package exists as separate row objects in two lists, only the
            // first list's row changes.
            Task.Factory.StartNew(delegate()
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate()
                {
                    var item1 = MyApps.FirstOrDefault(i => i.packageName == appDetail.packageName);
                    if (item1 != null)
                    {
                        item1.isInInternal = !item1.isInInternal;
                        return;
                    }
                    var item2 = UpdateApps.FirstOrDefault(i => i.packageName == appDetail.packageName);
                    if (item2 != null)
                    {
                        item2.isInInternal = !item2.isInInternal;
                        return;
                    }
                    var item3 = SysApps.FirstOrDefault(i => i.appName == appDetail.appName);
                    if (item3 != null)
                    {
                        item3.isInInternal = !item3.isInInternal;
                    }
                }));
            });
        }
        #endregion

        #endregion

        #region 批量操作
        #region 批量更新
        /// <summary>
        /// 批量更新
        /// </summary>
        private void BatchUpdate()
        {
            // Picks the active tab's list from the backing fields. Any index other than 0 or 1
            // falls through to the system list. Only checked, idle rows with a download path are
            // updated. A checked row without a path is skipped.
            if (SelectedIndex == 0)
            {
                var applist = myApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && !string.IsNullOrEmpty(s.apkDownloadPath) && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        UpdateApp(item);
                    }
                }
            }
            else if (SelectedIndex == 1)
            {
                var applist = updateApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && !string.IsNullOrEmpty(s.apkDownloadPath) && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        UpdateApp(item);
                    }
                }
            }
            else
            {
                var applist = sysApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && !string.IsNullOrEmpty(s.apkDownloadPath) && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        UpdateApp(item);
                    }
                }
            }
        }

        /// <summary>
        /// 检查批量更新是否可用
        /// </summary>
        private void CanBatchUpdate()
        {
            // Looks only at UpdateApps whatever tab is active. It becomes true at the first
            // checked, idle row that has a download path, and false otherwise.
            if (UpdateApps != null)
            {
                foreach (var item in UpdateApps)
                {
                    if (item.IsChecked && item.AppProcess == AppProcess.None && !string.IsNullOrEmpty(item.apkDownloadPath))
                    {
                        CanAllUpdateEnable = true;
                        return;
                    }
                }
            }
            CanAllUpdateEnable = false;
        }
        #endregion
        #region 批量卸载
        /// <summary>
        /// 批量卸载
        /// </summary>
        private void BatchUninstall()
        {
            // Each selected row gets its own BaseUninstallApp task, so the uninstalls run at the
            // same time. The installed tab never asks for confirmation.
            if (SelectedIndex == 0)
            {
                var applist = myApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        BaseUninstallApp(item);
                    }
                    CheckBatchButton();
                }
            }
            else if (SelectedIndex == 1)
            {
                var appList = updateApps;
                if (appList != null)
                {
                    // On the updatable tab a warning appears only when a checked row is a system
                    // app, and this test ignores the row's process state. After OK, only idle
                    // checked rows are uninstalled.
                    if (appList.Any(s => s.IsChecked && s.isSystemApp))
                    {
                        _messageBoxService.ShowDialog("该删除列表中包含系统应用，卸载系统应用可能会导致手机无法正常工作，确定要卸载吗？", "警告", dialogResult =>
                        {
                            if (dialogResult == DialogResult.OK)
                            {
                                var items = appList.Where(s => s.IsChecked && s.AppProcess == AppProcess.None);
                                foreach (var item in items)
                                {
                                    BaseUninstallApp(item);
                                }
                                CheckBatchButton();
                            }
                        }, DialogType.OKCancel);
                        return;
                    }
                    var items1 = appList.Where(s => s.IsChecked && s.AppProcess == AppProcess.None);
                    foreach (var item in items1)
                    {
                        BaseUninstallApp(item);
                    }
                    CheckBatchButton();
                }
            }
            else
            {
                var appList =sysApps;
                if (appList != null)
                {
                    // The system tab always shows the warning, even when no row is checked. OK
                    // then uninstalls the idle checked rows, which may be none.
                    _messageBoxService.ShowDialog("卸载系统应用可能会导致手机无法正常工作，确定要卸载吗？", "警告", dialogResult =>
                    {
                        if (dialogResult == DialogResult.OK)
                        {
                            var items = appList.Where(s => s.IsChecked && s.AppProcess == AppProcess.None);
                            foreach (var item in items)
                            {
                                BaseUninstallApp(item);
                            }
                            CheckBatchButton();
                        }
                    }, DialogType.OKCancel);
                }
            }
        }


        /// <summary>
        /// 检查批量卸载是否可用
        /// </summary>
        private void CanBatchUninstall()
        {
            // Reset first so that only the active tab's list can turn it back on. A checked, idle
            // row in that list enables uninstall.
            CanAllUnstallEnable = false;
            if (MyApps != null && SelectedIndex == 0)
            {
                var item = MyApps.FirstOrDefault(s => s.IsChecked && s.AppProcess == AppProcess.None);
                if (item != null)
                {
                    CanAllUnstallEnable = true;
                }
            }
            if (UpdateApps != null && SelectedIndex == 1)
            {
                var item = UpdateApps.FirstOrDefault(s => s.IsChecked && s.AppProcess == AppProcess.None);
                if (item != null)
                {
                    CanAllUnstallEnable = true;
                }
            }
            if (SysApps != null && SelectedIndex == 2)
            {
                var item = SysApps.FirstOrDefault(s => s.IsChecked && s.AppProcess == AppProcess.None);
                if (item != null)
                {
                    CanAllUnstallEnable = true;
                }
            }
        }
        #endregion
        #region 批量搬家
        /// <summary>
        /// 批量搬家
        /// </summary>
        private void BatchMove()
        {
            // Toggles the storage of every checked, idle row in the active tab. Unlike the SD and
            // ROM variants, it does not look at moveAble or the current location.
            if (SelectedIndex == 0)
            {
                var applist = myApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        MoveApp(item);
                    }
                }
            }
            else if (SelectedIndex == 1)
            {
                var applist = updateApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        MoveApp(item);
                    }
                }
            }
            else
            {
                var applist = sysApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        MoveApp(item);
                    }
                }
            }
        }

        /// <summary>
        /// 批量搬家到SD卡
        /// </summary>
        private void BatchMoveToSD()
        {
            // Selects only checked, idle, movable rows that are currently internal. MoveAppToSD
            // repeats the location check inside its task.
            if (SelectedIndex == 0)
            {
                var applist = myApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.moveAble && s.isInInternal && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        MoveAppToSD(item);
                    }
                }
            }
            else if (SelectedIndex == 1)
            {
                var applist = updateApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.moveAble && s.isInInternal && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        MoveAppToSD(item);
                    }
                }
            }
            else
            {
                var applist = sysApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.moveAble && s.isInInternal && s.AppProcess == AppProcess.None);
                    foreach (var item in items)
                    {
                        MoveAppToSD(item);
                    }
                }
            }
        }


        /// <summary>
        /// 检查批量搬家到SD卡是否可用
        /// </summary>
        private void CanBatchMoveToSD()
        {
            // Lists are scanned in the order installed, updatable, system, and the first
            // qualifying row enables the button. A checked row in a tab that is not shown can
            // therefore enable it too.
            if (MyApps != null)
            {
                foreach (var item in MyApps)
                {
                    if (item.IsChecked && item.isInInternal && item.AppProcess == AppProcess.None && item.moveAble)
                    {
                        CanAllMoveSDEnable = true;
                        return;
                    }
                }
            }
            if (UpdateApps != null)
            {
                foreach (var item in UpdateApps)
                {
                    if (item.IsChecked && item.isInInternal && item.AppProcess == AppProcess.None && item.moveAble)
                    {
                        CanAllMoveSDEnable = true;
                        return;
                    }
                }
            }
            if (SysApps != null)
            {
                foreach (var item in SysApps)
                {
                    if (item.IsChecked && item.isInInternal && item.AppProcess == AppProcess.None && item.moveAble)
                    {
                        CanAllMoveSDEnable = true;
                        return;
                    }
                }
            }
            CanAllMoveSDEnable = false;
        }
        #endregion
        #region 批量搬家到手机
        /// <summary>
        ///   批量搬家到手机自带存储
        /// </summary>
        private void BatchMoveToROM()
        {
            // Selects checked, idle, movable rows that are currently outside internal storage.
            // MoveAppToROM skips any that turn out to be internal when its task runs.
            if (SelectedIndex == 0)
            {
                var applist = myApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.AppProcess == AppProcess.None && !s.isInInternal && s.moveAble);
                    foreach (var item in items)
                    {
                        MoveAppToROM(item);
                    }
                }
            }
            else if (SelectedIndex == 1)
            {
                var applist = updateApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.AppProcess == AppProcess.None && !s.isInInternal && s.moveAble);
                    foreach (var item in items)
                    {
                        MoveAppToROM(item);
                    }
                }
            }
            else
            {
                var applist = sysApps;
                if (applist != null)
                {
                    var items = applist.Where(s => s.IsChecked && s.AppProcess == AppProcess.None && !s.isInInternal && s.moveAble);
                    foreach (var item in items)
                    {
                        MoveAppToROM(item);
                    }
                }
            }
        }

        /// <summary>
        /// 检查批量搬家到手机是否可用
        /// </summary>
        private void CanBatchMoveToROM()
        {
            // The same scan as CanBatchMoveToSD, but it looks for rows outside internal storage.
            // It returns at the first hit and is false when none is found.
            if (MyApps != null)
            {
                foreach (var item in MyApps)
                {
                    if (item.IsChecked && !item.isInInternal && item.AppProcess == AppProcess.None && item.moveAble && !item.isInInternal)
                    {
                        CanAllMoveROMEnable = true;
                        return;
                    }
                }
            }
            if (UpdateApps != null)
            {
                foreach (var item in UpdateApps)
                {
                    if (item.IsChecked && !item.isInInternal && item.AppProcess == AppProcess.None && item.moveAble && !item.isInInternal)
                    {
                        CanAllMoveROMEnable = true;
                        return;
                    }
                }
            }
            if (SysApps != null)
            {
                foreach (var item in SysApps)
                {
                    if (item.IsChecked && !item.isInInternal && item.AppProcess == AppProcess.None && item.moveAble && !item.isInInternal)
                    {
                        CanAllMoveROMEnable = true;
                        return;
                    }
                }
            }
            CanAllMoveROMEnable = false;
        }
        #endregion
        #endregion

        #region 事件方法

        #region 任务事件
        /// <summary>
        /// 任务中心事件处理
        /// </summary>
        /// <param name="obj">事件参数</param>
        private void TaskOperation(TaskCenterEventArgs obj)
        {
            var e = obj as TaskCenterEventArgs;
            // Reacts only when an unfinished upgrade task that carries a package name is deleted.
            // The row goes back to None and stays in the updatable list. Other task-center events
            // are ignored.
            if (e.downloadTask.AppPkgName != null && e.WorkType == TaskCenterWorkType.DeleteTask && e.downloadTask._TaskSource == TaskSource.Upgrade && !e.IsComplete)
            {
                UpdateAppUpdateInfo1(e.downloadTask.AppPkgName);
                _messageBoxService.Show("操作已经被取消！", true);
            }
        }
        /// <summary>
        /// 安装本地应用完成后事件处理
        /// </summary>
        /// <param name="obj">事件参数</param>
        private void LocalAppInstallComplete(AddLocalAppEventArgs obj)
        {
            // A local install reported by this event reloads all lists through RefreshData before
            // the toast shows.
            RefreshData();
            _messageBoxService.Show("本地应用安装成功！", true);
        }

        /// <summary>
        /// 下载应用完成后事件处理
        /// </summary>
        /// <param name="obj">事件参数</param>
        private void AppDownloadComplete(AppDownloadCompleteEventArgs obj)
        {
            var e = obj as AppDownloadCompleteEventArgs;
            // Shows a success or failure toast only. No list changes on download.
            if (e.DownloadCompleted)
            {
                _messageBoxService.Show("下载完成！", true);
            }
            else
            {
                _messageBoxService.Show("下载失败！", true);
            }
        }

        /// <summary>
        /// 安装应用完成后事件处理
        /// </summary>
        /// <param name="obj">事件参数</param>
        private void AppInstallComplete(AppInstallCompleteEventArgs obj)
        {
            var e = obj as AppInstallCompleteEventArgs;
            // Handling depends on the task source. Upgrades go to the finish-upgrade or reset
            // helpers. Local, notification and phone-download installs reload all lists on success
            // and show a message either way. AddSetupApp reloads only on success and shows no
            // failure message. The button refresh and memory update below run for every source.
            if (e._TaskSource == TaskSource.Upgrade)
            {
                if (e.InstallCompleted)
                {
                    UpdateAppUpdateInfo(e.AppPkgName);
                    _messageBoxService.Show("升级成功！", true);
                }
                else
                {
                    UpdateAppUpdateInfo1(e.AppPkgName);
                    _messageBoxService.Show("升级失败！", true);
                }
            }
            if (e._TaskSource == TaskSource.LocalApp || e._TaskSource == TaskSource.NotificationApp || e._TaskSource == TaskSource.MobileDownload)
            {
                if (e.InstallCompleted)
                {
                    _messageBoxService.Show("安装成功！", true);
                    RefreshData();
                }
                else
                {
                    _messageBoxService.Show("安装失败！", true);
                }
            }
            if (e._TaskSource == TaskSource.AddSetupApp && e.InstallCompleted)
            {
                RefreshData();
                _messageBoxService.Show("安装成功！", true);
            }
            // Queued to the dispatcher because this handler can run on the publisher's thread,
            // while the button rules read bound lists.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
            {
                BatchCanEnable();
                CheckBatchButton();
            }));
            //刷新内存信息
            ServiceLocator.Current.GetInstance<IGetPhoneInfoService>().GetPhoneMemoryInfo();
        }

        #endregion

        #region 应用数据获取

        /// <summary>
        /// 获取已安装应用数据
        /// </summary>
        private void GetMyAppList()
        {
            // Shows its own progress message and closes it as soon as the installed list is
            // loaded, without waiting for the other two lists as RefreshData does.
            Task.Factory.StartNew(() =>
            {
                ServiceLocator.Current.GetInstance<IProgressService>().Show("正在获取我的应用，请稍等...");
                while (ServiceLocator.Current.GetInstance<AppContext>().MyAppList == null)
                {
                    Thread.Sleep(100);
                }
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    // Clears and refills the existing collection instead of replacing it, so
                    // bindings keep the same instance and rows start unchecked. A MyApps left null
                    // by ClearData is replaced with an empty collection first.
                    if (MyApps == null)
                    {
                        MyApps = new ObservableCollection<AppDetail>();
                    }
                    MyApps.Clear();
                    var appList = ServiceLocator.Current.GetInstance<AppContext>().MyAppList;
                    if (appList != null)
                    {
                        appList.ForEach(i =>
                        {
                            // Each copied row starts unchecked, so a selection made before the
                            // reload does not survive it.
                            i.IsChecked = false;
                            MyApps.Add(i);
                        });
                    }
                    if (MyApps == null||MyApps.Count==0)
                    {
                        MyAppNoDataVisibility = Visibility.Visible;
                    }
                    else
                    {
                        MyAppNoDataVisibility = Visibility.Collapsed;
                    }
                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                    // Starts the icon loader for the new rows unless a load is already running.
                    if (_backgroundWorkerForMyAppIcon.IsBusy)
                    {
                        return;
                    }
                    _backgroundWorkerForMyAppIcon.RunWorkerAsync();
                }));
            });
        }

        /// <summary>
        /// 获取系统应用数据
        /// </summary>
        private void GetSysAppList()
        {
            // Waits for the cached system list, publishes that same instance as SysApps, sets the
            // no-data flag and starts the system icon loader. No progress dialog is shown.
            Task.Factory.StartNew(() =>
            {
                while (ServiceLocator.Current.GetInstance<AppContext>().SysAppList == null)
                {
                    Thread.Sleep(100);
                }
                SysApps = ServiceLocator.Current.GetInstance<AppContext>().SysAppList;
                if (SysApps == null || SysApps.Count == 0)
                {
                    SysAppNoDataVisibility = Visibility.Visible;
                }
                else
                {
                    SysAppNoDataVisibility = Visibility.Collapsed;
                }
                if (_backgroundWorkerForSysAppIcon.IsBusy)
                {
                    return;
                }
                _backgroundWorkerForSysAppIcon.RunWorkerAsync();
            });
        }

        /// <summary>
        /// 获取可更新应用数据
        /// </summary>
        private void GetUpdateAppList()
        {
            Task.Factory.StartNew(() =>
            {
                while (ServiceLocator.Current.GetInstance<AppContext>().GetUpdateAppStatus != AppContext.GetDataStatus.Success)
                {
                    Thread.Sleep(100);
                }
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    var appList = ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList;
                    // A null or empty cache leaves the label unchanged and shows the no-data
                    // image. UpdateApps is swapped for a new empty collection only when it is null
                    // or empty, so non-empty existing rows survive.
                    if (appList == null||appList.Count==0)
                    {
                        if (UpdateApps == null || UpdateApps.Count == 0)
                        {
                            UpdateApps = new ObservableCollection<AppDetail>();
                        }
                        UpdateAppNoDataVisibility = Visibility.Visible;
                        return;
                    }
                    // Uses the same packageName merge as RefreshData but skips null entries. A
                    // null UpdateApps adopts the cached instance. Otherwise, only packages not
                    // already present are appended.
                    foreach (var appDetail in appList)
                    {
                        if (appDetail != null)
                        {
                            if (UpdateApps == null)
                            {
                                UpdateApps = appList;
                                if (UpdateApps != null && UpdateApps.Count != 0)
                                {
                                    UpdateAppsNum = "(" + UpdateApps.Count.ToString() + ")";
                                }
                            }
                            else
                            {
                                var item = UpdateApps.FirstOrDefault(i => i.packageName == appDetail.packageName);
                                if (item == null)
                                {
                                    UpdateApps.Add(appDetail);
                                    if (UpdateApps != null && UpdateApps.Count != 0)
                                    {
                                        UpdateAppsNum = "(" + UpdateApps.Count.ToString() + ")";
                                    }
                                }
                            }
                        }
                    }
                    if (UpdateApps == null || UpdateApps.Count == 0)
                    {
                        UpdateAppsNum = string.Empty;
                    }
                    else
                    {
                        UpdateAppsNum = "(" + UpdateApps.Count.ToString() + ")";
                    }
                    if (UpdateApps == null || UpdateApps.Count == 0)
                    {
                        UpdateAppNoDataVisibility = Visibility.Visible;
                    }
                    else
                    {
                        UpdateAppNoDataVisibility = Visibility.Collapsed;
                    }
                }));
            });
        }

        #endregion

        /// <summary>
        /// 手机连接状态改变
        /// </summary>
        /// <param name="args"></param>
        private void MobileConnectStatusChanged(PhoneConnectStatusEventArgs args)
        {
            // On disconnect all three bound collections are emptied in place. When one is the
            // cached instance, as after RefreshData, the cache empties too. The empty counts then
            // make OnNavigatedTo reload that list. A connect event changes nothing here.
            if(!args.IsConnect)
            {
                if (MyApps!=null)
                {
                    MyApps.Clear();
                }
                if (UpdateApps!=null)
                {
                    UpdateApps.Clear();
                }
                if (SysApps!=null)
                {
                    SysApps.Clear();
                }
            }
        }
        /// <summary>
        /// Hands the work to a pool task and returns, so the worker itself finishes almost at once.
        /// Its IsBusy guard covers only this short handler. The task walks the cached installed
        /// list, not MyApps, and for each row without an icon posts a dispatcher call that fetches
        /// the icon from the service and assigns it.
        /// </summary>
        private void BackgroundWorkerForMyAppIconDoWork(object sender, DoWorkEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                var appList = ServiceLocator.Current.GetInstance<AppContext>().MyAppList;
                if (appList != null)
                {
                    foreach (var currentApp in appList)
                    {
                        if (currentApp.ImageSource == null)
                        {
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                            {
                                var image = iAppService.GetAppIconAsync(currentApp.packageName);
                                // Skips assigning the icon when the row was removed from the
                                // cached list between posting and running, for example by an
                                // uninstall.
                                if (appList.Contains(currentApp))
                                {
                                    currentApp.ImageSource = image;
                                }
                            }));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The same icon loading for the cached system list, but without the still-in-list check
        /// before assigning.
        /// </summary>
        private void BackgroundWorkerForSysAppIconDoWork(object sender, DoWorkEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                var appList = ServiceLocator.Current.GetInstance<AppContext>().SysAppList;
                if (appList != null)
                {
                    foreach (var currentApp in appList)
                    {
                        if (currentApp.ImageSource == null)
                        {
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                            {
                                var image = iAppService.GetAppIconAsync(currentApp.packageName);
                                currentApp.ImageSource = image;
                            }));
                        }
                    }
                }
            });
        }
        #endregion

        #region 重写方法
        /// <summary>
        /// Expects the navigation URI to be a NavigationUri. If it carries an APPLIST parameter,
        /// that list becomes the installed apps, its icons load and the installed tab is selected.
        /// Otherwise each list reloads when it is empty, or when its count differs from the cache.
        /// For example, 40 bound rows against 41 cached rows triggers GetMyAppList.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            var uri = navigationContext.Uri as NavigationUri;
            //该页面进入时做下面操作
            if (uri.ContainsParameter(ParameterKey.APPLIST))
            {
                // The old collection is emptied before the parameter list replaces it.
                MyApps.Clear();
                var applist = uri.GetParamater<string, List<AppDetail>>(ParameterKey.APPLIST);
                if (applist != null)
                {
                    MyApps = new ObservableCollection<AppDetail>(applist);
                    _backgroundWorkerForMyAppIcon.RunWorkerAsync();
                }
                SelectedIndex = 0;
            }
            else if (MyApps == null || MyApps.Count == 0)
            {
                GetMyAppList();
            }
            else if (ServiceLocator.Current.GetInstance<AppContext>().MyAppList != null && MyApps.Count != ServiceLocator.Current.GetInstance<AppContext>().MyAppList.Count)
            {
                GetMyAppList();
            }
            // The updatable and system lists are checked the same way on every navigation,
            // whichever branch handled the installed list.
            if (UpdateApps == null || UpdateApps.Count == 0)
            {
                GetUpdateAppList();
            }
            else if (ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList != null && UpdateApps.Count != ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList.Count)
            {
                GetUpdateAppList();
            }
            if (SysApps == null || SysApps.Count == 0)
            {
                GetSysAppList();
            }
            else if (ServiceLocator.Current.GetInstance<AppContext>().SysAppList != null && SysApps.Count != ServiceLocator.Current.GetInstance<AppContext>().SysAppList.Count)
            {
                GetSysAppList();
            }
        }
        #endregion

        #region 命令
        #region 基本数据绑定

        /// <summary>
        /// The backing fields start as empty collections, but ClearData sets them to null. Code
        /// reading the lists must therefore handle both null and empty.
        /// </summary>
        private ObservableCollection<AppDetail> myApps = new ObservableCollection<AppDetail>();

        private ObservableCollection<AppDetail> sysApps = new ObservableCollection<AppDetail>();

        private string updateAppsNum = string.Empty;

        private ObservableCollection<AppDetail> updateApps = new ObservableCollection<AppDetail>();
        /// <summary>
        /// 可更新应用数量显示
        /// </summary>
        public string UpdateAppsNum
        {
            get { return updateAppsNum; }
            set
            {
                if (updateAppsNum != value)
                {
                    updateAppsNum = value; RaisePropertyChanged(() => UpdateAppsNum);
                }
            }
        }
        /// <summary>
        /// 可更新应用数据绑定
        /// </summary>
        public ObservableCollection<AppDetail> UpdateApps
        {
            get
            {
                return updateApps;
            }

            set
            {
                if (updateApps != value)
                {
                    updateApps = value;
                    RaisePropertyChanged(() => this.UpdateApps);
                }
            }
        }

        /// <summary>
        /// 已安装应用数据绑定
        /// </summary>
        public ObservableCollection<AppDetail> MyApps
        {
            get { return myApps; }
            set
            {
                if (value != myApps)
                {
                    this.myApps = value;
                    RaisePropertyChanged(() => this.MyApps);
                }
            }
        }

        /// <summary>
        /// 系统应用数据绑定
        /// </summary>
        public ObservableCollection<AppDetail> SysApps
        {
            get { return sysApps; }
            set
            {
                if (value != sysApps)
                {
                    this.sysApps = value;
                    RaisePropertyChanged(() => this.SysApps);
                }
            }
        }

        /// <summary>
        /// 选择Tab
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged(() => this.SelectedIndex);
            }
        }

        /// <summary>
        /// 已安装应用全选按钮是否选中
        /// </summary>
        public bool CheckAllMyApp
        {
            get
            {
                return checkAllMyApp;
            }
            set
            {
                checkAllMyApp = value;
                RaisePropertyChanged(() => this.CheckAllMyApp);
            }
        }

        /// <summary>
        /// 可更新应用全选按钮是否选中
        /// </summary>
        public bool CheckAllUpdateApp
        {
            get
            {
                return checkAllupdateApp;
            }
            set
            {
                checkAllupdateApp = value;
                RaisePropertyChanged(() => this.CheckAllUpdateApp);
            }
        }

        /// <summary>
        /// 系统应用全选按钮是否选中
        /// </summary>
        public bool CheckAllSysApp
        {
            get
            {
                return checkAllSysApp;
            }
            set
            {
                checkAllSysApp = value;
                RaisePropertyChanged(() => this.CheckAllSysApp);
            }
        }

        /// <summary>
        /// 选择列表项
        /// </summary>
        public DelegateCommand<object> SelectItemCommand
        {
            get { return _selectItemCommand; }
        }

        /// <summary>
        /// 公共委托
        /// </summary>
        public Action<bool> CallBack { get; set; }

        /// <summary>
        /// 批量更新应用是否可用
        /// </summary>
        public bool CanAllUpdateEnable
        {
            get { return _canAllUpdateEnable; }
            set
            {
                if (value !=  _canAllUpdateEnable)
                {
                    _canAllUpdateEnable = value;
                    RaisePropertyChanged(() => this.CanAllUpdateEnable);
                }
            }
        }

        /// <summary>
        /// 批量卸载应用是否可用
        /// </summary>
        public bool CanAllUnstallEnable
        {
            get { return _canAllUnstallEnable; }
            set
            {
                if (value !=  _canAllUnstallEnable)
                {
                    _canAllUnstallEnable = value;
                    RaisePropertyChanged(() => this.CanAllUnstallEnable);
                }
            }
        }

        /// <summary>
        /// 批量搬家到SD卡是否可用
        /// </summary>
        public bool    CanAllMoveSDEnable
        {
            get { return _canAllMoveSDEnable; }
            set
            {
                if (value != _canAllMoveSDEnable)
                {
                    _canAllMoveSDEnable = value;
                    RaisePropertyChanged(() => this.CanAllMoveSDEnable);
                }
            }
        }

        /// <summary>
        /// 批量搬家到手机是否可用
        /// </summary>
        public bool CanAllMoveROMEnable
        {
            get { return _canAllMoveROMEnable; }
            set
            {
                if (value != _canAllMoveROMEnable)
                {
                    _canAllMoveROMEnable = value;
                    RaisePropertyChanged(() => this.CanAllMoveROMEnable);
                }
            }
        }

        /// <summary>
        /// 选择全部
        /// </summary>
        public DelegateCommand SelectAllCommand
        {
            get { return _selectAllCommand; }
        }
        #endregion

        #region 单个应用
        /// <summary>
        /// 安装应用
        /// </summary>
        public DelegateCommand<AppDetail> InstallAppCommand
        {
            get { return installAppCommand; }
        }

        /// <summary>
        /// 更新应用
        /// </summary>
        public DelegateCommand<AppDetail> UpdateAppCommand
        {
            get { return updateAppCommand; }
        }

        /// <summary>
        /// 卸载应用
        /// </summary>
        public DelegateCommand<AppDetail> UnInstallAppCommand
        {
            get { return unInstallAppCommand; }
        }

        /// <summary>
        /// 搬家应用
        /// </summary>
        public DelegateCommand<AppDetail> MoveAppCommand
        {
            // Replacing the command raises CanExecuteChanged on the new instance and notifies the
            // binding, so controls re-query it.
            get { return moveAppCommand; }
            set
            {
                if (value != moveAppCommand)
                {
                    moveAppCommand = value;
                    MoveAppCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(() => this.MoveAppCommand);
                }
            }
        }
        #endregion

        #region 批量应用
        /// <summary>
        /// 普通安装本地应用
        /// </summary>
        public DelegateCommand AddLocalApkFilesCommand
        {
            get { return addLocalApkFilesCommand; }
        }

        /// <summary>
        /// 批量更新
        /// </summary>
        public DelegateCommand BatchUpdateAppCommand
        {
            get { return batchUpdateAppCommand; }
        }

        /// <summary>
        /// 批量卸载
        /// </summary>
        public DelegateCommand BatchUninstallCommand
        {
            get { return batchUninstallCommand; }
        }

        /// <summary>
        /// 批量搬家
        /// </summary>
        public DelegateCommand BatchMoveCommand
        {
            get { return batchMoveCommand; }
        }

        /// <summary>
        /// 批量搬家到SD卡
        /// </summary>
        public DelegateCommand BatchMoveSDCommand
        {
            get { return batchMoveToSDCommand; }
        }

        /// <summary>
        /// 批量搬家到手机
        /// </summary>
        public DelegateCommand BatchMoveToROMCommand
        {
            get { return batchMoveToROMCommand; }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public DelegateCommand RefreshCommand
        {
            get { return refreshCommand; }
        }
        #endregion
        #endregion

        #region 页面上绑定的属性

        /// <summary>
        /// Each no-data image is Visible when its list is null or empty after a load. ClearData
        /// collapses all three at the start of a refresh.
        /// </summary>
        private Visibility myAppNoDataVisibility = Visibility.Collapsed;
        /// <summary>
        /// 我的应用为空显示的图片
        /// </summary>
        public Visibility MyAppNoDataVisibility
        {
            get
            {
                return myAppNoDataVisibility;
            }
            set
            {
                myAppNoDataVisibility = value;
                RaisePropertyChanged(() => MyAppNoDataVisibility);
            }
        }
        private Visibility sysAppNoDataVisibility = Visibility.Collapsed;
        /// <summary>
        /// 系统应用为空时显示的图片
        /// </summary>
        public Visibility SysAppNoDataVisibility
        {
            get
            {
                return sysAppNoDataVisibility;
            }
            set
            {
                sysAppNoDataVisibility = value;
                RaisePropertyChanged(() => SysAppNoDataVisibility);
            }
        }

        private Visibility updateAppNoDataVisibility = Visibility.Collapsed;
        /// <summary>
        /// 可更新应用为空时显示的图片
        /// </summary>
        public Visibility UpdateAppNoDataVisibility
        {
            get
            {
                return updateAppNoDataVisibility;
            }
            set
            {
                updateAppNoDataVisibility = value;
                RaisePropertyChanged(() => UpdateAppNoDataVisibility);
            }
        }
        #endregion

        #region 变量声明
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        //已安装应用图标多线程后台操作
        private BackgroundWorker _backgroundWorkerForMyAppIcon;
        //系统应用图标多线程后台操作
        private BackgroundWorker _backgroundWorkerForSysAppIcon;
        //基本数据绑定
        private int _selectedIndex;
        /// <summary>
        /// Set by the three RefreshData loaders and cleared by ClearData. Only when all three are
        /// true does a loader close the progress dialog.
        /// </summary>
        private bool isMyAppOK = false;
        private bool isUpdateAppOK = false;
        private bool isSysAppOK = false;
        private bool checkAllMyApp;
        private bool checkAllupdateApp;
        private bool checkAllSysApp;
        private DelegateCommand<object> _selectItemCommand;
        private bool _canAllUpdateEnable;
        private bool _canAllUnstallEnable;
        private bool _canAllMoveSDEnable;
        private bool _canAllMoveROMEnable;
        private DelegateCommand _selectAllCommand;
        //单个应用命令绑定
        private DelegateCommand<AppDetail> installAppCommand;
        private DelegateCommand<AppDetail> updateAppCommand;
        private DelegateCommand<AppDetail> unInstallAppCommand;
        private DelegateCommand<AppDetail> moveAppCommand;
        //批量应用命令绑定
        private readonly DelegateCommand addLocalApkFilesCommand;
        private readonly DelegateCommand batchUpdateAppCommand;
        private readonly DelegateCommand batchUninstallCommand;
        private readonly DelegateCommand batchMoveCommand;
        private readonly DelegateCommand batchMoveToSDCommand;
        private readonly DelegateCommand batchMoveToROMCommand;
        /// <summary>
        /// Supplies the app lists, uninstall, update, move and icon lookups. Uninstall is awaited
        /// through Result on a pool thread, and move is called synchronously.
        /// </summary>
        private readonly IAppService iAppService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly DelegateCommand refreshCommand;


        #endregion
    }
}
