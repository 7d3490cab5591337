using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace QualaRix
{
    /// <summary>
    /// 处理窗口调用方法
    /// </summary>
    public class FormTool
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        /// <summary>
        /// Shows the form, restores it if minimized (9 is SW_RESTORE), then brings it to the
        /// foreground.
        /// </summary>
        public static void ShowForm(Form form)
        {
            form.Show();
            // Off Windows there is no user32: WinForms restores and activates the form itself.
            if (!SuspensionFrame.Win32.OnWindows)
            {
                form.WindowState = FormWindowState.Normal;
                form.Activate();
                return;
            }
            ShowWindowAsync(form.Handle, 9);
            SetForegroundWindow(form.Handle);
        }
    }

}
