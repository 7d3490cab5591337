using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QualaRix.Connectivity;
using QualaRix.Model;
using QualaRix.Model.Service;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// QualaRix.exe's own screens, under Xvfb, on the stand-in phone and web.
    /// </summary>
    public class WinFormsTests
    {
        public WinFormsTests()
        {
            StandInPhone.Start();
            Locator.None();
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Clicks the rendered link of a page as the user would.</summary>
        private static void Click(Control page, string text)
        {
            var link = Descendants(page).OfType<LinkLabel>().First(l => l.Text == text);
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

        [Fact]
        public void ConnectViewConnectsThePhoneAndShowsIt()
        {
            var view = new UnConnectView(null, true);
            DataCache<bool>.AddCache(DataCacheKey.AdbDevice, false);
            view.ThreadProc();
            for (int i = 0; i < 300 && !DataCache<bool>.GetCache(DataCacheKey.AdbDevice); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(DataCache<bool>.GetCache(DataCacheKey.AdbDevice));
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
    }
}
