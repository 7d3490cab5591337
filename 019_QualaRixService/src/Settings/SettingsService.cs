/*
 * Keeps a single application settings record in a local database and also sends user feedback to a
 * web endpoint. ReadSettings falls back to SetDefaultSettings when no record exists.
 * SetDefaultSettings also registers the .apk extension against the application's executable.
 * SaveSettings replaces any stored record with the given one. SuggestionFeedBack posts URL-encoded
 * fields plus a hash over the content and a configured code, then maps the reply to a status
 * number.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IService.Settings;
using QualaRix.Model.Service;

namespace QualaRix.Service.Settings
{
    public class SettingsService : ISettingsService, IService.ISettingsService
    {
        private string _savePath;
        public string SavePath
        {
            get
            {
                // When no path has been set, D: is preferred if that drive exists, otherwise C:;
                // nothing here assigns _savePath, so the fallback is worked out again on every
                // read.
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
            // Defaults are saved only when clearing the old records succeeds, so a failed delete
            // leaves no default record behind.
            var result = LocalDbHelper.DeleteAll<SettingsInfo>();
            if (result)
            {
                LocalDbHelper.Save(settingModel);
            }
            //关联apk文件
            var appPath = AppDomain.CurrentDomain.BaseDirectory + "QualaRix.exe";
            var fileKind = ".apk";

            // The file association is written whether or not the default record was saved.
            RegistryHelper.SaveReg(appPath, fileKind);

        }

        /// <summary>
        /// 读取设置；没有设置时先写入默认设置
        /// </summary>
        public SettingsInfo ReadSettings()
        {
            var settings = LocalDbHelper.GetList<SettingsInfo>().FirstOrDefault();
            if (settings == null)
            {
                SetDefaultSettings();
                // The second read can still return null if the default record was not saved.
                settings = LocalDbHelper.GetList<SettingsInfo>().FirstOrDefault();
            }
            return settings;
        }

        /// <summary>
        /// 保存设置，替换原有设置
        /// </summary>
        public bool SaveSettings(SettingsInfo settingsInfo)
        {
            if (!LocalDbHelper.DeleteAll<SettingsInfo>())
            {
                return false;
            }
            settingsInfo.SequenceNumber = 0;
            return LocalDbHelper.Save(settingsInfo) != 0;
        }

        /// <summary>
        /// 意见反馈：1 成功，-1 服务器未接受，-2 请求失败
        /// </summary>
        public int SuggestionFeedBack(string content, string contactWay)
        {
            try
            {
                string postData = "content=" + HttpUtility.UrlEncode(content) + "&contact=" + HttpUtility.UrlEncode(contactWay)
                    + "&hashcode=" + EncryptMD5String.HashString(content + QualaRix.Model.AppConfig.WebPostHashCode);
                string result = new HttpWebClient().RequestData(QualaRix.Model.AppConfig.SuggestionFeedBackUrl, postData);
                // A reply containing "true" anywhere counts as success; a null or other reply
                // gives -1, and an exception gives -2.
                return result != null && result.Contains("true") ? 1 : -1;
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("意见反馈失败", ex);
                return -2;
            }
        }
    }
}
