using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using QualaRix.Connectivity;
using QualaRix.Common.Tools;
using QualaRix.Model;
using QualaRix.Model.Extension;
using QualaRix.Model.Service;
using QualaRix.Service;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// QualaRix.exe's own screens, under Xvfb, on the stand-in phone and web.
    /// </summary>
    public class WinFormsTests : IDisposable
    {
        public WinFormsTests()
        {
            StandInPhone.Start();
            Locator.None();
            Factory.iRegisterService.RegisterContainer(RegisterType.TopRedPointRaise, e => { });
        }

        /// <summary>
        /// The test's windows are gone: their change handlers go too. A download raises the top
        /// bar's badge, which the running program always has.
        /// </summary>
        public void Dispose()
        {
            typeof(RegisterService).GetField("_EventHandlers", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Factory.iRegisterService.RegisterContainer(RegisterType.TopRedPointRaise, e => { });
        }

        /// <summary>The sample phone's apps, with the packages an uninstall took off the phone.</summary>
        private static string PutSampleApps()
        {
            string sample = Path.Combine(StandInPhone.Root, "stubs", "phone", "sample");
            foreach (var apk in Directory.GetFiles(Path.Combine(sample, "apks")))
            {
                File.Copy(apk, Path.Combine(StandInPhone.Folder, "apks", Path.GetFileName(apk)), true);
            }
            return StandInPhone.Replace("apps.json", File.ReadAllText(Path.Combine(sample, "apps.json")));
        }

        /// <summary>The sample phone's apps, connected, with the app lists read again.</summary>
        private static string SampleApps()
        {
            string apps = PutSampleApps();
            Assert.True(StandInPhone.Connect(Factory.iConnectService.ConnecttingPhone));
            Until(() => Factory.iAppManageService.GetAppList(false).Any(a => a.PackageName == "com.example.notes"));
            return apps;
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Clicks the rendered link of a page as the user would.</summary>
        private static void Click(Control page, string text)
        {
            Press(Descendants(page).OfType<LinkLabel>().First(l => l.Text == text));
        }

        private static void Press(Control control)
        {
            var link = control as LinkLabel;
            if (link == null)
            {
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
                return;
            }
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links.Count > 0 ? link.Links[0] : new LinkLabel.Link()) });
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (var grandChild in Descendants(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// The test's window. When it goes, its page leaves it undisposed, as a page leaves the
        /// program's content panel (MainForm.SetPanelContentControl): the threads the page started
        /// (the task centre's install watcher polls until it sees the task installed) still
        /// find it when they call back.
        /// </summary>
        private class PageWindow : Form
        {
            protected override void Dispose(bool disposing)
            {
                // Only a window that was made holds a page; a finalized one may hold no controls.
                if (disposing)
                {
                    Controls.Clear();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>Shows the page in a window of this thread, as the program's window holds it.</summary>
        private static Form Show(Func<Form, Control> page)
        {
            var form = new PageWindow { Width = 1000, Height = 700 };
            var control = page(form);
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            return form;
        }

        /// <summary>
        /// Runs the window's messages until done holds. The workers Invoke onto it, and the program's
        /// message loop answers them at once.
        /// </summary>
        private static void Until(Func<bool> done)
        {
            for (int i = 0; i < 6000 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        private static bool Shows(Control page, string text)
        {
            return Descendants(page).Any(c => c.Text == text);
        }

        /// <summary>Clicks what the page shows right after the text (a tab's count), or the box before it (a row's).</summary>
        private static void ClickAfter(Control page, string text, bool box = false)
        {
            var all = Descendants(page).ToList();
            int at = all.FindIndex(c => c.Text == text);
            Press(box ? all.Take(at).OfType<CheckBox>().Last() : all[at + 1]);
        }

        /// <summary>What the page shows right after the text (a tab's count).</summary>
        private static string After(Control page, string text)
        {
            var all = Descendants(page).ToList();
            return all[all.FindIndex(c => c.Text == text) + 1].Text;
        }

        [Fact]
        public void ConnectViewConnectsThePhoneAndShowsIt()
        {
            var view = new UnConnectView(null, true);
            DataCache<bool>.AddCache(DataCacheKey.AdbDevice, false);
            Assert.True(StandInPhone.Connect(() =>
            {
                view.ThreadProc();
                for (int i = 0; i < 300 && !DataCache<bool>.GetCache(DataCacheKey.AdbDevice); i++)
                {
                    Thread.Sleep(100);
                }
                return DataCache<bool>.GetCache(DataCacheKey.AdbDevice);
            }));
            Assert.True(DataCache<bool>.GetCache(DataCacheKey.IsLastPhoneConnect));
            Assert.Equal("MI 3", DataCache<ServerResult<ServerAboutPhone>>.GetCache(DataCacheKey.PhoneInformation).data.Model);
            Assert.Contains("已连接：Xiaomi MI 3", Descendants(new UnConnectView(null)).Select(c => c.Text));
        }

        [Fact]
        public void LeftMenuOpensAppManagementInTheContentPanel()
        {
            using (var main = new MainForm())
            {
                var leftMenu = Field<Panel>(main, "panelLeft").Controls[0];
                Click(leftMenu, "应用管理");
                Assert.IsType<QualaRix.AppManage.AppManageList>(Field<Panel>(main, "panelContent").Controls[0]);
                Click(leftMenu, "我的手机");
                Assert.IsType<UnConnectView>(Field<Panel>(main, "panelContent").Controls[0]);
            }
        }

        /// <summary>
        /// The connected phone and the download centre's stored tasks, downloading into a new
        /// folder, which is returned.
        /// </summary>
        private static string Tasks(params AppDetail[] tasks)
        {
            var settings = Factory.iSettingsService.ReadSettings();
            settings.FileSavePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Assert.True(Factory.iSettingsService.SaveSettings(settings));
            Assert.True(StandInPhone.Connect(Factory.iConnectService.ConnecttingPhone));
            LocalDbHelper.DeleteAll<AppDetail>();
            foreach (var task in tasks)
            {
                LocalDbHelper.Save(task);
            }
            return settings.FileSavePath;
        }

        [Fact]
        public void ReDownloadFetchesAndInstallsATaskAgain()
        {
            string downloads = Tasks(new AppDetail { AppName = "开心消消乐", PackageName = "com.example.game", AppStatus = AppStatus.WaitDownload },
                new AppDetail { AppName = "掌上阅读", PackageName = "com.example.reader", AppStatus = AppStatus.Complete,
                ApkDownloadPath = "http://appstore.example/apk/com.example.reader.apk#name=掌上阅读&content-type=application&filename=com.example.reader" });
            using (var form = Show(f => new QualaRix.TaskCenters.TaskCenter()))
            {
                Until(() => Shows(form, "等待下载"));
                ClickAfter(form, "已完成");
                Until(() => Shows(form, "掌上阅读"));
                ClickAfter(form, "掌上阅读", true);
                Click(form, "重新下载");
                Until(() => StandInPhone.Read("apps.json").Contains("com.example.reader"));
            }
            Assert.True(File.Exists(Path.Combine(downloads, "com.example.reader")));
            // A failed download's refresh link fetches it again, and it is installed.
            downloads = Tasks(new AppDetail { AppName = "开心消消乐", PackageName = "com.example.game", AppStatus = AppStatus.DownFail,
                ApkDownloadPath = "http://appstore.example/apk/com.example.game.apk" });
            Factory.iTaskCenterService.RemoveTaskCenterCacheClear("开心消消乐");
            using (var form = Show(f => new QualaRix.TaskCenters.TaskCenter()))
            {
                ClickAfter(form, "正在下载");
                Until(() => Shows(form, "下载失败"));
                Click(form, "[开心消消乐_refresh]");
                Until(() => !Shows(form, "开心消消乐"));
            }
            Assert.True(File.Exists(Path.Combine(downloads, "com.example.game")));
            // The installed task leaves the program's tasks, so a later download of the app starts anew.
            Factory.iTaskCenterService.RemoveTaskCenterCacheClear("开心消消乐");
        }

        [Fact]
        public void APausedDownloadGoesOnToItsEndAndInstalls()
        {
            // An APK large enough to be still downloading when it is paused.
            using (var zip = Ionic.Zip.ZipFile.Read(Path.Combine(StandInWeb.Start(), "apks", "com.example.game.apk")))
            {
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                zip.AddEntry("assets/pad", new byte[16 << 20]);
                zip.Save();
            }
            Tasks(new AppDetail { AppName = "开心消消乐", PackageName = "com.example.game", AppStatus = AppStatus.WaitDownload,
                ApkDownloadPath = "http://appstore.example/apk/com.example.game.apk" });
            using (var form = Show(f => new QualaRix.TaskCenters.TaskCenter()))
            {
                ClickAfter(form, "正在下载");
                Until(() => Shows(form, "等待下载"));
                ClickAfter(form, "开心消消乐", true);
                Click(form, "[开心消消乐_install]");
                // The download goes on until it waits for the page to show its progress, and is paused meanwhile.
                Assert.True(SpinWait.SpinUntil(() => Factory.iTaskCenterService.GetTaskCenterCache("开心消消乐").AppStatus == AppStatus.Down, 30000));
                Thread.Sleep(500);
                Click(form, "全部暂停");
                Until(() => Factory.iAppDownloadService.GetTaskCenterAll().Single().AppStatus == AppStatus.Pause);
                var lists = StandInPhone.UpgradeList();
                Click(form, "[开心消消乐_install]");
                // Once installed, the program reads the phone's apps again.
                Until(() => !ReferenceEquals(lists, StandInPhone.UpgradeList()));
                // Installed, the task leaves 正在下载.
                Until(() => !Shows(form, "开心消消乐"));
            }
            Assert.Contains("com.example.game", StandInPhone.Read("apps.json"));
        }

        [Fact]
        public void AFailedInstallStaysInDownloadingWithItsState()
        {
            string memory = StandInPhone.Read("memory.json");
            Tasks(new AppDetail { AppName = "掌上阅读", PackageName = "com.example.reader", AppStatus = AppStatus.WaitDownload,
                ApkDownloadPath = "http://appstore.example/apk/com.example.reader.apk" });
            // An earlier test's task for the app is gone from the program's tasks too.
            Factory.iTaskCenterService.RemoveTaskCenterCacheClear("掌上阅读");
            try
            {
                // No room left on the phone for the app.
                var full = JObject.Parse(memory);
                full["availableROM"] = "0 B";
                StandInPhone.Replace("memory.json", full.ToString());
                using (var form = Show(f => new QualaRix.TaskCenters.TaskCenter()))
                {
                    ClickAfter(form, "正在下载");
                    Until(() => Shows(form, "等待下载"));
                    ClickAfter(form, "掌上阅读", true);
                    Click(form, "[掌上阅读_install]");
                    Until(() => Shows(form, "安装失败"));
                    Assert.True(Shows(form, "掌上阅读"));
                }
            }
            finally
            {
                StandInPhone.Replace("memory.json", memory);
            }
        }

        [Fact]
        public void AppManagementIgnoresCancelsAndUninstallsTheTickedApps()
        {
            string apps = SampleApps();
            try
            {
                using (var form = Show(f => new QualaRix.AppManage.AppManageList()))
                {
                    Until(() => Shows(form, "微信"));
                    ClickAfter(form, "可升级");
                    Until(() => Shows(form, "忽略"));
                    Click(form, "忽略");
                    Until(() => Factory.iAppManageService.GetIgnoreAppsAppList().Any(a => a.PackageName == "com.tencent.mm"));
                    ClickAfter(form, "已忽略");
                    Until(() => Shows(form, "取消忽略"));
                    Click(form, "取消忽略");
                    Until(() => !Factory.iAppManageService.GetIgnoreAppsAppList().Any(a => a.PackageName == "com.tencent.mm"));
                    ClickAfter(form, "我的应用");
                    Until(() => Shows(form, "便签"));
                    ClickAfter(form, "微信", true);
                    ClickAfter(form, "便签", true);
                    Click(form, "批量卸载");
                    Until(() => !File.ReadAllText(apps).Contains("com.tencent.mm") && !File.ReadAllText(apps).Contains("com.example.notes"));
                    Assert.Contains("com.zalronia.market", File.ReadAllText(apps));
                    // The page drops the rows, and the program its cached apps, once the phone has answered.
                    Until(() => !Shows(form, "微信") && !Shows(form, "便签"));
                }
            }
            finally
            {
                SampleApps();
            }
        }

        [Fact]
        public void BatchUpgradeBringsEveryTickedAppToItsNewVersion()
        {
            // 微信 and two of the store's apps, at versions older than the store's.
            var list = JArray.Parse(File.ReadAllText(PutSampleApps()));
            var mm = list.OfType<JObject>().First(a => (string)a["packageName"] == "com.tencent.mm");
            foreach (var app in new[] { "开心消消乐 com.example.game", "掌上阅读 com.example.reader" }.Select(a => a.Split(' ')))
            {
                var old = (JObject)mm.DeepClone();
                old["appName"] = app[0];
                old["packageName"] = app[1];
                old["currentVersionCode"] = 1;
                list.Add(old);
            }
            string apps = StandInPhone.Replace("apps.json", list.ToString());
            var settings = Factory.iSettingsService.ReadSettings();
            settings.FileSavePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Assert.True(Factory.iSettingsService.SaveSettings(settings));
            try
            {
                Factory.iAppManageService.ReGetAppData();
                using (var form = Show(f => new QualaRix.AppManage.AppManageList()))
                {
                    Until(() => Shows(form, "微信") && Shows(form, "掌上阅读"));
                    // One row's 升级, then the rest at once: the 可升级 badge counts the lists as the
                    // phone has them once each install is done.
                    var shown = Descendants(form).ToList();
                    Press(shown.Skip(shown.FindIndex(c => c.Text == "掌上阅读")).First(c => c.Text == "升级"));
                    Until(() => After(form, "可升级") == "2");
                    ClickAfter(form, "可升级");
                    Until(() => Shows(form, "开心消消乐") && !Shows(form, "掌上阅读"));
                    Press(Descendants(form).OfType<CheckBox>().First(c => c.Text == "全选"));
                    Click(form, "一键升级");
                    Until(() => !Shows(form, "微信") && !Shows(form, "开心消消乐"));
                    // Each install reads the phone's apps again, and with them what can be upgraded.
                    Until(() => Factory.iAppManageService.GetUpdgradeAppList().Count == 0 && After(form, "可升级") == "0");
                }
                var upgraded = JArray.Parse(File.ReadAllText(apps)).OfType<JObject>().ToDictionary(a => (string)a["packageName"], a => (int)a["currentVersionCode"]);
                Assert.Equal(new[] { 421, 10, 5 }, new[] { "com.tencent.mm", "com.example.game", "com.example.reader" }.Select(p => upgraded[p]));
            }
            finally
            {
                SampleApps();
            }
        }

        [Fact]
        public void SearchShowsTheResultsOfTheWholeText()
        {
            SampleApps();
            using (var form = Show(f => new QualaRix.Default.PanelTop(f)))
            {
                var box = Descendants(form).OfType<TextBox>().First();
                box.Text = "便";
                Until(() => Application.OpenForms["SearchView"] != null && Shows(Application.OpenForms["SearchView"], "便签"));
                box.Text = "便签x";
                Until(() => !Shows(Application.OpenForms["SearchView"], "便签"));
                box.Text = "";
            }
        }

        [Fact]
        public void TheTopBarsCloseTakesTheTrayIconWithTheWindow()
        {
            var settings = Factory.iSettingsService.ReadSettings();
            settings.IsCloseApp = false;
            Assert.True(Factory.iSettingsService.SaveSettings(settings));
            // Not shown, so the window's start-up (the upgrade check, on its Shown) does not begin.
            var main = new MainForm();
            var icon = Field<NotifyIcon>(main, "notifyIcon1");
            Assert.True(icon.Visible);
            Click(main, "关闭");
            Assert.True(main.IsDisposed);
            Assert.False(icon.Visible);
        }

        [Fact]
        public void TheTrayIconBringsTheWindowBack()
        {
            using (var main = new MainForm())
            {
                // Without its start-up (the upgrade check's thread, which calls back into the
                // window), so none is left running when the window is disposed.
                main.Shown -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), main, "MainForm_Shown");
                main.Show();
                main.HideToTP();
                typeof(MainForm).GetMethod("notifyIcon1_MouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(main, new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                Assert.Equal(FormWindowState.Normal, main.WindowState);
                Assert.True(main.Visible);
            }
        }
    }
}
