/*
 * A layered, always-on-top, borderless window whose look comes entirely from a 32-bit ARGB bitmap
 * that SetBitmap pushes through UpdateLayeredWindow. It sits at a small offset from the
 * FormTopMost floating form. When SetBitmap is given a main form, it creates and shows that
 * FormTopMost as an owned window. Left-button presses start the system move loop, a right click
 * opens a menu to hide this window or show or hide the main window, and WndProc handles a
 * right-button message and a double-click message itself.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using QualaRix.Model.Service;

namespace QualaRix.SuspensionFrame
{
    public partial class PerPixelAlphaForm : Form
    {
        /// <summary>
        /// These strings are both menu labels and the values PerPixelAlphaFormView_Click compares
        /// the clicked item's text against. A menu item only does something if it uses one of them.
        /// </summary>
        private const string Hide_Form_Str = "隐藏主窗体";
        private const string Show_Form_Str = "打开主窗体";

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
        #endregion
        /// <summary>
        /// Name is set here because other classes look this window up by that name in
        /// Application.OpenForms.
        /// </summary>
        public PerPixelAlphaForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            this.Name = "PerPixelAlphaForm";
            this.MouseDown += new MouseEventHandler(PerPixelAlphaForm_MouseDown);
            this.MouseClick += new MouseEventHandler(PerPixelAlphaForm_MouseClick);
        }

        #region Mouse 事件区
        /// <summary>
        /// Mouse 右键单击
        /// </summary>
        private void PerPixelAlphaForm_MouseClick(object sender, MouseEventArgs e)
        {
            // The menu opens at the cursor's screen position. Its second item reads 隐藏主窗体 only
            // when OpenForms[0] is a visible MainForm. It reads 打开主窗体 when the first form is not a
            // MainForm or is hidden.
            if (e.Button == MouseButtons.Right)
            {
                int x = Control.MousePosition.X;
                int y = Control.MousePosition.Y;
                ContextMenuStrip menu = new ContextMenuStrip();
                MainForm mainForm = Application.OpenForms[0] as MainForm;
                if (mainForm == null)
                {
         
                    menu.Items.Add("隐藏悬浮框", null, PerPixelAlphaFormHidden_Click);
                    menu.Items.Add(Show_Form_Str, null, PerPixelAlphaFormView_Click);
                    menu.Show(x, y);
                }
                else
                {
                    if (mainForm.Visible)
                    {     
                        menu.Items.Add("隐藏悬浮框", null, PerPixelAlphaFormHidden_Click);
                        menu.Items.Add(Hide_Form_Str, null, PerPixelAlphaFormView_Click);
                        menu.Show(x, y);
                    }
                    else
                    {
                        menu.Items.Add("隐藏悬浮框", null, PerPixelAlphaFormHidden_Click);
                        menu.Items.Add(Show_Form_Str, null, PerPixelAlphaFormView_Click);
                        menu.Show(x, y);
                    }
                }
            }
        }
        
        /// <summary>
        /// Mouse 按下 移动窗体
        /// </summary>
        private void PerPixelAlphaForm_MouseDown(object sender, MouseEventArgs e)
        {
            // The left button starts the system move loop; SC_MOVE + HTCAPTION sends 0xF012, the
            // same move as a title-bar drag. The right button is left to MouseClick's menu, as the
            // move loop would take its release.
            // Off Windows there is no user32 and no system move loop.
            if (Win32.OnWindows && e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
            }
        }
        #endregion

        #region WIN 消息处理区
        /// <summary>
        /// The two handled messages are consumed: base.WndProc is not called for them, so their
        /// default processing does not run. Every other message goes to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            int x = Control.MousePosition.X;
            int y = Control.MousePosition.Y;
            ContextMenuStrip menu = null;
            switch (m.Msg)
            {
                #region 右键事件
                // This menu labels its hide item 隐藏 and always offers 打开主窗体, whatever state the
                // main window is in.
                case 0xA4:
                    menu = new ContextMenuStrip();
                    menu.Items.Add("隐藏", null, PerPixelAlphaFormHidden_Click);
                    menu.Items.Add(Show_Form_Str, null, PerPixelAlphaFormView_Click);
                    menu.Show(x, y);
                    break; 
                #endregion

                #region 双击事件
                case 0x0203:
                    // The main window is looked up by name here, not through OpenForms[0] as in
                    // the click menu.
                    MainForm mainForm = Application.OpenForms["MainForm"] as MainForm;
                    FormTool.ShowForm(mainForm);
                    break;
                #endregion
                default:
                    base.WndProc(ref m);
                    break;
            }

        }
        #endregion

        #region 事件区
        /// <summary>
        /// 悬浮窗 隐藏 按钮事件
        /// </summary>
        private void PerPixelAlphaFormHidden_Click(object sender, EventArgs e)
        {
            // Disposing removes this window from Application.OpenForms, which ends BatteryPart's
            // alignment loop.
            this.Dispose();
        }

        /// <summary>
        /// 悬浮窗 显示 按钮事件
        /// </summary>
        private void PerPixelAlphaFormView_Click(object sender, EventArgs e)
        {
            // Hiding minimizes the main window first and then hides it. Showing goes through
            // FormTool.ShowForm.
            ToolStripItem frmShow = sender as ToolStripItem;
            MainForm mainForm = Application.OpenForms["MainForm"] as MainForm;
            if (frmShow.Text == Hide_Form_Str)
            {
                mainForm.WindowState = FormWindowState.Minimized;
                mainForm.Hide();
            }
            else if (frmShow.Text == Show_Form_Str)
            {
                FormTool.ShowForm(mainForm);
            }
        }
        #endregion

        #region 图像处理
        /// <summary>
        /// 窗体扩展样式
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // WS_EX_LAYERED must be set when the handle is created, or UpdateLayeredWindow
                // cannot draw this window.
                const int WS_EX_LAYERED = 0x00080000;
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_LAYERED;
                return cp;
            }
        }


        /// <summary>
        /// 设置图像
        /// </summary>
        public void SetBitmap(Bitmap bitmap, byte opacity, MainForm mainform)
        {
            // Only Format32bppArgb is accepted, because the per-pixel alpha comes from the bitmap.
            // Any other format throws before a GDI handle is taken.
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
            {
                throw new ApplicationException("The bitmap must be 32ppp with alpha-channel.");
            }
            IntPtr screenDC = Win32.GetDC(IntPtr.Zero);
            IntPtr memDC = Win32.CreateCompatibleDC(screenDC);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;
            try
            {
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));  // grab a GDI handle from this GDI+ bitmap
                // The bitmap is selected into a memory DC that matches the screen.
                // UpdateLayeredWindow reads its pixels from that DC.
                oldBitmap = Win32.SelectObject(memDC, hBitmap);
                Win32.Size size = new Win32.Size(bitmap.Width, bitmap.Height);
                Win32.Point pointSource = new Win32.Point(0, 0);
                // This is the placement used when no FormTopMost is open. Otherwise the window
                // sits at FormTopMost's location minus (1, 9), so (1000, 104) gives (999, 95),
                // which matches the +1, +9 that BatteryPart's alignment loop adds back.
                Win32.Point topPos = new Win32.Point(Screen.PrimaryScreen.WorkingArea.Width-200, 95);
                Form f = Application.OpenForms["FormTopMost"];
                if (f!=null)
                {
                    topPos = new Win32.Point(f.Location.X-1, f.Location.Y - 9);
                }
                Win32.BLENDFUNCTION blend = new Win32.BLENDFUNCTION();
                blend.BlendOp = Win32.AC_SRC_OVER;
                blend.BlendFlags = 0;
                // SourceConstantAlpha scales the whole image on top of each pixel's own alpha, and
                // AC_SRC_ALPHA tells GDI to use that alpha. A value of 255 leaves the image
                // unchanged, and 220 fades it slightly.
                blend.SourceConstantAlpha = opacity;
                blend.AlphaFormat = Win32.AC_SRC_ALPHA;

                Win32.UpdateLayeredWindow(Handle, screenDC, ref topPos, ref size, memDC, ref pointSource, 0, ref blend, Win32.ULW_ALPHA);
            }
            finally
            {
                Win32.ReleaseDC(IntPtr.Zero, screenDC);
                if (hBitmap != IntPtr.Zero)
                {
                    // The old bitmap is selected back before hBitmap is deleted, because a GDI
                    // object still selected into a DC should not be deleted.
                    Win32.SelectObject(memDC, oldBitmap);
                    Win32.DeleteObject(hBitmap);
                }
                Win32.DeleteDC(memDC);

                // Because this is in finally, the FormTopMost is created even when
                // UpdateLayeredWindow throws, and Show(this) makes this window its owner.
                // BatteryPart passes null here, so a redraw never adds another FormTopMost.
                if (mainform!=null)
                {
                    FormTopMost frmTopMost = new FormTopMost(mainform);
                    frmTopMost.ShowInTaskbar = false;
                    frmTopMost.Show(this);
                }
            }
        }
        #endregion
    }
}
