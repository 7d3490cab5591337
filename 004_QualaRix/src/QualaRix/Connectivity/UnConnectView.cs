/*
 * Shows the phone's connection state in an HTML page and runs a connection attempt. The
 * constructor binds the status, info and button elements, then fills them from the cached result
 * or with the connecting text. ThreadProc marks a connection as running, and Connect then runs on
 * a background thread: it calls the connect service, stores the outcome in DataCache, pushes
 * progress to the connection dialog through SetStatus, redraws this page on the UI thread and
 * closes the dialog. The page and the dialog share state only through DataCache keys.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Expemerent.UI;
using Expemerent.UI.Controls;
using QualaRix.Default;
using QualaRix.Model;
using QualaRix.Model.MasterControl;
using QualaRix.Model.Service;
using QualaRix.Service;

namespace QualaRix.Connectivity
{
    /// <summary>
    /// 手机页：未连接时提示连接手机，连接中显示进度，连接后显示手机信息。
    /// ThreadProc 在后台连接手机，更新连接对话框的进度和连接状态缓存。
    /// </summary>
    public class UnConnectView : SciterForm
    {
        private readonly MainForm mainForm;
        private readonly BindableControl status;
        private readonly BindableControl phoneInfo;

        public UnConnectView(MainForm mainForm) : this(mainForm, false)
        {
        }

        /// <summary>
        /// With connecting true the page only shows the in-progress text; otherwise it shows what
        /// the last connection attempt left in the cache.
        /// </summary>
        public UnConnectView(MainForm mainForm, bool connecting)
        {
            this.mainForm = mainForm;
            status = new BindableControl() { Selector = "#status" };
            phoneInfo = new BindableControl() { Selector = "#phoneInfo" };
            var btnConnect = new ButtonControl() { Selector = "#btnConnect" };
            btnConnect.Click += (s, e) => mainForm.ShowConnectDialog();
            SciterControls.Add(status);
            SciterControls.Add(phoneInfo);
            SciterControls.Add(btnConnect);
            this.LoadHtmlResource<MainForm>("HTML/UnConnectView.htm");
            if (connecting)
            {
                status.Element.Text = "手机连接中...";
            }
            else
            {
                ShowPhone(DataCache<bool>.GetCache(DataCacheKey.AdbDevice));
            }
        }

        /// <summary>
        /// 开始连接手机（在后台线程中）
        /// </summary>
        public void ThreadProc()
        {
            DataCache<bool>.AddCache(DataCacheKey.AdbDeviceConnecting, true);
            // End 0 makes SetStatus store the status and return without waiting for the dialog, so
            // this call does not block the caller's thread.
            SetStatus(0, 0, "正在检测手机...");
            // A background thread does not keep the process alive if the program exits
            // mid-connection.
            new Thread(Connect) { IsBackground = true }.Start();
        }

        private void Connect()
        {
            SetStatus(0, 40, "正在连接手机...");
            bool connected = false;
            try
            {
                // A thrown exception is logged and counts as not connected, so the cache flags
                // below are still written.
                connected = Factory.iConnectService.ConnecttingPhone();
            }
            catch (Exception ex)
            {
                QualaRix.Common.Tools.LoggingHelper.Error("连接手机失败", ex);
            }
            DataCache<bool>.AddCache(DataCacheKey.AdbDevice, connected);
            DataCache<bool>.AddCache(DataCacheKey.IsLastPhoneConnect, connected);
            // The connecting flag is cleared only after the result flags are stored.
            DataCache<bool>.AddCache(DataCacheKey.AdbDeviceConnecting, false);
            SetStatus(40, 100, connected ? "连接成功" : "连接失败，请检查USB连接和手机设置后重试");
            // Connect runs off the UI thread, so ShowPhone goes through BeginInvoke, which needs a
            // live window handle.
            if (!IsDisposed && IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(() => ShowPhone(connected)));
            }
            var dialog = DataCache<DialogBase>.GetCache(DataCacheKey.DialogBase);
            if (dialog != null)
            {
                // Leaves the final message on screen for 0.5 s after success and 2 s after failure
                // before closing the dialog.
                Thread.Sleep(connected ? 500 : 2000);
                dialog.DialogClose();
            }
        }

        /// <summary>
        /// 写入连接状态缓存，并推进连接对话框的进度条（对话框在本方法之后才创建，故稍等它出现）
        /// </summary>
        private void SetStatus(int begin, int end, string text)
        {
            DataCache<QualaRix.Model.Connect.ConnectStatus>.AddCache(DataCacheKey.ProgressBarGif,
                new QualaRix.Model.Connect.ConnectStatus { BeginPercent = begin, EndPercent = end, ConnectStatusDes = text });
            if (end == 0)
            {
                return;
            }
            DialogBase dialog = null;
            // Polls at most 50 times, 100 ms apart, so a dialog that never appears costs about 5
            // s; the cached status is kept either way.
            for (int i = 0; i < 50 && dialog == null; i++)
            {
                dialog = DataCache<DialogBase>.GetCache(DataCacheKey.DialogBase);
                if (dialog == null)
                {
                    Thread.Sleep(100);
                }
            }
            if (dialog != null)
            {
                dialog.UpdateProgressBar(new DialogModel { ProgressBarGifBegin = begin, ProgressBarGifEnd = end, ProgressSpeed = 1 });
            }
        }

        private void ShowPhone(bool connected)
        {
            var about = DataCache<ServerResult<ServerAboutPhone>>.GetCache(DataCacheKey.PhoneInformation);
            var memory = DataCache<ServerResult<ServerPhoneMemory>>.GetCache(DataCacheKey.ServerPhoneMemory);
            // A true flag alone is not enough: without cached phone information the page shows the
            // not-connected text.
            if (connected && about != null && about.data != null)
            {
                status.Element.Text = "已连接：" + about.data.Brand + " " + about.data.Model;
                string battery = memory != null && memory.data != null
                    ? "<div>可用内存：" + memory.data.AvailableROM + " / " + memory.data.TotalROM + "　电量：" + memory.data.BatteryLevel + "</div>" : "";
                phoneInfo.Element.InnerHtml = PhoneMessageMasterForm.LiElement(about.data) + battery;
            }
            else
            {
                status.Element.Text = "手机未连接，请用USB数据线连接手机并打开USB调试";
                phoneInfo.Element.InnerHtml = "";
            }
        }
    }
}
