/*
 * Downloads, unpacks and installs Android USB drivers, either the common 32- or 64-bit package or
 * a device-specific one. The static deviceCode must be set before DownloadDriver,
 * EncryptDeviceData or an install that succeeds, since success saves it to the local store. The
 * static currentDriverPath is set by DownloadDriver or SetupCommonDriver and read by SetupDriver,
 * so one of those must run first. Installing copies the matching DPInst tool into the driver
 * folder as DPInst.exe and runs it elevated with /PATH. WMI reports the processor width, and
 * anything other than "64" is treated as 32-bit.
 */
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.Model;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Linq;
using System.Security.Principal;
using Ionic.Zip;

namespace QualaRix.Service.Connect
{
    public class DeviceDriver
    {
        #region 属性

        /// <summary>
        /// DownloadCommonDriver appends the same folder names used by commonDriverPath32 and
        /// commonDriverPath64, so extraction lands where SetupCommonDriver later points
        /// currentDriverPath.
        /// </summary>
        private static string commonDriverPath = Model.AppConfig.BaseDirectory + "Driver\\";
        private static string commonDriverPath32 = Model.AppConfig.BaseDirectory + "Driver\\Android USB Driver x32";
        private static string commonDriverPath64 = Model.AppConfig.BaseDirectory + "Driver\\Android USB Driver x64";

        /// <summary>
        /// Holds at most one device-specific driver, because DownloadDriver deletes this whole
        /// folder before each download.
        /// </summary>
        private static string businessDriverPath = Model.AppConfig.BaseDirectory + "Driver\\other";

        private static string DriverToolPath = Model.AppConfig.BaseDirectory + "Driver\\Tool";
        private static string installProgram64 = "DPInst64.exe";
        private static string installProgram32 = "DPInst32.exe";
        private static string installCommonProgram = "DPInst.exe";

        /// <summary>
        /// 当前设备
        /// </summary>
        public static DeviceCode deviceCode;

        /// <summary>
        /// 安装驱动当前路径
        /// </summary>
        private static string currentDriverPath;

        #endregion

        #region 方法

        /// <summary>
        /// 获取公共驱动
        /// </summary>
        /// <returns></returns>
        public static bool DownloadCommonDriver(string url)
        {
            bool result = false;
            string zipPath = string.Empty;
            string unzipPath = string.Empty;
            HttpWebClient http = new HttpWebClient();

            if (url != string.Empty)
            {
                // Any URL containing bit=32 selects the 32-bit folder; every other non-empty URL,
                // including one with bit=64, selects the 64-bit folder.
                if (url.Contains("bit=32"))
                {
                    zipPath = commonDriverPath + "Android USB Driver x32.zip"; ;
                    unzipPath = commonDriverPath + "Android USB Driver x32";
                }
                else
                {
                    zipPath = commonDriverPath + "Android USB Driver x64.zip"; ;
                    unzipPath = commonDriverPath + "Android USB Driver x64";
                }

                // The target folder is removed and recreated so files from an earlier download do
                // not sit beside the new ones. DeleteDirctory swallows errors, so locked leftovers
                // can remain.
                if (Directory.Exists(unzipPath))
                {
                    DeleteDirctory(unzipPath);
                }
                Directory.CreateDirectory(unzipPath);
                http.DownloadFile(url, zipPath);

                ZipFile zip = new ZipFile(zipPath);
                zip.ExtractAll(unzipPath,Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);

                DirectoryInfo defaultUnzipFileInfo = new DirectoryInfo(unzipPath);
                // When the archive held a single top folder and no loose files, its contents are
                // lifted one level. For example, Drivers\x.inf ends up as unzipPath\x.inf, and the
                // emptied Drivers folder stays behind.
                if (defaultUnzipFileInfo.GetFiles().Length == 0 && defaultUnzipFileInfo.GetDirectories().Length == 1)
                {
                    DirMove(defaultUnzipFileInfo.GetDirectories()[0].FullName, unzipPath);
                }
                // Success is reported once extraction returns; download and zip errors are not
                // caught here and reach the caller.
                result = true;

                if (File.Exists(zipPath))
                {
                    zip.Dispose();
                    File.Delete(zipPath);
                }
            }
            else
            {
                result = false;
            }
            

            return result;
        }


