/*
 * Opens the folder where downloaded app packages are kept. It uses the save path from the first
 * stored settings entry when that is set, and otherwise a folder under the process's working
 * directory, which it creates when absent.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IService.TaskCenter;
using QualaRix.Model.Service;

namespace QualaRix.Service.TaskCenter
{
    public class TaskCenterService : ITaskCenterService
    {
         /// <summary>
         /// Captured once when the instance is created, so later changes to the working directory
         /// do not move the fallback folder.
         /// </summary>
         string BaseDirectoryPath = Environment.CurrentDirectory;
        /// <summary>
        /// 打开应用安装包存放目录
        /// </summary>
        public void ShowDownLoadDir()
        {
            String downloadTestPath = String.Empty;
            List<SettingsInfo> realmanInfo = LocalDbHelper.GetList<SettingsInfo>();
            if (realmanInfo.Count > 0 && realmanInfo[0].FileSavePath != string.Empty)
            {
                downloadTestPath = realmanInfo[0].FileSavePath;
            }
            if (downloadTestPath == String.Empty)
            {
                downloadTestPath = BaseDirectoryPath + AppConfig.DOAWLOAD_APPS_DIR;

                if (!Directory.Exists(downloadTestPath))
                {
                    Directory.CreateDirectory(downloadTestPath);
                }
                downloadTestPath = BaseDirectoryPath + AppConfig.DOAWLOAD_APPS_DIR;
                if (!Directory.Exists(downloadTestPath))
                {
                    Directory.CreateDirectory(downloadTestPath);
                }
            }

            // Passing a folder path to Process.Start hands it to the shell, which opens the folder
            // in a file browser window.
            Process.Start(downloadTestPath);
        }
    }
}
