using System;
using System.IO;
using System.Linq;
using QualaRix.Common.DeviceInfo;
using QualaRix.Common.Tools;
using QualaRix.DataService.Analysis;
using QualaRix.DataService.Search;
using QualaRix.DataService.Update;
using QualaRix.Model;
using QualaRix.Model.Server;
using QualaRix.Service;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// The program's calls to its web server, answered by the web stand-in.
    /// </summary>
    public class WebTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test.
        /// </summary>
        public WebTests()
        {
            StandInPhone.Start();
            Locator.None();
        }

        private static void OfferUpgrade(string isUpgrade)
        {
            File.WriteAllText(Path.Combine(StandInWeb.Folder, "upgrade.json"),
                "{\"innerVersion\":\"200\",\"newVersion\":\"2.0.0\",\"isUpgrade\":\"" + isUpgrade + "\",\"upgradeDesc\":\"新版本\",\"package\":\"QualaRix-2.0.0.zip\"}");
        }

        [Fact]
        public void StoreSearchFindsKeywordsAndApps()
        {
            // The async store search returns keyword suggestions, while Search returns the store's
            // app list for the text.
            Assert.Equal(new[] { "微信" }, new SearchDataService().SearchAppStoreAsync("微").Result.data.ToArray());
            var result = Factory.iSearchService.Search("消消");
            Assert.Equal("com.example.game", result.AppStoreAppList.list.Single().packageName);
            Assert.Contains("keywords=%e5%be%ae", Factory.iSearchService.GetAppStoreUri("微", true));
            // The phone's apps, as the connection has just read them (the agent app among them).
            Assert.True(StandInPhone.Connect(Factory.iConnectService.ConnecttingPhone));
            // Rereads the phone's apps, so the next Search also finds apps installed on the phone.
            QualaRix.Communicate.Appinfo.SocketGetAppList(false);
            Assert.Equal("com.tencent.mm", Factory.iSearchService.Search("微").MobileAppList.Single().PackageName);
        }

        [Fact]
        public void UpgradeCheckOffersNothingAChoiceOrAForcedUpgrade()
        {
            // With no offer on the server and no stored day code, both the start-up check and the
            // data service report nothing to upgrade.
            File.Delete(Path.Combine(StandInWeb.Folder, "upgrade.json"));
            VersionConfigHelper.SetDateCode("");
            Assert.Equal(QualaRix.Model.Server.ProUpgradeNavi.NoNeedUpgrade, Factory.iProUpgradeService.CheckUpgradePro(true));
            Assert.False(new UpdateDataService().CheckUpdateProAsync().Result.CanUpdate);

            OfferUpgrade("0");
            Assert.Equal(QualaRix.Model.Server.ProUpgradeNavi.CanUpgrade, Factory.iProUpgradeService.CheckUpgradePro(true));
            Assert.Equal("2.0.0", new UpdateDataService().CheckUpdateProAsync().Result.newVersion);
            // "Later" stores today's day code: the start does not ask again today.
            VersionConfigHelper.SetDateCode(DateTime.Now.DayOfYear.ToString());
            // Storing today's DayOfYear makes the start-up check (true) return NoNeedUpgrade, but
            // a check from the menu (false) still returns CanUpgrade.
            Assert.Equal(QualaRix.Model.Server.ProUpgradeNavi.NoNeedUpgrade, Factory.iProUpgradeService.CheckUpgradePro(true));
            Assert.Equal(QualaRix.Model.Server.ProUpgradeNavi.CanUpgrade, Factory.iProUpgradeService.CheckUpgradePro(false));

            OfferUpgrade("1");
            // The day code is still today's here, yet a forced offer is returned at start-up
            // anyway.
            Assert.Equal(QualaRix.Model.Server.ProUpgradeNavi.Upgrade, Factory.iProUpgradeService.CheckUpgradePro(true));
            // Without the web, the start's check offers nothing.
            var web = System.Net.WebRequest.DefaultWebProxy;
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:9");
            try
            {
                Assert.Equal(QualaRix.Model.Server.ProUpgradeNavi.NoNeedUpgrade, Factory.iProUpgradeService.CheckUpgradePro(true));
            }
            finally
            {
                System.Net.WebRequest.DefaultWebProxy = web;
            }
            // Resets the shared offer and day code so other tests start with no upgrade on offer.
            File.Delete(Path.Combine(StandInWeb.Folder, "upgrade.json"));
            VersionConfigHelper.SetDateCode("");
        }

        [Fact]
        public void FeedbackAndStatisticsArePosted()
        {
            Assert.Equal(1, Factory.iSettingsService.SuggestionFeedBack("很好用", "user@example.com"));
            Assert.Contains("feedback.php content=%e5%be%88", StandInWeb.Posted());
            Assert.True(new StatisticalAnalysisDataService().Upload("00-11-22-33-44-55", "Linux", "1024*768", "127.0.0.1", "pc", "1399000000000"));
            Assert.Contains("statistics.php mac=00-11-22-33-44-55", StandInWeb.Posted());
            // The expected vcode is the MD5 of the MAC, joined with a constant, hashed again and
            // upper-cased.
            Assert.Contains("vcode=" + QualaRix.Common.EncryptMD5String.HashString(QualaRix.Common.EncryptMD5String.HashString("00-11-22-33-44-55") + "FEEDBACK_CODE").ToUpper(), StandInWeb.Posted());
        }

        [Fact]
        public void DeviceDatabaseTakesTheServersNewerList()
        {
            // A fresh folder means DeviceInfo starts without a stored list. The second instance
            // reads only what Update saved there.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var info = new DeviceInfo(folder);
            info.Update();
            var code = new QualaRix.Model.Client.DeviceCode("2717", "FF48");
            // CheckDeviceId fills the code passed by ref, here setting BRAND, and returns whether
            // it was found.
            Assert.True(new DeviceInfo(folder).CheckDeviceId(ref code));
            Assert.Equal("Xiaomi", code.BRAND);
        }

        [Fact]
        public void UpdatableAppsCanBeIgnored()
        {
            Assert.True(StandInPhone.Connect(Factory.iConnectService.ConnecttingPhone));
            var updates = Factory.iAppManageService.GetUpdgradeAppList();
            var mm = updates.Single(a => a.PackageName == "com.tencent.mm");
            Assert.True(Factory.iAppManageService.IgnoreApp(mm));
            Assert.Contains(Factory.iAppManageService.GetIgnoreAppsAppList(), a => a.PackageName == "com.tencent.mm");
            Assert.DoesNotContain(Factory.iAppManageService.GetUpdgradeAppList(), a => a.PackageName == "com.tencent.mm");
            // A second IgnoreApp on the same app undoes the first, so it returns to the upgradable
            // list.
            Assert.True(Factory.iAppManageService.IgnoreApp(mm));
            Assert.Contains(Factory.iAppManageService.GetUpdgradeAppList(), a => a.PackageName == "com.tencent.mm");
        }
    }
}

