/*
 * Shows short toast messages in one shared borderless, topmost form. GetInstance hands out that
 * form, building a new one when none exists or it was disposed. ShowMsg turns a message type into
 * text through Text, centres the form on the first open form or the primary screen, shows it and
 * restarts a one-shot timer that hides it again; hiding rather than closing keeps the instance
 * reusable.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QualaRix.Default
{
    /// <summary>
    /// 提示框：在主窗口中央（或指定位置）显示一条提示，数毫秒后自动隐藏
    /// </summary>
    public class MsgForm : Form
    {
        private static MsgForm instance;
        private readonly Label label;
        private readonly Timer timer;

        private MsgForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.FromArgb(64, 64, 64);
            Size = new Size(220, 40);
            label = new Label { Dock = DockStyle.Fill, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleCenter };
            Controls.Add(label);
            timer = new Timer();
            // The tick stops the timer first so it fires once per message.
            timer.Tick += (s, e) => { timer.Stop(); Hide(); };
        }

        public static MsgForm GetInstance()
        {
            if (instance == null || instance.IsDisposed)
            {
                instance = new MsgForm();
            }
            return instance;
        }

        public static string Text(MsgType type)
        {
            switch (type)
            {
                case MsgType.CopySucc: return "复制成功";
                case MsgType.SubmitSucc: return "提交成功，感谢您的反馈";
                case MsgType.NoSDSard: return "手机没有SD卡";
                case MsgType.OffMemoryCapacity: return "手机内存空间不足";
                case MsgType.OffSDCapacity: return "SD卡空间不足";
                case MsgType.MoveFail: return "移动失败";
                case MsgType.UninstallFail: return "卸载失败";
                case MsgType.UpdateFail: return "升级失败";
                case MsgType.PPTVTip: return "视频请在手机上观看";
                case MsgType.LastVersion: return "当前已是最新版本";
                case MsgType.NoReDownload: return "该任务不能重新下载";
                case MsgType.CommitFail: return "提交失败";
                case MsgType.OperateSucc: return "操作成功";
                case MsgType.OperateFail: return "操作失败";
                case MsgType.SaveSucc: return "保存成功";
                // Any type not listed above gets this generic try-again text.
                default: return "请稍后再试";
            }
        }

        public void ShowMsg(MsgType type, int milliseconds)
        {
            // Centre example: a main form at Left 100 and Width 990 gives X 595, and subtracting
            // half the toast's 220 width places it at 485.
            Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            Point center = main == null ? new Point(Screen.PrimaryScreen.Bounds.Width / 2, Screen.PrimaryScreen.Bounds.Height / 2)
                : new Point(main.Left + main.Width / 2, main.Top + main.Height / 2);
            ShowMsg(type, center.X - Width / 2, center.Y - Height / 2, milliseconds);
        }

        public void ShowMsg(MsgType type, int x, int y, int milliseconds)
        {
            Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            // Called from another thread, the call is re-posted to the main form's thread and runs
            // this method again there.
            if (main != null && main.InvokeRequired)
            {
                main.BeginInvoke(new MethodInvoker(() => ShowMsg(type, x, y, milliseconds)));
                return;
            }
            label.Text = Text(type);
            Location = new Point(x, y);
            Show();
            BringToFront();
            timer.Stop();
            // The WinForms Timer rejects intervals below 1, so zero or negative durations are
            // raised to 1 ms.
            timer.Interval = Math.Max(1, milliseconds);
            timer.Start();
        }
    }
}
