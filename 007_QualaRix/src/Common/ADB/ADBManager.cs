/*
 * Builds adb command lines for device, app and file operations and hands them to
 * ADBCommand.Execute, returning adb's raw output. Arguments that adb itself receives are wrapped
 * in double quotes. Paths passed after "shell" go through QuoteShellArgument, because the device
 * shell parses them a second time. AnalyseInstallResult turns install output into a success flag
 * and a readable message taken from the ApkInstallFailure descriptions.
 */
using QualaRix.Common.Tools;
using System;
using System.ComponentModel;
namespace QualaRix.Common.ADB
{
    public class ADBManager
    {
        public static string Devices()
        {
            return ADBCommand.execADBProgram();
        }

        public static string Forward()
        {
            // adb forward maps host TCP port 6100 to port 8899 on the device; only the first five
            // output lines are kept.
            string str = "forward tcp:6100 tcp:8899 ";
            return ADBCommand.Execute(str,5,0,1);
        }

        public static string Broadcast()
        {
            //ADB发送广播，发起应用
            string str = "shell am start -n com.zalronia.market/com.zalronia.suite.activity.MainActivity";
            // am start launches the activity named by the -n component on the device; up to five
            // lines of output are returned.
            return ADBCommand.Execute(str,5,0,1);
        }


        /// <summary>
        /// 安装SNSuite
        /// </summary>
        /// <returns></returns>
        public static string InstallSNSuite(string appPath)
        {
            string cmdString = " install -r ";
            string fullString = cmdString + "\"" + appPath + "\"";
            // Same command as UpdateSNSuite, but the 15000 ms value starts ADBCommand's watchdog,
            // so adb is killed if the install has not returned within 15 seconds. UpdateSNSuite
            // waits as long as adb runs.
            return ADBCommand.Execute(fullString, 0, 15000,0);
        }

 
        /// <summary>
        /// 更新SNSuite
        /// </summary>
        /// <returns></returns>
        public static string UpdateSNSuite(string appPath)
        {
            string cmdString = " install -r ";
            string fullString = cmdString + "\"" + appPath + "\"";
            return ADBCommand.Execute(fullString, 0, 0, 0);
        }



        /// <summary>
        /// 安装App
        /// </summary>
        public static string InstallApp(string appPath)
        {
            return UpdateApp(appPath);
        }

        /// <summary>
        /// 升级App: -r replaces the installed copy, which an update needs. The callers ask for
        /// replace on some models; -r is given for every model, so it adds nothing.
        /// </summary>
        public static string UpdateApp(string appPath, bool replace = false)
        {
            string fullString = " install -r " + "\"" + appPath + "\"";
            return ADBCommand.Execute(fullString, 0, 0, 0);
        }

        /// <summary>
        /// 获取状态
        /// </summary>
        /// <returns></returns>
        public static string GetState()
        {
            string cmdString = " get-state";
            // get-state prints the device's connection state; up to five lines are kept.
            return ADBCommand.Execute(cmdString, 5, 0, 0);
        }

        /// <summary>
        /// 分析安装错误
        /// </summary>
        public static bool AnalyseInstallResult(string installResult, out string message)
        {
            bool result = false;
            message = string.Empty;
            // Success is tested first, so output containing both words counts as success. For
            // output with "Failure", the text from "Failure" onward is logged. The message becomes
            // the Description of the first ApkInstallFailure member whose name occurs in the
            // output; if none occurs, the message stays empty and the result is false.
            if (installResult.IndexOf("Success") > -1)
            {
                result = true;
            }
            else if (installResult.IndexOf("Failure") > -1)
            {
                LoggingHelper.Error(installResult.Substring(installResult.IndexOf("Failure")));
                //通过反射获取error描述信息
                Type errorType = typeof(ApkInstallFailure);
                //获取枚举中的所有错误
                string[] errorNames = Enum.GetNames(errorType);
                // Members are tried in declaration order, and the first name found as a substring
                // wins.
                foreach (string errorName in errorNames)
                {
                    if (installResult.IndexOf(errorName) > -1)
                    {
                        //获取到错误类型的描述
                        System.Reflection.FieldInfo errorField = errorType.GetField(errorName);
                        if (errorField != null)
                        {
                            DescriptionAttribute[] errorDesInfo = (DescriptionAttribute[])errorField.GetCustomAttributes(typeof(DescriptionAttribute), false);
                            message = errorDesInfo[0].Description;
                        }
                        else
                        { 
                            message = "异常错误";
                        }
                        break;
                    }
                }
            }
            else
            {
                // Output containing neither word is logged whole and reported as an unknown error.
                LoggingHelper.Error(installResult);
                message = "未知错误";
            }
            return result;
        }

