/*
 * Checks the update server, sends the dialog region to the update, check-update or connect view,
 * and carries out an update by downloading and unpacking the full package and handing over to
 * update.exe. CheckUpdatePro stores the server reply in AppContext.WebUpdateInfo, and UpdateStart,
 * UpdateFiles and StartUpdateExe read it back from there, so a check must come first or
 * UpdateStart does nothing. UpdateStart calls StartUpdateExe, which ends the process, only when
 * UpdateFiles succeeds.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Infrastructure;
using QualaRix.IService.Update;
using QualaRix.IService;
using QualaRix.IService.Connect;
using QualaRix.Model.Client;
using QualaRix.Model.Server;
using QualaRix.IDataService.Update;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.Common.ADB;
using QualaRix.Service.Download;

namespace QualaRix.Service.Update
{
    public class AppUpdateService :NotificationObject, IAppUpdateService
    {
        private readonly IUpdateDataService _updateDataService;
        private readonly IRegionManager _regionManager;

        private UpdateState _state;

        private UpdateProcess _updateProcess;
        /// <summary>
        /// Fixed at construction and placed inside the download temp folder, which UpdateFiles
        /// deletes and recreates, so each download starts in an emptied folder unless that delete
        /// fails.
        /// </summary>
        private string _downloadFile = VersionConfigHelper.UpdateDownloadTempDirectoryPath + "tempFile.zip";

        /// <summary>
        /// Dependencies come from the global ServiceLocator, so it must be configured before this
        /// service is constructed.
        /// </summary>
        public AppUpdateService()
        {
            _updateDataService = ServiceLocator.Current.GetInstance<IUpdateDataService>();
            _regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
        }

        public UpdateState State
        {
            get { return _state; }
        }
        /// <summary>
        /// 开始更新程序
        /// </summary>
        private void StartUpdateExe()
        {
            // The task only posts work to the UI dispatcher at background priority, so the version
            // writes, the launch and the exit all happen on the UI thread once higher-priority
            // work is done.
            Task.Factory.StartNew(() =>
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        // Checked again when the queued work actually runs; if CanUpdate is false
                        // by then, nothing is launched and the application stays open.
                        if (ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo.CanUpdate)
                        {
                            string prevVersion = ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo.innerVersion;
                            string toVersion = ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo.newVersion;
                            TempVersionConfigHelper.SetVersionCode(prevVersion);
                            TempVersionConfigHelper.SetProVersionCode(toVersion);
                            ProcessStartInfo proc = new ProcessStartInfo();
                            proc.FileName = "update.exe";
                            proc.Arguments = "start in QualaRix";
                            proc.WindowStyle = ProcessWindowStyle.Hidden;
                            Process.Start(proc);

                            // Exit is queued as a further dispatcher operation rather than called
                            // directly, so it runs after this one returns; the null fills the
                            // single object parameter.
                            Application.Current.Dispatcher.BeginInvoke(new ExitProcessAction(ExitApplication), new object[] { null });
                        }
                    }
                ));

            });
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        /// <param name="obj"></param>
        private void ExitApplication(object obj)
        {
            ADBCommand.KillProcess("adb");
            ADBCommand.KillProcess("adbZh");
            Environment.Exit(0);
        }

        /// <summary>
        /// 更新文件
        /// </summary>
        /// <returns></returns>
        private bool UpdateFiles()
        {
            // A missing update or an empty package URL returns false before any folder is touched.
            if (!ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo.CanUpdate)
            {
                return false;
            }
            string file = ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo.fullPkgURL;

            if (string.IsNullOrEmpty(file))
            {
                return false;
            }
            // A failed delete is ignored; the folder is then created if absent, so the download
            // may land beside leftover files.
            try
            {
                //清空更新文件临时目录
                if (Directory.Exists(VersionConfigHelper.UpdateDownloadTempDirectoryPath))
                {
                    Directory.Delete(VersionConfigHelper.UpdateDownloadTempDirectoryPath, true);
                }
            }
            catch { }

            if (!Directory.Exists(VersionConfigHelper.UpdateDownloadTempDirectoryPath))
            {
                Directory.CreateDirectory(VersionConfigHelper.UpdateDownloadTempDirectoryPath);
            }
            // try_num rises only when DownloadFile throws, and the loop allows try_num 0 through
            // 3, so four throwing attempts end it (try_num reaches 4, which is greater than 3); a
            // false return ends the method at once without retrying.
            int try_num = 0;
            bool success_way = false;
            while(success_way ==false && try_num<=3)
            {
                try
                {
                    DownloadUtil _downloadUtil = DownloadUtil.Instance;
                    bool ret = _downloadUtil.DownloadFile(_downloadFile, file, null, null, null, null, null);
                    if (!ret)
                    {
                        return false;
                    }
                    success_way = true;
                }
                catch (Exception)
                {
                    try_num++;
                    continue;
                }
            }
            // If every attempt threw, the file may not exist and false is returned; otherwise the
            // package is unpacked into the files temp folder, cleared first with errors ignored,
            // and Decompress's result, or false on an exception, is returned.
            if (File.Exists(_downloadFile))
            {
                try
                {
                    if (Directory.Exists(VersionConfigHelper.UpdateFilesTempDirectoryPath))
                    {
                        Directory.Delete(VersionConfigHelper.UpdateFilesTempDirectoryPath, true);
                    }
                }
                catch
                {
                }
                try
                {
                    var result = FileCompressionHelper.Decompress(_downloadFile, VersionConfigHelper.UpdateFilesTempDirectoryPath);
                    return result;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public Task<WebUpdateInfo> CheckUpdatePro(bool IsStartExcutive = false)
        {
            // Blocks on the async call, so the calling thread waits for the server; the Task
            // returned afterwards only wraps a result that is already known.
            WebUpdateInfo result = _updateDataService.CheckUpdateProAsync().Result;
            //retrieve and set date.
            ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo = result;
            // Reads the stored day-of-year before overwriting it with today's. Example: if the
            // last check stored 45 and today is day 45, a non-forced reply (isUpgrade not "1") on
            // a startup call skips prompting and goes to the connect view; on day 46 the codes
            // differ and it falls through.
            String DateCode = VersionConfigHelper.GetDateCode();
            String dateOfYear = DateTime.Now.DayOfYear.ToString();
            VersionConfigHelper.SetDateCode(dateOfYear);
            if (result != null && result.isUpgrade != "1" && DateCode.Equals(dateOfYear))
            {
                if (IsStartExcutive)
                {
                    ConnectAndNavigationToIndexPage();
                    return Task.Factory.StartNew(() => result);
                }
            }
            var messageService = ServiceLocator.Current.GetInstance<IMessageBoxService>();
            // Only a manual check shows the up-to-date message and returns here without
            // navigating; a startup call with no update falls through to the connect view below.
            if (result == null || !result.CanUpdate)
            {
                if (!IsStartExcutive)
                {
                    messageService.Show("当前已是最新版本", true);
                    return Task.Factory.StartNew(() => result);
                }
            }
            if (result != null)
            {
                if (result.CanUpdate)
                {
                    // An isUpgrade value of "1" sends the user to the update view, and any other
                    // value sends them to the check-update view.
                    if (result.isUpgrade == "1")
                    {
                        NaviUpdateView();
                    }
                    else
                    {
                        NaviCheckUpdateView();
                    }
                }
                else
                {
                    ConnectAndNavigationToIndexPage();
                }
            }
            else
            {
                ConnectAndNavigationToIndexPage();
            }
            return Task.Factory.StartNew(() => result);
        }

        private void ConnectAndNavigationToIndexPage()
        {
            Uri uri = new Uri(ViewNames.ConnectView, UriKind.Relative);
            // UpdateStart runs on a worker task; regions are the UI thread's.
            Application.Current.Dispatcher.Invoke(new Action(() => _regionManager.RequestNavigate(RegionNames.DialogRegion, uri)));
        }

        private void ConnectPhone()
        {
             IConnectService connectService = ServiceLocator.Current.GetInstance<IConnectService>();
            connectService.ConnecttingPhone();
        }

        /// <summary>
        /// Unlike ConnectAndNavigationToIndexPage, this and NaviCheckUpdateView call
        /// RequestNavigate directly on the calling thread.
        /// </summary>
        public void NaviUpdateView()
        {
            Uri uri = new Uri(ViewNames.UpdateView, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.DialogRegion, uri);
        }

        public void NaviCheckUpdateView()
        {
            Uri uri = new Uri(ViewNames.CheckUpdateView, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.DialogRegion, uri);
        }

        /// <summary>
        /// 开始升级
        /// </summary>
        public void UpdateStart()
        {
            // With no stored check result, or no update available, the call does nothing.
            if (ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo == null || !ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo.CanUpdate)
            {
                return;
            }

            // On success StartUpdateExe queues the launch of update.exe and the application exit,
            // so nothing more is done here.
            if (UpdateFiles())
            {
                StartUpdateExe();
                return;
            }
            //进入主页
            var appContext = ServiceLocator.Current.GetInstance<AppContext>();
            // The download or unpack failed: when AppContext reports a connection, the dialog is
            // only closed; otherwise the connect view is shown.
            if (appContext.IsConnect == QualaRix.Model.Client.DefineEventArgs.ConnectStatus.Connected)
            {
                RegionViewsManager.CloseDialogRegion();
                return;
            }
            ConnectAndNavigationToIndexPage();
            return;
        }

        /// <summary>
        /// 退出程序委托
        /// </summary>
        delegate void ExitProcessAction(object obj);

        delegate void ShowUpdatePageActon(bool obj);

    }
}
