/*
 * Builds SettingsViewModel and calls OnNavigatedTo as navigation does, checking the dialog's
 * properties and the per-user Run registry value. The second test registers ConnectService and a
 * phone reader that reads nothing in the Locator container, then follows PhoneConnectEvent through
 * a connect and an unplug. Both read services through ServiceLocator, so Locator.Ensure runs first
 * in each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Win32;
using QualaRix.Common.Tools;
using QualaRix.Model.Service;
using QualaRix.IService.Connect;
using QualaRix.IService.DefineEvents;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Settings.ViewModels;
using Unity;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// The WPF Settings module's settings dialog, as navigation opens it (its view is WPF and is
    /// not made here).
    /// </summary>
    public class SettingsModuleTests
    {
        /// <summary>Test helper: a phone reader that reads nothing.</summary>
        private class NoPhoneInfo : QualaRix.IService.Base.IGetPhoneInfoService
        {
            /// <summary>
            /// Every member is empty and GetSNAppVersion returns 0, so connecting reads nothing
            /// through this reader.
            /// </summary>
            public void GetNecessaryPhoneInfo() { }
            public void GetUnNecessaryPhoneInfo() { }
            public void GetPhoneAboutInfo() { }
            public void GetPhoneMemoryInfo() { }
            public void GetPhoneAppInfo() { }
            public int GetSNAppVersion() { return 0; }
            public void GetContactsList() { }
            public void GetCallHistoryList() { }
        }

        private static object AutoRun()
        {
            // CreateSubKey opens the Run key, creating it when absent, so GetValue gives null
            // rather than failing when there is no entry.
            using (var run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                // Null means no auto-start entry for QualaRix.
                return run.GetValue("QualaRix");
            }
        }

        [Fact]
        public void OpeningTheSettingsDialogLoadsTheSettingsAndFollowsTheirAutoStart()
        {
            Locator.Ensure();
            var navigation = new NavigationContext(new Uri("SettingsView", UriKind.Relative));
            // With no stored settings the dialog turns start-with-system on and writes a quoted
            // Run command ending in QualaRix.exe.
            LocalDbHelper.DeleteAll<SettingsInfo>();
            var dialog = new SettingsViewModel(new EventAggregator(), new RegionManager());
            dialog.OnNavigatedTo(navigation);
            Assert.True(dialog.IsStartSelf);
            Assert.EndsWith("QualaRix.exe\"", (string)AutoRun());

            // IsStartSelf is not set in this row; after the next navigation the Run value is gone.
            LocalDbHelper.Save(new SettingsInfo { IsRom = true, IsFirstStart = false, FileSavePath = "/tmp/apks" });
            // Navigating again reads storage again, so the same view model picks up the new row.
            dialog.OnNavigatedTo(navigation);
            Assert.True(dialog.IsRom);
            Assert.Equal("/tmp/apks", dialog.SavePath);
            Assert.Null(AutoRun());
        }

        [Fact]
        public void TheConnectViewsConnectionPublishesThePhoneAndItsUnplugging()
        {
            StandInPhone.Start();
            var container = Locator.Ensure();
            // What the Settings module registers for the connection (its phone reader, whose
            // AppService Mono cannot load, reads nothing here).
            container.RegisterType<IConnectService, QualaRix.Service.Connect.ConnectService>();
            container.RegisterInstance<QualaRix.IService.Base.IGetPhoneInfoService>(new NoPhoneInfo());
            var connected = new List<bool>();
            Action<PhoneConnectStatusEventArgs> record = e => connected.Add(e.IsConnect);
            // Records each published IsConnect in order.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PhoneConnectEvent>().Subscribe(record);

            Assert.True(StandInPhone.Connect(ServiceLocator.Current.GetInstance<IConnectService>().ConnecttingPhone));
            // The shared AppContext in the container marks the connection.
            Assert.True(ServiceLocator.Current.GetInstance<QualaRix.Common.AppContext>().HasConnected);

            string about = Path.Combine(StandInPhone.Folder, "about.json");
            // Moving about.json away makes the next connect fail; finally puts it back for later
            // tests.
            File.Move(about, about + ".unplugged");
            try
            {
                Assert.False(ServiceLocator.Current.GetInstance<IConnectService>().ConnecttingPhone());
            }
            finally
            {
                File.Move(about + ".unplugged", about);
            }
            // Exactly two events in order: true for the connect, false for the failed one.
            Assert.Equal(new[] { true, false }, connected);
        }
    }
}
