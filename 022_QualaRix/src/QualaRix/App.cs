using System;
using System.Windows;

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
            app.Run(app.MainWindow);
        }
    }
}
