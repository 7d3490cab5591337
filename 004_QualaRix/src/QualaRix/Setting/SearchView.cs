/*
 * Shows a search pop-up that lists up to three app-store matches and three local-app matches for a
 * keyword, and turns a click on a heading or an entry into navigation in the main window. The
 * constructor queues a thread-pool search before the Sciter page is loaded. The worker waits for
 * the window handle, then runs PackageSearchResult on the UI thread, which writes the lists into
 * #liDownLoad and #liLocal and grows the window height. Clicks arrive through the #mainContent
 * behavior event, which closes the pop-up and its mask and then fills MainForm's content panel
 * with either a browser or an AppManageList. searchText is shared by the worker, the highlighter
 * and the navigation code.
 */
using Expemerent.UI;
using Expemerent.UI.Behaviors;
using Expemerent.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ralsarex;
using QualaRix.AppManage;
using System.Drawing;
using QualaRix.Service;
using QualaRix.IService.Search;
using QualaRix.Model;
using QualaRix.Model.Service;
using QualaRix.Common.Tools;
using System.Threading;
using QualaRix.Model.Extension;

namespace QualaRix.Setting
{
    public class SearchView : SciterForm, ICloneable
    {
        private static readonly object Lock = new object();

        /// <summary>
        /// Width of MainForm's left menu and height of its header. NavigateToAppStore subtracts
        /// them from MainForm's size so the browser fills only the content panel: a 1000x700 main
        /// form gives an 838x630 browser.
        /// </summary>
        const int menuWidth = 162;
        const int headerHeight = 70;
        private ISearchService searchService = null;
        private string searchText = string.Empty;

        private ChromeWebBrowser chromeWebBrowser;
        /// <summary>
        /// 封装元素
        /// </summary>
        private BindableControl mainContent;
        private TextBoxControl lblDownLoadCount;
        private TextBoxControl lblLocalCount;
        private InputControl liDownLoad;
        private InputControl liLocal;

        private List<Label> AppLable = new List<Label>();

        private List<Label> LocalLabel = new List<Label>();

        /// <summary>
        /// Results of the last finished search. They are written on the worker thread and read
        /// inside the UI-thread delegate.
        /// </summary>
        private SearchResult appResult;

        private List<AppDetail> localappList;
        /// <summary>
        /// Text of the element that raised the last behavior event. A later event with the same
        /// text returns at once, so repeated clicks on one entry navigate only once.
        /// </summary>
        string lastText = string.Empty;

        /// <summary>
        /// 新的搜索任务
        /// </summary>
        private bool isNewSearch = false;

        private System.ComponentModel.IContainer components = null;

        public SearchView(string searchText)
        {
            InitializeComponent();
            Tag = "SearchView";
            // Registers this instance under SearchViewInstance, so other code can reach the live
            // pop-up through DataCache.
            DataCache<SearchView>.AddCache(DataCacheKey.SearchViewInstance, this);//时实更新SearchView

            searchService = Factory.iSearchService;
            this.searchText = searchText;
            // The search is queued before the selectors and HTML are set up. GetSearchResult polls
            // until the window handle exists before it touches the UI.
            ShowApp(searchText);
            
            this.Width = 200 + 21;//多21可以用透明窗体实现阴影效果
            #region 封装元素
            mainContent = new BindableControl() { Selector = "#mainContent" };
            mainContent.BehaviorEvent += new EventHandler<BehaviorEventArgs>(mainContent_BehaviorEvent);//匹配每个菜单对应的事件！
            this.SciterControls.Add(mainContent);
            lblDownLoadCount = new TextBoxControl() { Selector = "#lblDownLoadCount" };
            this.SciterControls.Add(lblDownLoadCount);
            lblLocalCount = new TextBoxControl() { Selector = "#lblLocalCount" };
            this.SciterControls.Add(lblLocalCount);
            liDownLoad = new InputControl() { Selector = "#liDownLoad" };
            this.SciterControls.Add(liDownLoad);
            liLocal = new InputControl() { Selector = "#liLocal" };
            this.SciterControls.Add(liLocal);
            #endregion
            LoadHtmlResource<MainForm>("HTML/SeacchView.htm");
        }

        // ------------------ICloneable的实现--------------
        public object Clone()
        {
            // Builds a fresh view from the same keyword, which starts a new search and registers
            // the new instance in DataCache.
            return new SearchView(this.searchText);
        }
        //--------------------------------

