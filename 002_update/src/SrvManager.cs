/*
 * Controls and installs Windows services. Services are started and stopped by name through
 * ServiceController, and a service executable is installed or uninstalled through
 * AssemblyInstaller. Install and uninstall first look for the service with a name match that
 * ignores case. Because of that check, calling either one again does nothing once the service is
 * already present or absent. The name that is checked and the file path that is installed are
 * separate arguments.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceProcess;
using System.Collections;
using System.Configuration.Install;

namespace update
{
    public class SrvManager
    {
        public static void StartSrv(string srvName)
        {
            ServiceController sc = new ServiceController(srvName);
            // Only the exact Stopped state triggers a start, so a paused or pending service is
            // left alone. The call returns without waiting for the service to reach Running.
            if (sc.Status.Equals(ServiceControllerStatus.Stopped))
            {
                sc.Start();
            }
        }

        public static void StopSrv(string srvName)
        {
            ServiceController sc = new ServiceController(srvName);
            // Stop is requested in every state except Stopped, pending states included, and is not
            // awaited.
            if (!sc.Status.Equals(ServiceControllerStatus.Stopped))
            {
                sc.Stop();
            }
        }

        public static void InstallSrv(string srvName,string path)
        {
            if (!isServiceIsExisted(srvName))
            {               
                String targetDir = Assembly.GetExecutingAssembly().Location;
                String filepath = path;
                InstallmyService(null, filepath);
            }
        }

        public static void UninstallSrv(string srvName, string path)
        {
            if (isServiceIsExisted(srvName))
            {
                String targetDir = Assembly.GetExecutingAssembly().Location;
                String filepath = path;
                UnInstallmyService(filepath);
            }
        }

        //检测控制器是否存在
        public static bool isServiceIsExisted(string NameService) 
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController s in services)
            {
                // Both names are lowered before comparing, so for example "MySrv" matches "mysrv".
                if (s.ServiceName.ToLower() == NameService.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        public static void InstallmyService(IDictionary stateSaver, string filepath)
        {
            AssemblyInstaller Installer = new AssemblyInstaller();
            // A fresh install context is created for this assembly instead of reusing an existing
            // one.
            Installer.UseNewContext = true;
            Installer.Path = filepath;
            Installer.Install(stateSaver);
            // Commit runs after Install succeeds and completes the installation with the same
            // state dictionary.
            Installer.Commit(stateSaver);
            Installer.Dispose();
        }

        public static void UnInstallmyService(string filepath)
        {
            AssemblyInstaller Installer = new AssemblyInstaller();
            Installer.UseNewContext = true;
            Installer.Path = filepath;
            Installer.Uninstall(null);
            Installer.Dispose();
        }
    }
}
