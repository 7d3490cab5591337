/*
 * Wires startup, USB phone detection and window closing for the main window, and lays out its
 * controls. When the window is shown, a placeholder page appears and a background thread checks
 * for upgrades. The UI thread then optionally opens the floating window and runs the matching
 * upgrade dialog. It next signals mEvent, starts the USB watcher and queues any startup APK
 * install. USB arrival and removal events arrive on watcher threads and are serialized by one
 * static lock per kind. They push page changes to the UI thread with blocking Invoke calls,
 * guarded by the last-connect flag and the connect service. Closing either really closes or hides
 * to the tray, depending on canClose and the IsCloseApp setting.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using Expemerent.UI;
using QualaRix.Model;
using System.ComponentModel;
using QualaRix.Common.ADB;
using QualaRix.Model.Extension;
using QualaRix.IService.Connect;
using QualaRix.IService.ProUpgrade;
using QualaRix.Common;
using QualaRix.Service;
using System.Drawing;
using QualaRix.Common.Tools;
using QualaRix.Properties;
using QualaRix.Default;
using QualaRix.Connectivity;
using QualaRix.Common.USBWatcher;
using QualaRix.Model.Server;
using QualaRix.SuspensionFrame;

namespace QualaRix
{
    public partial class MainForm
    {
        /// <summary>
        /// 手机接入检测
        /// </summary>
        private USBWatcher ezUSB = new USBWatcher();
        /// <summary>
        /// Assigned in the constructor from Factory; the USB handlers check iConnectService for
        /// null before using it.
        /// </summary>
        private IConnectService iConnectService;
        private IProUpgradeService iProUpgradeService;

        // 初始化拖拽需要的变量
        private Bitmap newBitmap;
        /// <summary>
        /// Kept so ShowSideForm can reuse the floating window while it is still open.
        /// </summary>
        public PerPixelAlphaForm alphaForm;
        private string relativeApkPath = string.Empty;
        /// <summary>
        /// Set only by the tray exit item, then read and reset by MainForm_FormClosing.
        /// </summary>
        private bool canClose = false;
        /// <summary>
        /// Static, so the arrival lock and the removal lock are each shared by every MainForm
        /// instance.
        /// </summary>
        private static object lockCreationEvent = new object();
        private static object lockDeletionEvent = new object();
        /// <summary>
        /// Records whether the latest arrival looked like a whole phone rather than one of its
        /// interfaces; it is reset after each handled arrival.
        /// </summary>
        private bool isCreationEvent = true;
        private bool isDeletionEvent = true;
        //保证了一个事件执行完毕之后，再做下一个事件处理
        private ManualResetEvent mEvent;
        // 当窗体尺寸改变后
        FormWindowState fwsPrevious;
        FormTopMost myTopMost;

        /// <summary>
        /// 窗体显示事件
        /// </summary>
        private void MainForm_Shown(Object sender, EventArgs e)
        {
            //添加默认内容提示
            UnConnectView view = new UnConnectView(this);
            // The placeholder page goes in before the upgrade check starts, so the content panel
            // is never empty while waiting.
            view.Dock = DockStyle.Fill;
            SetPanelContentControl(view);

            //启动检查更新线程
            Thread updateThread = new Thread(new ThreadStart(() =>
            {
                // The upgrade check runs on this background thread, so any wait does not freeze
                // the window. BeginInvoke then queues the follow-up on the UI thread without
                // blocking this thread.
                ProUpgradeNavi upgrade = iProUpgradeService.CheckUpgradePro(true);
                BeginInvoke(new MethodInvoker(() =>
                {
                    //检测手机是否已经接入悬浮窗口
                    Model.Service.SettingsInfo info = Factory.iSettingsService.ReadSettings();
                    // With missing settings, the floating window is not opened.
                    if (info != null && info.IsSideWindows)
                    {
                        ShowSideForm();
                    }
                    //检查更新
                    switch (upgrade)
                    {
                        //不更新
                        case ProUpgradeNavi.NoUpgrade:
                            ShowConnectDialog();
                            break;
                        //强制更新
                        case ProUpgradeNavi.ForceUpgrade:
                            ShowUpgradeForceDialog();
                            break;
                        //选择更新
                        case ProUpgradeNavi.UpgradeChoose:
                            ShowUpgradeSelectDialog();
                            break;
                    }
                    // Reached only after the switch returns, so USB events are watched only once
                    // the chosen upgrade path has finished. ProUpgradeNavi values not listed leave
                    // the switch without showing any dialog.
                    mEvent.Set();
                    // One handler serves both arrival and removal and tells them apart by WMI
                    // event class; the interval is two seconds.
                    ezUSB.AddUSBEventWatcher(USBEventHandler, USBEventHandler, new TimeSpan(0, 0, 2));
                    //本地推送主要在此启动
                    if (!string.IsNullOrEmpty(relativeApkPath))
                    {
                          // A path passed at startup is installed only after the watcher is
                          // running.
                          ThreadPool.QueueUserWorkItem(ThreadProcInstallLocalApp, relativeApkPath);
                    }
                }));
            }));
            updateThread.Start();
        }

        /// <summary>
        ///启动助手时，安装本地获取到的软件
        /// </summary>
        public  void ThreadProcInstallLocalApp(object state)
        {
            // Shared by MainForm_Shown and the message-101 path in WndProc. An empty path is
            // ignored.
            string relativePath = (string)state;
            if (!string.IsNullOrEmpty(relativePath))
            {
                Factory.iAppDownloadService.LocalAppInstal(relativePath);
            }
        }

        /// <summary>
        /// 点击关闭按钮事件
        /// </summary>
        private void MainForm_FormClosing(Object sender, FormClosingEventArgs e)
        {
            // The tray exit path: it hides the icon, resets the flag and lets the close continue
            // to OnClosed.
            if (canClose)
            {
                notifyIcon1.Visible = false;
                canClose = false;
            }
            else
            {
                Model.Service.SettingsInfo settings = Factory.iSettingsService.ReadSettings();
                // Missing settings count as false. With IsCloseApp false the form is disposed and
                // closes; with true the close is cancelled and the window is hidden to the tray.
                bool flag = settings != null && settings.IsCloseApp;
                if (!flag)
                {
                    notifyIcon1.Visible = false;
                    Dispose();
                    return;
                }
                e.Cancel = true;
                //e.Cancel指示触发事件（FormClosing）的Form所拥有的资源 是否有可能被释放
                notifyIcon1.Visible = true;
                this.Hide();
            }
        }
        
        // USB插入或者移除后触发的事件
        private void USBEventHandler(Object sender, EventArrivedEventArgs e)
        {
            //指定需要执行的匿名方法
            MethodInvoker invokeConnectMethod = null;
            MethodInvoker invokeDisconnectMethod = null;
            try
            {
                // The WMI class name separates arrival (__InstanceCreationEvent) from removal
                // (__InstanceDeletionEvent); other classes are ignored.
                if (string.Equals(e.NewEvent.ClassPath.ClassName, "__InstanceCreationEvent"))
                {
                    lock (lockCreationEvent)
                    {
                        // Only the first device decides, because both branches break. A Dependent
                        // without "&MI_" counts as a phone, and one with it does not. An empty
                        // array leaves the previous flag value.
                        USBControllerDevice[] usbDeviceArr = USBWatcher.WhoUSBControllerDevice(e);
                        foreach (USBControllerDevice info in usbDeviceArr)
                        {
                            if (info.Dependent.IndexOf("&MI_") == -1)
                            {
                                isCreationEvent = true;         //说明时手机接入事件已经触发
                                break;
                            }
                            else
                            {
                                isCreationEvent = false;
                                break;
                            }
                        }
                    }
                    //保证在窗体关闭前接入手机不弹窗
                    if (isCreationEvent)
                    {
                        // An arrival is ignored while the last-connect flag is set, so no connect
                        // dialog opens over an existing connection.
                        bool isLastPhoneConnect = DataCache<bool>.GetCache(DataCacheKey.IsLastPhoneConnect);
                        if (isLastPhoneConnect)        //解决软件在，进入设备页面，拔出手机，重新接入，则会导致程序卡死问题
                        {
                            return;
                        }
                        try
                        {
                            //调用Form的Invoke就是为了让建立Control的线程执行其中的代码
                            if (iConnectService != null)
                            {
                                // Invoke is synchronous, so this watcher thread blocks while the
                                // UI thread restores the window and waits up to 8 seconds on
                                // mEvent. If that wait times out, no dialog opens.
                                invokeConnectMethod = new MethodInvoker(() =>
                                {
                                    if (this.WindowState == FormWindowState.Minimized)
                                    {
                                        this.WindowState = FormWindowState.Normal;
                                    }
                                    //开启手机连接页面
                                    if (mEvent.WaitOne(8000))
                                    {
                                        ShowConnectDialog();
                                    }
                                });
                                //请求一个同步操作，并等待其完成
                                Invoke(invokeConnectMethod);
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggingHelper.Error("手机接入检测失败", ex, true);
                        }
                        finally
                        {
                            // Always cleared, so the next arrival has to be recognised as a phone
                            // again.
                            isCreationEvent = false;
                        }
                    }
                }
                else if (e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent")
                {
                    try
                    {
                        lock (lockDeletionEvent)
                        {
                            // The whole removal path, including the blocking Invoke, runs under
                            // the removal lock, so a second removal waits until the page has been
                            // reset. CheckPhoneOut must confirm the removal before the page
                            // changes to UnConnectView.
                            USBControllerDevice[] usbDeviceArr = USBWatcher.WhoUSBControllerDevice(e);
                            foreach (USBControllerDevice info in usbDeviceArr)
                            {
                                if (info.Dependent.IndexOf("&MI_") == -1)
                                {
                                    isDeletionEvent = true;         //说明时手机拔出事件已经触发
                                    break;
                                }
                                else
                                {
                                    isDeletionEvent = false;
                                    break;
                                }
                            }
                            if (isDeletionEvent)
                            {
                                //移除手机
                                if (iConnectService != null && iConnectService.CheckPhoneOut())
                                {
                                    invokeDisconnectMethod = new MethodInvoker(() =>
                                    {
                                        if (this.WindowState == FormWindowState.Minimized)
                                        {
                                            this.WindowState = FormWindowState.Normal;
                                        }
                                        UnConnectView unConnectForm = new UnConnectView(this);
                                        unConnectForm.Dock = DockStyle.Fill;
                                        SetPanelContentControl(unConnectForm);
                                    });
                                    Invoke(invokeDisconnectMethod);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingHelper.Error("手机拔出检测失败", ex, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The tray icon goes before the window (the top bar's 关闭 disposes it).
                notifyIcon1.Visible = false;
                // components owns notifyIcon1 and contextMenuStrip1, so both are released here.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// WinForms docks controls in reverse order of addition. panelTop is added last, so it
        /// takes the full 70-pixel top strip first. panel2 then takes 162 pixels on the left, and
        /// panel1 fills the rest around panelContent. The form is borderless, and the tray icon
        /// starts visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.panelLeft = new System.Windows.Forms.Panel();
            this.panelTop = new System.Windows.Forms.Panel();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelContent = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelLeft
            // 
            this.panelLeft.BackColor = System.Drawing.Color.Transparent;
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 8);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(162, 655);
            this.panelLeft.TabIndex = 1;
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.Color.Transparent;
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(990, 70);
            this.panelTop.TabIndex = 0;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "苏宁手机助手2.0";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.ToolStripMenuItem2});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(137, 48);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(136, 22);
            this.toolStripMenuItem1.Text = "退出";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // ToolStripMenuItem2
            // 
            this.ToolStripMenuItem2.Name = "ToolStripMenuItem2";
            this.ToolStripMenuItem2.Size = new System.Drawing.Size(136, 22);
            this.ToolStripMenuItem2.Text = "显示悬浮框";
            this.ToolStripMenuItem2.Click += new System.EventHandler(this.ToolStripMenuItem2_Click);
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = global::QualaRix.Properties.Resources.top;
            this.panel1.Controls.Add(this.panelContent);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(162, 70);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(0, 8, 1, 0);
            this.panel1.Size = new System.Drawing.Size(828, 663);
            this.panel1.TabIndex = 0;
            // 
            // panelContent
            // 
            this.panelContent.BackColor = System.Drawing.Color.FromArgb(204, 205, 209);
            this.panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContent.Location = new System.Drawing.Point(0, 8);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new System.Drawing.Size(827, 655);
            this.panelContent.TabIndex = 2;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Azure;
            this.panel2.BackgroundImage = global::QualaRix.Properties.Resources.leftBackImg;
            this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel2.Controls.Add(this.panelLeft);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Location = new System.Drawing.Point(0, 70);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(0, 8, 4, 0);
            this.panel2.Size = new System.Drawing.Size(162, 663);
            this.panel2.TabIndex = 2;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(204, 205, 209);
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(990, 734);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panelTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "苏宁手机助手";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel panelTop;
        /// <summary>
        /// Holds at most one page at a time; only SetPanelContentControl swaps its content.
        /// </summary>
        private System.Windows.Forms.Panel panelContent;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        /// <summary>
        /// Its text is rewritten on each right click and toggle, so the designer label applies only
        /// until the first change.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
    }
}