        /// <summary>
        /// 匹配每个菜单对应的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mainContent_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            // Drops an event whose source text matches the previous one. Otherwise it records the
            // text before dispatching.
            if (e.Source.Text == lastText)
                return;
            else
                lastText = e.Source.Text;
            string txt = string.Empty;
            // A heading whose text contains 下载中心 searches the store by the current keyword. The
            // empty first argument goes unused because txtSearch is not null.
            if (e.Source.Text.IndexOf("下载中心") != -1)
            {
                txt = this.searchText;
                NavigateToAppStore("", txt);
            } 
            else if (e.Source.Text.IndexOf("本地应用") != -1)
            {
                txt = this.searchText;
                // The local-app heading navigates only when the IsSideForm flag in DataCache is
                // true. Otherwise the click has no effect beyond updating lastText.
                if (DataCache<bool>.GetCache(DataCacheKey.IsSideForm) == true)
                {
                    NavigateToLocalApp(txt, true);
                }
            }
            else
            {
                // Entries are told apart by the name attribute written in PackageSearchResult. A
                // server entry carries its package name in the tag attribute, while a local entry
                // is identified by its displayed text.
                if(e.Source.Attributes["name"] == "server")
                {
                    txt = e.Source.Attributes["tag"];
                    NavigateToAppStore(txt);
                }
                else if (e.Source.Attributes["name"] == "local")
                {
                    txt = e.Source.Text;
                    NavigateToLocalApp(txt, false);
                }
            }
        }

        /// <summary>
        /// 本地应用搜索
        /// </summary>
        /// <param name="txt">存储空间中App相关的名称</param>
        /// <param name="isList">是不是直接打开相关的列表</param>
        static void NavigateToLocalApp(string txt,bool isList)
        {
            // Closes the pop-up before replacing MainForm's panel content.
            // Application.OpenForms[0] must be the MainForm, or the cast throws
            // InvalidCastException.
            CloseSearchForm();
            AppManageList appManageList = new AppManageList(txt, isList);
            MainForm mainForm = (MainForm)Application.OpenForms[0];
            mainForm.SetPanelContentControl(appManageList);
        }
        /// <summary>
        /// 应用商店搜索
        /// </summary>
        /// <param name="text">菜单那里的按钮名称</param>
        /// <param name="txtSearch">通过关键词搜索时搜索关键词的名称</param>
        private void NavigateToAppStore(string text, string txtSearch = null)
        {
            CloseSearchForm();
            MainForm mainForm = (MainForm)Application.OpenForms[0];
            #region 重新实例化，导航应用商店
            chromeWebBrowser = new ChromeWebBrowser();
            chromeWebBrowser = AddBrowser();
            chromeWebBrowser.SetBounds(0, 0, mainForm.Width - menuWidth, mainForm.Height - headerHeight);
            mainForm.SetPanelContentControl(chromeWebBrowser);
            string url = null;
            // Without a keyword, the menu text selects the store page. With a keyword, the service
            // gets the keyword and a true flag: a heading click passes ("", "map") and reaches
            // GetAppStoreUri("map", true).
            if (txtSearch == null)
            {
                url = searchService.GetAppStoreUri(text);
            }
            else
            {
                url = searchService.GetAppStoreUri(txtSearch,true);
            }
            chromeWebBrowser.OpenUrl(url);
            #endregion
        }
        /// <summary>
        /// 关闭搜索窗口
        /// </summary>
        private static void CloseSearchForm()
        {
            // The mask is found by its form name and the hosting dialog by its DataCache entry.
            // Each is closed only if present, and the dialog's cache entries are dropped
            // afterwards.
            Form maskForm = Application.OpenForms["maskform"];
            if (maskForm != null)
            {
                maskForm.Close();
            }
            ShowDialog dialogForm = DataCache<ShowDialog>.GetCache(DataCacheKey.DialogSeachForm);
            if (dialogForm != null)
            {
                dialogForm.Close();
                DataCache<ShowDialog>.RemoveCache(DataCacheKey.DialogSeachForm);
                DataCache<ShowDialog>.RemoveCache(DataCacheKey.SearchViewInstance);
            }
        }

        private ChromeWebBrowser AddBrowser()
        {
            CSharpBrowserSettings settings = new CSharpBrowserSettings();
            settings.Locale = "zh-cn";
            // Anchoring on all four sides lets the browser resize with the content panel. The
            // zh-cn locale is passed in through CSharpBrowserSettings.
            ChromeWebBrowser cwb = new ChromeWebBrowser(settings) { Location = new Point(0, 0), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right };
            return cwb;
        }

        #region 多线程搜索

