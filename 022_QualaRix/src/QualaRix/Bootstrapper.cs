/*
 * Prism Unity bootstrapper: it lists the modules in the catalog, creates Shell as the window, and
 * in InitializeShell makes it the application's main window and shows it.
 */
using System.Windows;
using Microsoft.Practices.Prism.UnityExtensions;

namespace QualaRix
{
    /// <summary>
    /// 模块目录：Settings 在前，它注册共用的服务并建立各区域
    /// </summary>
    public class Bootstrapper : UnityBootstrapper
    {
        protected override void ConfigureModuleCatalog()
        {
            ModuleCatalog.AddModule(typeof(global::QualaRix.Settings.Settings))
                .AddModule(typeof(global::QualaRix.TaskCenter.TaskCenter))
                .AddModule(typeof(global::QualaRix.Apps.Apps))
                .AddModule(typeof(global::QualaRix.Contacts.Contacts))
                .AddModule(typeof(global::QualaRix.Medias.Medias))
                .AddModule(typeof(global::QualaRix.SMSs.SMSs))
                .AddModule(typeof(global::QualaRix.Searchs.Searchs))
                .AddModule(typeof(global::QualaRix.Update.Update));
        }

        protected override DependencyObject CreateShell()
        {
            return new Shell();
        }

        protected override void InitializeShell()
        {
            // App.Main passes this MainWindow to app.Run, so the window has to be set and shown
            // here before the bootstrapper returns.
            Application.Current.MainWindow = (Window)Shell;
            Application.Current.MainWindow.Show();
        }
    }
}
