/*
 * Shows download tasks on two tabs of a hosted HTML page: tab 0 lists unfinished tasks with
 * status, sizes, speed, a progress bar and per-row action links, and tab 1 lists completed tasks.
 * OnLoad binds controls to page elements by selector, loads the page and queues BindTask, which
 * counts tasks through the download service on a pool thread and writes the generated row HTML
 * into the table through Invoke. When the document completes, TaskCenterInit registers
 * UpdateTableElementInfo, so status changes pushed for an app name update, append or remove its
 * row. Toolbar buttons act on the checked rows, and each link's name attribute carries an app name
 * and an action. Install and refresh start a pool thread that polls the task-center cache and
 * updates the row once the status settles. The controls and the tab index are static, so every
 * instance of the form shares them.
 */
using Expemerent.UI;
using Expemerent.UI.Behaviors;
using Expemerent.UI.Controls;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.Default;
using QualaRix.IService;
using QualaRix.Model;
using QualaRix.Model.Extension;
using QualaRix.Model.Service;
using QualaRix.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace QualaRix.TaskCenters
{
    /// <summary>
    /// 任务中心
    /// </summary>
    public class TaskCenter : SciterForm
    {
        /// <summary>
        /// Assigned in OnLoad only after LoadHtmlResource returns. If the document completes during
        /// that call, the callback is registered before these fields are set, and the null check in
        /// UpdateTableElementInfo covers that window.
        /// </summary>
        private ITaskCenterService iTaskCenterService;
        private IAppDownloadService iAppDownloadService;

        /// <summary>
        /// Static, so each OnLoad replaces the controls that every instance of this form reads and
        /// writes.
        /// </summary>
        private static ButtonControl tbFirst;
        private static ButtonControl tbSecond;
        /// <summary>
        /// 0 selects the unfinished-tasks tab and 1 the completed tab. Row building, the status
        /// callbacks and the button layout all branch on it. Being static, it keeps its value when
        /// the form is created again.
        /// </summary>
        private static int tabIndex = 0; //page index
        private static InputControl tabFirstCount;
        private static InputControl tabSecondCount;
        private static InputControl tableContent;
        private static BindableControl tblNoData;
        private static CheckBoxControl chooseall;
        private static ButtonControl btnStart;
        private static ButtonControl btnRefresh;
        private static ButtonControl btnPause;
        private static ButtonControl btnDelete;
        private static ButtonControl btnBack;
        private static ButtonControl openDownLocation;
        private static readonly object _lockIsDown = new object();
        /// <summary>
        /// Serializes AppPause, so the check of the cached status and the switch to DownWait happen
        /// as one step.
        /// </summary>
        private static readonly object _lockIsPause = new object();
        /// <summary>
        /// Held by AppRefresh while it re-reads a Pause or Reload app and marks it Downing before
        /// queuing the install thread.
        /// </summary>
        private static readonly object _lockIsInstall = new object();
        /// <summary>
        /// The list for the current tab. GetTaskCount assigns it on the UI thread, and
        /// ThreadProcDataBind reads it on a pool thread after that Invoke returns. TaskCenterInit
        /// clears it to null.
        /// </summary>
        private IList<AppDetail> appDetails;
        /// <summary>
        /// A toggle shared by chooseall_CheckedChanged and tableContent_BehaviorEvent. Each handler
        /// acts on every other call and flips the flag each time, so an event taken by one handler
        /// changes whether the next event reaching the other is acted on.
        /// </summary>
        private bool isFirst = true;

        private IContainer components = null;

        public TaskCenter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one control per page element, hooks its handler and adds it to SciterControls
        /// before the HTML is loaded, so each selector has its element when the document loads.
        /// </summary>
        protected override void OnLoad(EventArgs evt)
        {
            base.OnLoad(evt);

            btnStart = new ButtonControl() { Selector = "#btnStart" };
            btnStart.Click += new EventHandler(btnStart_Click);

            btnRefresh = new ButtonControl() { Selector = "#btnRefresh" };
            btnRefresh.Click += new EventHandler(btnRefresh_Click);

            btnPause = new ButtonControl() { Selector = "#btnPause" };
            btnPause.Click += new EventHandler(btnPause_Click);

            btnDelete = new ButtonControl() { Selector = "#btnDelete" };
            btnDelete.Click += new EventHandler(btnDelete_Click);

            btnBack = new ButtonControl() { Selector = "#btnBack" };
            btnBack.Click += new EventHandler(btnBack_Click);

            tbFirst = new ButtonControl() { Selector = "#tbFirst" };
            tbFirst.Click += new EventHandler(tbFirst_Click);

            tbSecond = new ButtonControl() { Selector = "#tbSecond" };
            tbSecond.Click += new EventHandler(tbSecond_Click);

            tabFirstCount = new InputControl() { Selector = "#tabFirstCount" };
            tabSecondCount = new InputControl() { Selector = "#tabSecondCount" };

            tableContent = new InputControl() { Selector = "#tableContent" };
            tableContent.BehaviorEvent += new EventHandler<BehaviorEventArgs>(tableContent_BehaviorEvent);

            tblNoData = new BindableControl() { Selector = "#tblNoData" };
            // Stays hidden until tblNoDatas shows the loading or empty panel.
            tblNoData.IsVisible = false;

            openDownLocation = new ButtonControl() { Selector = "#openDownLocation" };
            openDownLocation.Click += new EventHandler(openDownLocation_Click);

            chooseall = new CheckBoxControl() { Selector = "#chooseall" };
            chooseall.BehaviorEvent += new EventHandler<BehaviorEventArgs>(chooseall_CheckedChanged);

            this.SciterControls.Add(btnStart);
            this.SciterControls.Add(btnRefresh);
            this.SciterControls.Add(btnPause);
            this.SciterControls.Add(btnDelete);
            this.SciterControls.Add(btnBack);

            this.SciterControls.Add(tbFirst);
            this.SciterControls.Add(tbSecond);
            this.SciterControls.Add(tabFirstCount);
            this.SciterControls.Add(tabSecondCount);

            this.SciterControls.Add(tableContent);
            this.SciterControls.Add(tblNoData);
            this.SciterControls.Add(chooseall);
            this.SciterControls.Add(openDownLocation);

            // Subscribed before LoadHtmlResource so the handler is in place even if the document
            // completes during that call.
            this.DocumentComplete += new EventHandler<DocumentCompleteEventArgs>(TaskCenter_DocumentComplete);
            this.LoadHtmlResource<MainForm>("HTML/TaskCenter.htm");
            // The services come from the shared factory and are used by every row builder and
            // action below.
            this.iTaskCenterService = QualaRix.Service.Factory.iTaskCenterService;
            this.iAppDownloadService = QualaRix.Service.Factory.iAppDownloadService;

            // Queues the first binding on the thread pool. Its Invoke calls block that thread
            // until the UI thread runs them.
            BindTask();
        }

        private void TaskCenter_DocumentComplete(object sender, DocumentCompleteEventArgs e)
        {
            // The handler removes itself, so it runs TaskCenterInit only for the first completed
            // document. Later resets come from the tab clicks.
            this.DocumentComplete -= new EventHandler<DocumentCompleteEventArgs>(TaskCenter_DocumentComplete);
            TaskCenterInit();
        }

        /// <summary>
        /// Resets the page to its loading state: it registers the status callback, drops the cached
        /// list, sets button visibility for the tab, disables the action buttons, marks the
        /// selected tab, and shows the loading panel while the table is hidden.
        /// </summary>
        private void TaskCenterInit()
        {
            Service.Factory.iRegisterService.RegisterContainer(RegisterType.TaskCenter, new ChangedEventHandler(UpdateTableElementInfo));
            appDetails = null;
            btnVisible();
            btnEnble(false);
            tabBar();
            tblNoDatas(true);
        }

        /// <summary>
        /// 全选
        /// </summary>
        void chooseall_CheckedChanged(object sender, EventArgs e)
        {
            // Half of the events reaching here are skipped by the shared toggle.
            if (isFirst) //标识，不然会触发两次不同的事件
            {
                // Rows carrying any disabled attribute are left as they are. UpdateTableElement
                // sets that attribute on Downing rows, so select-all does not check or uncheck
                // them.
                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                {
                    // Only the presence of the attribute is tested, so a value of "false" still
                    // counts as disabled.
                    if (tableContent.Element.Children[i].Attributes["disabled"] == null)
                    {
                        if (chooseall.Checked)
                        {
                            // An empty string adds the checked attribute and null removes it.
                            // GetCheckedApp and IsChooseall test only whether it is present.
                            tableContent.Element.Children[i].Find("input").Attributes["checked"] = "";
                            // Called once per enabled row. When at least one row is enabled, the
                            // buttons end up matching the select-all state. When there are no
                            // rows, or all of them are disabled, the buttons keep their previous
                            // state.
                            btnEnble(true);
                        }
                        else
                        {
                            tableContent.Element.Children[i].Find("input").Attributes["checked"] = null;
                            btnEnble(false);
                        }
                        // Writes the cell's markup back to itself, so its elements are rebuilt
                        // from the attribute just set.
                        tableContent.Element.Children[i].Children[0].InnerHtml = tableContent.Element.Children[i].Children[0].InnerHtml;
                    }
                }
                isFirst = false;
            }
            else
            {
                isFirst = true;
            }
        }

        void btnBack_Click(object sender, EventArgs e)
        {
            // Returns to the control cached under the MyDown key. When nothing is cached, the
            // click does nothing.
            Control downControl = QualaRix.Model.DataCache<Control>.GetCache(DataCacheKey.MyDown);
            if (downControl != null)
            {
                MainForm mf = this.ParentForm as MainForm;
                mf.SetPanelContentControl(downControl as UserControl);
            }
        }

        /// <summary>
        /// Each checked app goes through AppDelete, which removes its row and refreshes the counts
        /// before the next app.
        /// </summary>
        void btnDelete_Click(object sender, EventArgs e)
        {
            IList<AppDetail> delList = GetCheckedApp();
            foreach (var item in delList)
            {
                AppDelete(item);
            }
        }

        /// <summary>
        /// Each checked app goes through AppPause under the pause lock.
        /// </summary>
        void btnPause_Click(object sender, EventArgs e)
        {
            IList<AppDetail> pauseList = GetCheckedApp();
            foreach (var item in pauseList)
            {
                AppPause(item);
            }
        }

        /// <summary>
        /// For checked apps that have a package name, the status becomes DownWait and is saved and
        /// cached before AppInstall runs. AppInstall then finds the cached entry in DownWait,
        /// treats it as not resumable and starts a fresh download through the service. Apps without
        /// a package name only show a message instead.
        /// </summary>
        void btnRefresh_Click(object sender, EventArgs e)
        {
            IList<AppDetail> refreshList = GetCheckedApp();
            foreach (var item in refreshList)
            {
                if (!string.IsNullOrEmpty(item.PackageName))
                {
                    item.AppStatus = AppStatus.DownWait;
                    LocalDbHelper.Save<AppDetail>(item);
                    iTaskCenterService.AddTaskCenterCache(item);

                    AppInstall(item);
                }
                else
                {
                    MsgForm.GetInstance().ShowMsg(MsgType.NoReDownload, 2000);
                }
            }
        }

        void btnStart_Click(object sender, EventArgs e)
        {
            // AppInstall skips Downing apps, so checking a row that is already downloading has no
            // effect.
            IList<AppDetail> startList = GetCheckedApp();
            foreach (var item in startList)
            {
                AppInstall(item);
            }
        }

        /// <summary>
        /// Handles clicks inside the table. Checkbox clicks toggle the checked attribute and resync
        /// select-all. Link clicks decode the action from the link's name attribute, which
        /// GetByAppStatus builds as the app name, an underscore and the action.
        /// </summary>
        void tableContent_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            if (isFirst)
            {
                if (e.Source != null)
                {
                    switch (e.Source.Tag)
                    {
                        case "input":
                            if (e.Source.Attributes["checked"] == null)
                            {
                                // Toggles the attribute on the clicked checkbox itself, then
                                // IsChooseall works out the select-all and button state from all
                                // rows.
                                e.Source.Attributes["checked"] = "";
                                IsChooseall(true);
                            }
                            else
                            {
                                e.Source.Attributes["checked"] = null; //取消check
                                IsChooseall(false);
                            }
                            break;
                        case "a":
                            string name = e.Source.Attributes["name"];
                            if (!string.IsNullOrEmpty(name))
                            {
                                // Everything before the last underscore is joined back together,
                                // so app names that contain underscores survive. For example,
                                // "my_app_pause" splits into ["my", "app", "pause"], which gives
                                // the app name "my_app" and the action "pause".
                                string[] attrName = name.Split('_');
                                string appname = null;
                                for (int i = 0; i < attrName.Length - 1; i++)
                                {
                                    if (appname == null)
                                    {
                                        // Concatenating onto a null string yields just the
                                        // right-hand part, so the first piece becomes the name
                                        // without a leading underscore.
                                        appname += attrName[i];
                                    }
                                    else
                                    {
                                        appname = appname + "_" + attrName[i];
                                    }
                                }

                                //取list
                                AppDetail appdetail = GetAppByName(appname);
                                string appstatus = attrName[attrName.Length - 1];
                                if (appdetail != null)
                                {
                                    // The suffix selects the action, and an unknown suffix is
                                    // ignored. "refresh" goes through AppRefresh, which restarts
                                    // Pause and Reload apps under its lock.
                                    switch (appstatus)
                                    {
                                        case "install":
                                            AppInstall(appdetail);
                                            break;
                                        case "pause":
                                            AppPause(appdetail);
                                            break;
                                        case "delete":
                                            AppDelete(appdetail);
                                            break;
                                        case "refresh":
                                            AppRefresh(appdetail);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                isFirst = false;
            }
            else
            {
                isFirst = true;
            }
        }

        /// <summary>
        /// Switching tabs only when the index changes avoids rebuilding the same list.
        /// TaskCenterInit shows the loading state, and BindTask refills it for the new tab.
        /// </summary>
        void tbFirst_Click(object sender, EventArgs e)
        {
            if (tabIndex != 0)
            {
                tabIndex = 0;
                TaskCenterInit();
                BindTask();
            }
        }

        void tbSecond_Click(object sender, EventArgs e)
        {
            if (tabIndex != 1)
            {
                tabIndex = 1;
                TaskCenterInit();
                BindTask();
            }
        }

        private void openDownLocation_Click(object sender, EventArgs e)
        {
            // The folder comes from the save path in settings. It is created when missing, so
            // explorer opens an existing directory.
            string downLocation = Service.Factory.iSettingsService.ReadSettings().FileSavePath;
            if (!Directory.Exists(downLocation))
            {
                Directory.CreateDirectory(downLocation);
            }
            Process.Start("explorer.exe", downLocation);
        }

        private bool IsNewCurentForm()
        {
            // True only when the form's ToString text equals the string cached under TaskCenterKey
            // followed by "_1".
            if (this.ToString() == DataCache<string>.GetCache(DataCacheKey.TaskCenterKey) + "_1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        private void BindTask()
        {
            // Binding runs on a pool thread so that the service queries and HTML building stay off
            // the UI thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcDataBind));
        }

        /// <summary>
        /// 刷新界面上任务的数量
        /// </summary>
        private void GetTaskCount()
        {
            // true returns completed tasks and false returns unfinished ones. Both lists are
            // fetched on the calling thread before the UI work is marshalled.
            IList<AppDetail> completeList = iAppDownloadService.GetTaskCenterComplete(true);
            IList<AppDetail> noCompleteList = iAppDownloadService.GetTaskCenterComplete(false);
            // 刷新界面
            this.Invoke(new MethodInvoker(() =>
            {
                // A null list shows a count of "0".
                if (completeList != null)
                {
                    tabSecondCount.Element.Text = completeList.Count.ToString();
                }
                else
                {
                    tabSecondCount.Element.Text = "0";
                }

                if (noCompleteList != null)
                {
                    tabFirstCount.Element.Text = noCompleteList.Count.ToString();
                }
                else
                {
                    tabFirstCount.Element.Text = "0";
                }

                if (tabIndex == 0)
                {
                    appDetails = noCompleteList;
                }
                else
                {
                    appDetails = completeList;
                }

                // Select-all is enabled only when the current tab has at least one task.
                if (appDetails.Count > 0)
                {
                    chooseall.IsEnabled = true;
                }
                else
                {
                    chooseall.IsEnabled = false;
                }
            }));
        }

        /// <summary>
        /// check状态设置
        /// </summary>
        /// <param name="isChecked">单击其中一个复选框后的状态</param>
        private void IsChooseall(bool isChecked)
        {
            // Select-all becomes checked only when this click checked a box and every row's box is
            // now checked. An uncheck always clears it.
            bool isSetChooseall = true; //设置全选状态
            if (isChecked)
            {
                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                {
                    if (tableContent.Element.Children[i].Find("input").Attributes["checked"] == null)
                    {
                        isSetChooseall = false;
                        break;
                    }
                }
            }
            else
            {
                isSetChooseall = false;
            }

            chooseall.Checked = isSetChooseall;

            // With rows present, the buttons are enabled when any row is checked. An empty table
            // shows the empty panel, which also disables the buttons.
            if (tableContent.Element.Children.Count > 0)
            {
                chooseall.IsEnabled = true;
                // Rows before the first checked one each call btnEnble(false), then a checked row
                // enables the buttons and the loop stops. For example, rows [unchecked, checked,
                // unchecked] give false, then true, and the loop breaks with the buttons enabled.
                // If no row is checked, they stay disabled.
                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                {
                    if (tableContent.Element.Children[i].Find("input").Attributes["checked"] != null)
                    {
                        btnEnble(true);
                        break;
                    }
                    else
                    {
                        btnEnble(false);
                    }
                }
            }
            else
            {
                tblNoDatas(false);
            }
        }

        /// <summary>
        /// check下被选中的任务
        /// </summary>
        /// <returns></returns>
        private IList<AppDetail> GetCheckedApp()
        {
            // Maps each checked row back to its task through the first cell's text, which holds
            // the app name. Rows whose name is not found in the service list are dropped.
            IList<AppDetail> checkedlist = new List<AppDetail>();
            for (int i = 0; i < tableContent.Element.Children.Count; i++)
            {
                if (tableContent.Element.Children[i].Find("input") != null && tableContent.Element.Children[i].Find("input").Attributes["checked"] != null)
                {
                    AppDetail appdetail = GetAppByName(tableContent.Element.Children[i].Children[0].Text);
                    if (appdetail != null)
                    {
                        checkedlist.Add(appdetail);
                    }
                }
            }
            return checkedlist;
        }

        /// <summary>
        /// list中查找
        /// </summary>
        /// <param name="appname">app名称</param>
        /// <returns>AppDetail</returns>
        private AppDetail GetAppByName(string appname)
        {
            // Fetches the whole task list from the service on every call and compares trimmed
            // names. The first match wins, and null is returned when none matches. GetCheckedApp
            // calls this once per checked row.
            IList<AppDetail> tasklist = iAppDownloadService.GetTaskCenterAll();
            AppDetail appdetail = null;
            foreach (var item in tasklist)
            {
                if (item.AppName.Trim() == appname.Trim())
                {
                    appdetail = item;
                    break;
                }
            }
            return appdetail;
        }

        /// <summary>
        /// 绑定列表数据
        /// </summary>
        /// <param name="appDetails">任务列表</param>
        private string BindTableValue(IList<AppDetail> appDetails)
        {
            // Rows follow the list's order. An empty list yields an empty string, which
            // ThreadProcDataBind treats as no data.
            StringBuilder sbHtml = new StringBuilder();
            foreach (var item in appDetails)
            {
                sbHtml.Append(BindTableTrValue(item));
            }
            return sbHtml.ToString();
        }

        /// <summary>
        /// 绑定列表的行数据
        /// </summary>
        /// <param name="appdetail">任务</param>
        private string BindTableTrValue(AppDetail appdetail)
        {
            // A cache entry means the task is active. A Downing task that has no entry is switched
            // to Reload and saved, so its row shows the fail style and a refresh link instead of
            // staying Downing.
            AppDetail taskCenterDetail = iTaskCenterService.GetTaskCenterCache(appdetail.AppName);

            if (appdetail.AppStatus == AppStatus.Downing && taskCenterDetail == null)
            {
                appdetail.AppStatus = AppStatus.Reload;
                LocalDbHelper.Save<AppDetail>(appdetail);
            }

            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("<tr >");
            // The first cell takes 32% of the width on tab 0, where more columns follow, and 60%
            // on tab 1.
            sbHtml.Append("<td style=\"width:" + (tabIndex == 0 ? "32%" : "60%") + ";white-space:nowrap;overflow:hidden;\">");
            // Tab 0 cells in order are: 0 checkbox, icon and name, 1 status, 2 completed/total
            // size, 3 speed, 4 progress, 5 action links. UpdateTableElement writes to Children[0]
            // through Children[5] by these positions, so the order must not change.
            if (tabIndex == 0)
            {
                sbHtml.Append("<div class=\"f\">");
                sbHtml.Append("<div style=\"width:115px;\">");
                sbHtml.Append("<input type=\"checkbox\" class=\"checkitem\"/>");
                // Icon paths and names are HTML-encoded so that their text cannot break the row
                // markup.
                sbHtml.AppendFormat("<img src=\"{0}\" alt=\"\" class=\"mls\"/>", WebUtility.HtmlEncode(appdetail.IconLocation));
                sbHtml.Append("</div>");
                sbHtml.Append("<div disabled=\"disabled\" style=\"width:90%;white-space:nowrap;overflow: hidden;text-overflow:ellipsis;padding-top:8px;\">");
                sbHtml.AppendFormat("<span class=\"appname\">{0}</div></td>", WebUtility.HtmlEncode(appdetail.AppName));
                sbHtml.Append("<td class=\"tac\"  style=\"width:8%\">");
                // A Down task that is not in the cache shows the DownWait description rather than
                // Down's.
                if (appdetail.AppStatus == AppStatus.Down && taskCenterDetail == null)
                {
                    sbHtml.AppendFormat("<div><span class=\"version\">{0}</div>", AppStatus.DownWait.GetEnumDesc());
                }
                else if (appdetail.AppStatus == AppStatus.DownFail || appdetail.AppStatus == AppStatus.Reload)
                {
                    sbHtml.AppendFormat("<div><span class=\"tac fail\">{0}</div>", appdetail.AppStatus.GetEnumDesc());
                }
                else
                {
                    sbHtml.AppendFormat("<div><span class=\"tac version\">{0}</div>", appdetail.AppStatus.GetEnumDesc());
                }
                sbHtml.Append("</td>");
                // Sizes are written as stored. UpdateTableElement overwrites this cell and the
                // speed placeholder with live values.
                sbHtml.AppendFormat("<td  class=\"tac\" style=\"width:15%\">{0}/{1}</td>", appdetail.CompleteSize, appdetail.Size);
                sbHtml.Append("<td style=\"width:15%\" class=\"tac\">0KB/S</td>");
                // The service's value is passed straight to UpdateProgressValue, which treats it
                // as the filled width in pixels of a 147-pixel bar.
                int valueposition = iAppDownloadService.ProgressPercent(appdetail.CompleteSize, appdetail.Size);
                sbHtml.Append("<td style=\"width:15%\">");
                sbHtml.Append(UpdateProgressValue(valueposition));
                sbHtml.Append("</td>");
                sbHtml.Append("<td>");
                // The third argument tells whether the task is in the cache, which selects a pause
                // link or an install link for a Down task.
                sbHtml.Append(GetByAppStatus(appdetail.AppStatus, appdetail.AppName, taskCenterDetail != null));
                sbHtml.Append("</td>");
            }
            else
            {
                // Completed rows have three cells: checkbox, icon and name, then size, then
                // completion date as yyyy-MM-dd HH:mm:ss.
                sbHtml.Append("<input type=\"checkbox\" class=\"checkitem\"/>");
                sbHtml.AppendFormat("<img src=\"{0}\" alt=\"\" class=\"mls\"/><span class=\"appname\">{1}</span></td>", WebUtility.HtmlEncode(appdetail.IconLocation), WebUtility.HtmlEncode(appdetail.AppName));
                sbHtml.AppendFormat("<td class=\"tac\" style=\"width:20%\">{0}</td>", appdetail.Size);
                sbHtml.AppendFormat("<td class=\"tac\" style=\"width:20%\">{0}</td>", string.Format("{0:yyyy-MM-dd HH:mm:ss}", appdetail.CompleteDate));
            }
            sbHtml.Append("</tr>");

            return sbHtml.ToString();
        }

        /// <summary>
        /// 根据AppStatus设置操作按钮
        /// </summary>
        /// <param name="appstatus">app状态</param>
        /// <param name="appname">app名称</param>
        /// <param name="isdowning">判断是否正在下载</param>
        private string GetByAppStatus(AppStatus appstatus, string appname, bool isdowning)
        {
            // Maps a status to action links. Down shows pause when active and install when not.
            // Pause and DownWait show install, Installing shows pause, and DownFail and Reload
            // show refresh. Every status except Downing also gets delete, so Downing yields an
            // empty string. For example, Pause gives install plus delete.
            appname = WebUtility.HtmlEncode(appname);
            StringBuilder sbHtml = new StringBuilder();
            if (isdowning && appstatus == AppStatus.Down)
            {
                // The name attribute is the encoded app name plus "_pause", which
                // tableContent_BehaviorEvent splits on the last underscore.
                sbHtml.AppendFormat("<a href=\"#\" name=\"{0}_pause\" class=\"app-pause ib vm\" style=\"margin-right:5px;\"></a>", appname);
            }
            else if (!isdowning && appstatus == AppStatus.Down)
            {
                sbHtml.AppendFormat("<a href=\"#\" name=\"{0}_install\" class=\"app-install ib vm\" style=\"margin-right:5px;\"></a>", appname);
            }
            if (appstatus == AppStatus.Pause || appstatus == AppStatus.DownWait)
            {
                sbHtml.AppendFormat("<a href=\"#\" name=\"{0}_install\" class=\"app-install ib vm\" style=\"margin-right:5px;\"></a>", appname);
            }
            if (appstatus == AppStatus.Installing)
            {
                sbHtml.AppendFormat("<a href=\"#\" name=\"{0}_pause\" class=\"app-pause ib vm\" style=\"margin-right:5px;\"></a>", appname);
            }
            if (appstatus == AppStatus.DownFail || appstatus == AppStatus.Reload)
            {
                sbHtml.AppendFormat("<a href=\"#\" name=\"{0}_refresh\" class=\"app-refresh ib vm\" style=\"margin-right:5px;\"></a>", appname);
            }
            if (appstatus != AppStatus.Downing)
            {
                sbHtml.AppendFormat("<a href=\"#\" name=\"{0}_delete\" class=\"app-delete ib vm\" style=\"margin-right:5px;\"></a>", appname);
            }
            return sbHtml.ToString();
        }

        /// <summary>
        /// 安装中的Gif图
        /// </summary>
        /// <returns>gif img</returns>
        private string GetProgressGif()
        {
            // An animated image the size of the progress bar, shown in place of the bar while a
            // task is Downing.
            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("<div style=\"height:8px;width:147px;\">");
            sbHtml.Append("<img src=\"images/app_process.gif\" style=\"width:147px;height:8px;\"/>");
            sbHtml.Append("</div>");

            return sbHtml.ToString();
        }

        /// <summary>
        /// 更新ProgressValue
        /// </summary>
        /// <param name="value">进度条的位置</param>
        private string UpdateProgressValue(int value)
        {
            // Stacks three layers, each pulled up over the background by the -19px top margin. The
            // foreground is shifted left by 147 minus the value, so a value of 100 gives a left
            // margin of -47px and shows 100 of the 147 pixels.
            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("<div style=\"height:8px;width:147px;\">");
            sbHtml.Append("<img src=\"images/progress_bar_bg2.png\" style=\"width:147px;height:8px;\"/>");
            sbHtml.Append("</div>");

            sbHtml.AppendFormat("<div style=\"overflow:hidden;margin-top:-19px;margin-left:-{0}px;\">", 147 - value);
            sbHtml.Append("<img src=\"images/progress_bar.png\" style=\"width:147px;height:8px;\"/>");
            sbHtml.Append("</div>");

            // The end-cap image is added only while the bar is not full. A value of 147 or more
            // leaves it out.
            if (147 - value > 0)
            {
                sbHtml.Append("<div style=\"overflow:hidden;margin-top:-19px;\">");
                sbHtml.Append("<img src=\"images/progress_bar_header2.png\" style=\"width:3px;height:8px;\"/>");
                sbHtml.Append("</div>");
            }

            return sbHtml.ToString();
        }

        /// <summary>
        /// 获取文件状态
        /// </summary>
        private string GetTableElement()
        {
            // Reads the table markup on the UI thread. Invoke blocks until the delegate has set
            // result, so the caller gets the current markup.
            string result = string.Empty;
            this.Invoke(new MethodInvoker(() =>
            {
                result = tableContent.Element.InnerHtml;
            }));
            return result;
        }

        /// <summary>
        /// 更新显示文件的状态
        /// </summary>
        /// <param name="argisInfo">应用名称</param>
        public void UpdateTableElementInfo(EventArgsInfo argisInfo)
        {
            // The callback registered with the register service. Its argument holds the app name
            // used as the cache key. Nothing happens until the service fields are set or while the
            // app has no cache entry.
            if (iTaskCenterService == null)
            {
                return;
            }
            AppDetail appdetail = iTaskCenterService.GetTaskCenterCache(argisInfo.EventArgsString);
            if (appdetail != null)
            {
                MethodInvoker invoker = null;
                // Off the UI thread, the same handling is marshalled through Invoke, which blocks
                // the caller until the row is updated.
                if (this.InvokeRequired)
                {
                    if (invoker == null)
                    {
                        invoker = new MethodInvoker(() =>
                        {
                            if (tabIndex == 0)
                            {
                                // On tab 0, a finished install removes the row. Any other status
                                // refreshes the row's cells in place.
                                if (appdetail.AppStatus == AppStatus.Install)
                                {
                                    RemoveProgressData(appdetail);
                                }
                                else
                                {
                                    UpdateTableElement(appdetail);
                                }
                            }
                            else
                            {
                                if (appdetail.AppStatus == AppStatus.Install)
                                {
                                    // On tab 1, an Install status appends a new completed row and
                                    // refreshes the counts. Of the other statuses, only DownWait
                                    // removes the row on this path.
                                    string htmlValue = BindTableTrValue(appdetail);
                                    tableContent.Element.InnerHtml += htmlValue;
                                    GetTaskCount();
                                }
                                else
                                {
                                    if (appdetail.AppStatus == AppStatus.DownWait)
                                    {
                                        RemoveProgressData(appdetail);
                                    }
                                }
                            }
                            return;
                        });
                    }
                    this.Invoke(invoker);
                }
                else
                {
                    // Already on the UI thread, so the row is changed directly. On tab 1, this
                    // path removes the row for every status other than Install and does not
                    // refresh the counts after appending.
                    if (tabIndex == 0)
                    {
                        if (appdetail.AppStatus == AppStatus.Install)
                        {
                            RemoveProgressData(appdetail);
                        }
                        else
                        {
                            UpdateTableElement(appdetail);
                        }
                    }
                    else
                    {
                        if (appdetail.AppStatus == AppStatus.Install)
                        {
                            string htmlValue = BindTableTrValue(appdetail);
                            tableContent.Element.InnerHtml += htmlValue;
                        }
                        else
                        {
                            RemoveProgressData(appdetail);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 修改列表信息
        /// </summary>
        private void UpdateTableElement(AppDetail appdetail)
        {
            // Finds the tab 0 row whose first cell text equals the app name exactly. The status,
            // class and links are rewritten only when the displayed status text differs, while the
            // sizes, speed and progress cells are rewritten on every call.
            if (tabIndex == 0)
            {
                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                {
                    if (tableContent.Element.Children[i].Children[0].Text == appdetail.AppName)
                    {
                        if (tableContent.Element.Children[i].Children[1].Text != appdetail.AppStatus.GetEnumDesc())
                        {
                            if (appdetail.AppStatus == AppStatus.Reload || appdetail.AppStatus == AppStatus.DownFail)
                            {
                                // Setting Text on the status cell replaces the div and span built
                                // by BindTableTrValue, so the style class goes on the cell itself.
                                tableContent.Element.Children[i].Children[1].Attributes["class"] = "tac fail";
                            }
                            else
                            {
                                tableContent.Element.Children[i].Children[1].Attributes["class"] = "tac version";
                            }
                            tableContent.Element.Children[i].Children[1].Text = appdetail.AppStatus.GetEnumDesc();
                            // Passing true means a Down task gets a pause link here, whatever the
                            // cache holds.
                            string spanAdd = GetByAppStatus(appdetail.AppStatus, appdetail.AppName, true);
                            if (!string.IsNullOrEmpty(spanAdd))
                            {
                                tableContent.Element.Children[i].Children[5].InnerHtml = spanAdd; // add
                            }
                            else
                            {
                                tableContent.Element.Children[i].Children[5].InnerHtml = "<td></td>"; //empty
                            }
                        }

                        // 值
                        tableContent.Element.Children[i].Children[2].Text = appdetail.CompleteSize + "/" + appdetail.Size;
                        // The speed is converted from bytes to kilobytes with two decimals, with
                        // "/S" appended.
                        tableContent.Element.Children[i].Children[3].Text = ConvertSize.ByteToKB(appdetail.DownSpeed, 2) + "/S";
                        if (appdetail.AppStatus == AppStatus.Downing)
                        {
                            // A Downing task shows the animated image. Other statuses show the
                            // bar, and a task with no progress value shows a bar of width 100.
                            tableContent.Element.Children[i].Children[4].InnerHtml = GetProgressGif();
                        }
                        else
                        {
                            if (appdetail.ProgressPercent != null)
                            {
                                tableContent.Element.Children[i].Children[4].InnerHtml = UpdateProgressValue(appdetail.ProgressPercent.Value);
                            }
                            else if (appdetail.ProgressPercent == null)
                            {
                                tableContent.Element.Children[i].Children[4].InnerHtml = UpdateProgressValue(100);
                            }
                        }
                        if (appdetail.AppStatus == AppStatus.Downing)
                        {
                            // Any value marks the row, and chooseall_CheckedChanged skips rows
                            // that carry this attribute.
                            tableContent.Element.Children[i].Attributes["disabled"] = "false";  // 设置不可点击
                        }
                        else
                        {
                            tableContent.Element.Children[i].Attributes["disabled"] = null;    // 设置可以点击
                        }
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < tableContent.Element.Children.Count; i++)
                {
                    // On tab 1, only a row whose task is back in DownWait is deleted, followed by
                    // a recount.
                    if (tableContent.Element.Children[i].Children[0].Text == appdetail.AppName && (appdetail.AppStatus == AppStatus.DownWait))
                    {
                        tableContent.Element.Children[i].Delete();
                        GetTaskCount();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 安装以后干掉当前html数据信息
        /// </summary>
        private void RemoveProgressData(AppDetail appdetail)
        {
            // Removes the first row whose first cell equals the trimmed app name. The count
            // written just before the delete is overwritten by GetTaskCount right after.
            for (int i = 0; i < tableContent.Element.Children.Count; i++)
            {
                if (tableContent.Element.Children[i].Children[0].Text == appdetail.AppName.Trim())
                {
                    tabFirstCount.Element.Text = tableContent.Element.Children.Count.ToString();
                    tableContent.Element.Children[i].Delete();
                    break;
                }
            }
            // Resyncs select-all and the buttons with the remaining rows, and shows the empty
            // panel when none are left.
            IsChooseall(true);
            GetTaskCount();
        }

        /// <summary>
        /// 开启线程安装
        /// </summary>
        private void AppInstall(AppDetail appdetail)
        {
            // Downing tasks are left alone. Pause and Reload tasks are re-read from the service
            // list and checked again, then marked Downing on screen and handed to
            // ThreadProcAppInstall. All other tasks go through the cache check below.
            if (appdetail.AppStatus == AppStatus.Downing)
            {
                return; //正在下载中，不能再次安装
            }
            AppDetail taskDetail = null;
            if (appdetail.AppStatus == AppStatus.Pause || appdetail.AppStatus == AppStatus.Reload)
            {
                appdetail = GetAppByName(appdetail.AppName);
                if (appdetail.AppStatus == AppStatus.Pause || appdetail.AppStatus == AppStatus.Reload)
                {
                    appdetail.AppStatus = AppStatus.Downing;
                    UpdateTableElement(appdetail); //先修改html
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcAppInstall), appdetail);
                }
            }
            else
            {
                bool isResume = true; //判断是不是从断点重新下载

                // 判断task list 是不是已经存在了
                taskDetail = iTaskCenterService.GetTaskCenterCache(appdetail.AppName);
                if (taskDetail != null)
                {
                    appdetail = taskDetail; // 将list中的赋值给本方法当中的app使用，因为下载完了在list中会被移除
                    // A cached task in DownWait or DownFail starts over. A cached task in any
                    // other status keeps isResume true, and nothing is started.
                    if (appdetail.AppStatus == AppStatus.DownWait || appdetail.AppStatus == AppStatus.DownFail)
                    {
                        isResume = false;  //已经下载过，覆盖
                    }
                }

                // For example, a Down task that is not in the cache gets DownWait, is cached and
                // shown, and is then passed to the service's AppInstall.
                if (taskDetail == null || !isResume) //重新下载
                {
                    isResume = false;
                    appdetail.AppStatus = AppStatus.DownWait;
                    iTaskCenterService.AddTaskCenterCache(appdetail); //先添加到task中,使UpdateTableElement中的appStatus的值变化
                    UpdateTableElement(appdetail); //先点击后修改html
                }

                if (!isResume) //不是断点继续下载
                {
                    iAppDownloadService.AppInstall(appdetail);
                }
            }
        }

        /// <summary>
        /// 暂停单个应用
        /// </summary>
        /// <param name="appdetail">判断是暂停还是继续</param>
        private void AppPause(AppDetail appdetail)
        {
            // Under the pause lock, a cached entry replaces the argument. A task already in
            // DownWait is left alone. Otherwise, whether cached or not, it is set to DownWait,
            // paused in the service and redrawn. On tab 1, UpdateTableElement then deletes its
            // row.
            AppDetail taskDetail = null;
            bool isResume = true; //判断暂停还是继续
            lock (_lockIsPause)
            {
                #region

                // 判断task list 是不是已经存在了
                taskDetail = iTaskCenterService.GetTaskCenterCache(appdetail.AppName);
                if (taskDetail != null)
                {
                    appdetail = taskDetail; // 将list中的赋值给本方法当中的app使用，因为下载完了在list中会被移除
                    if (appdetail.AppStatus == AppStatus.DownWait)
                    {
                        isResume = false;  //已经暂停
                    }
                }

                if (taskDetail == null || isResume) //暂停
                {
                    appdetail.AppStatus = AppStatus.DownWait;
                    iAppDownloadService.AppDownLoadPause(appdetail);
                    UpdateTableElement(appdetail);
                }
                #endregion
            }
        }

        /// <summary>
        /// 删除应用
        /// </summary>
        /// <param name="appdetail">AppDetail</param>
        private void AppDelete(AppDetail appdetail)
        {
            // The service removes the task first, then the row is removed and the counts and
            // select-all state are refreshed.
            iAppDownloadService.DeleteTaskCenter(appdetail);
            RemoveProgressData(appdetail);
        }

        /// <summary>
        /// 下载失败的应用重新下载
        /// </summary>
        /// <param name="appdetail">下载失败的app</param>
        private void AppRefresh(AppDetail appdetail)
        {
            // Pause and Reload restart the install thread under _lockIsInstall. Any other status
            // except Downing goes through AppInstall.
            if (appdetail.AppStatus == AppStatus.Downing)
            {
                return;
            }
            if (appdetail.AppStatus == AppStatus.Pause || appdetail.AppStatus == AppStatus.Reload)
            {
                lock (_lockIsInstall)
                {
                    // The status is read again from the service list inside the lock before being
                    // changed to Downing.
                    appdetail = GetAppByName(appdetail.AppName);
                    if (appdetail.AppStatus == AppStatus.Pause || appdetail.AppStatus == AppStatus.Reload)
                    {
                        appdetail.AppStatus = AppStatus.Downing;
                        UpdateTableElement(appdetail); //先修改html
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcAppInstall), appdetail);
                    }
                }
            }
            else
            {
                AppInstall(appdetail);
            }
        }

        /// <summary>
        /// 管理tab样式
        /// </summary>
        private void tabBar()
        {
            // The "cur" class marks the selected tab, and the other tab loses it.
            if (tabIndex == 0)
            {
                tbFirst.Attributes["class"] = "hll wf-25 tac cur";
                tbSecond.Attributes["class"] = "hll wf-25 tac";
            }
            else
            {
                tbFirst.Attributes["class"] = "hll wf-25 tac";
                tbSecond.Attributes["class"] = "hll wf-25 tac cur";
            }
        }

        /// <summary>
        /// 设置按钮是否可见
        /// </summary>
        private void btnVisible()
        {
            // Tab 0 shows start and pause and gives refresh only an empty span. Tab 1 hides start
            // and pause and gives refresh an icon and a label.
            if (tabIndex == 0)
            {
                btnStart.IsVisible = true;
                btnPause.IsVisible = true;
                btnRefresh.Element.InnerHtml = "<span></span>";
            }
            else
            {
                btnStart.IsVisible = false;
                btnPause.IsVisible = false;
                btnRefresh.Element.InnerHtml = "<span class=\"app-refresh ib w-2 h-2 mrs\"></span><span>重新下载</span>";
            }
        }

        /// <summary>
        /// 是否可用
        /// </summary>
        /// <param name="isStatus">false：不可用 true：可用</param>
        private void btnEnble(bool isStatus)
        {
            // The four action buttons are always enabled or disabled together.
            btnStart.IsEnabled = isStatus;
            btnRefresh.IsEnabled = isStatus;
            btnPause.IsEnabled = isStatus;
            btnDelete.IsEnabled = isStatus;
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="dataElement">html</param>
        private void tbaDataBind(string dataElement)
        {
            // An empty string leaves the page unchanged. Otherwise the empty panel is hidden, the
            // table is shown, and the generated rows replace its content.
            if (!string.IsNullOrEmpty(dataElement))
            {
                tableContent.Element.InnerHtml = "<tr></tr>";
                chooseall.IsEnabled = true;
                tblNoData.Attributes["style"] = "display:none;";
                tblNoData.IsVisible = false;
                tableContent.Attributes["style"] = "display:block;";
                tableContent.IsVisible = true;
                tableContent.Element.InnerHtml = dataElement;
            }
        }

        /// <summary>
        /// 无数据效果
        /// </summary>
        private void tblNoDatas(bool isloading)
        {
            // Relies on tblNoData holding, two levels down, a loading block at child 0 and a
            // message block at child 1. Both modes disable the buttons, clear and disable
            // select-all, and hide the table.
            string imgHtml = "<div></div>";

            tblNoData.Element.Children[0].Children[0].Children[1].InnerHtml = imgHtml;
            btnEnble(false);
            chooseall.Checked = false;
            chooseall.IsEnabled = false;
            tableContent.Attributes["style"] = "display:none;";
            tableContent.IsVisible = false;
            // Loading mode shows the loading block and hides the message block. The no-data mode
            // reverses this and fills in tab-specific empty markup.
            if (isloading)
            {
                tblNoData.Element.Children[0].Children[0].Children[0].Attributes["style"] = null;
                tblNoData.Element.Children[0].Children[0].Children[1].Attributes["style"] = "display:none;";
            }
            else //无数据
            {
                if (tabIndex == 0)
                {
                    imgHtml = "<div class=\"f\" style=\"width: 380px; height: 128px;margin:0 auto;\">";
                    imgHtml += "<div style=\"width: 128px; height: 128px; background: url(images\\lost.gif);\"></div>";
                    imgHtml += "<div class=\"app-TipFont\" style=\"margin-top:60px; text-align:left\">这里好冷清啊，赶快去下载吧！</div>";
                    imgHtml += "</div>";
                }
                else
                {
                    imgHtml = "<div class=\"f\" style=\"margin:0 auto;\">";
                    imgHtml += "<div style=\"width: 128px; height: 128px; background: url(images\\smail.gif);\"></div>";
                    imgHtml += "</div>";
                }

                tblNoData.Element.Children[0].Children[0].Children[0].Attributes["style"] = "display:none;";
                tblNoData.Element.Children[0].Children[0].Children[1].Attributes["style"] = null;

                tblNoData.Element.Children[0].Children[0].Children[1].InnerHtml = imgHtml;
            }
            tblNoData.Attributes["style"] = "display:block;height:100%;";
            tblNoData.IsVisible = true;
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="state">线程state</param>
        private void ThreadProcDataBind(object state)
        {
            // GetTaskCount sets appDetails through a blocking Invoke, so the list is assigned
            // before the rows are built here on the pool thread.
            GetTaskCount(); //得到下载任务个数
            // Row building reads the cache and may change a Downing task to Reload and save it,
            // before any UI work is done.
            string dataElement = BindTableValue(appDetails);
            this.Invoke(new MethodInvoker(() =>
            {
                if (!string.IsNullOrEmpty(dataElement))
                {
                    tbaDataBind(dataElement);
                    // On tab 0, each task still Downing after row building is passed through
                    // UpdateTableElementInfo, which gives its row the animated image and the
                    // disabled attribute.
                    if (tabIndex == 0)
                    {
                        EventArgsInfo argisInfo = new EventArgsInfo();
                        foreach (var item in appDetails)
                        {
                            if (item.AppStatus == AppStatus.Downing)
                            {
                                argisInfo.EventArgsString = item.AppName;
                                UpdateTableElementInfo(argisInfo);
                            }
                        }
                    }
                }
                else
                {
                    // An empty result shows the tab's empty panel instead of the table.
                    tblNoDatas(false);
                }
            }));
        }

        /// <summary>
        /// 在执行中的实时更新
        /// </summary>
        private void ThreadProcRealTimeUpdates(object state)
        {
            // Copies the field into a local variable, so the loop works on one list even if
            // GetTaskCount assigns a new one meanwhile.
            IList<AppDetail> appDetails = this.appDetails;
            if (appDetails != null)
            {
                foreach (AppDetail item in appDetails)
                {
                    if (item.AppStatus == AppStatus.DownWait && item.AppStatus == AppStatus.DownFail)
                    {
                        if (item.AppStatus == AppStatus.Reload)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 实时更新列表
        /// </summary>
        private void ThreadProcRealTimeUpdatesList(object state)
        {
            // State is the app name used as the cache key, and a null state ends the thread at
            // once. Every 2000 ms, it looks up the entry and, if one is found, updates the row on
            // the UI thread. It stops on Reload, Pause, DownWait, DownFail or Install, and keeps
            // polling for other statuses or while no entry exists.
            while (true)
            {
                if (state == null)
                {
                    return;
                }
                string appname = state.ToString();  //appname作为key

                MethodInvoker invoker = null;
                AppDetail appdetail = iTaskCenterService.GetTaskCenterCache(appname);
                if (appdetail != null)
                {
                    if (invoker == null)
                    {
                        invoker = new MethodInvoker(() =>
                        {
                            if (appdetail.AppStatus == AppStatus.Install)
                            {
                                RemoveProgressData(appdetail);
                            }
                            else
                            {
                                UpdateTableElement(appdetail);
                            }
                            return;
                        });
                    }
                    this.Invoke(invoker);

                    #region 状态变更

                    // 如果是重新下载
                    if (appdetail.AppStatus == AppStatus.Reload)
                    {
                        break;
                    }
                    else if (appdetail.AppStatus == AppStatus.Pause) // 暂停
                    {
                        break;
                    }
                    else if (appdetail.AppStatus == AppStatus.DownWait) // 等待中
                    {
                        break;
                    }
                    else if (appdetail.AppStatus == AppStatus.DownFail) // 失败
                    {
                        break;
                    }
                    else if (appdetail.AppStatus == AppStatus.Install) //完成
                    {
                        break;
                    }
                    #endregion
                }
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// 安装线程
        /// </summary>
        private void ThreadProcAppInstall(object state)
        {
            MethodInvoker invoker = null;
            MethodInvoker invoker2 = null;

            // State is the AppDetail queued by AppInstall or AppRefresh. The service's AppInstall
            // runs on this pool thread before polling starts, and the name is kept as the cache
            // key.
            AppDetail appdetail = state as AppDetail;
            iAppDownloadService.AppInstall(appdetail);
            string key = appdetail.AppName;

            // While the cache entry exists, each pass waits 200 ms across both sleeps. While it is
            // missing, each pass waits 100 ms. The loop ends on Install, which removes the row,
            // on Reload, DownFail, Pause or DownWait, which update it, when an entry once seen is
            // removed, or when the form is disposed.
            bool seen = false;
            while (!this.IsDisposed)
            {
                appdetail = iTaskCenterService.GetTaskCenterCache(key);
                // seen separates an entry that has not been added yet, where polling continues,
                // from one that disappeared after being seen, where the thread ends.
                if (appdetail == null && seen)
                {
                    return;
                }
                if (appdetail != null)
                {
                    seen = true;
                    if (appdetail.AppStatus == AppStatus.Install)
                    {
                        if (invoker == null)
                        {
                            // The lambda captures the appdetail variable, and Invoke runs it
                            // synchronously, so it sees the entry just read.
                            invoker = new MethodInvoker(() =>
                            {
                                RemoveProgressData(appdetail);
                                return;
                            });
                        }
                        // Invoke blocks until the row has been removed, and the thread ends after
                        // that.
                        this.Invoke(invoker); //先Invoke() 满足才能，再释放app
                        return;
                    }
                    else if (appdetail.AppStatus == AppStatus.Reload || appdetail.AppStatus == AppStatus.DownFail || appdetail.AppStatus == AppStatus.Pause || appdetail.AppStatus == AppStatus.DownWait)
                    {
                        if (invoker2 == null)
                        {
                            invoker2 = new MethodInvoker(() =>
                            {
                                UpdateTableElement(appdetail);
                                return;
                            });
                        }
                        this.Invoke(invoker2); //先Invoke() 满足才能，再释放app
                        return;
                    }
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Disposes the designer container and then the form. IsDisposed becomes true once the form
        /// is disposed, which ends the ThreadProcAppInstall loops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: creates the component container, sets font-based scaling and the
        /// window title.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "TaskCenter";
        }
    }
}
