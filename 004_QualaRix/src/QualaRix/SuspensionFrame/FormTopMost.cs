/*
 * A borderless floating form that hosts a BatteryPart and refreshes it every three seconds. Its
 * background color is also its TransparencyKey, so only the control's label and icon are drawn. A
 * System.Timers.Timer fires on pool threads. Each tick runs BatteryPart.loadStatus on the UI
 * thread and, while a device is connected, asks the phone service for new info. Left-button drags
 * move the form by hand through the saved mouse and form positions, and a right click opens a menu
 * to return to the main window or exit.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace QualaRix.SuspensionFrame
{
    /// <summary>
    /// 悬浮窗
    /// </summary>
    public partial class FormTopMost : Form
    {

            #region 变量定义

        ContextMenu mnuPopup;
            MenuItem mnuMainWindow;
            MenuItem mnuExit;

            /// <summary>
            /// 鼠标定位坐标
            /// </summary>
            private Point ptMouseCurrrnetPos;
            private Point ptMouseNewPos;

            /// <summary>
            /// 窗体定位坐标
            /// </summary>
            private Point ptFormPos;
            /// <summary>
            /// The target position worked out on each mouse move, copied into ptFormPos after it is
            /// applied.
            /// </summary>
            private Point ptFormNewPos;

            /// <summary>
            /// 鼠标是否按下（窗体移动）
            /// </summary>
            private bool blnMouseDown = false;

            /// <summary>
            /// 父窗体引用
            /// </summary>
            private MainForm pParent;
        private BatteryPart batteryPart;


        #endregion

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="pMain">父窗体</param>
            public FormTopMost(MainForm pMain)
            {
                // StartPosition must be Manual for the Location set below to take effect. The form
                // starts 200 pixels left of the right edge of the primary working area and 105
                // pixels from its top.
                InitializeComponent();
                FormBorderStyle = FormBorderStyle.None;  //窗体无边框
                ShowInTaskbar = false;  //窗体任务栏不显示
                this.BackColor = SystemColors.Control;
                TransparencyKey = SystemColors.Control;        //窗体背景色
                StartPosition = FormStartPosition.Manual;
                //初始化
                Location = new Point(Screen.PrimaryScreen.WorkingArea.Width-200, 105);
                Opacity = 0.9;
                pParent = pMain;
                //加载电池图片控件
                batteryPart = new BatteryPart();

            this.Controls.Add(batteryPart);
                // This thread only creates and enables the timer and then ends. The ticks come
                // from the timer's own pool threads.
                Thread bitteryThread = new Thread(LoadBattery) { IsBackground = true };
                bitteryThread.Start();

            }

        //启动单独线程每3秒更新一次电池状态
        private void LoadBattery()
        {
            System.Timers.Timer timer1 = new System.Timers.Timer();
            timer1.Elapsed += new System.Timers.ElapsedEventHandler(UpdateBattery);
            timer1.Interval = 3000;
            timer1.Enabled = true;
        }

        /// <summary>
        /// Once this form is disposed, the timer disposes itself and no more ticks reach
        /// BatteryPart. The status shown in a tick is loaded before that tick's phone info request,
        /// so it reflects the cache as it was before the request.
        /// </summary>
        private void UpdateBattery(object sender, EventArgs e)
        {
            MethodInvoker mi = null;
            if (base.IsDisposed)
            {
                ((System.Timers.Timer)sender).Dispose();
                return;
            }
            // InvokeRequired is true on the timer threads, and Invoke waits until loadStatus has
            // finished on the UI thread.
            if (!base.IsDisposed && base.IsHandleCreated && base.InvokeRequired)
            {
                if (mi == null)
                {
                    mi = delegate
                    {
                        batteryPart.loadStatus();
                    };
                }

                base.Invoke(mi);
            }
            if (QualaRix.Model.DataCache<bool>.GetCache(QualaRix.Model.DataCacheKey.AdbDevice))
            {
                QualaRix.Service.Factory.iAboutPhoneService.GetPhoneAboutInfo();
            }
           
        }

        #region class FormTopMost 事件区

            /// <summary>
            /// 鼠标移动，移动窗体
            /// </summary>
            private void FormTopMost_MouseMove(object sender, MouseEventArgs e)
            {
                // Moves the form by how far the mouse has moved since the last event. Moving the
                // mouse from (500, 300) to (510, 295) with the form at (800, 100) gives (810, 95).
                // Both saved positions then advance, so the next move is measured from here.
                if (blnMouseDown)
                {
                ptMouseNewPos = System.Windows.Forms.Control.MousePosition;
                    ptFormNewPos.X = ptMouseNewPos.X - ptMouseCurrrnetPos.X + ptFormPos.X;
                    ptFormNewPos.Y = ptMouseNewPos.Y - ptMouseCurrrnetPos.Y + ptFormPos.Y;
                    base.Location = ptFormNewPos;
                    ptFormPos = ptFormNewPos;
                    ptMouseCurrrnetPos = ptMouseNewPos;
                }
            }

            /// <summary>
            /// 鼠标按下，开始移动标记
            /// </summary>
            private void FormTopMost_MouseDown(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    blnMouseDown = true;
                ptMouseCurrrnetPos = System.Windows.Forms.Control.MousePosition;
                    ptFormPos = this.Location;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    frmShowMenu(e);
                }
            }

            /// <summary>
            /// 鼠标放开，解除移动标记
            /// </summary>
            private void FormTopMost_MouseUp(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    blnMouseDown = false;
                }
            }

            /// <summary>
            /// 双击展示主窗体
            /// </summary>
            private void FormTopMost_DoubleClick(object sender, EventArgs e)
            {
                SwitchToMain();
            }

            #endregion

            #region 公共方法区

            /// <summary>
            /// 展示父窗体
            /// </summary>
            private void SwitchToMain()
            {
                // Disposing ends this floating form, and its next timer tick sees IsDisposed and
                // stops the timer.
                pParent.RestoreWindow();
                Dispose();
            }


            /// <summary>
            /// 显示菜单
            /// </summary>
            /// <param name="e">鼠标事件</param>
            public void frmShowMenu(MouseEventArgs e)
            {
                // A new menu and new items are built on every call. The menu is shown at the click
                // point in client coordinates.
                mnuMainWindow = new MenuItem("返回主窗体");
                mnuExit = new MenuItem("退出");
                mnuPopup = new ContextMenu();
                mnuPopup.MenuItems.Add(mnuMainWindow);
                mnuPopup.MenuItems.Add(mnuExit);
                mnuMainWindow.Click += new EventHandler(mnuMainWindow_Click);
                mnuExit.Click += new EventHandler(mnuExit_Click);
                mnuPopup.Show(this, new Point(e.X, e.Y));
            }

            #endregion

            #region 菜单区

            private void mnuMainWindow_Click(object sender, EventArgs e)
            {
                SwitchToMain();
            }

            private void mnuExit_Click(object sender, EventArgs e)
            {
                Application.Exit();
            }

            #endregion
            /// <summary>
            /// Calls loadStatus directly without Invoke, so it must run on the UI thread.
            /// </summary>
            private void dv()
            {
                batteryPart.loadStatus();
            }
        }
}