        /// <summary>
        /// 下载驱动
        /// </summary>
        public static bool DownloadDriver()
        {
            bool result = false;
            string zipPath = string.Empty;
            string unzipPath = string.Empty;
            HttpWebClient http = new HttpWebClient();

            // With an empty DOWNLOADURL, nothing on disk is touched and false is returned.
            if (deviceCode.DOWNLOADURL != string.Empty)
            {
                if (Directory.Exists(businessDriverPath))
                {
                    DeleteDirctory(businessDriverPath);
                }
                // Archive and folder are named from VID and PID: VID 1234 and PID ABCD give
                // other\1234_ABCD.zip and other\1234_ABCD.
                zipPath = businessDriverPath + "\\" + deviceCode.VID + "_" + deviceCode.PID + ".zip";
                unzipPath = businessDriverPath + "\\" + deviceCode.VID + "_" + deviceCode.PID;

                if (Directory.Exists(unzipPath))
                {
                    DeleteDirctory(unzipPath);
                }
                Directory.CreateDirectory(unzipPath);
                http.DownloadFile(deviceCode.DOWNLOADURL, zipPath);

                using (ZipFile zip = new ZipFile(zipPath))
                {
                    zip.ExtractAll(unzipPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }

                DirectoryInfo defaultUnzipFileInfo = new DirectoryInfo(unzipPath);
                if (defaultUnzipFileInfo.GetFiles().Length == 0 && defaultUnzipFileInfo.GetDirectories().Length == 1)
                {
                    DirMove(defaultUnzipFileInfo.GetDirectories()[0].FullName, unzipPath);
                }
                result = true;

                // Only a completed download sets currentDriverPath, which SetupDriver then
                // installs from.
                currentDriverPath = unzipPath;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="path"></param>
        private static void DeleteDirctory(string path)
        {
            // Deletes the files, then recurses into subfolders, then removes the folder itself.
            // Any exception ends the attempt silently, leaving the remainder in place.
            try
            {
                foreach (FileInfo file in new DirectoryInfo(path).GetFiles())
                {
                    File.Delete(file.FullName);
                }
                foreach (DirectoryInfo childDirectory in new DirectoryInfo(path).GetDirectories())
                {
                    DeleteDirctory(childDirectory.FullName);
                }
                Directory.Delete(path, true);
            }
            catch
            { }
        }

        /// <summary>
        /// dir移动
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="desPath"></param>
        private static void DirMove(string sourcePath, string desPath)
        {
            // Moves files and subfolders of sourcePath into desPath, skipping any name that
            // already exists there. Nothing is overwritten, and skipped items stay in sourcePath.
            try
            {
                foreach (FileInfo file in new DirectoryInfo(sourcePath).GetFiles())
                {
                    if (!File.Exists(desPath + "\\" + file.Name))
                    {
                        File.Move(file.FullName, desPath + "\\" + file.Name);
                    }
                }
                foreach (DirectoryInfo childDirectory in new DirectoryInfo(sourcePath).GetDirectories())
                {
                    if (!Directory.Exists(desPath + "\\" + childDirectory.Name))
                    {
                        Directory.Move(childDirectory.FullName, desPath + "\\" + childDirectory.Name);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// 加密设备数据看起
        /// </summary>
        /// <returns>加密数据</returns>
        internal static string EncryptDeviceData()
        {
            string loginMD5Key = string.Empty;
            string switchvid = string.Empty;
            string switchpid = string.Empty;
            string switchHashCode = string.Empty;
            string switchMD5Key = string.Empty;

            switchvid = deviceCode.VID;
            switchpid = deviceCode.PID;
            switchHashCode = Model.AppConfig.DeviceFeedBackCode;
            // The code is HashString(HashString(VID) + PID + DeviceFeedBackCode), so a receiver
            // holding the same feedback code can recompute it from vid and pid. For VID 1234 and
            // PID ABCD, the result reads vid=1234&pid=ABCD&code= followed by that hash.
            switchMD5Key = EncryptMD5String.HashString(EncryptMD5String.HashString(switchvid) + switchpid + switchHashCode);

            //构造传递数据
            loginMD5Key = "vid=" + switchvid;
            loginMD5Key += "&pid=" + switchpid;
            loginMD5Key += "&code=" + switchMD5Key;
            return loginMD5Key;
        }


        #region 判断系统是32位/64位/其他

        /// <summary>
        /// 判断系统是32位/64位/其他
        /// </summary>
        /// <returns></returns>
        public static string Distinguish64or32System()
        {
            try
            {
                #region wmi

                string addressWidth = string.Empty;
                ConnectionOptions connectionOptions = new ConnectionOptions();
                ManagementScope managementScope = new ManagementScope(@"\\localhost", connectionOptions);
                // Reads AddressWidth for every processor row and keeps the last value, typically
                // 32 or 64. Returns an empty string when the query throws or finds no rows.
                ObjectQuery objectQuery = new ObjectQuery("select AddressWidth from Win32_Processor");
                ManagementObjectSearcher manObjectSearcher = new ManagementObjectSearcher(managementScope, objectQuery);
                ManagementObjectCollection manObjectCollection = manObjectSearcher.Get();
                foreach (ManagementObject manObject in manObjectCollection)
                {
                    addressWidth = manObject["AddressWidth"].ToString();
                }
                return addressWidth;
                #endregion

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// 安装通用驱动
        /// </summary>
        /// <returns></returns>
        public static bool SetupCommonDriver()
        {
            bool result = false;

            string setupProgramName = installProgram32;
            string systemArch = Distinguish64or32System();
            // Both checks compare against exactly "64", so an empty result from a failed query
            // selects the 32-bit tool and package.
            if (string.Equals(systemArch, "64"))
            {
                setupProgramName = installProgram64;
            }

            if (string.Equals(systemArch, "64"))
            {
                DownloadCommonDriver(Model.AppConfig.CommonDriverURL64);
                currentDriverPath = commonDriverPath64;
            }
            else
            {
                DownloadCommonDriver(Model.AppConfig.CommonDriverURL32);
                currentDriverPath = commonDriverPath32;
            }

            // The width-specific installer is copied in under the common name DPInst.exe only when
            // that file is missing, so the command line below is the same for both widths.
            if (!File.Exists(currentDriverPath + "\\" + installCommonProgram))
            {
                File.Copy(DriverToolPath + "\\" + setupProgramName, currentDriverPath + "\\" + installCommonProgram, true);
            }

            string arguments = "  /PATH " + "\"" + currentDriverPath + "\"";

            string setupResult = execOuterProgramAsAdministrator(currentDriverPath + "\\" + installCommonProgram, arguments);
            // Only a result containing SUCCESS, in any letter case, counts.
            // execOuterProgramAsAdministrator returns exactly that word for exit code 256 and an
            // empty string on any exception.
            if (setupResult.ToUpper().IndexOf("SUCCESS") > -1)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 安装驱动
        /// </summary>
        /// <returns></returns>
        public static bool SetupDriver()
        {
            bool result = false;

            //判断系统
            string setupProgramName = installProgram32;
            string systemArch = Distinguish64or32System();
            if (string.Equals(systemArch, "64"))
            {
                setupProgramName = installProgram64;
            }


            // currentDriverPath comes from the most recent DownloadDriver or SetupCommonDriver, so
            // this installs whichever driver was prepared last.
            if (!File.Exists(currentDriverPath + "\\" + installCommonProgram))
            {
                File.Copy(DriverToolPath + "\\" + setupProgramName, currentDriverPath + "\\" + installCommonProgram, true);
            }
            DirectoryInfo defaultUnzipFileInfo = new DirectoryInfo(currentDriverPath);

            string arguments = "  /PATH " + "\"" + currentDriverPath + "\"";

            string setupResult = execOuterProgramAsAdministrator(currentDriverPath + "\\" + installCommonProgram, arguments);
            if (setupResult.ToUpper().IndexOf("SUCCESS") > -1)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 执行外部程序
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        private static string execOuterProgram(string proName, string arguments)
        {
            string returnValue = string.Empty;
            ProcessStartInfo pro = new ProcessStartInfo();
            pro.WorkingDirectory = string.Empty;
            pro.CreateNoWindow = true;
            pro.RedirectStandardInput = true;
            pro.RedirectStandardOutput = true;
            pro.UseShellExecute = false;
            pro.FileName = proName;
            pro.Arguments = arguments;
            pro.Verb = "RunAs";
            Process proCommand = Process.Start(pro);
            proCommand.WaitForExit();
            StreamReader sOut = proCommand.StandardOutput;
            // Reads at most five lines after the process has exited, joined without separators.
            for (int i = 0; i < 5; i++)
            {
                returnValue += sOut.ReadLine();
            }
            proCommand.Close();
            return returnValue;
        }

        /// <summary>
        /// 执行外部程序
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        private static string execOuterProgramAsAdministrator(string proName, string arguments)
        {
            string returnValue = string.Empty;
            ProcessStartInfo pro = new ProcessStartInfo();
            pro.CreateNoWindow = true;
            // Shell execution with the runas verb asks Windows to start the installer elevated. If
            // the user declines, Process.Start throws and the catch returns an empty string.
            pro.UseShellExecute = true;
            pro.FileName = proName;
            pro.Arguments = arguments;
            pro.Verb = "runas";
            try
            {
                Process proCommand = Process.Start(pro);
                proCommand.WaitForExit();
                // Exit code 256 is treated as a successful install: deviceCode is saved to the
                // local store and SUCCESS is returned.
                if (proCommand.ExitCode == 256)
                {
                    LocalDbHelper.Save<DeviceCode>(deviceCode);
                    return "SUCCESS";
                }
                else
                {
                    StreamReader sOut = proCommand.StandardOutput;
                    for (int i = 0; i < 5; i++)
                    {
                        returnValue += sOut.ReadLine();
                    }

                    proCommand.Close();
                    return returnValue;
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 是否以管理员身份启动
        /// </summary>
        /// <returns></returns>
        internal static bool IsRunAsAdmin()
        {
            // Checks whether the current Windows identity is in the Administrators role. Under
            // UAC, an unelevated process of an administrator usually reports false.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }



        #endregion
    }
}
