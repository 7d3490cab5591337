/*
 * Renders a small pop-up menu from HTML/SettingBtn.htm and binds its four buttons to settings,
 * version upgrade, feedback and about actions. Each handler first closes the mask and the parent
 * pop-up via CloseParentForm, then opens a ShowDialog built from a DialogModel and reads
 * DialogResult straight after construction. Values entered in the dialogs come back through
 * DataCache entries and are passed to ISettingsService. The upgrade path shows the release notes
 * wrapped at 40 characters. It then downloads on a thread-pool thread, which marshals dialog
 * changes to MainForm with Invoke.
 */
using Expemerent.UI;
using Expemerent.UI.Behaviors;
using Expemerent.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QualaRix.IService;
using QualaRix.Service;
using QualaRix.Default;
using QualaRix.Model;
using QualaRix.Model.Server;
using System.Data;
using QualaRix.Model.Service;
using QualaRix.Model.Extension;
using QualaRix.Model.MasterControl;
using QualaRix.Common.Tools;
using System.Threading;

namespace QualaRix.Setting
{
    public class SettingBtn : SciterForm
    {
        /// <summary>
        /// Static, so CloseBtnForm runs one call at a time across all instances.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Cursor position recorded when CloseBtnForm last closed the dialog. CloseBtnForm acts
        /// only once the cursor has moved away from it.
        /// </summary>
        private int mouseX;
        private int mouseY;

        /// <summary>
        /// Cursor samples taken inside CloseBtnForm and compared with mouseX and mouseY.
        /// </summary>
        private int currentMouseX;
        private int currentMouseY;

        private ISettingsService iSettingsService;

        /// <summary>
        /// 绑定UI与Event
        /// </summary>
        private ButtonControl btnSetting;
        private ButtonControl btnVersion;
        private ButtonControl btnFeedback;
        private ButtonControl btnAbout;

        private System.ComponentModel.IContainer components = null;

        public SettingBtn()
        {
            
            InitializeComponent();
            iSettingsService = Factory.iSettingsService;
            Tag = "SettingBtn";
            BorderStyle = BorderStyle.None;
            // These paint styles let areas the page leaves unpainted show through.
            // SupportsTransparentBackColor must be enabled before BackColor is set to Transparent,
            // or WinForms rejects that colour.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = System.Drawing.Color.Transparent;
            #region 封装UI事件
            btnSetting = new ButtonControl { Selector = "#btnSetting" };
            btnSetting.Click += new EventHandler(btnSetting_Click);

            btnVersion = new ButtonControl { Selector = "#btnVersion" };
            btnVersion.Click += new EventHandler(btnVersion_Click);

            btnFeedback = new ButtonControl { Selector = "#btnFeedback" };
            btnFeedback.Click += new EventHandler(btnFeedback_Click);

            btnAbout = new ButtonControl { Selector = "#btnAbout" };
            btnAbout.Click += new EventHandler(btnAbout_Click);

            this.SciterControls.Add(btnSetting);
            this.SciterControls.Add(btnVersion);
            this.SciterControls.Add(btnFeedback);
            this.SciterControls.Add(btnAbout);
            #endregion

           
             LoadHtmlResource<MainForm>("HTML/SettingBtn.htm");
        }

        /// <summary>
        /// 关于我们
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnAbout_Click(object sender, EventArgs e)
        {
            // The About dialog is filled with the product version code. The ShowDialog reference
            // is not used after construction.
            CloseParentForm();
            DialogModel dialogModel = new DialogModel()
            {
                DialogTitle = "关于我们",
                DialogWidth = 440,
                DialogHeight = 240,
                AboutUs = AboutUsMasterForm.LiElement(VersionConfigHelper.GetProVersionCode()),
            };
            ShowDialog showDialog = new ShowDialog(dialogModel);
        }

