/*
 * Downloads, unpacks and installs USB device drivers by running a driver-install tool and reading
 * its console output. DownloadDriver fetches a zip named after deviceCode's VID and PID, extracts
 * it under the working directory and stores that folder in currentDriverPath, which SetupDriver
 * then installs from. SetupCommonDriver instead points currentDriverPath at the bundled 32- or
 * 64-bit driver folder and installs from there. Both install methods copy the matching tool into
 * the driver folder when absent, run it through execOuterProgram and report success when its
 * output contains "SUCCESS".
 */
using System;
using System.Diagnostics;
using QualaRix.Common.Tools;
using System.IO;
using Ionic.Zip;
using QualaRix.IService;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Common;
using QualaRix.Model.Client;


namespace QualaRix.Service.Connect
{
    public class DeviceDriver
    {
        /// <summary>
        /// These paths are fixed from Environment.CurrentDirectory when the class is first used, so
        /// a later change of working directory does not move them.
        /// </summary>
        static string commonDriverPath32 = Environment.CurrentDirectory + "\\Driver\\Android USB Driver x32";
        static string commonDriverPath64 = Environment.CurrentDirectory + "\\Driver\\Android USB Driver x64";

        /// <summary>
        /// Download area for device-specific packages; DownloadDriver wipes it on every call, so
        /// only the latest package is kept.
        /// </summary>
        static string businessDriverPath = Environment.CurrentDirectory + "\\Driver\\other";



        static string DriverToolPath = Environment.CurrentDirectory + "\\Driver\\Tool";

        /// <summary>
        /// The tools live in DriverToolPath and are copied into each driver folder under the single
        /// name in installCommonProgram.
        /// </summary>
        static string installProgram64 = "DPInst64.exe";
        static string installProgram32 = "DPInst32.exe";

        static string installCommonProgram = "DPInst.exe";

        /// <summary>
        /// Must be set by the caller before DownloadDriver; its DOWNLOADURL, VID and PID select the
        /// package.
        /// </summary>
        public static DeviceCode deviceCode;

