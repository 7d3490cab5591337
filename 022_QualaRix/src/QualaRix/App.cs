/*
 * Entry point: the App is created before the bootstrapper runs because InitializeShell sets
 * Application.Current.MainWindow, which Run then uses; an update check comes in between.
 */
using System;
using System.Windows;
using CommonServiceLocator;
using QualaRix.IService.Update;

namespace QualaRix
{
    /// <summary>
    /// 程序入口：引导程序创建容器、主窗口并加载各模块
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            var app = new App();
            new Bootstrapper().Run();
            // 启动时检查更新，之后进入连接页面
            ServiceLocator.Current.GetInstance<IAppUpdateService>().CheckUpdatePro(true);
            app.Run(app.MainWindow);
        }
    }
}