        /// <summary>
        /// 用户反馈
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnFeedback_Click(object sender, EventArgs e)
        {
            CloseParentForm();
            ShowDialog showDialog = new ShowDialog(new DialogModel
            {
                DialogTitle = "用户反馈",
                DialogWidth = 400,
                DialogHeight = 390,
                ConfirmButton = "提交",
                Feedback = FeedBackMasterForm.MasterResult,
            });
            // DialogResult is read as soon as the constructor returns, so the user's choice is
            // already set by then. The entered text is then fetched from the UserFeedBack cache
            // entry.
            if (showDialog.DialogResult == DialogResult.OK)
            {
                FeedBackContent feedBackContent = DataCache<FeedBackContent>.GetCache(DataCacheKey.UserFeedBack);
                if (feedBackContent != null)
                {
                    //服务器状态
                    int result = iSettingsService.SuggestionFeedBack(feedBackContent.content, feedBackContent.contackway);
                    // Each message stays for 2000 ms. A result other than 1, -1 or -2 shows
                    // nothing.
                    if (result == 1)//提交成功
                    {
                        MsgForm.GetInstance().ShowMsg(MsgType.SubmitSucc, 2000);
                    }
                    if (result == -1)//提交失败
                    {
                        MsgForm.GetInstance().ShowMsg(MsgType.CommitFail, 2000);
                    }
                    if (result == -2)//网络请求异常
                    {
                        MsgForm.GetInstance().ShowMsg(MsgType.TryLater, 2000);
                    }
                    // The entry is removed whatever the result, so a later click does not resubmit
                    // this content unless the dialog stores new content.
                    DataCache<FeedBackContent>.RemoveCache(DataCacheKey.UserFeedBack);
                }
            }
        }

        /// <summary>
        /// 版本升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnVersion_Click(object sender, EventArgs e)
        {
            //关闭弹出框
            CloseParentForm();
            //检查专业版升级
            ProUpgradeNavi proUpgradeNavi = Factory.iProUpgradeService.CheckUpgradePro(false);
            // Only UpgradeNo and UpgradeYes give visible feedback. A timeout and any other value
            // end without a message.
            switch (proUpgradeNavi)
            {
                case ProUpgradeNavi.UpgradeNo:
                    //最新版本
                    MsgForm.GetInstance().ShowMsg(MsgType.LastVersion, 2000);
                    break;
                case ProUpgradeNavi.WebTimeOut:
                    //Server请求超时
                    break;
                case ProUpgradeNavi.UpgradeYes:
                    //有升级更新
                    ShowUpgradeSelectDialog();
                    break;
            }
        }

        /// <summary>
        /// 升级Dialog
        /// </summary>
        private void ShowUpgradeSelectDialog()
        {
            // The release-notes dialog uses the shorter height (b false). Confirming it opens the
            // download dialog through ShowUpgradeDialog.
            DialogModel dialog = GetUpgradeModel();
            dialog.ConfirmButton = "现在更新";
            dialog.CancelButton = "以后再说";
            
            ShowDialog showDialog = new ShowDialog(dialog);
            if (showDialog.DialogResult == DialogResult.OK)
            {
                ShowUpgradeDialog();
            }
        }

        /// <summary>
        /// Builds the upgrade dialog from the cached WebUpgradeInfo. b adds 10 px of height for the
        /// download variant.
        /// </summary>
        private DialogModel GetUpgradeModel(bool b=false)
        {
            DialogModel model = new DialogModel();
            WebUpgradeInfo info = DataCache<WebUpgradeInfo>.GetCache(DataCacheKey.UpgradeInfo);
            string upgradeDesc = string.Empty;
            if (info != null)
            {
                upgradeDesc = info.upgradeDesc;
            }
            if (!string.IsNullOrEmpty(upgradeDesc))
            {
                
                // Notes are split on CRLF and each line is trimmed. Notes without CRLF stay a
                // single line before wrapping.
                string[] strings = upgradeDesc.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                string[] result = strings.Select(x => x.Trim()).ToArray();
                model.ContentList = new List<string>();
                int count = 0;
                int courceCount = 40;
                foreach (string s in result)
                {
                    // Lines longer than 40 characters are cut into 40-character pieces. A
                    // 95-character line gives count 2 and pieces at 0-39, 40-79 and 80-94.
                    count = s.Length / courceCount;
                    if (s.Length > 40)
                    {
                        for (int i = 0; i < count + 1; i++)
                        {
                            if (i < count)
                            {
                                model.ContentList.Add(s.Substring(i * 40, courceCount));
                            }
                            else
                            {
                                // The last piece holds the remainder. A line whose length is an
                                // exact multiple of 40, such as 80, also adds one empty piece.
                                model.ContentList.Add(s.Substring(i * 40, s.Length - i * 40));
                            }
                        }
                    }
                    else
                    {
                        model.ContentList.Add(s);
                    }
                    
                }
                if (b)
                {
                    // Height grows 22 px per content line after the first. Five lines give 260 + 4
                    // * 22 = 348 here, and 338 in the else branch.
                    model.DialogHeight = 260 + (model.ContentList.Count-1) * 22;

                }
                else
                {
                    model.DialogHeight = 250 + (model.ContentList.Count - 1) * 22;
                }   
            }
            // Title, width and content heading are set even when there are no notes. In that case
            // ContentList stays null and DialogHeight keeps its default.
            model.DialogTitle = "发现新版本";
            model.DialogWidth = 440;
            model.ContentTitle = "更新说明：";
            return model;
        }

