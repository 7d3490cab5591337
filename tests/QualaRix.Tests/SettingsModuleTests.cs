using System;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Win32;
using QualaRix.Common.Tools;
using QualaRix.Model.Service;
using QualaRix.Settings.ViewModels;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// The WPF Settings module's settings dialog, as navigation opens it (its view is WPF and is
    /// not made here).
    /// </summary>
    public class SettingsModuleTests
    {
        private static object AutoRun()
        {
            using (var run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                return run.GetValue("QualaRix");
            }
        }

        [Fact]
        public void OpeningTheSettingsDialogLoadsTheSettingsAndFollowsTheirAutoStart()
        {
            Locator.Ensure();
            var navigation = new NavigationContext(new Uri("SettingsView", UriKind.Relative));
            LocalDbHelper.DeleteAll<SettingsInfo>();
            var dialog = new SettingsViewModel(new EventAggregator(), new RegionManager());
            dialog.OnNavigatedTo(navigation);
            Assert.True(dialog.IsStartSelf);
            Assert.EndsWith("QualaRix.exe\"", (string)AutoRun());

            LocalDbHelper.Save(new SettingsInfo { IsRom = true, IsFirstStart = false, FileSavePath = "/tmp/apks" });
            dialog.OnNavigatedTo(navigation);
            Assert.True(dialog.IsRom);
            Assert.Equal("/tmp/apks", dialog.SavePath);
            Assert.Null(AutoRun());
        }
    }
}