namespace QualaRix.Tests
{
    /// <summary>
    /// A program upgrade from the web stand-in: downloaded, unpacked and handed to update.exe by
    /// ProUpgradeService, applied by update.exe to a copy of the program's folder.
    /// </summary>
    public class UpgradeTests
    {
        public UpgradeTests()
        {
            StandInPhone.Start();
            Locator.None();
        }

        /// <summary>
        /// Fails if the process runs longer than 60 s or exits with a non-zero code.
        /// </summary>
        private static void Run(string folder, string program, string arguments)
        {
            var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(program, arguments) { UseShellExecute = false, WorkingDirectory = folder });
            Assert.True(process.WaitForExit(60000));
            Assert.Equal(0, process.ExitCode);
        }

        [Fact]
        public void UpgradeIsDownloadedUnpackedAndAppliedByUpdateExe()
        {
            // The package is a zip with one entry, written under the name the upgrade.json below
            // points to.
            string package = System.IO.Path.Combine(StandInWeb.Folder, "QualaRix-2.0.0.zip");
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("readme-2.0.txt", "2.0");
                zip.Save(package);
            }
            System.IO.File.WriteAllText(System.IO.Path.Combine(StandInWeb.Folder, "upgrade.json"),
                "{\"innerVersion\":\"200\",\"newVersion\":\"2.0.0\",\"isUpgrade\":\"0\",\"package\":\"QualaRix-2.0.0.zip\"}");
            try
            {
                // The program's folder, and what the menu's 现在更新 runs: StartUpgradeExe ends the
                // program, so it runs in a process of its own, started in another folder. update.exe
                // restarts QualaRix.exe last: a copy of update.exe, which exits at once, stands in.
                string program = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(program, "Config"));
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(program, "work"));
                foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.Combine(StandInPhone.Root, "bin"), "*.*"))
                {
                    // Skips the real QualaRix.exe and any file whose name contains a backslash.
                    if (!file.EndsWith("QualaRix.exe") && System.IO.Path.GetFileName(file).IndexOf('\\') < 0)
                    {
                        System.IO.File.Copy(file, System.IO.Path.Combine(program, System.IO.Path.GetFileName(file)));
                    }
                }
                System.IO.File.Copy(System.IO.Path.Combine(program, "update.exe"), System.IO.Path.Combine(program, "QualaRix.exe"));
                // Gives update.exe the current version file to rewrite.
                System.IO.File.Copy(QualaRix.Common.Tools.VersionConfigHelper.VersionFilePath, System.IO.Path.Combine(program, "Config", "version.xml"));
                // The check passes false, so a stored day code cannot hide the offer. The sleep
                // lasts as long as Run's wait, so the run passes only if StartUpgradeExe ends the
                // process first.
                System.IO.File.WriteAllText(System.IO.Path.Combine(program, "upgrade.cs"), "class Upgrade { static void Main() { var s = QualaRix.Service.Factory.iProUpgradeService; "
                    + "s.CheckUpgradePro(false); s.UpgradeStart(); s.StartUpgradeExe(); System.Threading.Thread.Sleep(60000); } }");
                // Compiles upgrade.exe beside upgrade.cs, against the service assemblies copied
                // into the program folder.
                Run(program, "mcs", "-r:QualaRix.Service.dll -r:QualaRix.IService.dll -r:QualaRix.Model.dll upgrade.cs");
                Run(System.IO.Path.Combine(program, "work"), "mono", "../upgrade.exe");
                string version = System.IO.Path.Combine(program, "Config", "version.xml");
                // update.exe keeps running after upgrade.exe exits, so this polls up to 300 times,
                // 100 ms apart (about 30 s), for the innerVersion 200 to appear.
                for (int i = 0; i < 300 && !System.IO.File.ReadAllText(version).Contains("<code>200</code>"); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // The package's file, extracted into the program folder, shows the upgrade was
                // applied.
                Assert.Equal("2.0", System.IO.File.ReadAllText(System.IO.Path.Combine(program, "readme-2.0.txt")));
                Assert.Contains("<code>200</code>", System.IO.File.ReadAllText(version));
            }
            finally
            {
                // Only the offer is removed; the package zip stays in the served folder.
                System.IO.File.Delete(System.IO.Path.Combine(StandInWeb.Folder, "upgrade.json"));
            }
        }
    }
}