        private void ShowUpgradeDialog()
        {
            // The ProUpgradeOperate object is shared through DataCache and reused across upgrades.
            // Its flags are therefore reset here before the worker is queued.
            ProUpgradeOperate proUpgradeOperate = DataCache<ProUpgradeOperate>.GetCache(DataCacheKey.ProUpgradeOperate
                );
            if (proUpgradeOperate == null)
            {
                proUpgradeOperate = new ProUpgradeOperate();
                proUpgradeOperate.IsProUpgradeStop = false;
                proUpgradeOperate.IsProUpgradePlay = true;
                DataCache<ProUpgradeOperate>.AddCache(DataCacheKey.ProUpgradeOperate, proUpgradeOperate);
            }
            else
            {
                proUpgradeOperate.IsProUpgradeStop = false;
                proUpgradeOperate.IsProUpgradePlay = true;
            }
            //启动升级过程的线程池
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolProcProDown));
            // The download dialog is built after the worker is queued, so the download runs while
            // the dialog is open.
            DialogModel model = GetUpgradeModel(true);
            model.ProUpgradeInfo = ProUpgradeInfoMasterForm.MasterResult;
            ShowDialog showDialog = new ShowDialog(model);
            // Once the dialog returns, IsProUpgradeStop is set to true on the shared object.
            proUpgradeOperate.IsProUpgradeStop = true;
            proUpgradeOperate.IsProUpgradePlay = true;
        }

        private void ThreadPoolProcProDown(object o)
        {
            // Runs on a thread-pool thread, so every form change below goes through
            // MainForm.Invoke.
            ProUpgradeStartNavi proUpgradeStartNavi = Factory.iProUpgradeService.UpgradeStart();
            switch (proUpgradeStartNavi)
            {
                case ProUpgradeStartNavi.ExistFile:
                    //发现有已下载的升级包
                    //显示升级过程的等待框 - 线程处理
                    DialogClose();
                    MainForm main = Application.OpenForms["MainForm"] as MainForm;
                    // Invoke is synchronous, so StartUpgradeExe runs only after the wait dialog
                    // call has returned.
                    main.Invoke(new MethodInvoker(ShowWaitThirdSecondDialog));
                    Factory.iProUpgradeService.StartUpgradeExe();
                    break;
                case ProUpgradeStartNavi.ConnectServerFail:
                    DialogClose();
                    break;
                default:
                    break;
            }
        }


        public void DialogClose()
        {
            // Finds the open form named ShowDialog and closes it on MainForm's thread, because a
            // form must be closed on its UI thread. If either form is missing, nothing happens.
            ShowDialog showDialog = Application.OpenForms["ShowDialog"] as ShowDialog;
            if (showDialog != null)
            {
                MainForm main = Application.OpenForms["MainForm"] as MainForm;
                if (main != null)
                {
                    main.Invoke(new MethodInvoker(
                      delegate()
                      {
                          showDialog.Close();
                      }));
                }
            }
        }


        /// <summary>
        /// 弹出没有按钮的DIALOG框
        /// </summary>
        private void ShowWaitThirdSecondDialog()
        {
            // Called through Invoke from the download worker. The countdown seconds and their
            // caption are passed as text.
            new ShowDialog(new DialogModel()
            {
                DialogWidth = 442,
                DialogHeight = 192,
                DialogTitle = "发现新版本",
                WarningIcon = 1,//成功图标
                WarningResult = "恭喜你更新成功，立即去体验吧",
                WaitCloseSecond = "3",
                WaitCloseSecondDesc = "秒后自动关闭",
            });
        }

        /// <summary>
        /// 属性结合绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnSetting_Click(object sender, EventArgs e)
        {
            CloseParentForm();

            DialogModel dialog = new DialogModel();
            dialog.DialogTitle = "设置";
            dialog.DialogWidth = 440;
            dialog.DialogHeight = 502;
            dialog.ConfirmButton = "确定";
            dialog.CancelButton = "取消";
            SettingsInfo si = new SettingsInfo();
            // The loop body runs at most once: success clears b, and an exception returns.
            bool b = true;
            // Reads the settings; if that throws, the settings dialog is not shown.
            while (b)
            {
                try
                {
                    si = iSettingsService.ReadSettings();
                    si.IsFirstStart = false;//防止在设置页面窗口闪烁问题
                    
                    b = false;
                }
                catch
                {
                    return;
                }
            }
            //设置
            DataCache<SettingsInfo>.AddCache(DataCacheKey.SetingInfo, si);
            // The settings are cached under SetingInfo before the dialog is built. After OK they
            // are read back from that entry, so whatever object the dialog leaves there is what
            // gets saved.
            dialog.SettingFrom = DialogMasterForm.SettingFromResult(si);
            ShowDialog showDialog = new ShowDialog(dialog);
            // With as, a first open form that is not MainForm gives null, and the side-form step
            // is then skipped.
            MainForm main = Application.OpenForms[0] as MainForm;
            if (showDialog.DialogResult == DialogResult.OK)
            {

                si = DataCache<SettingsInfo>.GetCache(DataCacheKey.SetingInfo);
                if (si != null)
                {
                    bool result = iSettingsService.SaveSettings(si);

                    if (result)//保存设置到XML成功
                    {
                        // IsFirstStart was forced to false before the dialog, so this branch runs
                        // only if the dialog set it again. IsSideWindows then chooses between
                        // showing the side form and closing PerPixelAlphaForm.
                        if (si.IsFirstStart)
                        {
                            if (si.IsSideWindows)
                            {
                                if (main != null)
                                {
                                    main.ShowSideForm();
                                }
                            }
                            else
                            {
                                Form pixelAlphaForm = Application.OpenForms["PerPixelAlphaForm"];
                                if (pixelAlphaForm != null)
                                {
                                    pixelAlphaForm.Close();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 关闭按钮窗口
        /// </summary>
        /// <param name="state"></param>
        private void CloseBtnForm(object state)
        {
            // Has the WaitCallback signature and ignores its state. The lock keeps overlapping
            // calls from mixing their cursor samples.
            lock (Lock)
            {
                currentMouseX = Cursor.Position.X;
                currentMouseY = Cursor.Position.Y;
                // Acts only if the cursor has moved since the last close. After a 200 ms wait it
                // samples the cursor again before testing it against the dialog.
                if (mouseX != currentMouseX || mouseY != currentMouseY)
                {
                    Thread.Sleep(200);

                    currentMouseX = Cursor.Position.X;
                    currentMouseY = Cursor.Position.Y;

                    ShowDialog settingForm = DataCache<ShowDialog>.GetCache(DataCacheKey.DialogSeachForm);
                    if (settingForm != null)
                    {
                        // The bounds test is strict, so a cursor on the dialog's edge counts as
                        // outside. Inside, the dialog stays open and only the samples refresh.
                        // Outside, the mask and dialog close and the position is stored.
                        if (currentMouseX > settingForm.Location.X && currentMouseX < settingForm.Location.X + settingForm.Width && currentMouseY > settingForm.Location.Y && currentMouseY < settingForm.Location.Y + settingForm.Height)
                        {
                            currentMouseX = Cursor.Position.X;
                            currentMouseY = Cursor.Position.Y;
                        }
                        else
                        {
                            Form maskForm = Application.OpenForms["maskform"];
                            if (maskForm != null)
                            {
                                maskForm.Close();
                            }
                            settingForm.Close();
                            DataCache<ShowDialog>.RemoveCache(DataCacheKey.DialogSeachForm);
                            mouseX = currentMouseX;
                            mouseY = currentMouseY;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 支持异形窗，但背景色要设置DARKROGREEN
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Adding WS_EX_TRANSPARENT to the extended style makes Windows paint sibling
                // windows beneath first, so they show through the transparent background.
                cp.ExStyle |= 0x00000020; //WS_EX_TRANSPARENT 
                return cp;
            }
        }

        /// <summary>
        /// 显示蒙版窗口
        /// </summary>
        /// <returns></returns>
        private static Form ShowMaskform()
        {
            // Reuses the mask from DataCache when one is there. A newly created mask is not stored
            // in the cache here.
            Form maskForm = DataCache<Form>.GetCache(DataCacheKey.MaskForm);
            if (maskForm == null)
            {
                // Half-opaque grey cover the size of the main form, named as the lookups for
                // "maskform" spell it.
                maskForm = new MaskForm();
            }
            return maskForm;
        }

        /// <summary>
        /// 关闭菜单和搜索列表窗口
        /// </summary>
        private void CloseParentForm()
        {
            //关闭蒙版
            Form maskForm = Application.OpenForms["maskform"];
            // The mask is closed by its form name first. Then the form that hosts this control is
            // closed, which dismisses the menu pop-up.
            if (maskForm != null)
            {
                maskForm.Close();
            }
            //菜单搜索列表窗口关闭
            this.ParentForm.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 105x130 default size fits the four-button menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "SettingBtn";
            this.Size = new System.Drawing.Size(105, 130);
            this.ResumeLayout(false);
        }
    }
}
