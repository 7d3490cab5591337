/*
 * Left navigation menu hosted in an HTML page. Each button builds a fresh page, or a browser for
 * the store, and hands it to Open, which highlights the matching item, puts the page in the main
 * form's content panel and stores it in DataCache under MyDown, replacing the previous one. Select
 * sets the class of the three menu elements; _selector is applied both when the document completes
 * and when the form loads, since Select does nothing until a root element exists.
 */
using System;
using System.Windows.Forms;
using Expemerent.UI;
using Expemerent.UI.Controls;
using QualaRix.AppManage;
using QualaRix.Connectivity;
using QualaRix.Model;
using ralsarex;

namespace QualaRix.Default
{
    /// <summary>
    /// 左侧菜单：我的手机、应用管理、应用商店；打开的页面记作 MyDown，下载中心的返回按钮回到它
    /// </summary>
    public class LeftMenu : SciterForm
    {
        private readonly MainForm mainForm;

        /// <summary>
        /// 加载后选中的菜单项，如 "#btnWebApp"
        /// </summary>
        public string _selector;

        /// <summary>
        /// 应用商店首页
        /// </summary>
        public string webAppUrl = QualaRix.Common.AppConfig.AppStoreUrl;

        public LeftMenu(MainForm mainForm)
        {
            this.mainForm = mainForm;
            Dock = DockStyle.Fill;
            var btnHome = new ButtonControl() { Selector = "#btnHome" };
            // Every click creates a new page instance rather than reusing the one already shown.
            btnHome.Click += (s, e) => Open(new UnConnectView(mainForm) { Dock = DockStyle.Fill }, "#btnHome");
            var btnAppManage = new ButtonControl() { Selector = "#btnAppManage" };
            btnAppManage.Click += (s, e) => Open(new AppManageList(), "#btnAppManage");
            var btnWebApp = new ButtonControl() { Selector = "#btnWebApp" };
            btnWebApp.Click += (s, e) => OpenChromeWebBrowser(webAppUrl);
            SciterControls.Add(btnHome);
            SciterControls.Add(btnAppManage);
            SciterControls.Add(btnWebApp);
            DocumentComplete += (s, e) => Select(_selector);
            this.LoadHtmlResource<MainForm>("HTML/LeftMenu.htm");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Select(_selector);
        }

        /// <summary>
        /// 在内容区打开应用商店中的页面
        /// </summary>
        public void OpenChromeWebBrowser(string url)
        {
            CSharpBrowserSettings settings = new CSharpBrowserSettings();
            settings.Locale = "zh-cn";
            ChromeWebBrowser browser = new ChromeWebBrowser(settings) { Dock = DockStyle.Fill };
            // The browser is placed in the panel before it is told to navigate.
            Open(browser, "#btnWebApp");
            browser.OpenUrl(url);
        }

        private void Open(UserControl page, string selector)
        {
            Select(selector);
            mainForm.SetPanelContentControl(page);
            DataCache<Control>.AddCache(DataCacheKey.MyDown, page);
        }

        private void Select(string selector)
        {
            if (string.IsNullOrEmpty(selector) || RootElement == null)
            {
                return;
            }
            foreach (var id in new[] { "#btnHome", "#btnAppManage", "#btnWebApp" })
            {
                var item = RootElement.Find(id);
                if (item != null)
                {
                    // Exactly one item gets "menu selected": with "#btnAppManage" that item is
                    // highlighted and the other two become "menu"; a selector that matches none
                    // resets all three.
                    item.Attributes["class"] = id == selector ? "menu selected" : "menu";
                }
            }
        }
    }
}