        /// <summary>
        /// 卸载App
        /// 重要目标文件：
        ///data/data/$packageName
        ///data/app/$packageName-*.apk
        /// </summary>
        /// <returns></returns>
        public static string UninstallApp(string appPath)
        {
            string cmdString = " uninstall ";
            string fullString = cmdString + "\"" + appPath + "\"";
            // adb uninstall takes a package name, so appPath must hold one; it is only wrapped in
            // double quotes.
            var result = ADBCommand.Execute(fullString, 0, 0, 0);
            return result;
        }

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="appPath"></param>
        /// <returns></returns>
        public static string MoveApp(string appPath,bool InRom)
        {
            string cmdString;
            // Reinstalls with -r, plus -s when InRom is true or -f when false. In adb install
            // these flags select SD-card and internal storage respectively.
            if (InRom)
            {
                cmdString = " install -r -s ";
            }
            else
            {
                cmdString = " install -r -f ";
            }
            
            string fullString = cmdString + "\"" + appPath + "\"";
            var result = ADBCommand.Execute(fullString, 0, 0, 0);
            return result;
        }



        /// <summary>
        /// 添加资源
        /// </summary>
        /// <param name="localFilePath"></param>
        /// <param name="mobileFilePath"></param>
        /// <returns></returns>
        public static string AddResource(string localFilePath, string mobileFilePath)
        {
            //adb push  /sdcard/ /sdcard/apkPackageName/test.jpg;
            string cmdString = "push \"" + localFilePath + "\" \"" + mobileFilePath + "\"";
            // Both paths go straight to adb and no device shell parses them, so double quotes are
            // enough here.
            return ADBCommand.Execute(cmdString, 0, 0, 0);
        }

        /// <summary>
        /// 下载资源
        /// </summary>
        /// <param name="localFilePath"></param>
        /// <param name="mobileFilePath"></param>
        /// <returns></returns>
        public static string DownloadResource(string localFilePath, string mobileFilePath)
        {
            //adb pull /sdcard/apkPackageName/gao /sdcard/
           
            string cmdString = "pull \"" + mobileFilePath + "\" \"" + localFilePath + "\"";
            return ADBCommand.Execute(cmdString, 0, 0, 0);
        }

        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="mobileFilePath"></param>
        /// <returns></returns>
        public static string DeleteResource(string mobileFilePath)
        {
            //adb shell rm /sdcard/apkPackageName/test.jpg
            string cmdString = "shell rm  " + QuoteShellArgument(mobileFilePath);
            // Text after "shell" is parsed again on the device, so the path is single-quoted by
            // QuoteShellArgument.
            return ADBCommand.Execute(cmdString, 0, 0, 0);
        }


        /// <summary>
        /// 更改文件名称
        /// </summary>
        /// <param name="orginName"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public static string Renaming(string orginName,string newName)
        {
            //adb shell rename /sdcard/apkPackageName/test.jpg
            string cmdString = "shell rename " + QuoteShellArgument(orginName) + " " + QuoteShellArgument(newName);
            return ADBCommand.Execute(cmdString, 0, 0, 0);
        }

        /// <summary>
        /// 查看资源
        /// </summary>
        /// <param name="mobileFilePath"></param>
        /// <returns></returns>
        public static string TestResource(string mobileFilePath)
        {
            string cmdString = " shell ls " + QuoteShellArgument(mobileFilePath);
            return ADBCommand.Execute(cmdString, 0, 0, 0);
        }


        /// <summary>
        /// 新建目录
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public static string CreateFolder(string folderPath)
        {
            // -p creates missing parent folders and does not fail when the folder already exists.
            string cmdString = "shell mkdir -p " + QuoteShellArgument(folderPath);
            return ADBCommand.Execute(cmdString, 0, 0, 0);
        }

        /// <summary>
        /// 截屏
        /// </summary>
        /// <returns></returns>
        public static string Screenshot(string mobilePath,string localPath)
        {
            string cmdStringScreen = "shell /system/bin/screencap -p " + QuoteShellArgument(mobilePath);
            string cmdStringPull = "pull \"" + mobilePath + "\" \"" + localPath + "\"";
            // The capture must finish on the device before the pull can copy the file. The
            // capture's output is discarded, and only the pull's output is returned.
            ADBCommand.Execute(cmdStringScreen, 0, 0, 0);
            return ADBCommand.Execute(cmdStringPull, 0, 0, 0); 
        }

        /// <summary>
        /// 为手机端shell命令转义参数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string QuoteShellArgument(string value)
        {
            // Null or empty input is returned unchanged, so the command then ends without a path
            // argument.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Wraps the value in single quotes and turns each embedded quote into '\'' so the
            // device shell sees one literal argument; for example a'b becomes 'a'\''b'.
            return "'" + value.Replace("'", "'\\''") + "'";
        }

    }
}