        /// <summary>
        /// 多线程搜索。开启新的线程
        /// </summary>
        /// <param name="searchText">搜索的文本</param>
        public void ShowApp(string searchText)
        {
            this.searchText = searchText;
            // Setting isNewSearch makes any earlier worker still polling below exit without
            // drawing its stale results. The queued worker reads searchText rather than its state
            // argument.
            this.isNewSearch = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(GetSearchResult));
        }

        /// <summary>
        /// 线程池处理函数
        /// </summary>
        /// <param name="state">搜索文本</param>
        private void GetSearchResult(object state)
        {
            // Runs on a thread-pool thread, so the blocking search does not freeze the UI.
            // Clearing isNewSearch here means only a ShowApp call made after this point cancels
            // the loop.
            ResultSearch result = searchService.Search(this.searchText);
            isNewSearch = false;
            appResult = result.AppStoreAppList;
            localappList = result.MobileAppList;
            bool isbreak = false;
            MethodInvoker refreshForm = null;
            while (true)
            {
                if (isNewSearch)
                {
                    return;
                }

                // Repeats every millisecond until the handle exists, because Control.Invoke needs
                // one. The delegate is created once and reused on each attempt.
                if (result != null && this.IsHandleCreated)
                {
                    try
                    {
                        if (refreshForm == null)
                        {
                            refreshForm = new MethodInvoker(
                            () =>
                            {
                                try
                                {
                                    PackageSearchResult(appResult, localappList);
                                    // isbreak is set whether packaging succeeds or throws, so one
                                    // completed UI attempt ends the loop either way.
                                    isbreak = true;
                                }
                                catch
                                {
                                    isbreak = true;
                                }
                            });
                        }
                        base.Invoke(refreshForm);
                    }
                    catch
                    {
                        // Invoke throws once the form is disposed or its handle is gone, and the
                        // worker then stops.
                        break;
                    }
                }
                if (isbreak)
                {
                    return;
                }
                Thread.Sleep(1);
            }

        }

        #endregion

        private void PackageSearchResult(SearchResult appList,List<AppDetail> localappList)
        {
            // Height starts at 57 and grows by 25 per rendered entry. Three server entries and two
            // local ones give 57 + 5 * 25 = 182.
            this.Height = 57;
            //下载条数
            this.lblDownLoadCount.Text = appList == null ? "(0)" : "(" + appList.count.ToString() + ")";
            //本地条数
            this.lblLocalCount.Text = localappList == null ? "(0)" : "(" + localappList.Count.ToString() + ")";
            int appCount = 0;
            StringBuilder sbApp = new StringBuilder();
            sbApp.Append("<ul>");
            // The count labels show the full totals, but at most three entries per list are
            // rendered. The server total comes from appList.count rather than from the list
            // length.
            if (appList != null && appList.list != null)
            {
                foreach (var app in appList.list)
                {
                    #region 添加需要显示的Label
                    if (appCount == 3)
                        break;
                    // The HTML-encoded package name goes into the tag attribute, where
                    // mainContent_BehaviorEvent reads it back. name="server" marks the entry type.
                    sbApp.Append("<li Tag=\"" + System.Net.WebUtility.HtmlEncode(app.packageName) + "\" name=\"server\">" + HighlightText(app.apkName) + "</li>");
                    this.Height += 25;
                    #endregion
                    appCount++;
                }
            }
            sbApp.Append("</ul>");
            // Assigning InnerHtml replaces the whole list, so a new search does not append to
            // earlier entries.
            liDownLoad.Element.InnerHtml = sbApp.ToString();

            appCount = 0;
            StringBuilder sbLocal = new StringBuilder();
            sbLocal.Append("<ul>");
            if (localappList != null)
            {
                foreach (var app in localappList)
                {
                    #region 添加需要显示的Label
                    if (appCount == 3)
                        break;
                    sbLocal.Append("<li name=\"local\">" + HighlightText(app.AppName) + "</li>");
                    this.Height += 25;
                    #endregion
                    appCount++;
                }
            }
            sbLocal.Append("</ul>");
            liLocal.Element.InnerHtml = sbLocal.ToString();
        }

        /// <summary>
        /// Both strings are HTML-encoded before the ordinal, case-sensitive Replace, so the
        /// inserted span is the only markup. For name "Map Maps" and keyword "Map", the result is
        /// "&lt;span&gt;Map&lt;/span&gt; &lt;span&gt;Map&lt;/span&gt;s".
        /// </summary>
        private string HighlightText(string name)
        {
            string encodedName = System.Net.WebUtility.HtmlEncode(name);
            string encodedSearch = System.Net.WebUtility.HtmlEncode(searchText);
            return encodedName.Replace(encodedSearch, "<span>" + encodedSearch + "</span>");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 200x57 base size matches the empty-list height that PackageSearchResult starts from.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.Name = "SearchView";
            this.Size = new Size(200, 57);
            this.ResumeLayout(false);
        }
    }
}
