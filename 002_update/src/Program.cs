using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;

namespace update
{
    /// <summary>
    /// update.exe: QualaRix starts it with "start in QualaRix" once an upgrade is downloaded and
    /// unpacked into AppFiles, and the versions are in tempversion.xml. It waits for the program to
    /// exit, stops the background service, copies the unpacked files over the program's folder,
    /// records the new versions in the program's version file, starts the service again and
    /// starts the program.
    /// </summary>
    internal static class Program
    {
        private const string ServiceName = "Service";

        private static int Main(string[] args)
        {
            if (string.Join(" ", args) != "start in QualaRix")
            {
                return 1;
            }
            for (int i = 0; i < 100 && Process.GetProcessesByName("QualaRix").Length > 0; i++)
            {
                Thread.Sleep(100);
            }
            bool service = Service(SrvManager.StopSrv);
            Copy(AppConfig.UpdateAppDownFilesTempDirectoryPath, AppConfig.BaseDirectory);
            string versionFile = Path.Combine(AppConfig.BaseDirectory, "Config", "version.xml");
            XmlDocument version = new XmlDocument();
            version.XmlResolver = null;
            version.Load(versionFile);
            version.SelectSingleNode("/version/code").InnerText = TempVersionConfigHelper.GetVersionCode();
            version.SelectSingleNode("/version/ProCode").InnerText = TempVersionConfigHelper.GetProVersionCode();
            version.Save(versionFile);
            if (service)
            {
                Service(SrvManager.StartSrv);
            }
            Process.Start(new ProcessStartInfo(Path.Combine(AppConfig.BaseDirectory, "QualaRix.exe")) { WorkingDirectory = Environment.CurrentDirectory, UseShellExecute = false });
            return 0;
        }

        /// <summary>Stops or starts the background service where the machine has service control.</summary>
        private static bool Service(Action<string> control)
        {
            try
            {
                if (!SrvManager.isServiceIsExisted(ServiceName))
                {
                    return false;
                }
                control(ServiceName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Copies every unpacked file over the program's folder, except this running exe.</summary>
        private static void Copy(string from, string to)
        {
            if (!Directory.Exists(from))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(from))
            {
                if (!Path.GetFileName(file).Equals("update.exe", StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
                }
            }
            foreach (string folder in Directory.GetDirectories(from))
            {
                string target = Path.Combine(to, Path.GetFileName(folder));
                Directory.CreateDirectory(target);
                Copy(folder, target);
            }
        }
    }
}