        /// <summary>
        /// Shared between calls: SetupDriver installs from whatever folder the last DownloadDriver
        /// or SetupCommonDriver left here.
        /// </summary>
        static string currentDriverPath;
        /// <summary>
        /// 下载驱动
        /// </summary>
        public static bool DownloadDriver()
        {
            bool isSuccess = false;
            string zipFilePath = string.Empty;
            string decompressionFilePath = string.Empty;
            var httpWebClient = new HttpWebClient();
            //驱动状态
            if (deviceCode.DOWNLOADURL != string.Empty)
            {
                //清除之前驱动文件

                if (Directory.Exists(businessDriverPath))
                {
                    DeleteDirctory(businessDriverPath);
                }
                //设定驱动包的本地
                zipFilePath = businessDriverPath + "\\" + deviceCode.VID + "_" + deviceCode.PID + ".zip";
                //驱动包的解压文件夹
                decompressionFilePath = businessDriverPath + "\\" + deviceCode.VID + "_" + deviceCode.PID;

                // With VID 18D1 and PID 4EE2 the package is saved as Driver\other\18D1_4EE2.zip
                // and extracted into the sibling folder Driver\other\18D1_4EE2.
                if (Directory.Exists(decompressionFilePath))
                {
                    DeleteDirctory(decompressionFilePath);
                }



                //创建目录
                Directory.CreateDirectory(decompressionFilePath);

                //下载驱动
                httpWebClient.DownloadFile(deviceCode.DOWNLOADURL, zipFilePath);
                //解压驱动
                using (var zip = new ZipFile(zipFilePath))
                {
                    // Files already present in the target folder are overwritten without
                    // prompting.
                    zip.ExtractAll(decompressionFilePath, ExtractExistingFileAction.OverwriteSilently);
                }

                // When the archive wraps everything in one top folder, its contents are lifted to
                // the extraction root so the tool's /PATH sees the driver files directly; a zip
                // holding only pkg\a.inf ends with a.inf at the root, while the emptied pkg folder
                // stays.
                var dirInfo = new DirectoryInfo(decompressionFilePath);

                //如根目录为空，则往上移

                if (dirInfo.GetFiles().Length == 0 && dirInfo.GetDirectories().Length == 1)
                {
                    DirMove(dirInfo.GetDirectories()[0].FullName, decompressionFilePath);
                }


                // Download or extraction errors are not caught here, so they reach the caller as
                // exceptions rather than a false result.
                isSuccess = true;
                currentDriverPath = decompressionFilePath;
            }
            else
            {
                // An empty URL returns false without touching the disk or currentDriverPath.
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// 删除文件及文件夹
        /// </summary>
        /// <param name="path"></param>
        private static void DeleteDirctory(string path)
        {
            // Deletes files, then recurses into subfolders, then removes the folder itself; any
            // error is ignored, so locked files may be left behind silently.
            try
            {
                foreach (FileInfo fl in (new DirectoryInfo(path)).GetFiles())
                {
                    System.IO.File.Delete(fl.FullName);
                }
                foreach (DirectoryInfo subDir in new DirectoryInfo(path).GetDirectories())
                {
                    DeleteDirctory(subDir.FullName);
                }
                Directory.Delete(path, true);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 文件移动
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="desPath"></param>
        private static void DirMove(string sourcePath, string desPath)
        {

            // Moves only the top-level entries; names that already exist in the destination are
            // skipped and remain in the source, and an error stops the move part way without being
            // reported.
            try
            {
                foreach (FileInfo fl in (new DirectoryInfo(sourcePath)).GetFiles())
                {
                    if (!System.IO.File.Exists(desPath + "\\" + fl.Name))
                    {
                        System.IO.File.Move(fl.FullName, desPath + "\\" + fl.Name);
                    }
                }
                foreach (DirectoryInfo subDir in new DirectoryInfo(sourcePath).GetDirectories())
                {
                    if (!Directory.Exists(desPath + "\\" + subDir.Name))
                    {
                        Directory.Move(subDir.FullName, desPath + "\\" + subDir.Name);
                    }
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// 加密设备硬件数据
        /// </summary>
        /// <returns></returns>
        private static string EncryptDeviceData()
        {
            string str = string.Empty;
            string vid = string.Empty;
            string pid = string.Empty;
            string codeFlag = string.Empty;
            string deviceEncryptCode = string.Empty;

            vid = deviceCode.VID;
            pid = deviceCode.PID;
            codeFlag = AppConfig.DeviceFeedBackCode;
            // The code is MD5(MD5(vid) + pid + DeviceFeedBackCode), so both vid and pid change the
            // result.
            deviceEncryptCode = EncryptMD5String.HashString((EncryptMD5String.HashString(vid) + pid + codeFlag));

            // Produces a query string of the form vid=...&pid=...&code=... with the values not
            // URL-encoded.
            str = "vid=" + vid;
            str += "&" + "pid=" + pid;
            str += "&" + "code=" + deviceEncryptCode;
            return str;
        }

        public static bool SetupCommonDriver()
        {
            // The tool matching the OS bitness is chosen, and a 64-bit OS also selects the 64-bit
            // driver folder below.
            string t = installProgram32;
            if (Environment.Is64BitOperatingSystem)
            {
                t = installProgram64;
            }

            if (Environment.Is64BitOperatingSystem)
            {
                currentDriverPath = commonDriverPath64;
            }
            else
            {
                currentDriverPath = commonDriverPath32;
            }

            // The tool is copied only once; later calls reuse the copy already in the folder.
            if (!System.IO.File.Exists(currentDriverPath + "\\" + installCommonProgram))
            {
                //拷贝文件
                System.IO.File.Copy(DriverToolPath + "\\" + t, currentDriverPath + "\\" + installCommonProgram, true);

            }

            // The folder is quoted so paths containing spaces reach the tool as one argument.
            string args = "  /PATH \"" + currentDriverPath + "\"";
            string deviceMsg = execOuterProgram(currentDriverPath + "\\" + installCommonProgram, args);

            // Upper-casing makes the match case-insensitive, so "Success" anywhere in the captured
            // lines counts.
            int flag = deviceMsg.ToUpper().IndexOf("SUCCESS");
            return flag >= 0;

        }

        /// <summary>
        /// 安装驱动
        /// </summary>
        /// <returns></returns>
        public static bool SetupDriver()
        {

            string str = string.Empty;
            string t = installProgram32;
            if (Environment.Is64BitOperatingSystem)
            {
                t = installProgram64;
            }

            // Same install steps as SetupCommonDriver, but against the folder left by the previous
            // call.
            if (!System.IO.File.Exists(currentDriverPath + "\\" + installCommonProgram))
            {
                System.IO.File.Copy(DriverToolPath + "\\" + t, currentDriverPath + "\\" + installCommonProgram, true);
            }

            DirectoryInfo TheFolder = new DirectoryInfo(currentDriverPath);
            string args = "  /PATH \"" + currentDriverPath + "\"";
            string deviceMsg = execOuterProgram(currentDriverPath + "\\" + installCommonProgram, args);

            int flag = deviceMsg.ToUpper().IndexOf("SUCCESS");
            return flag >= 0;
        }

        /// <summary>
        /// 调用安装工具
        /// </summary>
        /// <returns></returns>
        private static string execOuterProgram(string proName, string arguments)
        {
            string program = "";

            System.Diagnostics.ProcessStartInfo psi = new ProcessStartInfo();
            psi.WorkingDirectory = "";
            psi.CreateNoWindow = true;
            //不显示窗口  
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            // UseShellExecute must be false for standard output to be redirected.
            psi.UseShellExecute = false;
            psi.FileName = proName;
            psi.Arguments = arguments;

            Process p = Process.Start(psi);
            // Output is read only after the tool exits.
            p.WaitForExit();
            StreamReader From = p.StandardOutput;
            // At most the first five lines are joined with no separator, and ReadLine returns null
            // once output ends, which adds nothing; a "SUCCESS" printed later is never seen.
            for (int i = 0; i < 5; i++)
            {
                program += From.ReadLine();
            }
            p.Close();

            return program;
        }
    }
}
