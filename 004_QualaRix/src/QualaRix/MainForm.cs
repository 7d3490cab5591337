/*
 * Runs the main window of an ADB-based phone helper: a top toolbar, a left menu and one swappable
 * content panel, plus a tray icon and the program-upgrade flow. After the startup upgrade check,
 * one of the dialog methods here is called. Accepting an upgrade starts a pool-thread download
 * whose outcome either closes the dialogs, exits, or falls back to the connect dialog. State
 * passes through the static DataCache keyed by DataCacheKey: the previous page, the screenshot
 * refresh flag, the last-connect flag and the shared upgrade operate object. Worker threads hand
 * UI work back through Invoke. The exit paths kill helper processes and end the whole process with
 * Environment.Exit.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using Expemerent.UI;
using QualaRix.Model;

namespace QualaRix
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Builds the layout, then takes both services from Factory once. An optional APK path is
        /// kept for MainForm_Shown, which queues its install after the startup upgrade check.
        /// </summary>
        public MainForm(string relativePath = null)
        {
            InitializeComponent();
            // Created already signalled. USBEventHandler waits on it for up to 8 seconds before
            // opening the connect dialog, and MainForm_Shown sets it after the upgrade branch.
            mEvent = new ManualResetEvent(true);
            this.DoubleBuffered = true;
            this.Name = "MainForm";
            SetToolBarControl();                    //添加顶部工具条
            SetLeftMenuControl();                   //添加左侧菜单
            iConnectService = QualaRix.Service.Factory.iConnectService;
            iProUpgradeService = QualaRix.Service.Factory.iProUpgradeService;
            if (!string.IsNullOrEmpty(relativePath))
            {
                this.relativeApkPath = relativePath;
            }
        }

        #region 窗体方法
        /// <summary>
        /// 隐藏任务栏图标
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // Starts from the base parameters, so only the extra bit is added, and the same
                // value is OR-ed into both Style and ClassStyle.
                CreateParams cp = base.CreateParams;
                cp.Style |= 0x00020000; // 这就是控制不出现在任务栏的样式设置
                cp.ClassStyle |= 0x00020000;
                return cp;
            }
        }

        /// <summary>
        /// 改变窗体默认的Windows过程
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            //截获截屏报表
            if (m.Msg == 101)
            {
                // Only message 101 with WParam 101 triggers this. The loop polls the cache every
                // 50 ms on the UI thread, so no other message is processed until RefeashShotFlag
                // reads False. Only then is the configured APK path installed, off the UI thread.
                if (m.WParam.ToInt32() == 101)
                {
                    QualaRix.Model.Extension.RefeashShotFlag flag;
                    do
                    {
                        Thread.Sleep(50);
                        flag = QualaRix.Model.DataCache<QualaRix.Model.Extension.RefeashShotFlag>.GetCache(QualaRix.Model.DataCacheKey.RefeashShotFlag);
                    }
                    while (flag != QualaRix.Model.Extension.RefeashShotFlag.False);
                    string apkPath = QualaRix.Common.Tools.GetConfigureFolderPath.GetRelativeApkPath();
                    if (!string.IsNullOrEmpty(apkPath))
                    {
                        ThreadPool.QueueUserWorkItem(ThreadProcInstallLocalApp, apkPath);
                    }
                }
            }
            // Always forwarded, so message 101 still gets default handling after the install is
            // queued.
            base.WndProc(ref m);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Closed subscribers run first. Environment.Exit then ends the process, including any
            // pool threads still running downloads or installs.
            base.OnClosed(e);
            //窗体关闭后关闭ADB进程
            QualaRix.Common.ADB.ADBCommand.KillProcess("QualaRix");
            QualaRix.Common.ADB.ADBCommand.KillProcess("adb");
            System.Environment.Exit(0);
        }

        /// <summary>
        /// 绑定顶部工具条控件
        /// </summary>
        public void SetToolBarControl()
        {
            // Called once from the constructor; the panel is handed this form and fills panelTop.
            QualaRix.Default.PanelTop panel = new QualaRix.Default.PanelTop(this);
            panel.Dock = DockStyle.Fill;
            panelTop.Controls.Add(panel);
        }

        /// <summary>
        /// 绑定默认菜单
        /// </summary>
        public void SetLeftMenuControl()
        {
            QualaRix.Default.LeftMenu panel = new QualaRix.Default.LeftMenu(this);
            // Clearing first keeps exactly one menu in panelLeft each time the menu is rebuilt.
            panelLeft.Controls.Clear();
            panelLeft.Controls.Add(panel);
        }

        /// <summary>
        /// 绑定指定的菜单
        /// </summary>
        /// <param name="selector"></param>
        public void SetLeftMenuControl(string selector)
        {
            QualaRix.Default.LeftMenu panel = new QualaRix.Default.LeftMenu(this);
            // The selector is set before the menu is added to panelLeft.
            panel._selector = selector;
            panelLeft.Controls.Clear();
            panelLeft.Controls.Add(panel);
        }

        /// <summary>
        /// 加载指定的面板到PanelContent中
        /// </summary>
        /// <param name="control"></param>
        public void SetPanelContentControl(UserControl control)
        {
            // LastPageToString is blanked here and rewritten with the new control's ToString at
            // the end. While the swap runs, it holds an empty string.
            if (control != null)
            {
                QualaRix.Model.DataCache<string>.AddCache(QualaRix.Model.DataCacheKey.LastPageToString, "");
            }
            //防止切换的同一个面板，刷屏
            if (panelContent.Controls.Count > 0 && control != null && control.ToString() != panelContent.Controls[0].ToString())
            {
                QualaRix.Model.DataCache<Control>.AddCache(QualaRix.Model.DataCacheKey.LastPage, panelContent.Controls[0]);
            }
            // A null control means resize only: the existing page is stretched to the panel's
            // current size.
            if (control == null && panelContent.Controls.Count > 0)
            {
                panelContent.Controls[0].Width = panelContent.Width;
                panelContent.Controls[0].Height = panelContent.Height;
            }
            else
            {
                // The size is set before adding. Controls.Clear detaches the old page without
                // disposing it, and it may still be referenced from the LastPage cache.
                control.Width = panelContent.Width;
                control.Height = panelContent.Height;
                panelContent.Controls.Clear();
                panelContent.Controls.Add(control);
            }
            if (control != null)
            {
                QualaRix.Model.DataCache<string>.AddCache(QualaRix.Model.DataCacheKey.LastPageToString, control.ToString());
            }
        }

        public  void ShowConnectDialog()
        {
            // Shows a fresh UnConnectView and starts its ThreadProc before the 552×182 progress
            // dialog opens. The dialog opens by constructing ShowDialog; other callers read
            // DialogResult straight after the constructor returns.
            QualaRix.Connectivity.UnConnectView unConnectForm = new QualaRix.Connectivity.UnConnectView(this, true);
            SetPanelContentControl(unConnectForm);
            QualaRix.Model.DialogModel model = new QualaRix.Model.DialogModel();
            model.DialogTitle = "手机连接中";
            model.DialogWidth = 552;
            model.DialogHeight = 182;
            model.ProgressSpeed = 1;
            unConnectForm.ThreadProc();
            new ShowDialog(model);
        }

        /// <summary>
        /// 窗体状态改变
        /// </summary>
        private void MainForm_SizeChanged(object sender, EventArgs e)
        {
            // Minimizing only makes the tray icon visible. Any other state change is recorded in
            // fwsPrevious.
            if (WindowState == FormWindowState.Minimized)
            {
                notifyIcon1.Visible = true;
                return;
            }
            else
            {
                if (WindowState != fwsPrevious)
                {
                    fwsPrevious = WindowState;
                }
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Reading Handle forces the window handle to exist; its value is cast to int and saved
            // as the user setting w.
            QualaRix.Properties.Settings settings = new QualaRix.Properties.Settings();
            settings.w = (int)this.Handle;
            settings.Save();
            fwsPrevious = WindowState;
        }

        /// <summary>
        /// 还原窗体
        /// </summary>
        public void RestoreWindow()
        {
            // Acts as a toggle: a hidden or minimized window is shown with its taskbar icon and
            // form icon restored, and a visible one is sent to the tray.
            if (WindowState == FormWindowState.Minimized || Visible == false)
            {
                FormTool.ShowForm(this);
                ShowInTaskbar = true;
                ShowIcon = true;
            }
            else
            {
                HideToTP();
            }
        }

        /// <summary>
        /// 最小化到托盘
        /// </summary>
        public void HideToTP()
        {
            // Minimizes before hiding, and leaves the tray icon visible so notifyIcon1_MouseClick
            // can bring the window back.
            WindowState = FormWindowState.Minimized;
            Hide();
            notifyIcon1.Visible = true;
        }

        /// <summary>
        /// 托盘菜单响应函数
        /// </summary>
        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            // Left click cycles the window: visible and minimized is shown, visible and normal is
            // minimized but stays visible, and hidden is shown.
            if (e.Button == MouseButtons.Left)               //MouseButtons.Left鼠标左键点击
            {
                if (Visible)
                {
                    if (WindowState == FormWindowState.Minimized)
                    {
                        FormTool.ShowForm(this);
                    }
                    else
                    {
                        WindowState = FormWindowState.Minimized;
                    }
                }
                else
                {
                    FormTool.ShowForm(this);
                }
            }
            if (e.Button == MouseButtons.Right)              //MouseButtons.Right鼠标右键点击
            {
                //调用右键菜单项
                Form alphaForm = Application.OpenForms["PerPixelAlphaForm"];
                if (alphaForm != null)
                {
                    ToolStripMenuItem2.Text = "隐藏悬浮框";    //contextMenuStrip1.Items[0]无法精准控制菜单项
                }
                else
                {
                    ToolStripMenuItem2.Text = "显示悬浮框";
                }
            }
        }

        /// <summary>
        /// 菜单单击响应函数
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Setting canClose makes MainForm_FormClosing let this close proceed instead of hiding
            // to the tray; OnClosed then ends the process.
            canClose = true;
            notifyIcon1.Visible = false;
            this.Close();
        }

        /// <summary>
        /// 显示悬浮框
        /// </summary>
        private void ToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // Toggles the floating window. An open but hidden one is made visible by ShowSideForm,
            // a visible one is closed, and a missing one is created. The label ends naming the
            // opposite action.
            Form alphaForm = Application.OpenForms["PerPixelAlphaForm"];
            if (alphaForm != null)
            {
                if (!alphaForm.Visible)
                {
                    ToolStripMenuItem2.Text = "显示悬浮框";
                    ShowSideForm();
                    ToolStripMenuItem2.Text = "隐藏悬浮框";
                }
                else
                {
                    ToolStripMenuItem2.Text = "隐藏悬浮框";
                    alphaForm.Close();
                    ToolStripMenuItem2.Text = "显示悬浮框";
                }
            }
            else
            {
                ToolStripMenuItem2.Text = "显示悬浮框";
                ShowSideForm();
                ToolStripMenuItem2.Text = "隐藏悬浮框";
            }
        }

        public  void ShowSideForm()
        {
            try
            {
                // The first call creates the floating form and queues ThreadProcPhoneConnect to
                // show it. Later calls reuse the field while the form is still in OpenForms, and
                // recreate it once it has been closed.
                if (alphaForm == null)
                {
                    alphaForm = new QualaRix.SuspensionFrame.PerPixelAlphaForm();
                    ThreadPool.QueueUserWorkItem(ThreadProcPhoneConnect);
                }
                else
                {
                    Form openForm = Application.OpenForms["PerPixelAlphaForm"];
                    if (openForm != null)
                    {
                        this.alphaForm.Visible = true;
                    }
                    else
                    {
                        this.alphaForm = new QualaRix.SuspensionFrame.PerPixelAlphaForm();
                        ThreadPool.QueueUserWorkItem(ThreadProcPhoneConnect);
                    }
                }
            }
            catch (ApplicationException ex)
            {
                // The narrower ApplicationException is caught first so it gets its own caption;
                // anything else falls to the general handler.
                MessageBox.Show(this, ex.Message, "Error with bitmap.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Could not open image file.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ThreadProcPhoneConnect(object state)
        {
            //加载悬浮窗口前判断手机是否已连接
            bool lastConnect = QualaRix.Model.DataCache<bool>.GetCache(QualaRix.Model.DataCacheKey.IsLastPhoneConnect);
            Invoke(new MethodInvoker(() =>
            {
                if (lastConnect)
                {
                    newBitmap = QualaRix.Properties.Resources.bg_xuanzhuan;
                }
                else
                {
                    newBitmap = QualaRix.Properties.Resources.bg_xuanzhuan1;
                }
                this.alphaForm.Show();
                this.alphaForm.SetBitmap(newBitmap, 220, this);
            }));
        }
        #endregion

        #region 升级操作
        QualaRix.Model.DialogModel GetUpgradeModel(bool b = false)
        {
            QualaRix.Model.DialogModel model = new QualaRix.Model.DialogModel();
            // Upgrade notes come from the cache. With no info or an empty description, ContentList
            // stays unset and DialogHeight keeps the model's default.
            QualaRix.Model.Server.WebUpgradeInfo upgrade = QualaRix.Model.DataCache<QualaRix.Model.Server.WebUpgradeInfo>.GetCache(QualaRix.Model.DataCacheKey.GetWebUpgradeInfo);
            string content = string.Empty;
            if (upgrade != null)
            {
                content = upgrade.upgradeDesc;
            }
            if (!string.IsNullOrEmpty(content))
            {
                // Lines are split on CRLF and trimmed. A line of 40 characters or fewer is kept
                // whole, and longer ones are cut into 40-character pieces. Example: a 95-character
                // line gives contentCount 2, so two 40-character pieces and a final Substring(80,
                // 15), three entries in all.
                string[] orginalArr = content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                string[] covertArr = orginalArr.Select(x => x.Trim()).ToArray();
                model.ContentList = new List<string>();
                int contentCount = 0;
                int step = 40;
                foreach (string item in covertArr)
                {
                    contentCount = item.Length / step;
                    if (item.Length > step)
                    {
                        for (int i = 0; i < contentCount + 1; i++)
                        {
                            if (i < contentCount)
                            {
                                model.ContentList.Add(item.Substring(i * step, step));
                            }
                            else
                            {
                                model.ContentList.Add(item.Substring(i * step, item.Length - i * step));
                            }
                        }
                    }
                    else
                    {
                        model.ContentList.Add(item);
                    }
                }
                if (b)
                {
                    // The height grows 22 pixels per line after the first. For example, 3 lines
                    // give 260 + 2 × 22 = 304 when b is true, and 294 otherwise.
                    model.DialogHeight = 260 + (model.ContentList.Count - 1) * 22;
                }
                else
                {
                    model.DialogHeight = 250 + (model.ContentList.Count - 1) * 22;
                }
            }
            model.DialogTitle = "发现新版本";
            model.DialogWidth = 440;
            model.ContentTitle = "更新说明：";
            return model;
        }

        /// <summary>
        /// 显示选择升级方式
        /// </summary>
        private  void ShowUpgradeSelectDialog()
        {
            QualaRix.Model.DialogModel model = GetUpgradeModel();
            model.ConfirmButton = "现在更新";
            model.CancelButton = "以后再说";
            ShowDialog dialog = new ShowDialog(model);
            // OK starts the download. Postponing stores the current day of the year as the date
            // code (1 February gives "32") and continues to the connect dialog.
            if (dialog.DialogResult == DialogResult.OK)
            {
                ShowUpgradeDialog();
            }
            else
            {
                string dateCode = System.DateTime.Now.DayOfYear.ToString();
                QualaRix.Common.Tools.VersionConfigHelper.SetDateCode(dateCode);
                ShowConnectDialog();
            }
        }

        /// <summary>
        /// 显示强制升级
        /// </summary>
        void ShowUpgradeForceDialog()
        {
            // The forced dialog has no cancel button; any result other than OK ends the
            // application.
            QualaRix.Model.DialogModel model = GetUpgradeModel();
            model.ConfirmButton = "现在更新";
            ShowDialog dialog = new ShowDialog(model);
            if (dialog.DialogResult == DialogResult.OK)
            {
                ShowUpgradeDialog();
            }
            else
            {
                ExitApplication();
            }
        }

        private  void ShowUpgradeDialog()
        {
            QualaRix.Model.Server.ProUpgradeOperate operate = QualaRix.Model.DataCache<QualaRix.Model.Server.ProUpgradeOperate>.GetCache(QualaRix.Model.DataCacheKey.ProUpgradeOperate);
            // The operate object is shared through the cache. Stop is cleared and Play is set
            // before the worker is queued, so the download starts in a running state whether the
            // object is new or reused.
            if (operate == null)
            {
                operate = new QualaRix.Model.Server.ProUpgradeOperate();
                operate.IsProUpgradeStop = false;
                operate.IsProUpgradePlay = true;
                QualaRix.Model.DataCache<QualaRix.Model.Server.ProUpgradeOperate>.AddCache(QualaRix.Model.DataCacheKey.ProUpgradeOperate, operate);
            }
            else
            {
                operate.IsProUpgradeStop = false;
                operate.IsProUpgradePlay = true;
            }
            // The worker is queued before the progress dialog opens, and it closes that dialog
            // through DialogClose when UpgradeStart returns.
            ThreadPool.QueueUserWorkItem(ThreadPoolProcProDown);
            QualaRix.Model.DialogModel model = GetUpgradeModel(true);
            model.ProUpgradeInfo = QualaRix.Model.MasterControl.ProUpgradeInfoMasterForm.MasterResult;
            new ShowDialog(model);
            // Runs once the progress dialog has returned, marking the shared operation as stopped.
            operate.IsProUpgradeStop = true;
            operate.IsProUpgradePlay = true;
        }

        private   void ThreadPoolProcProDown(object o)
        {
            // Runs on a pool thread and blocks in UpgradeStart. StartDown closes the progress
            // dialog, shows the three-second notice through Invoke (waiting for it), then launches
            // the upgrade executable. Success only closes, Cancel exits, and Fail closes and
            // reopens the connect dialog. Any other value does nothing.
            QualaRix.Model.Server.ProUpgradeStartNavi flag = QualaRix.Service.Factory.iProUpgradeService.UpgradeStart();
            switch (flag)
            {
                case QualaRix.Model.Server.ProUpgradeStartNavi.StartDown:
                    DialogClose();
                    Invoke(new MethodInvoker(ShowWaitThirdSecondDialog));
                    QualaRix.Service.Factory.iProUpgradeService.StartUpgradeExe();
                    break;
                case QualaRix.Model.Server.ProUpgradeStartNavi.Success:
                    DialogClose();
                    break;
                case QualaRix.Model.Server.ProUpgradeStartNavi.Cancel:
                    ExitApplication();
                    break;
                case QualaRix.Model.Server.ProUpgradeStartNavi.Fail:
                    DialogClose();
                    Invoke(new MethodInvoker(ShowConnectDialog));
                    break;
            }
        }

        void ShowWaitThirdSecondDialog()
        {
            // The model's wait fields ask for the notice to close itself after 3 seconds.
            new ShowDialog(new QualaRix.Model.DialogModel()
            {
                DialogWidth = 442,
                DialogHeight = 192,
                DialogTitle = "发现新版本",
                WarningIcon = 1,
                WarningResult = "恭喜你更新成功，立即去体验吧",
                WaitCloseSecond = "3",
                WaitCloseSecondDesc = "秒后自动关闭"
            });
        }

        /// <summary>
        /// 关闭指定的Dialog窗口
        /// </summary>
        public  void DialogClose()
        {
            MethodInvoker invokeForm = null;
            // Finds an open form named ShowDialog and does nothing if there is none. The
            // live-handle check guards Invoke, which needs this form's handle, so the method can
            // be called from worker threads.
            ShowDialog showDialog = Application.OpenForms["ShowDialog"] as ShowDialog;
            if (showDialog != null && !IsDisposed && IsHandleCreated)
            {
                if (invokeForm == null)
                {
                    invokeForm = new MethodInvoker(() =>
                    {
                        showDialog.Dispose();
                        showDialog.Close();
                    });
                }
                Invoke(invokeForm);
            }
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        private void ExitApplication()
        {
            //窗体关闭后关闭ADB进程
            QualaRix.Common.ADB.ADBCommand.KillProcess("QualaRix");
            // Like OnClosed, but also kills snadb and skips closing the form, so FormClosing's
            // hide-to-tray logic never runs.
            QualaRix.Common.ADB.ADBCommand.KillProcess("adb");
            QualaRix.Common.ADB.ADBCommand.KillProcess("snadb");
            System.Environment.Exit(0);
        }
        #endregion
    }
}
