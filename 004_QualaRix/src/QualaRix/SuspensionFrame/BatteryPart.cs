/*
 * Shows the phone's battery state on the floating window and keeps that window's pieces lined up.
 * The control is hosted by a form, and loadStatus reads only cached connection and battery values
 * to pick the label text and whether the animated icon is shown. Each label change also redraws
 * the background bitmap of the layered PerPixelAlphaForm through SetLabelText. A pool thread keeps
 * the hosting form at a fixed offset from that layered window. Mouse handlers restore the main
 * window, set the context menu text and start a system drag of the layered window.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using QualaRix.IService;
using QualaRix.Model.Service;
using QualaRix.Service;
using System.Reflection;
using QualaRix.Model;
using QualaRix.Properties;
namespace QualaRix.SuspensionFrame
{
    public partial class BatteryPart : UserControl
    {
        #region 外部函数

        /// <summary>
        /// 这个函数用于释放鼠标
        /// </summary>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="wMsg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        #endregion

        #region 消息常量
        public const int WM_SYSCOMMAND = 0x0112;

        /// <summary>
        /// 移动
        /// </summary>
        public const int SC_MOVE = 0xF010;
        /// <summary>
        /// 标题栏
        /// </summary>
        public const int HTCAPTION = 0x0002;
        public const int LVM_SETICONSPACING = 0x1035;
        #endregion
        /// <summary>
        /// Loads the status right away so the label is filled before any timer tick of the hosting
        /// form, then starts the alignment thread; isdrag starts false, so the thread is queued
        /// here.
        /// </summary>
        public BatteryPart()
        {
            InitializeComponent();
            label1.ForeColor = Color.FromArgb(63, 153, 236);
            label1.Font = new Font("微软雅黑", 9f);
            label1.MouseClick += new MouseEventHandler(label1_MouseClick);
            loadStatus();
            if (!isdrag)
            {
                // The worker reads PerPixelAlphaForm from Application.OpenForms as soon as it
                // starts, so that form must already be open when this control is created.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcWindowMove));
            }
        }

        /// <summary>
        /// Clicks equal to 2 marks a double click. OpenForms[0] is the first form opened, and the
        /// cast gives null when that form is not a MainForm, in which case nothing happens. A
        /// hidden main form is shown and a minimized one is set back to Normal.
        /// </summary>
        private void label1_MouseClick(object sender,MouseEventArgs e)
        {
            if (e.Clicks.ToString() == "2")
            {
                MainForm mainForm = Application.OpenForms[0] as MainForm;
                if (mainForm != null)
                {
                    if (!mainForm.Visible)
                    {
                        mainForm.Show();
                    }
                    if (mainForm.WindowState == FormWindowState.Minimized)
                    {
                        mainForm.WindowState = FormWindowState.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the label text and icon from cached values: the connection flag first, then the
        /// cached battery result, asking the phone service once and reading the cache again when
        /// the first read finds nothing. Each branch compares with the current text first, because
        /// every SetLabelText call also repaints the layered background window.
        /// </summary>
        public void loadStatus()
        {
            //判断设备连接是否成功
            if (DataCache<bool>.GetCache(DataCacheKey.AdbDevice))
            {
                //已经执行初始化获取了
                ServerResult<ServerPhoneMemory> result = DataCache<ServerResult<ServerPhoneMemory>>.GetCache(DataCacheKey.FloatDisSpace);
                if (result != null && result.data != null)
                {
                    SetBatteryState(result);
                }
                else
                {
                    //有可能还在初始化
                    Factory.iAboutPhoneService.GetPhoneAboutInfo();
                    // This is the second and last read; if FloatDisSpace still holds no data, the
                    // label falls back to 电量未知.
                    ServerResult<ServerPhoneMemory> result2 = DataCache<ServerResult<ServerPhoneMemory>>.GetCache(DataCacheKey.FloatDisSpace);
                    if (result2 != null && result2.data != null)
                    {
                        SetBatteryState(result2);
                    }
                    else
                    {
                        if (label1.Text != "电量未知")
                        {
                            SetLabelText("电量未知");
                        }
                        //设置图标要放在后面，才是结果
                        pictureBox1.Visible = false;
                    }
                }
            }
            else
            {
                if (label1.Text != "手机未连接")
                {
                    SetLabelText("手机未连接");
                }

                // While a connection is in progress, this text replaces the 手机未连接 set just above,
                // so the connecting state is the one shown.
                if (DataCache<bool>.GetCache(DataCacheKey.AdbDeviceConnecting))
                {
                    SetLabelText("手机连接中");
                }

                pictureBox1.Visible = false;
            }

        }

        /// <summary>
        /// Builds the label as the status followed by the level in parentheses: status Charging and
        /// level 80% give Charging(80%). Nothing is redone when the label already shows that
        /// string, so timer ticks with unchanged data neither reload the animation nor repaint the
        /// background.
        /// </summary>
        private void SetBatteryState(ServerResult<ServerPhoneMemory> result)
        {
            string battery = result.data.BatteryStatus;
            string batteryLevel = result.data.BatteryLevel;
            string batteryResult = battery + "(" + batteryLevel + ")";
            if (label1.Text != batteryResult)
            {
                // A full battery (已满 or 100%) shows no animation. Any other level loads the
                // embedded dianchi1.gif and sizes the picture box to the image so the whole frame
                // is visible.
                if (batteryLevel == "已满" || batteryLevel == "100%")
                {
                    //不需要有动画效果
                    pictureBox1.Visible = false;
                }
                else
                {
                    thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                    Stream file = thisExe.GetManifestResourceStream("QualaRix.Resources.dianchi1.gif");
                    pictureBox1.Visible = true;
                    Image source = Image.FromStream(file);
                    pictureBox1.Size = source.Size;
                    pictureBox1.Image = source;
                }

                SetLabelText(batteryResult);
            }
        }

        /// <summary>
        /// Update and Refresh repaint the label at once. The layered PerPixelAlphaForm is drawn
        /// only through SetBitmap, so its background is pushed again after each text change:
        /// bg_xuanzhuan when a device is connected, bg_xuanzhuan1 otherwise.
        /// </summary>
        private void SetLabelText(string batteryResult)
        {
            label1.Text = batteryResult;
            label1.Update();
            label1.Refresh();
            Form f = Application.OpenForms["PerPixelAlphaForm"];
            // Parent is null until this control is added to its hosting form, and without both
            // forms there is nothing to redraw.
            if (f != null && Parent != null)
            {
                PerPixelAlphaForm frm = f as PerPixelAlphaForm;
                Bitmap bitmap2;
                if (DataCache<bool>.GetCache(DataCacheKey.AdbDevice))
                {
                    bitmap2 = Resources.bg_xuanzhuan;
                }
                else
                {
                    bitmap2 = Resources.bg_xuanzhuan1;
                }

                // An opacity of 220 out of 255 fades the whole bitmap slightly. Passing null as
                // the main form stops SetBitmap from creating another FormTopMost.
                frm.SetBitmap(bitmap2, 220, null);
            }
        }

        /// <summary>
        /// Builds an outline from a bitmap, taking the color at pixel (0,0) as transparent. Each
        /// row is scanned for runs of other colors, and each run becomes a rectangle one pixel
        /// high. For a row T A A T, where T is transparent, the run starts at column 1, colNext
        /// stops at 3, and the rectangle is (1, row, 2, 1).
        /// </summary>
        private System.Drawing.Drawing2D.GraphicsPath CalculateControlGraphicsPath(Bitmap bitmap)
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            Color colorTransparent = bitmap.GetPixel(0, 0);
            int colOpaquePixel = 0;
            for (int row = 0; row < bitmap.Height; row++)
            {
                colOpaquePixel = 0;
                for (int col = 0; col < bitmap.Width; col++)
                {
                    if (bitmap.GetPixel(col, row) != colorTransparent)
                    {
                        colOpaquePixel = col;
                        int colNext = col;
                        for (colNext = colOpaquePixel; colNext < bitmap.Width; colNext++)
                        {
                            if (bitmap.GetPixel(colNext, row) == colorTransparent)
                            {
                                break;
                            }
                        }

                        path.AddRectangle(new Rectangle(colOpaquePixel, row, colNext - colOpaquePixel, 1));
                        // Jumping to colNext skips the run just added. The loop's increment then
                        // passes over the transparent pixel at colNext, which needs no rectangle.
                        col = colNext;
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Closing the layered window takes it out of Application.OpenForms, and that ends the loop
        /// in ThreadProcWindowMove.
        /// </summary>
        private void HidefrmTop_Click(object sender, EventArgs e)
        {
            Form f = Application.OpenForms["PerPixelAlphaForm"];
            f.Close();
        }

        /// <summary>
        /// Finds the main window by its name, not by OpenForms[0] as the mouse handlers do.
        /// </summary>
        private void OpenMainForm_Click(object sender, EventArgs e)
        {
            MainForm mainForm = Application.OpenForms["MainForm"] as MainForm;
            if (mainForm != null)
            {
                mainForm.RestoreWindow();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and polls about once a millisecond. It moves this control's
        /// parent to the layered window's location plus (1, 9): a layered window at (999, 95) puts
        /// the parent at (1000, 104), which undoes the (-1, -9) offset in
        /// PerPixelAlphaForm.SetBitmap. The loop ends once no form named PerPixelAlphaForm is open.
        /// </summary>
        private void ThreadProcWindowMove(object state)
        {
            //移动
            MethodInvoker mi = null;
            Form alphaForm = Application.OpenForms["PerPixelAlphaForm"];
            Point point = new Point(alphaForm.Location.X + 1, alphaForm.Location.Y + 9);
            Point parentPoint = new Point();

            while (true)
            {
                if (Application.OpenForms["PerPixelAlphaForm"] == null)
                {
                    return;
                }

                point = new Point(alphaForm.Location.X + 1, alphaForm.Location.Y + 9);
                // parentPoint holds the last position applied, so Invoke runs only when the
                // layered window has moved and every form involved is still alive.
                if (point != parentPoint && !alphaForm.IsDisposed && !base.IsDisposed && Parent != null && !Parent.IsDisposed)
                {
                    try
                    {
                        if (!base.IsDisposed && base.IsHandleCreated)
                        {
                            if (mi == null)
                            {
                                // The delegate is built once and captures point and parentPoint,
                                // so the position it applies and records on the UI thread is seen
                                // by the next pass of the loop. A location with X or Y equal to 0
                                // is not applied.
                                mi = delegate
                                {
                                    //检查一下X和Y
                                    if (alphaForm.Location.X != 0 && alphaForm.Location.Y != 0)
                                    {
                                        point = new Point(alphaForm.Location.X + 1, alphaForm.Location.Y + 9);
                                        Parent.Location = point;
                                        parentPoint = point;
                                    }
                                };
                            }

                            // Invoke runs the move on the UI thread and waits for it to finish.
                            // Any exception, such as from a form disposed between the checks and
                            // the call, is ignored and the loop goes on.
                            Invoke(mi);
                        }
                    }
                    catch
                    {

                    }
                }

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// A right press sets the menu's second item to 打开主窗体 when the main form is missing,
        /// minimized or hidden, and to 隐藏主窗体 otherwise. A double click restores the main form.
        /// Every press then starts a system move of PerPixelAlphaForm, which the alignment thread
        /// follows, so dragging the icon drags the whole floating window.
        /// </summary>
        private void pictureBox1_MouseDown(object sender,MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                MainForm mainForm = Application.OpenForms[0] as MainForm;
                if (mainForm == null)
                {
                    OpenMainForm.Text = "打开主窗体";
                }
                else
                {
                    if (mainForm.WindowState == FormWindowState.Minimized || !mainForm.Visible)
                    {
                        OpenMainForm.Text = "打开主窗体";
                    }
                    else
                    {
                        OpenMainForm.Text = "隐藏主窗体";
                    }
                }
            }

            if (e.Clicks.ToString() == "2")
            {
                MainForm mainForm = Application.OpenForms[0] as MainForm;
                if (mainForm != null)
                {
                    if (!mainForm.Visible)
                    {
                        mainForm.Show();
                    }
                    if (mainForm.WindowState == FormWindowState.Minimized)
                    {
                        mainForm.WindowState = FormWindowState.Normal;
                    }
                }
            }
            Form f = Application.OpenForms["PerPixelAlphaForm"];
            // Releasing capture and sending WM_SYSCOMMAND with SC_MOVE + HTCAPTION (0xF010 + 0x2 =
            // 0xF012) makes Windows run its move loop as if the title bar were dragged.
            // Off Windows there is no user32 and no system move loop.
            if (Win32.OnWindows)
            {
                ReleaseCapture();
                SendMessage(f.Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
            }
        }

        /// <summary>
        /// Works like pictureBox1_MouseDown, except that a double click skips the right-button menu
        /// update. Double clicks on the label are also handled by label1_MouseClick.
        /// </summary>
        private void label1_MouseDown(object sender,MouseEventArgs e)
        {
            if (e.Clicks.ToString() == "2")
            {
                MainForm mainForm = Application.OpenForms[0] as MainForm;
                if (mainForm != null)
                {
                    if (!mainForm.Visible)
                    {
                        mainForm.Show();
                    }
                    if (mainForm.WindowState == FormWindowState.Minimized)
                    {
                        mainForm.WindowState = FormWindowState.Normal;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                MainForm mainForm = Application.OpenForms[0] as MainForm;
                if (mainForm == null)
                {
                    OpenMainForm.Text = "打开主窗体";
                }
                else
                {
                    if (mainForm.WindowState == FormWindowState.Minimized || !mainForm.Visible)
                    {
                        OpenMainForm.Text = "打开主窗体";
                    }
                    else
                    {
                        OpenMainForm.Text = "隐藏主窗体";
                    }
                }
            }
            Form f = Application.OpenForms["PerPixelAlphaForm"];
            // Off Windows there is no user32 and no system move loop.
            if (Win32.OnWindows)
            {
                ReleaseCapture();
                SendMessage(f.Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
            }
        }

        /// <summary>
        /// Read by the constructor to decide whether to queue the alignment thread. It starts
        /// false.
        /// </summary>
        private static bool isdrag = false;
        /// <summary>
        /// SetBatteryState sets this from GetExecutingAssembly before reading the gif resource from
        /// it.
        /// </summary>
        private System.Reflection.Assembly thisExe;
    }
}
