/*
 * Turns a download message passed in from the embedded browser's page into a download task for an
 * Android app package. ChromeWebBrowser registers an instance under the name callbackObj, so page
 * script calls showMessage with a string of the form url#key=value&key=value. showMessage parses
 * that string into an AppDetail and asks getApkStatus how the package compares with installed apps
 * and unfinished downloads. It then hands the app to the download service, starting it
 * automatically unless getApkStatus reports the local copy as older. Any exception while parsing
 * or queuing is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QualaRix.IService.TaskCenter;
using QualaRix.Model.Client;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.Service.TaskCenter;
using System.Collections.ObjectModel;
using CommonServiceLocator;
using System.Web;

namespace ralsarex
{
    public class CallbackObjectForJs
    {
        //#content-type=application/vnd.android.package-archive_
        public static string urlMeg;
        public void showMessage(string msg)
        {
            // The message goes into the static urlMeg before parsing, so that field holds the last
            // message received by any instance.
            urlMeg = msg;
            try
            {
                // Messages without content-type=application anywhere are ignored; the text before
                // the # is taken as the download URL and the part after it as &-separated
                // attributes.
                if (urlMeg.IndexOf("content-type=application") > -1)
                {

                    string url = string.Empty;
                    string appName = string.Empty;
                    string icon = string.Empty;
                    string pkgName = string.Empty;
                    string versionCode = string.Empty;
                    var messages = urlMeg.Split(new char[] { '#' });
                    // Exactly one # is required; a message with none or with several is ignored.
                    if (messages.Length == 2)
                    {
                        Dictionary<string, string> dicAttr = new Dictionary<string, string>();
                        string[] attrs = messages[1].Split(new char[] { '&' });
                        foreach (string attr in attrs)
                        {
                            var ss = attr.Split(new char[] { '=' });
                            // Pairs that don't split into exactly two parts, such as a bare key or
                            // a value containing =, are dropped; a repeated key makes Add throw,
                            // which ends in the catch below.
                            if (ss.Length == 2)
                                dicAttr.Add(ss[0].Trim(), ss[1]);
                        }
                        url = messages[0];
                        // A missing name, icon, filename or vcode key throws KeyNotFoundException
                        // and ends in the catch. Example:
                        // dl/x#content-type=application&name=ab&icon=i&filename=com.a.apk&vcode=3
                        // gives url dl/x, app name AB, package com.a and version 3; the name is
                        // uppercased before it is decoded.
                        appName = HttpUtility.UrlDecode(dicAttr["name"].ToUpper(), Encoding.UTF8);
                        icon = dicAttr["icon"];
                        pkgName = dicAttr["filename"].Replace(".apk", "");
                        versionCode = dicAttr["vcode"]; 
                        AppDetail app = new AppDetail();
                        app.appName = appName.Trim();
                        app.apkDownloadPath = url;
                        app.IconLocation = icon;
                        app.packageName = pkgName;
                        // An empty vcode counts as version 0; a non-numeric one makes int.Parse
                        // throw.
                        if (string.IsNullOrEmpty(versionCode))
                        {
                            versionCode = "0";
                        }
                        app.currentVersionCode = int.Parse(versionCode);
                        bool isAutoStart = true;
                        IAppDownloadService appDownloadService = ServiceLocator.Current.GetInstance<AppDownloadService>();
                        // Only status 2, a local copy older than the requested version, queues the
                        // task without starting it.
                        if (getApkStatus(pkgName, versionCode) == "2")
                            isAutoStart = false;
                        appDownloadService.AddDownloadTask(app, isAutoStart);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.Error("截取应用下载地址错误", e, true);
            }
        }

        /// <summary>
        /// 获取应用在本地的状态
        /// </summary>
        public string getApkStatus(string packname, string versionCode)
        {
            // Lookup order is user apps, then system apps, then unfinished downloads, and the
            // first list holding the package decides. An installed version gives 2 when older than
            // versionCode, 1 when equal and 3 when newer; an unfinished task with the same version
            // gives 0; no match gives 3. Example: installed 2, requested 3, returns 2.
            if (ServiceLocator.Current.GetInstance<AppContext>().MyAppList != null)
            {
                ObservableCollection<AppDetail> localApps =ServiceLocator.Current.GetInstance<AppContext>().MyAppList;
                AppDetail result = localApps.Where(ele => ele.packageName == packname).FirstOrDefault();
                if (result != null)
                {
                    if (result.currentVersionCode < int.Parse(versionCode))
                        return "2";
                    else if (result.currentVersionCode == int.Parse(versionCode))
                        return "1";
                    else
                        return "3";
                }
            }
            if (ServiceLocator.Current.GetInstance<AppContext>().SysAppList != null)
            {
                ObservableCollection<AppDetail> localApps =ServiceLocator.Current.GetInstance<AppContext>().SysAppList;
                AppDetail result = localApps.Where(ele => ele.packageName == packname).FirstOrDefault();
                if (result != null)
                {
                    if (result.currentVersionCode < int.Parse(versionCode))
                        return "2";
                    else if (result.currentVersionCode == int.Parse(versionCode))
                        return "1";
                    else
                        return "3";
                }
            }
            if (ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList != null)
            {
                ObservableCollection<DownloadTask> tasks = ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList;
                DownloadTask task = tasks.Where(ele => ele.AppPkgName == packname).FirstOrDefault();
                if (task != null)
                {
                    // A pending task with a different version falls through to 3.
                    if (task.VersionCode == int.Parse(versionCode))
                        return "0";
                }
            }
            return "3";
        }
    }
}
