/*
 * Runs an app-management page that Sciter renders from an HTML resource. Four tabs list installed,
 * upgradable, system and ignored apps from the app-manage service, with actions on each row plus
 * batch upgrade and batch uninstall. OnLoad binds controls by CSS selector and loads the page, and
 * DocumentComplete picks the first tab. BindTask then marks that tab and hands loading to a pool
 * thread, which builds the row markup and swaps it in through Invoke. Row clicks and batch buttons
 * queue pool workers that claim the package name in objList, call the service, patch the row's
 * cells through Invoke and refresh the tab counts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Expemerent.UI;
using Expemerent.UI.Behaviors;
using Expemerent.UI.Controls;
using QualaRix.Common;
using QualaRix.Common.ADB;
using QualaRix.IService.AppManage;
using QualaRix.Model;
using QualaRix.Model.Service;
using QualaRix.Service;
using QualaRix.Default;
using Expemerent.UI.Dom;

namespace QualaRix.AppManage
{
    /// <summary>
    /// 应用管理
    /// </summary>
    public partial class AppManageList : SciterForm
    {
        /// <summary>
        /// Page that opened this view. The value "PanelContent" makes the first load open the
        /// upgrade tab instead of the installed tab.
        /// </summary>
        private string _fromPage;
        /// <summary>
        /// Active tab as 1 to 4 (installed, upgrades, system, ignored). Only CurrenTabCss sets it,
        /// so it stays 0 until the first tab is bound. Row builders and the updates that follow
        /// each action branch on it.
        /// </summary>
        private int _tabIndex;
        /// <summary>
        /// Selector of the tab whose list was loaded last. ThreadProcBindData writes it on a pool
        /// thread, and BindTableValue reads it to pick the action cell.
        /// </summary>
        private string _currentTab;

        /// <summary>
        /// The control fields are static, so every instance of this form shares them, and the
        /// latest OnLoad replaces whatever earlier instances had bound.
        /// </summary>
        static InputControl tbFirst;
        static InputControl tbSecond;
        static InputControl tbThird;
        static InputControl tbFourth;

        /// <summary>
        /// Badges whose text ExcuteCount sets to each tab's count. ExcuteCount also compares that
        /// text with "0" to decide whether to show the empty view.
        /// </summary>
        static InputControl countMyApps;
        static InputControl countUpgradeApps;
        static InputControl countSysApps;
        static InputControl countIgnoreApps;

        static CheckBoxControl chooseall;
        /// <summary>
        /// Holds one tr per app, with the package name in its name attribute. Cells 0 to 4 are
        /// name, version, size, storage location and actions, and the UpdateTableElement methods
        /// address cells by these indexes.
        /// </summary>
        static BindableControl tableContent;
        static BindableControl tempTableContent;
        /// <summary>
        /// Panel with a loading child (index 0) and a message child (index 1) under two wrapper
        /// levels. BindData shows the first child and tblNoDatas shows the second.
        /// </summary>
        static BindableControl tblNoData;
        static ButtonControl batchUpgrade;
        static ButtonControl batchUninstall;
        static ButtonControl installLoacalApp;

        /// <summary>
        /// Toggle shared by the tblNoData, tableContent and select-all behavior handlers. Each
        /// handler acts only while it is true and then sets it false. The next event reaching any
        /// of the three just sets it true again, so every second event is passed over.
        /// </summary>
        private bool isFirst = true;

        /// <summary>
        /// Apps currently listed. ThreadProcBindData replaces the list, and ignore, uninstall and
        /// upgrade remove entries from it on the UI thread.
        /// </summary>
        private IList<AppDetail> appDetails = new List<AppDetail>();

        /// <summary>
        /// Apps whose row checkboxes were checked at the last TraversalIsChecked call. The batch
        /// workers iterate this list.
        /// </summary>
        private IList<AppDetail> checkedApps = new List<AppDetail>();

        IAppManageService iAppManageService;

        /// <summary>
        /// Guards objList inside IsSafeTransactionManage. The lock object is static, while objList
        /// belongs to each instance.
        /// </summary>
        static object lockObj = new object();

        /// <summary>
        /// Package names that have an operation in progress. IsSafeTransactionManage adds a name
        /// and the worker removes it when done, so a second request for the same package is
        /// dropped.
        /// </summary>
        IList<String> objList = new List<string>();

        /// <summary>
        /// Search text, or null for no filter. When set, each tab and each badge count is reduced
        /// to apps whose name contains it, ignoring case.
        /// </summary>
        String searchKeywords;

        /// <summary>
        /// With a search active, true keeps every match and false keeps only the first match;
        /// GetSearchResultList applies this.
        /// </summary>
        Boolean searchIsList;

        /// <summary>
        /// AppManageList构造函数
        /// </summary>
        public AppManageList()
        {
            // Unlike the other two constructors, this one leaves Dock unset and opens with no
            // search and no source page.
            InitializeComponent();
            iAppManageService = Factory.iAppManageService;
            searchKeywords = null;
        }

        /// <summary>
        /// AppManageList构造函数
        /// </summary>
        public AppManageList(string fromPage)
        {
            InitializeComponent();
            iAppManageService = Factory.iAppManageService;
            searchKeywords = null;
            _fromPage = fromPage;
            Dock = DockStyle.Fill;
        }
        /// <summary>
        /// AppManageList构造函数
        /// </summary>
        public AppManageList(string keywords, bool isList)
        {
            InitializeComponent();
            iAppManageService = Factory.iAppManageService;
            // The keywords are kept as given. Null means no search, while an empty string still
            // counts as a search, and every named app contains it.
            searchKeywords = keywords;
            searchIsList = isList;
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// 加载视图
        /// </summary>
        protected override void OnLoad(EventArgs evt)
        {
            base.OnLoad(evt);
            // Each control is found by CSS id in the loaded HTML, so these selectors must match
            // the ids in HTML/AppManage.htm. Behavior events on the four tab cells switch tabs.
            tbFirst = new InputControl() { Selector = "#tbFirst" };
            tbFirst.BehaviorEvent += tbFirst_BehaviorEvent;
            tbSecond = new InputControl() { Selector = "#tbSecond" };
            tbSecond.BehaviorEvent += tbSecond_BehaviorEvent;
            tbThird = new InputControl() { Selector = "#tbThird" };
            tbThird.BehaviorEvent += tbThird_BehaviorEvent;
            tbFourth = new InputControl() { Selector = "#tbFourth" };
            tbFourth.BehaviorEvent += tbFourth_BehaviorEvent;

            countMyApps = new InputControl() { Selector = "#countMyApps" };
            countUpgradeApps = new InputControl() { Selector = "#countUpgradeApps" };
            countSysApps = new InputControl() { Selector = "#countSysApps" };
            countIgnoreApps = new InputControl() { Selector = "#countIgnoreApps" };
            chooseall = new CheckBoxControl() { Selector = "#chooseall" };
            // Select-all, the table and the empty panel each raise behavior events, and their
            // handlers share the isFirst toggle.
            chooseall.BehaviorEvent += chooseall_BehaviorEvent;
            tableContent = new BindableControl() { Selector = "#tableContent" };
            tableContent.BehaviorEvent += tableContent_BehaviorEvent;
            tempTableContent = new BindableControl() { Selector = "#tempTableContent" };
            tblNoData = new BindableControl() { Selector = "#tblNoData" };
            tblNoData.BehaviorEvent += tblNoData_BehaviorEvent;

            // The three buttons raise Click. The two batch buttons are disabled through btnEnble
            // once the document completes.
            batchUpgrade = new ButtonControl() { Selector = "#batchUpgrade" };
            batchUpgrade.Click += batchUpgrade_Click;
            batchUninstall = new ButtonControl() { Selector = "#batchUninstall" };
            batchUninstall.Click += batchUninstall_Click;
            installLoacalApp = new ButtonControl() { Selector = "#installLoacalApp" };
            installLoacalApp.Click += installLoacalApp_Click;

            // All fifteen controls are registered with the form before the HTML is loaded below.
            SciterControls.Add(tbFirst);
            SciterControls.Add(tbSecond);
            SciterControls.Add(tbThird);
            SciterControls.Add(tbFourth);
            SciterControls.Add(countMyApps);
            SciterControls.Add(countUpgradeApps);
            SciterControls.Add(countSysApps);
            SciterControls.Add(countIgnoreApps);
            SciterControls.Add(chooseall);
            SciterControls.Add(tableContent);
            SciterControls.Add(tempTableContent);
            SciterControls.Add(tblNoData);
            SciterControls.Add(batchUpgrade);
            SciterControls.Add(batchUninstall);
            SciterControls.Add(installLoacalApp);

            // The handler is attached before LoadHtmlResource starts loading, so the first data
            // binding runs once the document completes.
            DocumentComplete += new EventHandler<DocumentCompleteEventArgs>(AppManageList_DocumentComplete);
            LoadHtmlResource<MainForm>("HTML/AppManage.htm");
        }

        /// <summary>
        /// 无数据
        /// </summary>
        private void tblNoData_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            // Acts on every second event only; see isFirst.
            if (isFirst)
            {
                // Only the button that tblNoDatas adds for the empty installed tab has this label.
                // It marks the web-app menu entry and opens the web-app URL through a new LeftMenu
                // for the parent MainForm.
                if (e.Source.Text == "马上下载应用")
                {
                    // ParentForm is cast with as, so this path needs the page hosted inside a
                    // MainForm.
                    MainForm mainForm = ParentForm as MainForm;
                    mainForm.SetLeftMenuControl("#btnWebApp");
                    LeftMenu leftMenu = new LeftMenu(mainForm);
                    leftMenu.OpenChromeWebBrowser(leftMenu.webAppUrl);
                }
                isFirst = false;
            }
            else
                isFirst = true;
        }

        /// <summary>
        /// 请求结束事件
        /// </summary>
        void AppManageList_DocumentComplete(object sender, DocumentCompleteEventArgs e)
        {
            // The system list is fetched first and the user list is appended to it. The combined
            // list is used here only to find search matches.
            IList<AppDetail> myAppList = new List<AppDetail>();
            IList<AppDetail> sysAppList = iAppManageService.GetAppList(true);
            myAppList = sysAppList;

            IList<AppDetail> unSysAppList = iAppManageService.GetAppList(false);
            // The user apps are appended only when the system list already has entries.
            if (unSysAppList != null && myAppList.Count > 0)
            {
                foreach (var t in unSysAppList)
                {
                    myAppList.Add(t);
                }
            }

            // With a search, the opening tab depends on the matches. Any non-system match opens
            // the installed tab, only system matches open the system tab, and no match binds no
            // tab. Example: searching "map" when a user app "Maps" exists opens tbFirst.
            if (searchKeywords != null)
            {
                if (searchIsList)
                {
                    appDetails = GetSearchResultList(myAppList, searchKeywords, true);
                }
                else
                {
                    appDetails = GetSearchResultList(myAppList, searchKeywords, false);
                }

                if (appDetails != null && appDetails.Count > 0)
                {
                    // The first match that is not a system app is looked up; whether one exists is
                    // all that selects the tab.
                    var firestAppDetail = (from i in appDetails where !i.IsSystemApp select i).FirstOrDefault();
                    if (firestAppDetail != null)
                    {
                        BindTask("#tbFirst");
                    }
                    else
                    {
                        BindTask("#tbThird");
                    }
                }
            }
            else if (string.Equals("PanelContent", _fromPage))
            {
                // When opened from the page named "PanelContent", the view starts on the upgrade
                // tab.
                BindTask("#tbSecond");
            }
            else
            {
                BindTask("#tbFirst");
            }
            // The badges are refreshed and the batch buttons disabled even when no tab was bound.
            ExcuteCount();
            btnEnble(false);
        }

        /// <summary>
        /// 已安装
        /// </summary>
        void tbFirst_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            // Clicking the tab that is already active does nothing, and other tabs rebind. The
            // batch upgrade button's inline style is restored here because the ignored tab hides
            // it.
            if (_tabIndex != 1)
            {
                batchUpgrade.Element.Attributes["style"] = "display: block;width: 80px; cursor: pointer;right:175px";
                BindTask("#tbFirst");
                btnEnble(false);
            }
        }

        /// <summary>
        /// 有更新
        /// </summary>
        void tbSecond_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            // Same as the installed tab, for _tabIndex 2.
            if (_tabIndex != 2)
            {
                batchUpgrade.Element.Attributes["style"] = "display: block;width: 80px; cursor: pointer;right:175px";
                BindTask("#tbSecond");
                btnEnble(false);
            }
        }

        /// <summary>
        /// 系统应用
        /// </summary>
        void tbThird_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            if (_tabIndex != 3)
            {
                batchUpgrade.Element.Attributes["style"] = "display: block;width: 80px; cursor: pointer;right:175px";
                BindTask("#tbThird");
                btnEnble(false);
            }
        }

        /// <summary>
        /// 忽略的应用
        /// </summary>
        void tbFourth_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            if (_tabIndex != 4)
            {
                // The ignored tab has no batch upgrade, so its button is hidden. Switching to any
                // other tab shows it again.
                batchUpgrade.Element.Attributes["style"] = "display: none;";
                BindTask("#tbFourth");
                btnEnble(false);
            }
        }

        /// <summary>
        /// 应用列表
        /// </summary>
        void tableContent_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            // Acts on every second event only; see isFirst.
            if (isFirst)
            {
                if (e.Source == null) return;
                // The clicked element's tag picks the action. A checkbox input toggles selection,
                // while links and buttons carry "package-action" in their name attribute.
                switch (e.Source.Tag)
                {
                    case "input":
                        // Checked state is kept in the checked attribute: an empty string marks
                        // the box checked, and null removes the attribute.
                        if (e.Source.Attributes["checked"] == null)
                        {
                            e.Source.Attributes["checked"] = "";
                            // Updates the select-all box and the batch buttons from the whole
                            // table.
                            IsChooseall(true);
                            // checkedApps still holds the apps from the last TraversalIsChecked.
                            // These class changes therefore follow that earlier selection, not the
                            // box just checked.
                            if (checkedApps.FirstOrDefault(i => i.IsCanUpgrade) != null)
                            {
                                batchUpgrade.Element.Attributes["class"] = "app-navlink behavior app-navlink-8 h-2 appcolorBlue";// show;
                            }
                            if (checkedApps != null && checkedApps.Count > 0)
                            {
                                batchUninstall.Element.Attributes["class"] = "app-navlink behavior app-navlink-8 h-2 appcolorBlue";// show;
                            }
                        }
                        else
                        {
                            e.Source.Attributes["checked"] = null;
                            IsChooseall(false);
                        }
                        break;
                    case "a":
                        String uninstallPackageName = e.Source.Attributes["name"];
                        if (!string.IsNullOrEmpty(uninstallPackageName))
                        {
                            // The row builders write names as package, then '-', then action. For
                            // "com.example.app-uninstall", index 0 is "com.example.app" and index
                            // 1 is "uninstall".
                            String[] uninstallPackageNamelist = uninstallPackageName.Split('-');
                            // The app is looked up again in the service's system and user lists,
                            // not in appDetails.
                            AppDetail uninstallappdetail = GetAppByPackageName(uninstallPackageNamelist[0]);
                            String uninstallAction = uninstallPackageNamelist[1];
                            if (uninstallappdetail != null)
                            {
                                switch (uninstallAction)
                                {
                                    case "uninstall":
                                        // Uninstalling a system app asks for confirmation first,
                                        // and a cancelled dialog ends here. Other apps are queued
                                        // for uninstall without a prompt.
                                        if (uninstallappdetail.IsSystemApp)
                                        {
                                            if (!ShowTipUninstall())
                                                break;
                                        }
                                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcUninstall), uninstallappdetail);
                                        break;
                                    case "ignore":
                                        // Links named with "ignore" are produced only by the
                                        // upgrade tab's builder.
                                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcIgnore), uninstallappdetail);
                                        break;
                                }
                            }
                        }
                        break;
                    // Buttons carry move, upgrade or cancelignore. Cancelling an ignore is handed
                    // to the same ThreadProcIgnore worker as ignoring.
                    case "button":
                        String opPackageName = e.Source.Attributes["name"];
                        if (!string.IsNullOrEmpty(opPackageName))
                        {
                            String[] opPackageNamelist = opPackageName.Split('-');
                            AppDetail opappdetail = GetAppByPackageName(opPackageNamelist[0]);
                            String opAction = opPackageNamelist[1];
                            if (opappdetail != null)
                            {
                                switch (opAction)
                                {
                                    case "move":
                                        // ThreadProcMove moves the app to whichever location it is
                                        // not in now, phone memory or SD card.
                                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcMove), opappdetail);
                                        break;
                                    case "upgrade":
                                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcUpgrade), opappdetail);
                                        break;
                                    case "cancelignore":
                                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcIgnore), opappdetail);
                                        break;
                                }
                            }
                        }
                        break;
                }
                isFirst = false;
            }
            else
                isFirst = true;
        }

        /// <summary>
        /// 安装本地应用
        /// </summary>
        void installLoacalApp_Click(object sender, EventArgs e)
        {
            // Opens the file picker on the UI thread; the install itself runs on a pool thread.
            InstallLocalApkFiles();
        }

        /// <summary>
        /// Rebuilds checkedApps from the checked rows and asks once for the whole batch if any of
        /// them is a system app. It then queues the batch worker.
        /// </summary>
        void batchUninstall_Click(object sender, EventArgs e)
        {
            ///检查顺序： 1、卸载系统应用
            TraversalIsChecked();
            if (checkedApps.FirstOrDefault(i => i.IsSystemApp) != null)
            {
                if (!ShowTipUninstall())
                    return;
            }
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcBatchUninstall));
        }

        /// <summary>
        /// Rebuilds checkedApps from the checked rows and queues the batch worker.
        /// ThreadProcUpgrade skips each app that cannot be upgraded.
        /// </summary>
        void batchUpgrade_Click(object sender, EventArgs e)
        {
            TraversalIsChecked();
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcBatchUpgrade));
        }

        /// <summary>
        /// Runs on a pool thread for both ignore and cancel-ignore, making the same IgnoreApp
        /// service call for each. On success the app's row leaves the table.
        /// </summary>
        private void ThreadProcIgnore(object o)
        {
            try
            {
                AppDetail appdetail = o as AppDetail;

                // Claims the package in objList; a package that is already being handled ends the
                // call here.
                if (!IsSafeTransactionManage(appdetail))
                {
                    return;
                }

                if (appdetail != null)
                {
                    bool success = iAppManageService.IgnoreApp(appdetail);
                    if (success)
                    {
                        // The row loop runs on the UI thread through Invoke because it edits the
                        // Sciter DOM. Each row carrying the package name is deleted, and the app
                        // is removed from appDetails.
                        MethodInvoker UpdateTable = null;
                        if (UpdateTable == null)
                            UpdateTable = () =>
                            {
                                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                                {
                                    var pacakgename = tableContent.Element.Children[i].Attributes["name"];
                                    if (pacakgename == appdetail.PackageName)
                                    {
                                        tableContent.Element.Children[i].Delete();
                                        appDetails.Remove(appdetail);
                                    }
                                }
                            };
                        Invoke(UpdateTable);
                        // Counts are recomputed after the row is gone, which may switch to the
                        // empty view.
                        ExcuteCount();
                    }
                    // The package is released from objList so that it can be handled again.
                    objList.Remove(appdetail.PackageName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void ThreadProcUpgrade(object o)
        {
            // Runs on a pool thread for one app. It marks the row waiting, hands the app to the
            // download service, polls until the install ends, then updates the caches and the row.
            try
            {
                AppDetail appdetail = o as AppDetail;
                if (appdetail == null) return;

                // Apps that cannot be upgraded return before the package is claimed, so they never
                // enter objList.
                if (!appdetail.IsCanUpgrade || !IsSafeTransactionManage(appdetail))
                {
                    return;
                }
                //缓存进度
                AppDetail tempAppdetail = QualaRix.Service.Factory.iAppManageService.GetAppByPageName(appdetail.PackageName);
                // The service's record for the package is stored in AppDetailProcessCache, keyed
                // by package name with the Waiting state, until the upgrade finishes.
                tempAppdetail.AppProcess = AppProcess.Waiting;
                DataCollectionCache<AppDetail>.AddCollectionCache(DataCacheKey.AppDetailProcessCache, tempAppdetail, tempAppdetail.PackageName);

                // Switches the row's action cell to the progress image through
                // UpdateTableElementProcess.
                MethodInvoker UpdateTableProcess = () =>
                {
                    appdetail.AppProcess = AppProcess.Waiting;
                    UpdateTableElementProcess(appdetail);
                };
                Invoke(UpdateTableProcess);

                bool isUpdateSuccess = false;
                bool outMemory = false;
                QualaRix.Service.Factory
                    .iAppDownloadService.AddTaskCenter(appdetail);
                string name = appdetail.AppName;
                // The download service is polled every millisecond through LocalRecordCache, keyed
                // by AppName rather than package name. The loop ends when the install succeeds or
                // the download or install fails.
                while (true)
                {
                    Thread.Sleep(1);
                    // appdetail is replaced by the record from LocalRecordCache, so everything
                    // after the loop works on that record.
                    appdetail = DataCollectionCache<AppDetail>.GetCollectionCache(DataCacheKey.LocalRecordCache, name);
                    if (appdetail != null)
                    {
                        if (appdetail.AppStatus == AppStatus.InstallFailed)
                        {
                            isUpdateSuccess = false;
                            break;
                        }
                        else if (appdetail.AppStatus == AppStatus.DownloadFailed)
                        {
                            isUpdateSuccess = false;
                            break;
                        }
                        else if (appdetail.AppStatus == AppStatus.InstallSuccess)
                        {
                            isUpdateSuccess = true;
                            break;
                        }
                    }
                }

                if (isUpdateSuccess)
                {
                    // The new version becomes the current one and VersionName is cleared. With
                    // VersionName empty, UpdateTableElementUpgradeProcess renders a single version
                    // line.
                    appdetail.ApkDownloadPath = null;
                    appdetail.CurrentVersionName = appdetail.VersionName;
                    appdetail.VersionName = null;

                    // The app cache takes the new version, and the app leaves the upgrade list,
                    // which the upgrade badge counts.
                    iAppManageService.UpdateAppCache(appdetail);
                    iAppManageService.RemoveUpgradeAppCache(appdetail);

                    // Only the upgrade and ignored tabs drop the row after a successful upgrade.
                    if (_tabIndex == 2 || _tabIndex == 4)
                    {
                        MethodInvoker UpdateTable = () =>
                        {
                            for (int i = 0; i < tableContent.Element.Children.Count; i++)
                            {
                                var pacakgename = tableContent.Element.Children[i].Attributes["name"];
                                if (pacakgename == appdetail.PackageName)
                                {
                                    tableContent.Element.Children[i].Delete();
                                    AppDetail t = appDetails.FirstOrDefault(z => z.PackageName == pacakgename);
                                    appDetails.Remove(t);
                                    UpdateTableElementUpgradeProcess(appdetail);
                                    appdetail.AppProcess = AppProcess.None;
                                    UpdateTableElementProcess(appdetail);
                                }
                            }
                        };
                        Invoke(UpdateTable);
                    }


                }
                else if (outMemory || appdetail == null)
                {
                    MethodInvoker UpdateTableProcessComplete = () =>
                    {
                        UpdateTableElementUpgradeProcess(appdetail);
                        appdetail.AppProcess = AppProcess.None;
                        UpdateTableElementProcess(appdetail);
                    };
                    Invoke(UpdateTableProcessComplete);
                }
                else
                {

                    // On failure the failure message is shown, then the version cell and action
                    // cell are rebuilt. The inner Invoke is already running on the UI thread,
                    // where the delegate runs at once.
                    MethodInvoker UpdateTableProcessComplete = () =>
                    {
                        MsgForm.GetInstance().ShowMsg(MsgType.UpdateFail, 2000);
                        Invoke(new MethodInvoker(() =>
                        {
                            UpdateTableElementUpgradeProcess(appdetail);
                            appdetail.AppProcess = AppProcess.None;
                            UpdateTableElementProcess(appdetail);
                        }));
                    };
                    Invoke(UpdateTableProcessComplete);
                }
                // The progress cache entry and the objList claim are released by the first
                // record's package name, then the badges are refreshed.
                DataCollectionCache<AppDetail>.RemoveCollectionCache(DataCacheKey.AppDetailProcessCache, tempAppdetail.PackageName);
                objList.Remove(tempAppdetail.PackageName);
                ExcuteCount();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="o"></param>
        private void ThreadProcMove(object o)
        {
            // Runs on a pool thread. It shows the Moving state, asks the service to move the app
            // between phone memory and SD card, reports the result, and rebuilds the row's action
            // and location cells.
            try
            {
                AppDetail appdetail = o as AppDetail;

                if (!IsSafeTransactionManage(appdetail))
                {
                    return;
                }

                if (appdetail != null)
                {
                    // As in the upgrade path, the service's record is cached with Moving under its
                    // package name until the move ends.
                    AppDetail tempAppdetail = QualaRix.Service.Factory.iAppManageService.GetAppByPageName(appdetail.PackageName);
                    tempAppdetail.AppProcess = AppProcess.Moving;
                    DataCollectionCache<AppDetail>.AddCollectionCache(DataCacheKey.AppDetailProcessCache, tempAppdetail, tempAppdetail.PackageName);

                    MethodInvoker UpdateTableMove = () =>
                    {
                        appdetail.AppProcess = AppProcess.Moving;
                        UpdateTableElementProcess(appdetail);
                    };
                    Invoke(UpdateTableMove);
                    bool moveSuccess = false;
                    bool outMemory = false;
                    // Success and NoMemory are told apart, and any other message counts as a
                    // general move failure.
                    InstallMessage message = iAppManageService.MoveApp(appdetail);
                    switch (message)
                    {
                        case InstallMessage.Success:
                            moveSuccess = true;
                            break;
                        case InstallMessage.NoMemory:
                            outMemory = true;
                            break;
                    }
                    if (moveSuccess)
                    {
                        // On success this object's location flag is flipped. On the UI thread, the
                        // matching entry in appDetails is then flipped too and written to the app
                        // cache.
                        appdetail.IsInInternal = !appdetail.IsInInternal;
                        MethodInvoker UpdateTableIsInInternal = () =>
                        {
                            for (int i = 0; i < tableContent.Element.Children.Count; i++)
                            {
                                var pacakgename = tableContent.Element.Children[i].Attributes["name"];
                                if (pacakgename == appdetail.PackageName)
                                {
                                    AppDetail t = appDetails.FirstOrDefault(z => z.PackageName == pacakgename);
                                    t.IsInInternal = !t.IsInInternal;
                                    iAppManageService.UpdateAppCache(t);
                                }
                            }
                        };
                        Invoke(UpdateTableIsInInternal);
                    }
                    else if (outMemory)
                    {
                        MethodInvoker UpdateTableProcessComplete = () =>
                        {
                            // The flag still holds the old location here. An app in phone memory
                            // therefore reports that the SD card lacks space, and an app on the SD
                            // card reports that phone memory does.
                            if (appdetail.IsInInternal)
                            {
                                MsgForm.GetInstance().ShowMsg(MsgType.OffSDCapacity, 2000);
                            }
                            else
                            {
                                MsgForm.GetInstance().ShowMsg(MsgType.OffMemoryCapacity, 2000);
                            }
                        };
                        Invoke(UpdateTableProcessComplete);
                    }
                    else
                    {

                        MethodInvoker UpdateTableProcessComplete = () =>
                        {
                            MsgForm.GetInstance().ShowMsg(MsgType.MoveFail, 2000);
                        };
                        Invoke(UpdateTableProcessComplete);
                    }
                    // Whatever the outcome, the action cell goes back to buttons and the location
                    // cell shows IsInInternal.
                    MethodInvoker UpdateTableProcessComplete1 = () =>
                    {
                        appdetail.AppProcess = AppProcess.None;
                        UpdateTableElementProcess(appdetail);
                        UpdateTableElementMove(appdetail);
                    };
                    Invoke(UpdateTableProcessComplete1);
                    // Releases the claim so the package can be moved, upgraded or uninstalled
                    // again.
                    if (objList.Contains(appdetail.PackageName))
                        objList.Remove(appdetail.PackageName);
                    DataCollectionCache<AppDetail>.RemoveCollectionCache(DataCacheKey.AppDetailProcessCache, tempAppdetail.PackageName);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="o"></param>
        private void ThreadProcUninstall(object o)
        {
            // Runs on a pool thread. It claims the package, shows Uninstalling and calls the
            // service. On success it deletes the row and drops the app from appDetails and from
            // the app and upgrade caches.
            try
            {
                AppDetail appdetail = o as AppDetail;

                if (!IsSafeTransactionManage(appdetail))
                {
                    return;
                }

                if (appdetail != null)
                {
                    AppDetail tempAppdetail = QualaRix.Service.Factory.iAppManageService.GetAppByPageName(appdetail.PackageName);
                    // A package that the service returns no record for leaves the row unchanged.
                    if (tempAppdetail != null)
                    {
                        tempAppdetail.AppProcess = AppProcess.Uninstalling;
                        DataCollectionCache<AppDetail>.AddCollectionCache(DataCacheKey.AppDetailProcessCache, tempAppdetail, tempAppdetail.PackageName);

                        MethodInvoker UpdateTableProcess = () =>
                        {
                            appdetail.AppProcess = AppProcess.Uninstalling;
                            UpdateTableElementProcess(appdetail);
                        };
                        Invoke(UpdateTableProcess);
                        bool isUninstallSuccess = iAppManageService.UninstallApp(appdetail);
                        if (isUninstallSuccess)
                        {
                            MethodInvoker UpdateTable = () =>
                            {

                                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                                {
                                    var pacakgename = tableContent.Element.Children[i].Attributes["name"];
                                    if (pacakgename == appdetail.PackageName)
                                    {
                                        tableContent.Element.Children[i].Delete();
                                        appDetails.Remove(appdetail);
                                        iAppManageService.RemoveAppCache(appdetail);
                                        iAppManageService.RemoveUpgradeAppCache(appdetail);
                                    }
                                }

                            };
                            Invoke(UpdateTable);
                        }
                        else
                        {
                            // On failure the message is shown and the row's action buttons come
                            // back.
                            MethodInvoker UpdateTableProcessComplete = () =>
                            {
                                MsgForm.GetInstance().ShowMsg(MsgType.UninstallFail, 2000);
                                appdetail.AppProcess = AppProcess.None;
                                UpdateTableElementProcess(appdetail);
                            };
                            Invoke(UpdateTableProcessComplete);
                        }

                        // Releases the progress entry and the claim, then refreshes the badges,
                        // which may switch to the empty view.
                        DataCollectionCache<AppDetail>.RemoveCollectionCache(DataCacheKey.AppDetailProcessCache, tempAppdetail.PackageName);
                        objList.Remove(tempAppdetail.PackageName);
                        ExcuteCount();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Claims a package name for one operation under lockObj. It adds the name and returns true
        /// when no operation holds it, and returns false when one does; the caller removes the name
        /// when done. Example: two quick clicks on upgrade for the same package queue two workers,
        /// and the second gets false and returns.
        /// </summary>
        private bool IsSafeTransactionManage(AppDetail detail)
        {
            lock (lockObj)
            {
                if (objList.Contains(detail.PackageName))
                {
                    return false;
                }
                else
                {
                    objList.Add(detail.PackageName);
                    return true;
                }
            }
        }

        /// <summary>
        /// 批量升级
        /// </summary>
        /// <param name="o"></param>
        private void ThreadProcBatchUpgrade(object o)
        {
            // Queues one ThreadProcUpgrade per checked app. Each worker claims its own package, so
            // apps already busy are skipped.
            if (checkedApps != null && checkedApps.Count > 0)
            {
                foreach (var appdetail in checkedApps)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcUpgrade), appdetail);
                }
            }
        }

        /// <summary>
        /// 批量卸载
        /// </summary>
        /// <param name="o"></param>
        private void ThreadProcBatchUninstall(object o)
        {
            // Queues one ThreadProcUninstall per checked app. The system-app confirmation was
            // already asked in batchUninstall_Click.
            if (checkedApps != null && checkedApps.Count > 0)
            {
                foreach (var appdetail in checkedApps)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcUninstall), appdetail);
                }
            }
        }

        /// <summary>
        /// Sets each checked app to Moving and redraws its action cell with the progress image,
        /// using one Invoke per app.
        /// </summary>
        private void ThreadProcBatchProcess()
        {
            foreach (var checkedApp in checkedApps)
            {
                MethodInvoker UpdateTableProcess = null;
                checkedApp.AppProcess = AppProcess.Moving;
                if (UpdateTableProcess == null)
                {
                    UpdateTableProcess = () =>
                    {
                        //不可更改checkedApp 作为参数值。instance的原因 会产生未引用的对象。
                        UpdateTableElementProcess(checkedApp);
                    };
                }
                Invoke(UpdateTableProcess);
            }
        }

        /// <summary>
        /// Enables or disables both batch buttons together.
        /// </summary>
        private void btnEnble(Boolean isStatus)
        {
            batchUpgrade.IsEnabled = isStatus;
            batchUninstall.IsEnabled = isStatus;
        }

        /// <summary>
        /// 全选事件
        /// </summary>
        void chooseall_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            // Acts on every second event only; see isFirst.
            if (isFirst)
            {

                // Rows with a disabled attribute are left alone. Every other row's checkbox
                // follows the select-all box, and so do the batch buttons.
                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                {
                    if (tableContent.Element.Children[i].Attributes["disabled"] == null)
                    {
                        if (chooseall.Checked)
                        {
                            tableContent.Element.Children[i].Find("input").Attributes["checked"] = "";
                            btnEnble(true);
                        }
                        else
                        {
                            tableContent.Element.Children[i].Find("input").Attributes["checked"] = null;
                            btnEnble(false);
                        }
                        // Writing the first cell's markup back into it rebuilds that cell from the
                        // updated checked attribute.
                        tableContent.Element.Children[i].Children[0].InnerHtml = tableContent.Element.Children[i].Children[0].InnerHtml;
                    }
                }
                isFirst = false;
            }
            else
                isFirst = true;
        }

        /// <summary>
        /// 是否是全选
        /// </summary>
        /// <param name="isChecked"></param>
        void IsChooseall(bool isChecked)
        {
            // Select-all becomes checked only when called with true and every row's checkbox is
            // checked, and a call with false always clears it. Example: with three rows and two
            // checked, it ends unchecked.
            bool isAll = true;
            if (isChecked)
            {
                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                {
                    if (tableContent.Element.Children[i].Find("input").Attributes["checked"] == null)
                    {
                        isAll = false;
                        break;
                    }
                }
            }
            else
            {
                isAll = false;
            }
            chooseall.Checked = isAll;


            // The batch buttons are enabled as soon as one checked row is found. An empty table
            // shows the empty view instead.
            if (tableContent.Element.Children.Count > 0)
            {
                chooseall.IsEnabled = true;
                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                {
                    if (tableContent.Element.Children[i].Find("input").Attributes["checked"] != null)
                    {
                        btnEnble(true);
                        return;
                    }
                    else
                    {
                        btnEnble(false);
                    }
                }
            }
            else
            {
                tblNoDatas();
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        void BindTask(string selector)
        {
            // Clears select-all, marks the tab and sets _tabIndex, then loads the tab's list. A
            // selector other than the four tab ids is styled but not loaded.
            chooseall.Checked = false;
            CurrenTabCss(selector);
            switch (selector)
            {
                case "#tbFirst":
                    BindData("#tbFirst");
                    break;
                case "#tbSecond":
                    BindData("#tbSecond");
                    break;
                case "#tbThird":
                    BindData("#tbThird");
                    break;
                case "#tbFourth":
                    BindData("#tbFourth");
                    break;
            }
        }


        void BindData(string selector)
        {
            // Shows the loading child of the empty panel and hides both the message child and the
            // table until the worker swaps in the rows.
            tblNoData.Element.Children[0].Children[0].Children[0].Attributes["style"] = null;
            tblNoData.Element.Children[0].Children[0].Children[1].Attributes["style"] = "display:none;";
            tblNoData.Element.Attributes["style"] = "height: 100%;";
            tableContent.Element.Attributes["style"] = "display:none;";

            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcBindData), selector);
        }

        private static readonly object _lockIsAppLoad = new object();
        /// <summary>
        /// Loads the chosen tab's list on a pool thread, applies the search filter, builds all the
        /// row markup, then swaps it into the table on the UI thread. The lock is static, so loads
        /// requested at the same time, even by different instances, run one after another.
        /// </summary>
        private void ThreadProcBindData(Object state)
        {
            lock (_lockIsAppLoad)
            {
                // The selector arrives from BindData as the thread-pool state.
                string selector = state.ToString();
                // appDetails gets a new list instead of being cleared, and the icon worker
                // iterates a copy of whichever list it finds.
                appDetails = new List<AppDetail>();
                switch (selector)
                {
                    case "#tbFirst":
                        _currentTab = "#tbFirst";
                        IList<AppDetail> myAppList = iAppManageService.GetAppList(false);
                        if (searchKeywords != null)
                        {
                            if (searchIsList)
                            {
                                appDetails = GetSearchResultList(myAppList, searchKeywords, true);
                            }
                            else
                            {
                                appDetails = GetSearchResultList(myAppList, searchKeywords, false);
                            }
                        }
                        else
                        {
                            appDetails = myAppList;
                        }
                        break;
                    case "#tbSecond":
                        _currentTab = "#tbSecond";
                        IList<AppDetail> upgradeAppList = iAppManageService.GetUpdgradeAppList();
                        if (searchKeywords != null)
                        {
                            if (searchIsList)
                            {
                                appDetails = GetSearchResultList(upgradeAppList, searchKeywords, true);
                            }
                            else
                            {
                                appDetails = GetSearchResultList(upgradeAppList, searchKeywords, false);
                            }
                        }
                        else
                        {
                            appDetails = upgradeAppList;
                        }
                        break;
                    case "#tbThird":
                        _currentTab = "#tbThird";
                        IList<AppDetail> sysAppList = iAppManageService.GetAppList(true);
                        if (searchKeywords != null)
                        {
                            if (searchIsList)
                            {
                                appDetails = GetSearchResultList(sysAppList, searchKeywords, true);
                            }
                            else
                            {
                                appDetails = GetSearchResultList(sysAppList, searchKeywords, false);
                            }
                        }
                        else
                        {
                            appDetails = sysAppList;
                        }
                        break;
                    case "#tbFourth":
                        _currentTab = "#tbFourth";
                        IList<AppDetail> ignoreAppList = iAppManageService.GetIgnoreAppsAppList();
                        if (searchKeywords != null)
                        {
                            if (searchIsList)
                            {
                                appDetails = GetSearchResultList(ignoreAppList, searchKeywords, true);
                            }
                            else
                            {
                                appDetails = GetSearchResultList(ignoreAppList, searchKeywords, false);
                            }
                        }
                        else
                        {
                            appDetails = ignoreAppList;
                        }
                        break;
                }
                // Rows are built on this pool thread. BindTableValue reads _tabIndex, set earlier
                // by CurrenTabCss, and _currentTab, set just above.
                StringBuilder sb = new StringBuilder();
                if (appDetails != null && appDetails.Count > 0)
                {
                    foreach (var appdetail in appDetails)
                    {
                        // BindTableValue returns null for a non-upgradable app in the upgrade tab.
                        // Appending null adds nothing, so that app gets no row while it stays in
                        // appDetails.
                        sb.Append(BindTableValue(appdetail));
                    }
                    // A pause that grows with the list length comes before the swap. Under 10 apps
                    // it is 200 ms, under 50 it is 500, under 100 it is 1000, under 150 it is
                    // 1500, and otherwise 2000. Example: 60 apps wait 1000 ms.
                    if (appDetails.Count < 10 && appDetails.Count > 0)
                    {
                        System.Threading.Thread.Sleep(200);
                    }
                    else if (appDetails.Count < 50)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                    else if (appDetails.Count < 100)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else if (appDetails.Count < 150)
                    {
                        System.Threading.Thread.Sleep(1500);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                }
                // The swap runs on the UI thread. With rows, it shows the table, hides the empty
                // panel, starts the icon worker and enables select-all; with no rows, it shows the
                // empty view.
                Invoke(new MethodInvoker((() =>
                     {
                         if (sb.Length > 0)
                         {
                             tableContent.Element.InnerHtml = sb.ToString();
                             tableContent.Element.Attributes["style"] = null;
                             tblNoData.Element.Attributes["style"] = "display:none;";
                             ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcUpdateTableElement));
                             chooseall.IsEnabled = true;
                         }
                         else
                         {
                             tblNoDatas();
                         }
                     })));
            }
        }

        // 更新列表图标
        private void ThreadProcUpdateTableElement(object state)
        {
            // Repeats passes until every listed app has a final icon or a patched row. It ends
            // when appDetails is null or a pass counts down to zero, and pauses 1 ms between
            // passes.
            while (true)
            {
                if (appDetails == null)
                {
                    return;
                }
                // Each pass starts from the full count and drops one for every app whose icon is
                // already final or whose row was patched. Invoke runs the delegate synchronously,
                // so count is updated before the check below. The pass runs over a copy, as an
                // ignore or uninstall removes its app from appDetails on the UI thread meanwhile.
                var apps = appDetails.ToList();
                int count = apps.Count;
                foreach (var appdetail in apps)
                {
                    MethodInvoker UpdateTableMove = null;
                    // Equal locations mean the app still shows its default icon, so its row is
                    // checked on the UI thread. An app with any other location counts as done at
                    // once.
                    if (appdetail.IconImageLocation == appdetail.IconDefaultLocation)
                    {
                        if (UpdateTableMove == null)
                            UpdateTableMove = () =>
                            {
                                if (UpdateTableElementImage(appdetail))
                                {
                                    count--;
                                }
                            };
                        Invoke(UpdateTableMove);
                    }
                    else
                    {
                        count--;
                    }
                }

                // With an empty list, count starts at 0 and the worker ends on its first pass.
                if (count <= 0)
                {
                    return;
                }
                Thread.Sleep(1);
            }


        }

        /// <summary>
        /// 当前选项卡的样式
        /// </summary>
        /// <param name="selector"></param>
        void CurrenTabCss(string selector)
        {
            // All four tabs lose "cur" first, then the chosen one gets it and _tabIndex is set
            // from 1 to 4. An unknown selector leaves no tab marked and _tabIndex unchanged.
            tbFirst.Attributes["class"] = "hll wf-25 tac";
            tbSecond.Attributes["class"] = "hll wf-25 tac";
            tbThird.Attributes["class"] = "hll wf-25 tac";
            tbFourth.Attributes["class"] = "hll wf-25 tac";
            switch (selector)
            {
                case "#tbFirst":
                    tbFirst.Attributes["class"] = "hll wf-25 tac cur";
                    _tabIndex = 1;
                    break;
                case "#tbSecond":
                    tbSecond.Attributes["class"] = "hll wf-25 tac cur";
                    _tabIndex = 2;
                    break;
                case "#tbThird":
                    tbThird.Attributes["class"] = "hll wf-25 tac cur";
                    _tabIndex = 3;
                    break;
                case "#tbFourth":
                    tbFourth.Attributes["class"] = "hll wf-25 tac cur";
                    _tabIndex = 4;
                    break;
            }
        }

        /// <summary>
        /// 绑定表格值事件
        /// </summary>
        string BindTableValue(AppDetail appDetail)
        {
            // Builds one tr keyed by package name. It holds a name cell with checkbox and icon, a
            // version cell, size, location, and an action cell from the current tab's builder. The
            // cell order must match the indexes used by the UpdateTableElement methods.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<tr name=\"{0}\">", appDetail.PackageName); //行开始
            // The system tab widens the name cell to 40%.
            if (_tabIndex == 3)
            {
                sb.Append("<td style=\"width:40%;text-align:left;\" class=\"f\">"); //名称开始
            }
            else
            {
                sb.Append("<td style=\"width:30%;text-align:left;\" class=\"f\">"); //名称开始
            }

            sb.Append("<div style=\"padding-top:13px; width:115px;\">"); //app作用域开始

            sb.Append("<input type=\"checkbox\" class=\"checkitem\"/>");

            sb.AppendFormat("<img src=\"{0}\" alt=\"\" class=\"mls\"/>", appDetail.IconImageLocation);

            sb.Append("</div>"); //app作用域结束

            sb.Append("<div disabled=\"disabled\" style=\"width:90%;white-space:nowrap;overflow: hidden;text-overflow:ellipsis;padding-top:22px;\">");

            // The app name goes through HtmlEncode so that markup characters show as text.
            sb.AppendFormat("<span class=\"appname\">{0}</div></td>", HtmlEncode(appDetail.AppName)); //名称结束


            sb.Append("<td class=\"tal\" style=\"width:15%;\">"); //版本开始

            // Upgradable apps show the current and newest version on two lines; others show the
            // current version on one line.
            if (appDetail.IsCanUpgrade)
            {
                sb.AppendFormat("<div><span class=\"version\">当前：</span>{0}</div>", HtmlEncode(appDetail.CurrentVersionName));
                sb.AppendFormat(" <div><span class=\"version\">最新：</span>{0}</div>", HtmlEncode(appDetail.VersionName));
            }
            else
            {
                sb.AppendFormat(" <div disabled=\"disabled\" style=\"white-space:nowrap;overflow: hidden;text-overflow:ellipsis;\"><span class=\"version\" ></span>{0}</div>",
                    HtmlEncode(appDetail.CurrentVersionName));
            }
            sb.Append("</td>"); //版本结束

            // Size is printed as given, without encoding.
            sb.AppendFormat("<td class=\"tac\" style=\"width:13%;\">{0}</td>", appDetail.Size);

            if (appDetail.IsInInternal)
            {
                sb.Append("<td class=\"tac\" style=\"width:14%;\">手机内存</td>");
            }
            else
            {
                sb.Append("<td class=\"tac\" style=\"width:14%;\">SD卡</td>");
            }

            // The action cell follows _currentTab, not _tabIndex.
            if (_currentTab.Equals("#tbFirst"))
            {
                sb.Append(BindTableValuetbFirst(appDetail));
            }
            else if (_currentTab.Equals("#tbSecond"))
            {
                // In the upgrade tab, a non-upgradable app yields null instead of a row, and the
                // cells built so far are discarded.
                if (!appDetail.IsCanUpgrade)
                {
                    return null;
                }
                sb.Append(BindTableValuetbSecond(appDetail));
            }
            else if (_currentTab.Equals("#tbThird"))
            {
                sb.Append(BindTableValuetbThird(appDetail));
            }
            else if (_currentTab.Equals("#tbFourth"))
            {
                sb.Append(BindTableValuetbForth(appDetail));
            }
            sb.Append("</tr>");
            return sb.ToString();
        }

        /// <summary>
        /// Action cell for the installed tab: a move button labelled with the target location, an
        /// upgrade button and an uninstall link, all named "package-action". While an operation
        /// runs, the progress image replaces them.
        /// </summary>
        string BindTableValuetbFirst(AppDetail appDetail)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<td class=\"f\" style=\"width:30%;\">"); //操作开始
            if (appDetail.AppProcess == AppProcess.None)
            {
                //搬出/及搬入
                sb.Append("<div style=\"width:80%; float:right; text-align:right; margin-right:10px \" >");
                if (appDetail.IsInInternal)
                {
                    sb.AppendFormat("<button style=\"width:90px; \"  name=\"{0}-move\" class=\"btn app-but1 appcolorBlue\" type=\"button\">搬到SD卡</button>", appDetail.PackageName);
                }
                else
                {
                    sb.AppendFormat("<button style=\"width:90px; \" name=\"{0}-move\" class=\"btn app-but1 appcolorBlue\" type=\"button\">搬到手机内存</button>", appDetail.PackageName);
                }

                if (appDetail.IsCanUpgrade)
                {
                    sb.AppendFormat("<button style=\"width:32px; \"  name=\"{0}-upgrade\" class=\"btn app-but2 appcolorGreen\" type=\"button\">升级</button>", appDetail.PackageName);
                }
                else
                {
                    // A non-upgradable app still gets the upgrade button, hidden with visibility
                    // so the move button keeps its place.
                    sb.AppendFormat("<button style=\"width:32px;visibility:hidden  \"  name=\"{0}-upgrade\" class=\"btn app-but2 appcolorGreen\" type=\"button\">升级</button>", appDetail.PackageName);

                }
                sb.Append("</div>");

                //卸载
                sb.AppendFormat("<a href=\"#\" name=\"{0}-uninstall\" class=\"appcolorBlue btn-show\">卸载</a>", appDetail.PackageName);
            }
            else
            {
                sb.AppendFormat(GetProgressGif());
            }

            sb.AppendFormat("</td>"); //操作开始
            return sb.ToString();
        }

        /// <summary>
        /// Action cell for the upgrade tab: an upgrade button and an ignore link, or the progress
        /// image while the app is busy.
        /// </summary>
        string BindTableValuetbSecond(AppDetail appDetail)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<td class=\"f\" style=\"width:30%;\">"); //操作开始
            if (appDetail.AppProcess == AppProcess.None)
            {

                sb.AppendFormat("<div style=\"width:40%; visibility:hidden\"></div>");
                //升级
                sb.AppendFormat("<button style=\"margin-right:15px\" name=\"{0}-upgrade\" class=\"btn app-but2 appcolorGreen\" type=\"button\">升级</button>",
                    appDetail.PackageName);

                //忽略
                sb.AppendFormat("<a href=\"#\"  name=\"{0}-ignore\" class=\"appcolorBlue btn-show\">忽略</a>", appDetail.PackageName);
            }
            else
            {
                sb.AppendFormat(GetProgressGif());
            }
            sb.AppendFormat("</td>"); //操作开始
            return sb.ToString();
        }

        /// <summary>
        /// Action cell for the system tab: the uninstall link is always shown, and the upgrade
        /// button only for upgradable apps. Otherwise an empty box keeps the layout.
        /// </summary>
        string BindTableValuetbThird(AppDetail appDetail)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<td class=\"f\" style=\"width:30%;\">"); //操作开始
            if (appDetail.AppProcess == AppProcess.None)
            {
                if (appDetail.IsCanUpgrade)
                {
                    //升级
                    sb.AppendFormat("<div style=\"width:70%; text-align:right;float:right; \"><button name=\"{0}-upgrade\" type=\"button\" class=\"btn app-but2 appcolorGreen\" style=\"margin-top:16px;\">升级</button></div>",
                        appDetail.PackageName);
                    //卸载
                    sb.AppendFormat("<a href=\"#\" name=\"{0}-uninstall\" class=\"appcolorBlue btn-show\" style=\"margin-left:10px;\">卸载</a>", appDetail.PackageName);
                }
                else
                {
                    //升级
                    sb.AppendFormat("<div style=\"width:70%; text-align:right;float:right; \"></div>");
                    //卸载
                    sb.AppendFormat("<a href=\"#\" name=\"{0}-uninstall\" class=\"appcolorBlue btn-show\" style=\"margin-left:10px;\">卸载</a>", appDetail.PackageName);
                }
            }
            else
            {
                sb.AppendFormat(GetProgressGif());
            }
            sb.AppendFormat("</td>"); //操作开始
            return sb.ToString();
        }

        /// <summary>
        /// Action cell for the ignored tab. It does not check AppProcess, so it always holds the
        /// cancel-ignore button.
        /// </summary>
        string BindTableValuetbForth(AppDetail appDetail)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<td style=\"width:30%; text-align:right\"><div style=\"width:50%; visibility:hidden\"></div>"); //操作开始
            //忽略
            sb.AppendFormat("<button name=\"{0}-cancelignore\" type=\"button\" class=\"btn app-but1 appcolorBlue\" style=\"margin-top:-2px;margin-right:40px\">取消忽略</button>", appDetail.PackageName);
            sb.AppendFormat("</td>"); //操作开始
            return sb.ToString();
        }

        /// <summary>
        /// Replaces the placeholder icon in the app's row with IconImageLocation. It returns false
        /// only when reading or writing the row's img throws, so the icon worker tries that app
        /// again on its next pass.
        /// </summary>
        bool UpdateTableElementImage(AppDetail appdetail)
        {
            String Iconsrc = null;
            for (int i = 0; i < tableContent.Element.Children.Count; i++)
            {
                if (appdetail.PackageName == tableContent.Element.Children[i].Attributes["name"])
                {
                    try
                    {
                        Iconsrc = tableContent.Element.Children[i].Children[0].Find("img").Attributes["src"];

                        // Only a row still showing the placeholder image gets its src replaced. A
                        // row that is found returns true either way, so the caller stops counting
                        // it; so does an app without a row, which has nothing to patch.
                        if (Iconsrc.IndexOf("QualaRix.png") != -1)
                        {
                            tableContent.Element.Children[i].Children[0].Find("img").Attributes["src"] = appdetail.IconImageLocation;
                            tableContent.Element.Children[i].Children[0].InnerHtml = tableContent.Element.Children[i].Children[0].InnerHtml;
                        }
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rewrites the version cell (index 1) with the current version alone, and only when
        /// VersionName is empty; when VersionName is set, the cell is left as is. Example: after a
        /// successful upgrade VersionName is null, so "2.0" becomes the only version shown.
        /// </summary>
        void UpdateTableElementUpgradeProcess(AppDetail appdetail)
        {
            if (appdetail != null)
            {
                String result = null;
                if (String.IsNullOrEmpty(appdetail.VersionName))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat(" <div><span class=\"version\"></span>{0}</div>", HtmlEncode(appdetail.CurrentVersionName));
                    result = sb.ToString();
                }
                int count = tableContent.Element.Children.Count;
                for (int i = 0; i < count; i++)
                {
                    if (appdetail.PackageName == tableContent.Element.Children[i].Attributes["name"])
                    {
                        if (result == null)
                        {
                            break;
                        }
                        tableContent.Element.Children[i].Children[1].InnerHtml = result;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the location text into cell 3 of the app's row according to IsInInternal; only
        /// the first matching row changes.
        /// </summary>
        void UpdateTableElementMove(AppDetail appdetail)
        {
            if (appdetail != null)
            {
                String result = null;
                StringBuilder sb = new StringBuilder();
                if (appdetail.IsInInternal)
                {
                    sb.Append("手机内存");
                }
                else
                {
                    sb.Append("SD卡");
                }
                result = sb.ToString();

                int count = tableContent.Element.Children.Count;
                for (int i = 0; i < count; i++)
                {
                    if (appdetail.PackageName == tableContent.Element.Children[i].Attributes["name"])
                    {
                        if (result == null)
                        {
                            break;
                        }
                        tableContent.Element.Children[i].Children[3].InnerHtml = result;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the action cell (index 4) for the app's state. It shows the progress image
        /// while AppProcess is not None, and otherwise the active tab's action markup.
        /// </summary>
        void UpdateTableElementProcess(AppDetail appdetail)
        {
            if (appdetail != null)
            {
                String result = null;
                AppProcess process = appdetail.AppProcess;
                if (process == AppProcess.None)
                {
                    if (_tabIndex == 1)
                    {
                        result = BindTableValuetbFirst(appdetail);
                    }
                    else if (_tabIndex == 2)
                    {
                        result = BindTableValuetbSecond(appdetail);
                    }
                    else if (_tabIndex == 3)
                    {
                        result = BindTableValuetbThird(appdetail);
                    }
                    else if (_tabIndex == 4)
                    {
                        result = BindTableValuetbForth(appdetail);
                    }
                }
                else
                {
                    result = GetProgressGif();
                }
                int count = tableContent.Element.Children.Count;
                for (int i = 0; i < count; i++)
                {
                    if (appdetail.PackageName == tableContent.Element.Children[i].Attributes["name"])
                    {
                        if (result == null)
                        {
                            break;
                        }
                        if (appdetail.AppProcess != AppProcess.None)
                        {
                            tableContent.Element.Children[i].Children[4].InnerHtml = result;
                        }
                        else
                        {
                            // The tab builders return a whole td, but the row already has its td,
                            // so only the content between the opening and closing tags is written.
                            // Example: for "<td class=\"f\">X</td>" the first '>' is at 13 and the
                            // last '<' at 15, so Substring(14, 1) gives "X".
                            int dFirstIndex = result.IndexOf('>');
                            int dLastIndex = result.LastIndexOf('<');
                            tableContent.Element.Children[i].Children[4].InnerHtml = result.Substring((dFirstIndex + 1), (dLastIndex - dFirstIndex - 1));
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Fixed markup for the progress image that replaces a row's action cell while an operation
        /// runs.
        /// </summary>
        private string GetProgressGif()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<div style=\"float:right;margin-right:50px;margin-top:25px; \">");
            sb.Append("<img src=\"images/app_process.gif\" style=\"float:right; width:147px;height:8px;\"/>");
            sb.Append("</div>");
            return sb.ToString();
        }

        private static string HtmlEncode(object value)
        {
            if (value == null)
            {
                return null;
            }
            // '&' is replaced first so that the entities added afterwards are not escaped a second
            // time; for example "a&<b" becomes "a&amp;&lt;b". A null value returns null, and
            // AppendFormat prints that as empty text.
            return value.ToString().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        /// <summary>
        /// Lets the user pick one .apk file and queues a local install of it on a pool thread; a
        /// cancelled dialog installs nothing.
        /// </summary>
        public void InstallLocalApkFiles()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "选择文件";
            dialog.Filter = "文件（.apk）|*.apk";
            dialog.FileName = string.Empty;
            dialog.FilterIndex = 1;
            dialog.Multiselect = false;
            dialog.RestoreDirectory = true;
            dialog.DefaultExt = "apk";
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.Cancel)
            {
                return;
            }
            List<string> fileNames = new List<string>(dialog.FileNames);
            foreach (string name in fileNames)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProInstallLocalApk), name);
            }
        }

        void ThreadProInstallLocalApk(Object o)
        {
            // An argument that is not a string does nothing.
            String apkDownloadPath = o as string;
            if (apkDownloadPath != null)
            {
                // The record key is the file name without its folder and extension; for
                // example "C:\apps\foo.apk" gives "foo".
                String name = System.IO.Path.GetFileNameWithoutExtension(apkDownloadPath);
                bool outMemory = false;
                // After the install starts, LocalRecordCache is polled once per millisecond under
                // the file-name key until the install fails, the download fails or the install
                // succeeds.
                QualaRix.Service.Factory.iAppDownloadService.LocalAppInstal(apkDownloadPath);

                AppDetail appdetail = new AppDetail();
                while (true)
                {
                    Thread.Sleep(1);
                    appdetail = DataCollectionCache<AppDetail>.GetCollectionCache(DataCacheKey.LocalRecordCache, name);
                    if (appdetail != null)
                    {
                        if (appdetail.AppStatus == AppStatus.InstallFailed)
                        {
                            break;
                        }
                        else if (appdetail.AppStatus == AppStatus.InstallSuccess)
                        {
                            // outMemory is set only on InstallSuccess, so only a successful
                            // install triggers the refresh below.
                            outMemory = true;
                            break;
                        }
                        else if (appdetail.AppStatus == AppStatus.DownloadFailed)
                        {
                            break;
                        }
                    }
                }
                // The app cache is refreshed and the installed tab rebound once the app is
                // installed.
                if (outMemory)
                {
                    MethodInvoker Refreshdata = () =>
                      {
                          QualaRix.Service.Factory.iAppManageService.RefreshAppDataCache();
                          BindTask("#tbFirst");
                      };
                    Invoke(Refreshdata);
                    ExcuteCount();
                }
            }
        }

        /// <summary>
        /// Builds a simpler row than BindTableValue, without cell widths and always with the
        /// installed tab's action cell.
        /// </summary>
        string GetStrAddApp(AppDetail appDetail)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<tr name=\"{0}\">", appDetail.PackageName); //行开始
            sb.Append("<td>");
            sb.Append("<input type=\"checkbox\" class=\"checkitem\"/>");
            sb.AppendFormat("<img src=\"{0}\" alt=\"\" class=\"mls\"/><span class=\"appname\">{1}</span></td>", appDetail.IconImageLocation, HtmlEncode(appDetail.AppName));
            sb.Append("<td class=\"tal\">");
            if (appDetail.IsCanUpgrade)
            {
                sb.AppendFormat("<div><span class=\"version\">当前：</span>{0}</div>", HtmlEncode(appDetail.CurrentVersionName));
                sb.AppendFormat(" <div><span class=\"version\">最新：</span>{0}</div>", HtmlEncode(appDetail.VersionName));
            }
            else
            {
                sb.AppendFormat(" <div><span class=\"version\"></span>{0}</div>", HtmlEncode(appDetail.CurrentVersionName));

            }
            sb.Append("</td>");
            sb.AppendFormat("<td class=\"tac\">{0}</td>", appDetail.Size);
            if (appDetail.IsInInternal)
            {
                sb.Append("<td class=\"tac\">手机内存</td>");
            }
            else
            {
                sb.Append("<td class=\"tac\">SD卡</td>");
            }
            sb.Append(BindTableValuetbFirst(appDetail));
            sb.Append("</tr>");
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds checkedApps from the table. Each row whose checkbox has a checked attribute is
        /// matched by package name against the combined system and user lists, marked IsChecked and
        /// added. An exception stops the scan and is swallowed, leaving the apps added so far.
        /// </summary>
        void TraversalIsChecked()
        {
            checkedApps = new List<AppDetail>();
            try
            {
                IList<AppDetail> myAppList = new List<AppDetail>();
                IList<AppDetail> sysAppList = iAppManageService.GetAppList(true);
                if (sysAppList != null)
                {
                    myAppList = sysAppList;
                }
                IList<AppDetail> unSysAppList = iAppManageService.GetAppList(false);
                if (unSysAppList != null)
                {
                    foreach (var t in unSysAppList)
                    {
                        myAppList.Add(t);
                    }
                }
                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                {
                    String result = tableContent.Element.Children[i].Find("input").Attributes["checked"];
                    if (result != null)
                    {
                        var pacakgename = tableContent.Element.Children[i].Attributes["name"];
                        AppDetail t = myAppList.FirstOrDefault(x => x.PackageName == pacakgename);
                        t.IsChecked = true;
                        checkedApps.Add(t);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the first app with the given package name, searching the system list before the
        /// user list, or null when none matches.
        /// </summary>
        AppDetail GetAppByPackageName(String packageName)
        {
            IList<AppDetail> myAppList = new List<AppDetail>();
            IList<AppDetail> sysAppList = iAppManageService.GetAppList(true);
            if (sysAppList != null)
            {
                myAppList = sysAppList;
            }
            IList<AppDetail> unSysAppList = iAppManageService.GetAppList(false);
            if (unSysAppList != null)
            {
                foreach (var t in unSysAppList)
                {
                    myAppList.Add(t);
                }
            }
            AppDetail result = null;

            foreach (var t in myAppList)
            {
                if (t.PackageName == packageName)
                {
                    result = t;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Shows a 442 by 246 warning dialog about uninstalling system apps. Only a Cancel result
        /// returns false, and any other result lets the uninstall go on.
        /// </summary>
        bool ShowTipUninstall()
        {
            DialogModel model = new DialogModel();
            model.DialogWidth = 442;
            model.DialogHeight = 246;
            model.DialogTitle = "警告";
            model.WarningResult = "卸载系统应用可能会导致手机无法正常工作是否继续卸载？";
            model.CancelButton = "取消";
            model.ConfirmButton = "确定";

            ShowDialog sd = new ShowDialog(model);
            if (sd.DialogResult == DialogResult.Cancel)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes the four tab badges on the UI thread and shows the empty view when the active
        /// tab's badge reads "0". With a search, each badge counts only apps whose name contains
        /// the keywords, ignoring case. Exceptions are swallowed, leaving the badges set before the
        /// failure.
        /// </summary>
        void ExcuteCount()
        {
            // While an install reads the lists again (ReGetAppData), the badges wait for them.
            iAppManageService.GetAppList(false);
            Invoke(new MethodInvoker(() =>
            {
                try
                {
                    if (searchKeywords != null)
                    {
                        // Installed and system counts come from the cached server results, while
                        // upgrade and ignored counts come from the service lists.
                        countMyApps.Element.Text = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.LocalAppDetailCache).data
                            .Count(i => i.AppName != null && i.AppName.ToUpper().Contains(searchKeywords.ToUpper())).ToString();
                        countUpgradeApps.Element.Text = iAppManageService.GetUpdgradeAppList().Count
                            (i => i.AppName != null && i.AppName.ToUpper().Contains(searchKeywords.ToUpper())).ToString();
                        countSysApps.Element.Text = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.LocalAppDetailCacheForSystemApp).data
                            .Count(i => i.AppName != null && i.AppName.ToUpper().Contains(searchKeywords.ToUpper())).ToString();
                        countIgnoreApps.Element.Text = iAppManageService.GetIgnoreAppsAppList()
                            .Count(i => i.AppName != null && i.AppName.ToUpper().Contains(searchKeywords.ToUpper())).ToString();
                    }
                    else
                    {
                        countMyApps.Element.Text = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.LocalAppDetailCache).data.Count.ToString();
                        countUpgradeApps.Element.Text = iAppManageService.GetUpdgradeAppList().Count.ToString();
                        countSysApps.Element.Text = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.LocalAppDetailCacheForSystemApp).data.Count.ToString();
                        countIgnoreApps.Element.Text = iAppManageService.GetIgnoreAppsAppList().Count.ToString();
                    }
                    // 当前选项卡数量为0时,就显示无数据的情况   
                    if (_tabIndex == 1 && countMyApps.Element.Text == "0")
                    {
                        tblNoDatas();
                    }
                    else if (_tabIndex == 2 && countUpgradeApps.Element.Text == "0")
                    {
                        tblNoDatas();
                    }
                    else if (_tabIndex == 3 && countSysApps.Element.Text == "0")
                    {
                        tblNoDatas();
                    }
                    else if (_tabIndex == 4 && countIgnoreApps.Element.Text == "0")
                    {
                        tblNoDatas();
                    }
                }
                catch (Exception)
                {
                }
            }));

        }

        /// <summary>
        /// 无数据
        /// </summary>
        private void tblNoDatas()
        {
            // The message starts as an empty div, so the system tab, which has no case below,
            // shows a blank message.
            String tblNoDataHtml = "<div></div>";
            tblNoData.Element.Children[0].Children[0].Children[1].InnerHtml = tblNoDataHtml;

            if (_tabIndex == 1)
            {
                tblNoDataHtml = "<div style=\"width: 440px; height: 128px;margin:auto auto auto auto;\">";
                tblNoDataHtml = tblNoDataHtml + "<div style=\"margin-left:160px;margin-top:-30px; width: 128px; height: 128px; background: url(images\\lost.gif);\"></div>";
                tblNoDataHtml = tblNoDataHtml + "<div class=\"app-TipFont\" style=\"margin-left:10px; margin-top:15px; margin-bottom:20px; \">空空的，感觉不会再爱了，求安慰求下载！</div>";
                // This button's label is the text tblNoData_BehaviorEvent compares against to open
                // the web app.
                tblNoDataHtml = tblNoDataHtml + "<div style=\"width:128px;height:25px;margin-left:110px;\"><div class=\"behavior tac vm gg btn greenBtn\"  style=\"margin-top:10px;\">马上下载应用</div></div>";
                tblNoDataHtml = tblNoDataHtml + "</div>";
            }
            else if (_tabIndex == 2)
            {
                tblNoDataHtml = "<div class=\"f\" style=\"width:450px; height: 128px;margin:0 auto;\">";
                tblNoDataHtml = tblNoDataHtml + "<div style=\"margin-left:30px; width: 128px; height: 128px; background:url(images\\great.gif); \"></div>";
                tblNoDataHtml = tblNoDataHtml + "<div class=\"app-TipFont\" style=\"margin-top:60px;;\">太棒了，您的软件都是最新的噢！</div>";
                tblNoDataHtml = tblNoDataHtml + "</div>";
            }
            else if (_tabIndex == 4)
            {
                tblNoDataHtml = "<div class=\"f\" style=\"width: 340px; height: 128px;margin:0 auto;\">";
                tblNoDataHtml = tblNoDataHtml + "<div style=\"margin-left:30px; width: 128px; height: 128px; background: url(images\\smail.gif);\"></div>";
                tblNoDataHtml = tblNoDataHtml + "<div class=\"app-TipFont\" style=\"margin-top:60px;\">没有忽略的应用耶！</div>";
                tblNoDataHtml = tblNoDataHtml + "</div>";
            }

            // In the empty view, the batch buttons and select-all are disabled, the table and
            // loading child are hidden, and the message child shows the tab's message.
            btnEnble(false);
            chooseall.Checked = false;
            chooseall.IsEnabled = false;
            tableContent.Element.Attributes["style"] = "display:none;";
            tblNoData.Element.Children[0].Children[0].Children[0].Attributes["style"] = "display:none;";
            tblNoData.Element.Children[0].Children[0].Children[1].Attributes["style"] = null;
            tblNoData.Element.Children[0].Children[0].Children[1].InnerHtml = tblNoDataHtml;
            tblNoData.Element.Attributes["style"] = "height:100%;";
        }

        /// <summary>
        /// Filters a list by case-insensitive substring match on AppName, skipping apps without a
        /// name. With isList false, only the first match is kept. Example: keyword "map" over
        /// "Maps", "Notes", "MapTool" gives both map apps, or just "Maps" when isList is false. A
        /// null or empty list gives an empty list.
        /// </summary>
        IList<AppDetail> GetSearchResultList(IList<AppDetail> appList, String keyword, Boolean isList)
        {
            IList<AppDetail> resultList = new List<AppDetail>();
            if (appList != null && appList.Count != 0)
            {
                resultList = (from i in appList where i.AppName != null && i.AppName.ToUpper().Contains(keyword.ToUpper()) select i).ToList();
            }
            if (resultList != null && resultList.Count > 0 && !isList)
            {
                var t = resultList[0];
                resultList.Clear();
                resultList.Add(t);
            }
            return resultList;
        }
    }
}
