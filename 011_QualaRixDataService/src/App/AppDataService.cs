/*
 * Gives the client its app operations on the connected phone by passing calls to Appinfo and
 * ADBManager. Listing apps and loading icons return Appinfo's results directly. Install, update
 * and uninstall run the ADB command synchronously and then wrap a prepared result in a task; that
 * result is always 0 with data true, whatever ADB reports. Moving an app first fetches its APK
 * into the configured temporary download folder and then hands that path to ADBManager.MoveApp.
 * Batch deletion is the only operation here that inspects ADB output, and it counts successes per
 * package.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using QualaRix.Communicate;
using QualaRix.Model.Server;
using QualaRix.IDataService.App;
using System.Windows.Media.Imaging;
using QualaRix.Common.ADB;
using System.Threading.Tasks;
using QualaRix.Model.Client;
using QualaRix.Common;
using Microsoft.Win32;
using System.Windows;

namespace QualaRix.DataService.App
{
    public class AppDataService : IAppDataService
    {
        private readonly IEventAggregator _eventAggregator;

        public AppDataService()
        {
            // The aggregator comes from the service locator, so ServiceLocator.Current must be set
            // up before this class is constructed.
            this._eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        /// <summary>
        /// 获取应用列表
        /// </summary>
        /// <returns>应用列表</returns>
        public ServerResult<IList<ServerAppDetail>> GetAppListAsync(bool isSysApp)
        {
            var result = Appinfo.AppInfoAction(isSysApp);
            return result;
        }

        /// <summary>
        /// 获取App的图标
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public BitmapImage GetAppIconAsync(string str)
        {
            var bitmapImage = Appinfo.AppIconAction(str);
            return bitmapImage;
        }

        /// <summary>
        /// 安装App
        /// </summary>
        public Task<ServerResult<bool>> InstallApp(string str)
        {
            var result = new ServerResult<bool>();
            ADBManager.InstallApp(str);
            result.result = 0;
            result.data = true;
            // The ADB call above has already returned by this point, so the task does no work of
            // its own and only hands back the prepared result.
            return Task.Factory.StartNew(() => { return result; });
        }

        /// <summary>
        /// 升级App
        /// </summary>
        public Task<ServerResult<bool>> UpdateApp(string str)
        {
            var result = new ServerResult<bool>();
            ADBManager.UpdateApp(str);
            result.result = 0;
            result.data = true;
            return Task.Factory.StartNew(() => { return result; });
        }

        /// <summary>
        /// 卸载App
        /// </summary>
        public Task<ServerResult<bool>> UninstallApp(string str)
        {
            var result = new ServerResult<bool>();
            ADBManager.UninstallApp(str);
            result.result = 0;
            result.data = true;
            return Task.Factory.StartNew(() => { return result; });
        }

        /// <summary>
        /// 移动App
        /// </summary>
        /// <param name="appDetail">App详情</param>
        /// <returns></returns>
        public string MoveApp(AppDetail appDetail)
        {
            // The APK is fetched first because ADBManager.MoveApp works from a local APK path, and
            // isInInternal is passed along with it.
            var apkPath = GetApkByPackageName(appDetail);
            return ADBManager.MoveApp(apkPath, appDetail.isInInternal);
        }

        /// <summary>
        /// Builds the local APK path as the temporary directory plus the trimmed package name plus
        /// ".apk". For example, "com.x.y " gives "&lt;dir&gt;com.x.y.apk". No separator is
        /// inserted, so the configured directory must already end with one.
        /// </summary>
        public string GetApkByPackageName(AppDetail appDetail)
        {
           
            var appDownLoadPath = AppConfig.UpdateAppDownFilesTempDirectoryPath;
            var apkPath = appDownLoadPath + appDetail.packageName.Trim() + ".apk";
            // The untrimmed package name goes to Appinfo, while the file path uses the trimmed
            // name.
            Communicate.Appinfo.GetApkByPageName(appDetail.packageName, apkPath);
            try
            {
                return apkPath;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uninstalls packages one at a time. A package counts as removed only when the ADB output
        /// contains "Success". data lists the removed packages. result is 0 when nothing failed
        /// (including an empty list) and 1 otherwise.
        /// </summary>
        public ServerResult<IList<string>> BatchDeleteAppAsync(IList<string> packageNames)
        {
            var result = new ServerResult<IList<string>>();
            result.data = new List<string>();
            var errorCount = 0;
            // A null list throws here; an empty list skips the loop and reports success with no
            // data.
            foreach (var packageName in packageNames)
            {
                var strResult = ADBManager.UninstallApp(packageName);
                // The check is a case-sensitive substring match on the ADB output, so any other
                // wording counts as a failure.
                if (strResult.Contains("Success"))
                {
                    result.data.Add(packageName);
                }
                else
                {
                    errorCount++;
                }
            }

            if (errorCount == 0)
            {
                result.result = 0;
                result.msg = "批量卸载成功";
            }
            else
            {
                result.result = 1;
                // For example, if three packages are given and one fails, data holds two names and
                // the message reports 2 uninstalled and 1 failed.
                result.msg = string.Format("成功卸载{0}个应用，卸载失败{1}个应用", result.data.Count, errorCount);
            }
            return result;
        }
    }
}
