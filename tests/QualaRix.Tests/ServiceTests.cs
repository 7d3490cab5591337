/*
 * Reaches the WinForms services through Factory's static members with no service locator, checking
 * results partly in the phone folder's JSON. ChangeApps rewrites apps.json before a connect so the
 * agent sees a missing or old package, and App reads the file back afterwards. Connects go through
 * StandInPhone.Connect, which waits for the app lists the connection reads again in the
 * background, so no two such reads overlap.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using QualaRix.Common.Tools;
using QualaRix.Model;
using QualaRix.Model.Extension;
using QualaRix.Model.Service;
using QualaRix.Service;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// The WinForms program's services as it reaches them, through Factory, on the stand-in phone.
    /// </summary>
    public class ServiceTests
    {
        public ServiceTests()
        {
            StandInPhone.Start();
            Locator.None();
        }

        private static void ChangeApps(Func<JArray, JArray> change)
        {
            // The callback may edit the parsed array in place and return it or return a new one;
            // the whole text then replaces apps.json in one step.
            StandInPhone.Replace("apps.json", change(JArray.Parse(StandInPhone.Read("apps.json"))).ToString());
        }

        private static JObject App(string package)
        {
            // Null when the package is absent, which the uninstall checks rely on.
            return JArray.Parse(StandInPhone.Read("apps.json")).OfType<JObject>().FirstOrDefault(a => (string)a["packageName"] == package);
        }

        [Fact]
        public void ConnectInstallsTheMissingAgentAndRecordsTheConnection()
        {
            // With the agent package removed, the connection must install it, so App finds it
            // again.
            ChangeApps(apps => new JArray(apps.Where(a => (string)a["packageName"] != "com.zalronia.market")));
            Assert.True(StandInPhone.Connect(Factory.iConnectService.ConnecttingPhone));
            Assert.NotNull(App("com.zalronia.market"));
            Assert.True(DataCache<bool>.GetCache(DataCacheKey.DeviceIsConnected));
            // A successful connect leaves the connected flag and the about info in DataCache.
            Assert.Equal("Xiaomi", DataCache<ServerResult<ServerAboutPhone>>.GetCache(DataCacheKey.PhoneInformation).data.Brand);
        }

        [Fact]
        public void ConnectUpdatesAnOldAgentAndFailsWithoutAPhone()
        {
            // The agent's version is set to 1 so the connection updates it; afterwards apps.json
            // shows version 3.
            ChangeApps(apps => { apps.OfType<JObject>().First(a => (string)a["packageName"] == "com.zalronia.market")["currentVersionCode"] = 1; return apps; });
            Assert.True(StandInPhone.Connect(Factory.iConnectService.ConnecttingPhone));
            Assert.Equal(3, (int)App("com.zalronia.market")["currentVersionCode"]);

            string about = Path.Combine(StandInPhone.Folder, "about.json");
            // The flag is set true first, so clearing it can only come from CheckPhoneOut.
            DataCache<bool>.AddCache(DataCacheKey.IsLastPhoneConnect, true);
            // Moving about.json away makes the phone look unplugged; finally moves it back so
            // later tests find the phone.
            File.Move(about, about + ".unplugged");
            try
            {
                Assert.True(Factory.iConnectService.CheckPhoneOut());
                // The next plug-in connects again (MainForm's USB arrival handler reads this).
                Assert.False(DataCache<bool>.GetCache(DataCacheKey.IsLastPhoneConnect));
                // A connect now fails and leaves DeviceIsConnected false.
                Assert.False(Factory.iConnectService.ConnecttingPhone());
                Assert.False(DataCache<bool>.GetCache(DataCacheKey.DeviceIsConnected));
            }
            finally
            {
                File.Move(about + ".unplugged", about);
            }
        }

        [Fact]
        public void AnApkHandedOverByASecondStartIsInstalledOnThePhone()
        {
            // Removing the package first makes its return in apps.json show the install.
            ChangeApps(apps => new JArray(apps.Where(a => (string)a["packageName"] != "com.example.hello")));
            // The top bar's badge, which the running program has registered.
            Factory.iRegisterService.RegisterContainer(RegisterType.TopRedPointRaise, e => { });
            string apk = Path.Combine(StandInPhone.Root, "stubs", "phone", "Sample.apk");
            // SaveRelativeApkPath must return true; LocalAppInstal then installs from the path
            // GetRelativeApkPath reads back.
            Assert.True(GetConfigureFolderPath.SaveRelativeApkPath(apk));
            // What the running program does on message 101 (MainForm.WndProc, ThreadProcInstallLocalApp).
            Factory.iAppDownloadService.LocalAppInstal(GetConfigureFolderPath.GetRelativeApkPath());
            Assert.NotNull(App("com.example.hello"));
            // Another package handed over under the same name is the one installed.
            ChangeApps(apps => new JArray(apps.Where(a => (string)a["packageName"] != "com.example.reader")));
            string again = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Sample.apk");
            Directory.CreateDirectory(Path.GetDirectoryName(again));
            // The second apk is copied under the name Sample.apk in a new random folder, so only
            // its contents differ from the first.
            File.Copy(Path.Combine(StandInWeb.Folder, "apks", "com.example.reader.apk"), again);
            Factory.iAppDownloadService.LocalAppInstal(again);
            Assert.NotNull(App("com.example.reader"));
        }

        [Fact]
        public void AppManagementListsMovesAndUninstalls()
        {
            // Connecting first fills the app lists GetAppList returns.
            Assert.True(StandInPhone.Connect(Factory.iConnectService.ConnecttingPhone));
            var apps = Factory.iAppManageService.GetAppList(false);
            Assert.Contains(apps, a => a.PackageName == "com.tencent.mm");
            // With true the list holds system packages.
            Assert.Contains(Factory.iAppManageService.GetAppList(true), a => a.PackageName == "com.android.settings");

            var mm = Factory.iAppManageService.GetAppByPageName("com.tencent.mm");
            // MoveApp must report Success and turn the app's isInInternal false in apps.json.
            Assert.Equal(QualaRix.Common.ADB.InstallMessage.Success, Factory.iAppManageService.MoveApp(mm));
            Assert.False((bool)App("com.tencent.mm")["isInInternal"]);

            // The uninstall must return true and drop the package from apps.json.
            Assert.True(Factory.iAppManageService.UninstallApp(Factory.iAppManageService.GetAppByPageName("com.example.notes")));
            Assert.Null(App("com.example.notes"));
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            var settings = Factory.iSettingsService.ReadSettings();
            Assert.NotNull(settings);
            // Toggling guarantees the saved value differs from the stored one, so reading it back
            // proves the save.
            settings.IsCloseApp = !settings.IsCloseApp;
            settings.FileSavePath = "/tmp/qualarix-apps";
            Assert.True(Factory.iSettingsService.SaveSettings(settings));
            var again = Factory.iSettingsService.ReadSettings();
            Assert.Equal(settings.IsCloseApp, again.IsCloseApp);
            Assert.Equal("/tmp/qualarix-apps", again.FileSavePath);
        }

        [Fact]
        public void TheFirstRegisteredHandlerIsRaisedByType()
        {
            EventArgsInfo first = null, second = null;
            Factory.iRegisterService.RegisterContainer(RegisterType.LeftMenu_Selector, e => first = e);
            Factory.iRegisterService.RegisterContainer(RegisterType.LeftMenu_Selector, e => second = e);
            // ChangedEventContainer returns the handler kept for the type, which is invoked here
            // directly.
            Factory.iRegisterService.ChangedEventContainer(RegisterType.LeftMenu_Selector)(new EventArgsInfo());
            // The first handler registered for a type stays.
            Assert.NotNull(first);
            Assert.Null(second);
        }

        [Fact]
        public void AboutPhoneFillsTheBatteryCache()
        {
            // Clearing the cache first keeps the poll from passing on an old value.
            DataCache<ServerResult<ServerPhoneMemory>>.RemoveCache(DataCacheKey.ServerPhoneMemory);
            Factory.iAboutPhoneService.GetPhoneAboutInfo();
            // The about read fills the cache in the background, so this waits up to 100 × 100 ms =
            // 10 s before asserting.
            for (int i = 0; i < 100 && DataCache<ServerResult<ServerPhoneMemory>>.GetCache(DataCacheKey.ServerPhoneMemory) == null; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("76%", DataCache<ServerResult<ServerPhoneMemory>>.GetCache(DataCacheKey.ServerPhoneMemory).data.BatteryLevel);
        }
    }
}
