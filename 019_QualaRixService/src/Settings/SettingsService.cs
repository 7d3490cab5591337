using System;
using System.IO;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IService.Settings;

namespace QualaRix.Service.Settings
{
    public class SettingsService : ISettingsService
    {
        private string _savePath = "D:\\Zalronia\\app";
        public string SavePath
        {
            get
            {
                // A null or empty path falls back to drive D if present, else drive C.
                if (string.IsNullOrEmpty(_savePath))
                {
                    if (Directory.Exists("D:"))
                    {
                        return "D:\\Zalronia\\app";
                    }
                    return "C:\\Zalronia\\app";
                }
                return _savePath;
            }
        }

        public void SetDefaultSettings()
        {
            //初始化设置
            var settingModel = new SettingsInfo
            {
                IsRom = true,
                IsCloseApp = false,
                IsStartSelf = true,
                IsRelativeApk = true,
                FileSavePath = SavePath
            };
            // New settings are saved only after the old rows are cleared, so a failed delete keeps
            // the old settings instead of adding a second record.
            var result = LocalDbHelper.DeleteAll<SettingsInfo>();
            if (result)
            {
                LocalDbHelper.Save(settingModel);
            }
            //关联apk文件
            var appPath = AppDomain.CurrentDomain.BaseDirectory + "QualaRix.exe";
            var fileKind = ".apk";

            // Runs even when the settings save was skipped.
            RegistryHelper.SaveReg(appPath, fileKind);

        }
    }
}
