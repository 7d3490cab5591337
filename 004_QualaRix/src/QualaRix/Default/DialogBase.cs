/*
 * Hosts a Sciter-rendered dialog whose size, title, body HTML and buttons all come from the
 * DialogModel passed to the constructor. OnLoad binds controls to element selectors, wires
 * handlers and loads HTML/ShowDialog.htm. When the document completes, the body is assembled from
 * whichever model strings are non-empty, and this may start an animated progress bar, an upgrade
 * download monitor or a close countdown. A single behavior handler on #firstContent dispatches by
 * source element id: it updates the settings, feedback and connect-feedback objects, writes them
 * back to the shared DataCache, and switches the confirm button between enabled and disabled. Pool
 * threads reach the page only through Invoke, and the dialog is closed by setting the parent
 * form's DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Expemerent.UI;
using QualaRix.Model;
using Expemerent.UI.Behaviors;
using Expemerent.UI.Controls;
using QualaRix.Model.Connect;
using QualaRix.Model.Server;
using QualaRix.Common.Tools;
using QualaRix.Model.Service;
using QualaRix.Model.Extension;

namespace QualaRix.Default
{
    public class DialogBase : SciterForm
    {
        //是否加载第一次 解决bug新增的
        private bool isfirst = true;
        //定义委托进行回传显示
        private delegate void AppendStringCallback(string result);
        /// <summary>
        /// Bound to #dialogContent. Its first child receives the body HTML built by ContentInfo,
        /// and it is also searched for the #waitSecond and #downloadPercent elements.
        /// </summary>
        private TextBoxControl dialogContent;
        /// <summary>
        /// Receives the progress bar markup through AppendString.
        /// </summary>
        private TextBoxControl progressBar;
        /// <summary>
        /// Container for the button row. It is made visible only when the model names a confirm or
        /// a cancel button.
        /// </summary>
        private BindableControl btnContent;
        /// <summary>
        /// Behavior events from elements inside this container drive all of the dispatch in
        /// firstContent_BehaviorEvent.
        /// </summary>
        private BindableControl firstContent;
        /// <summary>
        /// The validation code switches this button between class now-btn (enabled) and class
        /// after-btn (disabled).
        /// </summary>
        private ButtonControl btnConfirm;
        private ButtonControl btnCancel;
        /// <summary>
        /// Set by the constructor. UpdateProgressBar and ProgressBarInfo change
        /// ProgressBarGifBegin, ProgressBarGifEnd and ProgressSpeed on this object in place.
        /// </summary>
        private DialogModel _model;
        /// <summary>
        /// Set to true when the HTML document completes. UpdateProgressBar blocks until this
        /// happens.
        /// </summary>
        private bool isLoading;
        private IContainer components;
        /// <summary>
        /// A WinForms box placed over the Sciter page to take feedback text. OnLoad hides it, and
        /// ContentInfo shows it only when the model has Feedback content.
        /// </summary>
        private TextBox textBox1;
        private AppendStringCallback appendStringCallback;
        /// <summary>
        /// Read from the cache under SettingInfo and written back after each handled behavior
        /// event, so other readers of that key see the changes.
        /// </summary>
        private SettingsInfo settingInfo;
        /// <summary>
        /// Accumulates the contact way and the feedback text. It is cached under FeedbackInfo
        /// whenever either value changes.
        /// </summary>
        private FeedBackContent feedBack;

        /// <summary>
        /// Holds the result of the last contact-way check. textBox1_TextChanged will not enable
        /// confirm while this is false, even if the feedback text is valid.
        /// </summary>
        private bool canFeedback = true;
        /// <summary>
        /// Holds the brand and model entered in the connect-feedback form. Confirm is enabled only
        /// when both are non-empty.
        /// </summary>
        private ConnectFeedback connectFeedback;
        /// <summary>
        /// dialogClose_Mouse uses this to act on alternate primary-button presses only.
        /// </summary>
        private bool isFirst = true;//是否第一次
        /// <summary>
        /// The window size comes from the model. The 240-character limit matches the total shown by
        /// the counter in textBox1_TextChanged.
        /// </summary>
        public DialogBase(DialogModel model)
        {
            // This must run before MaxLength is set, because textBox1 is created inside it.
            InitializeComponent();            
            _model = model;
            Width = model.DialogWidth;
            Height = model.DialogHeight;
            //意见反馈240字
            textBox1.MaxLength = 240;
        }
        /// <summary>
        /// Creates a binding for each page element the dialog touches, wires their handlers and
        /// then loads the page. The content itself is filled in later, by
        /// DialogBase_DocumentComplete.
        /// </summary>
        protected override void OnLoad(EventArgs evt)
        {
            base.OnLoad(evt);          
            InputControl inputControl = new InputControl
            {
                Selector = "#dialogBox"
            };
            // The outer box is 14 px smaller than the form in each dimension. For example, a
            // 400×300 dialog gets width:386;height:286.
            inputControl.Attributes["style"] = string.Format("width:{0};height:{1};", Width - 14, Height - 14);
            TextBoxControl dialogTitle = new TextBoxControl
            {
                Selector = "#dialogTitle"
            };
            dialogTitle.Text = _model.DialogTitle;
            // The title is 58 px narrower than the form, e.g. 342 for a 400-wide dialog.
            dialogTitle.Attributes["style"] = string.Format("width:{0};", Width - 58);
            TextBoxControl dialogClose = new TextBoxControl
            {
                Selector = "#dialogClose"
            };
            dialogClose.Mouse += new EventHandler<Expemerent.UI.Behaviors.MouseEventArgs>(dialogClose_Mouse);
            dialogContent = new TextBoxControl
            {
                Selector = "#dialogContent"
            };
            // The body height is the form height minus 137. For example, a 300 px tall dialog
            // gives height:163.
            dialogContent.Attributes["style"] = string.Format("height:{0};", Height - 137);
            firstContent = new BindableControl
            {
                Selector = "#firstContent"
            };
            firstContent.BehaviorEvent += new EventHandler<BehaviorEventArgs>(firstContent_BehaviorEvent);
            progressBar = new TextBoxControl
            {
                Selector = "#progressbar"
            };
            btnContent = new BindableControl
            {
                Selector = "#btnContent"
            };
            btnConfirm = new ButtonControl
            {
                Selector = "#btnConfirm"
            };
            btnConfirm.Click += new EventHandler(btnConfirm_Click);
            btnCancel = new ButtonControl
            {
                Selector = "#btnCancel"
            };
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // All bindings and handlers are registered before LoadHtmlResource is called, so they
            // are already in place when DocumentComplete runs and looks up elements.
            SciterControls.Add(inputControl);
            SciterControls.Add(dialogTitle);
            SciterControls.Add(dialogClose);
            SciterControls.Add(dialogContent);
            SciterControls.Add(progressBar);
            SciterControls.Add(btnConfirm);
            SciterControls.Add(btnCancel);
            SciterControls.Add(btnContent);
            SciterControls.Add(firstContent);
            // The box starts hidden. ContentInfo makes it visible only for feedback dialogs.
            this.textBox1.Visible = false;
            // Subscribed before the page is loaded so that the completion event cannot be missed.
            DocumentComplete += new EventHandler<DocumentCompleteEventArgs>(DialogBase_DocumentComplete);
            // Loads HTML/ShowDialog.htm, keyed on the ShowDialog type.
            LoadHtmlResource<ShowDialog>("HTML/ShowDialog.htm");
            appendStringCallback = new AppendStringCallback(AppendString);

            // These null checks keep any instance already assigned. settingInfo comes from the
            // shared cache and may itself be null; in that case the whole settings section of the
            // behavior handler is skipped.
            if (settingInfo == null)
            {
                settingInfo = DataCache<SettingsInfo>.GetCache(DataCacheKey.SettingInfo);
            }

            if (feedBack == null)
            {
                feedBack = new FeedBackContent();
            }

            if (connectFeedback == null)
            {
                connectFeedback = new ConnectFeedback();
            }
        }

        /// <summary>
        /// Every call flips isfirst, so the body runs for the first event and then every second
        /// event after it; the events in between only reset the flag. An event with a null Source
        /// still uses up its turn. The id checks below are independent ifs, so one event runs every
        /// block whose id or text matches, and the settings are re-cached on every handled event.
        /// </summary>
        void firstContent_BehaviorEvent(object sender, BehaviorEventArgs e)
        {
            if (isfirst)
            {
                if (e.Source != null)
                {
                    #region 设置弹窗
                    if (settingInfo != null)
                    {
                        // IsRomRadio and IsSdRadio set IsRom to true and false respectively.
                        if (e.Source.Attributes["id"] == "IsRomRadio")
                        {
                            settingInfo.IsRom = true;
                        }
                        else if (e.Source.Attributes["id"] == "IsSdRadio")
                        {
                            settingInfo.IsRom = false;
                        }

                        if (e.Source.Attributes["id"] == "clickMinRadio")
                        {
                            settingInfo.IsCloseApp = true;
                        }
                        else if (e.Source.Attributes["id"] == "clickCloseRadio")
                        {
                            settingInfo.IsCloseApp = false;
                        }

                        // Both side-window choices set IsFirstStart to true. Only IsSideWindows
                        // differs between them.
                        if (e.Source.Attributes["id"] == "startformRadio")
                        {
                            settingInfo.IsSideWindows = true;
                            settingInfo.IsFirstStart = true; //开启侧边窗口时默认开启开关
                        }
                        if (e.Source.Attributes["id"] == "noformRadio")
                        {
                            settingInfo.IsSideWindows = false;
                            settingInfo.IsFirstStart = true;
                        }

                        // startSelfRadio and apkRadio toggle their flags instead of setting them,
                        // so each handled event inverts the stored value.
                        if (e.Source.Attributes["id"] == "startSelfRadio")
                        {
                            settingInfo.IsStartSelf = settingInfo.IsStartSelf ? false : true;
                        }

                        if (e.Source.Attributes["id"] == "apkRadio")
                        {
                            settingInfo.IsRelativeApk = settingInfo.IsRelativeApk ? false : true;
                        }

                        //手机文件存储位置
                        if (e.Source.Text == "修改默认储存路径")
                        {
                            // The folder picker opens only when the source element's text matches
                            // the change-path label, not its id. If the picker is cancelled,
                            // nothing changes apart from the re-cache below.
                            FolderBrowserDialog dialog = new FolderBrowserDialog();
                            dialog.Description = "选择保存位置";            //选择文件夹的描述  
                            dialog.ShowNewFolderButton = true;              //是否显示新建文件夹按钮  
                            DialogResult dr = dialog.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                // Writability is tested by creating a probe file in the chosen
                                // folder and writing a short string to it. Any exception marks the
                                // folder as not writable, and the finally block deletes the probe
                                // in both cases.
                                bool canWrite = true;
                                //检测是否可写入
                                try
                                {
                                    FileStream fs = new FileStream(Path.Combine(dialog.SelectedPath, "Zalronia.txt"), FileMode.Create, FileAccess.ReadWrite);
                                    string content = "downloadPath";
                                    byte[] data = System.Text.Encoding.UTF8.GetBytes(content);
                                    fs.Write(data, 0, data.Length);
                                    fs.Close();
                                    canWrite = true;

                                }
                                catch (Exception)
                                {
                                    canWrite = false;
                                }
                                finally
                                {
                                    File.Delete(Path.Combine(dialog.SelectedPath, "Zalronia.txt"));
                                }

                                string filepath = dialog.SelectedPath;

                                // If the folder is not writable, an zalronia_app subfolder is
                                // tried instead. FileSavePath changes only if creating that
                                // folder, or a test folder inside it, succeeds. Otherwise the
                                // previous path stays.
                                if (!canWrite)
                                {
                                    //判断该路径是否存在，如果不存在，则新建
                                    string path = (filepath + @"\zalronia_app").Replace(@"\\", @"\");
                                    // Worked example: picking an unwritable C:\Data gives
                                    // C:\Data\zalronia_app. The Replace call collapses the doubled
                                    // backslash that appears when SelectedPath already ends in
                                    // one, as it does for a drive root such as D:\.
                                    if (!Directory.Exists(path))
                                    {
                                        try
                                        {
                                            Directory.CreateDirectory(path);
                                            settingInfo.FileSavePath = path;
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    else
                                    {
                                        //文件夹存在时判断是否可写
                                        
                                        string exmapePath = (path + @"\example").Replace(@"\\", @"\");
                                        // An existing folder is tested by creating and removing an
                                        // example subfolder. FileSavePath is assigned before the
                                        // delete, so the new path is kept even if the delete
                                        // throws.
                                        try
                                        {
                                            Directory.CreateDirectory(exmapePath);
                                            settingInfo.FileSavePath = path;
                                            Directory.Delete(exmapePath);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                // A writable choice always overrides whatever path was there
                                // before.
                                if (canWrite)
                                {
                                    settingInfo.FileSavePath = filepath;
                                }

                                // SetingSavePath builds the description HTML for the current path.
                                // That HTML replaces the last child of firstContent's first
                                // element, so this step requires that element to have at least one
                                // child.
                                string secondDesc = DialogMasterForm.SetingSavePath(settingInfo.FileSavePath);
                                int count = firstContent.Element.Children[0].Children.Count;
                                firstContent.Element.Children[0].Children[count - 1].InnerHtml = secondDesc;
                            }

                        }

                        // The settings are written back on every handled event, even when no
                        // settings id matched.
                        DataCache<SettingsInfo>.AddCache(DataCacheKey.SettingInfo, settingInfo);
                    }
                    #endregion

                    #region  反馈信息
                    // The contact field is checked in this order: a Chinese last character, a
                    // length of 5 or less, a mail address or number, and otherwise a format error.
                    // An empty field is accepted. The feedback object is cached after every edit,
                    // whatever the outcome.
                    if (e.Source.Attributes["id"] == "contackway")
                    {
                        feedBack.contackway = e.Source.Text;
                        if (!string.IsNullOrEmpty(e.Source.Text))
                        {
                            //无非是否含有中文
                            if (InterceptString.IsChineseLetter(e.Source.Text, e.Source.Text.Length - 1))
                            {
                                // IsChineseLetter is given the index of the last character, so the
                                // check fires as characters are typed. When it fires, the field is
                                // cut to its first character and maxlength becomes that length.
                                // For example, typing "ab" followed by a Chinese character leaves
                                // "a" with maxlength "1".
                                Invoke((MethodInvoker)delegate()
                                {
                                    e.Source.Text = e.Source.Text.Substring(0, 1);
                                    e.Element.Children[2].Children[1].Attributes["maxlength"] = e.Source.Text.Length.ToString();
                                    // Child 3 of the event element is the message row. Clearing
                                    // visibility:hidden from its style and setting the HTML of its
                                    // second child shows the message.
                                    e.Element.Children[3].Attributes["style"] = "margin-left:110px; color: #666; font-size: 12px; text-align: left;";
                                    e.Element.Children[3].Children[1].InnerHtml = "联系方式不可有中文!";
                                    btnConfirm.Attributes["class"] = "after-btn ib behavior";
                                    btnConfirm.IsEnabled = false;
                                });
                                canFeedback = false;
                            }
                            else if (e.Source.Text.Length <= 5)
                            {
                                //输入的联系方式不超过五位时
                                Invoke((MethodInvoker)delegate()
                                {
                                    // Lengths from 1 to 5 end up here, so a contact must have at
                                    // least 6 characters. For example, "12345" is rejected, while
                                    // "123456" goes on to the format check.
                                    e.Element.Children[3].Attributes["style"] = "margin-left:110px; color: #666; font-size: 12px; text-align: left;";
                                    e.Element.Children[3].Children[1].InnerHtml = "长度不能小于5位!";
                                    btnConfirm.Attributes["class"] = "after-btn ib behavior";
                                    btnConfirm.IsEnabled = false;
                                });
                                canFeedback = false;
                            }
                            else if (RegexMatch.MatchYouXiang(e.Source.Text) || RegexMatch.MatchNumber(e.Source.Text))
                            {
                                // A valid mail address or number restores maxlength 30 and hides
                                // the message. Confirm is re-enabled only if the feedback box
                                // holds real text rather than its placeholder.
                                Invoke((MethodInvoker)delegate()
                                {
                                    e.Element.Children[2].Children[1].Attributes["maxlength"] = "30";
                                    e.Element.Children[3].Attributes["style"] = "margin-left:110px; color: #666; font-size: 12px; text-align: left; visibility:hidden";
                                    //如果第一输入没用问题的话，就看第二个和意见反馈输入是否有问题
                                    if (!string.IsNullOrEmpty(textBox1.Text) && textBox1.Text != "用的不爽或有意见，欢迎来神吐槽!")
                                    {
                                        btnConfirm.Attributes["class"] = "now-btn ib behavior";
                                        btnConfirm.IsEnabled = true;
                                    }
                                });
                                canFeedback = true;
                            }
                            else
                            {
                                Invoke((MethodInvoker)delegate()
                                {
                                    e.Element.Children[3].Attributes["style"] = "margin-left:110px; color: #666; font-size: 12px; text-align: left;";
                                    e.Element.Children[3].Children[1].InnerHtml = "格式不正确!";
                                    btnConfirm.Attributes["class"] = "after-btn ib behavior";
                                    btnConfirm.IsEnabled = false;
                                });
                                canFeedback = false;
                            }

                        }
                        else
                        {
                            // An empty contact is treated like a valid one: the message is hidden,
                            // maxlength goes back to 30 and canFeedback becomes true.
                            Invoke((MethodInvoker)delegate()
                            {
                                e.Element.Children[2].Children[1].Attributes["maxlength"] = "30";
                                e.Element.Children[3].Attributes["style"] = "margin-left:110px; color: #666; font-size: 12px; text-align: left; visibility:hidden";
                                //如果第一输入没用问题的话，就看第二个和意见反馈输入是否有问题
                                if (!string.IsNullOrEmpty(textBox1.Text) && textBox1.Text != "用的不爽或有意见，欢迎来神吐槽!")
                                {
                                    btnConfirm.Attributes["class"] = "now-btn ib behavior";
                                    btnConfirm.IsEnabled = true;
                                }
                            });
                            canFeedback = true;
                        }
                        DataCache<FeedBackContent>.AddCache(DataCacheKey.FeedbackInfo, feedBack);
                    }


                    #endregion


                    //暂停下载
                    if (e.Source.Attributes["id"] == "proUpgradePlay")
                    {
                        // The first press creates the shared ProUpgradeOperate with
                        // IsProUpgradePlay set to true. Later presses flip that flag, and the
                        // element class switches between pause and play to match.
                        var buttonStatus = DataCache<ProUpgradeOperate>.GetCache(DataCacheKey.ProUpgradeOperate);
                        if (buttonStatus == null)
                        {
                            e.Source.Attributes["class"] = "pause ib vm on";
                            buttonStatus = new ProUpgradeOperate();
                            buttonStatus.IsProUpgradePlay = true;
                            DataCache<ProUpgradeOperate>.AddCache(DataCacheKey.ProUpgradeOperate, buttonStatus);
                        }
                        else if (buttonStatus.IsProUpgradePlay)
                        {
                            e.Source.Attributes["class"] = "play ib vm on";
                            buttonStatus.IsProUpgradePlay = false;
                        }
                        else
                        {
                            e.Source.Attributes["class"] = "pause ib vm on";
                            buttonStatus.IsProUpgradePlay = true;
                        }
                    }




                    //取消下载
                    if (e.Source.Attributes["id"] == "proUpgradeStop")
                    {
                        // Sets IsProUpgradeStop on the shared object, creating the object first if
                        // none is cached, and then closes the dialog.
                        var buttonStatus = DataCache<ProUpgradeOperate>.GetCache(DataCacheKey.ProUpgradeOperate);
                        if (buttonStatus == null)
                        {
                            buttonStatus = new ProUpgradeOperate();
                            buttonStatus.IsProUpgradePlay = false;
                            buttonStatus.IsProUpgradeStop = false;
                            DataCache<ProUpgradeOperate>.AddCache(DataCacheKey.ProUpgradeOperate, buttonStatus);
                        }
                        buttonStatus.IsProUpgradeStop = true;
                        DialogClose();
                    }

                    #region 连接反馈

                    if (e.Source.Attributes["id"] == "feedbackModel")
                    {
                        connectFeedback.brand = e.Source.Text;
                        if (!string.IsNullOrEmpty(e.Source.Text))
                        {
                            // The byte count uses Encoding.Default, so the limit depends on the
                            // system code page. With a double-byte code page, 12 Chinese
                            // characters count as 24 bytes; the loop starts at a 9-character
                            // prefix and stops at the first prefix of 20 bytes or more, which cuts
                            // the text to 10 characters.
                            int len = System.Text.Encoding.Default.GetByteCount(e.Source.Text);
                            if (len > 20)  // 20个字节是10个字符
                            {
                                for (int i = 9; i <= e.Source.Text.Length; i++)
                                {
                                    string LimitString = e.Source.Text.Substring(0, i);
                                    if (System.Text.Encoding.Default.GetByteCount(LimitString) >= 20)
                                    {
                                        e.Source.Text = LimitString;
                                        break;
                                    }
                                }
                            }
                        }

                        // After caching, the object is read back, and confirm is enabled only when
                        // both brand and model are non-empty.
                        DataCache<ConnectFeedback>.AddCache(DataCacheKey.ConnectFeedback, connectFeedback);//下次点开获取值
                        var cConnectFeedback = DataCache<ConnectFeedback>.GetCache(DataCacheKey.ConnectFeedback);

                        if (string.IsNullOrEmpty(cConnectFeedback.brand) || string.IsNullOrEmpty(cConnectFeedback.model))
                        {
                            btnConfirm.Attributes["class"] = "after-btn ib behavior";
                            btnConfirm.IsEnabled = false;
                        }
                        else
                        {
                            btnConfirm.Attributes["class"] = "now-btn ib behavior";
                            btnConfirm.IsEnabled = true;
                        }
                    }

                    if (e.Source.Attributes["id"] == "feedbackType")
                    {
                        connectFeedback.model = e.Source.Text;
                        if (!string.IsNullOrEmpty(e.Source.Text))
                        {
                            // Uses the same byte-based cut to 20 bytes as the brand field, this
                            // time for the model field.
                            int len = System.Text.Encoding.Default.GetByteCount(e.Source.Text);
                            if (len > 20)  // 20个字节是10个字符
                            {
                                for (int i = 9; i <= e.Source.Text.Length; i++)
                                {
                                    string LimitString = e.Source.Text.Substring(0, i);
                                    if (System.Text.Encoding.Default.GetByteCount(LimitString) >= 20)
                                    {
                                        e.Source.Text = LimitString;
                                        break;
                                    }
                                }
                            }
                        }

                        DataCache<ConnectFeedback>.AddCache(DataCacheKey.ConnectFeedback, connectFeedback);//下次点开获取值
                        var cConnectFeedback = DataCache<ConnectFeedback>.GetCache(DataCacheKey.ConnectFeedback);
                        if (string.IsNullOrEmpty(cConnectFeedback.brand) || string.IsNullOrEmpty(cConnectFeedback.model))
                        {
                            btnConfirm.Attributes["class"] = "after-btn ib behavior";
                            btnConfirm.IsEnabled = false;
                        }
                        else
                        {
                            btnConfirm.Attributes["class"] = "now-btn ib behavior";
                            btnConfirm.IsEnabled = true;
                        }
                    }
                    #endregion
                }
                // This point is reached for every event on a handled turn, including events with
                // no Source, so the next event is always skipped.
                isfirst = false;
            }
            else
            {
                isfirst = true;
            }
            

        }

        /// <summary>
        /// Setting the parent form's DialogResult is the only action taken here. No cache entry is
        /// removed, unlike in DialogClose.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            base.ParentForm.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Reports OK through the parent form, in the same way that cancel reports Cancel.
        /// </summary>
        private void btnConfirm_Click(object sender, EventArgs e)
        {
            base.ParentForm.DialogResult = DialogResult.OK;            
        }

        /// <summary>
        /// isLoading is set first, which releases any UpdateProgressBar caller waiting on it.
        /// ProgressBarInfo runs synchronously and sleeps between frames, so ContentInfo and the two
        /// monitors start only after the animation has finished.
        /// </summary>
        private void DialogBase_DocumentComplete(object sender, DocumentCompleteEventArgs e)
        {
            isLoading = true;
            if (_model.ProgressSpeed > 0)
            {
                //进度条信息
                ProgressBarInfo();
            }
            //内容
            ContentInfo();
            //版本升级
            UpdateProUpgradeInfo();
            // The body HTML written by ContentInfo must already be in place, because UpdateWait
            // and UpdateProUpgradeInfo search it for their elements.
            UpdateWait();
        }

        /// <summary>
        /// Starts the countdown on a pool thread only if the body HTML contains a #waitSecond
        /// element.
        /// </summary>
        private void UpdateWait()
        {
            var waitSecondProcess = dialogContent.Element.Children[0].Find("#waitSecond");
            if (waitSecondProcess != null)
            {
                ThreadPool.QueueUserWorkItem(ThreadProcWaitSecond);
            }
        }

        /// <summary>
        /// 倒计时自动关闭
        /// </summary>
        private void ThreadProcWaitSecond(object o)
        {

            try
            {
                // The counter starts one above WaitCloseSecond and is decremented inside Invoke.
                // With "3", the text shows 3, 2, 1 and 0 at one-second steps, and then the dialog
                // closes. A non-numeric value throws in int.Parse and is swallowed, so no
                // countdown runs and nothing closes.
                int i = int.Parse(this._model.WaitCloseSecond) + 1;
                while (i >= 1)
                {
                    Invoke((MethodInvoker)delegate()
                    {
                        i--;
                        dialogContent.Element.Children[0].Find("#waitSecond").InnerHtml = string.Format("{0}秒后自动关闭", i);
                        dialogContent.Element.Children[0].Find("#waitSecond").OuterHtml = dialogContent.Element.Children[0].Find("#waitSecond").OuterHtml;
                    });
                    Thread.Sleep(1000);
                }
                DialogClose();
            }
            catch { }
        }

        /// <summary>
        /// 升级中的信息
        /// </summary>
        public void UpdateProUpgradeInfo()
        {
            // Public so that the download monitor can be started from outside. It does nothing
            // unless the body contains a #downloadPercent element.
            var downloadPercent = dialogContent.Element.Children[0].Find("#downloadPercent");
            if (downloadPercent != null)
            {
                ThreadPool.QueueUserWorkItem(ThreadProcDownloadPercent);
            }
        }

        /// <summary>
        /// 升级中的信息
        /// </summary>
        private void ThreadProcDownloadPercent(object state)
        {
            // If no upgrade info is cached, version 1.0.0 is shown.
            var upgradeInfo = DataCache<WebUpgradeInfo>.GetCache(DataCacheKey.UpgradeInfo);
            if (upgradeInfo == null)
            {
                upgradeInfo = new WebUpgradeInfo();
                upgradeInfo.newVersion = "1.0.0";
            }
            var info = DataCache<ProUpgradeProcess>.GetCache(DataCacheKey.ProUpgradeProcessInfo);
            // This pool thread spins with a 1 ms sleep until progress data is cached. It
            // leaves the loop early only if the dialog is disposed.
            while (info == null && !IsDisposed)
            {
                info = DataCache<ProUpgradeProcess>.GetCache(DataCacheKey.ProUpgradeProcessInfo);
                Thread.Sleep(1);
            }
            // If the waiting loop ended because the dialog was disposed, info is still null, and
            // the first loop check throws. The outer catch then calls Dispose.
            try
            {

                // The loop refreshes until the percent reaches 100, the dialog is disposed, the
                // display fails or an exception occurs.
                while (info.DownloadPercent <= 100 && !IsDisposed)
                {
                    // Both cached objects are re-read on each pass. A null progress value gets one
                    // more read after a 1 ms pause.
                    info = DataCache<ProUpgradeProcess>.GetCache(DataCacheKey.ProUpgradeProcessInfo);
                    upgradeInfo = DataCache<WebUpgradeInfo>.GetCache(DataCacheKey.UpgradeInfo);
                    if (info == null)
                    {
                        info = DataCache<ProUpgradeProcess>.GetCache(DataCacheKey.ProUpgradeProcessInfo);
                        Thread.Sleep(1);
                    }

                    // These locals are captured by the delegate, so each pass shows the values
                    // read in that pass.
                    var info2 = info;
                    var upgradeInfo2 = upgradeInfo;
                    try
                    {

                        Invoke((MethodInvoker)delegate()
                        {
                            // The bar width is the percent as a CSS percentage; for example, 42
                            // gives width: 42%. Sizes are shown as stored with an M suffix, and
                            // the speed with a KB/S suffix.
                            dialogContent.Element.Children[0].Find("#downloadPercent").Attributes["style"] = string.Format("width: {0}%;height:9px; background:#8ad1a7;", info2.DownloadPercent);
                            dialogContent.Element.Children[0].Find("#downloadSize").InnerHtml = string.Format("{0}M/{1}M", info2.DownloadSize, info2.DownloadTotalSize);
                            dialogContent.Element.Children[0].Find("#downloadSpeed").InnerHtml = string.Format("{0}KB/S", info2.DownloadSpeed);
                            dialogContent.Element.Children[0].Find("#downloadPercentNum").InnerHtml = string.Format("{0}%", info2.DownloadPercent);
                            dialogContent.Element.Children[0].Find("#proVersion").InnerHtml = string.Format("示例手机助手V{0}", upgradeInfo2.newVersion);
                            dialogContent.Element.Children[0].Find("#downloadPercent").OuterHtml = dialogContent.Element.Children[0].Find("#downloadPercent").OuterHtml;
                        });
                    }
                    catch { break; }
                    // The 100% frame is drawn once before the loop exits.
                    if (info2 != null && info2.DownloadPercent >= 100)
                    {
                        break;
                    }
                    // The display refreshes roughly ten times a second.
                    Thread.Sleep(100);
                }
            }
            catch
            {
                // Any exception outside the per-frame Invoke disposes the dialog.
                Dispose();
            }
        }

        /// <summary>
        /// Polls once a second until the document has completed. It then raises Begin and End only
        /// when the new values are larger, so the bar never moves backward, and redraws. A null
        /// model just returns after the wait.
        /// </summary>
        public void UpdateProgressBar(DialogModel model)
        {
            while (!isLoading)
            {
                Thread.Sleep(1000);
            }
            if (model != null)
            {
                if (model.ProgressBarGifBegin > _model.ProgressBarGifBegin)
                {
                    _model.ProgressBarGifBegin = model.ProgressBarGifBegin;
                }
                if (model.ProgressBarGifEnd > _model.ProgressBarGifEnd)
                {
                    _model.ProgressBarGifEnd = model.ProgressBarGifEnd;
                }
                ProgressBarInfo();
            }
        }

        /// <summary>
        /// When Begin is below End, one frame is drawn per percent from Begin to End inclusive,
        /// with ProgressSpeed ms between frames. Otherwise a single frame is drawn at End. Begin is
        /// advanced in the model and finishes at End+1, so a later call with the same End draws a
        /// single frame.
        /// </summary>
        private void ProgressBarInfo()
        {
            if (_model.ProgressBarGifBegin < _model.ProgressBarGifEnd)
            {
                while (_model.ProgressBarGifBegin <= _model.ProgressBarGifEnd)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(string.Format("<div  style=\"margin-left:438px;\">{0}%</div>", _model.ProgressBarGifBegin));
                    sb.Append("<div style=\"margin-left:10px;\">");
                    sb.Append("<img src=\"images/progress_bar_bg.png\"/>");
                    sb.Append("</div>");
                    sb.Append("<div style=\"overflow:hidden;margin-top:-14px;margin-left:10px;\">");
                    // The gif is shifted left by (100 − percent) × 4.3 px. For example, 40% gives
                    // 258px and 100% gives 0, so 430 px covers the full bar.
                    sb.Append(string.Format("<img src=\"images/progress_bar.gif\" style=\"margin-left:-{0}px;\" />", (100 - _model.ProgressBarGifBegin) * 4.3));
                    sb.Append("</div>");
                    sb.Append("<div style=\"margin-top:-16px;margin-left:7px;\">");
                    sb.Append("<img src=\"images/progress_bar_header.png\" />");
                    sb.Append("</div>");
                    _model.ProgressBarGifBegin = _model.ProgressBarGifBegin + 1;
                    // A non-positive speed is replaced by 100 ms, which also keeps Thread.Sleep
                    // from receiving a negative value.
                    if (_model.ProgressSpeed <= 0)
                    {
                        _model.ProgressSpeed = 100;
                    }
                    if (sb.Length > 0)
                    {
                        try
                        {
                            // Frames are skipped once the form is disposed or before its handle
                            // exists, and errors from Invoke are ignored.
                            if (!this.IsDisposed && this.IsHandleCreated)
                            {
                                Invoke((MethodInvoker)delegate()
                                {
                                    AppendString(sb.ToString());
                                });
                            }
                        }
                        catch { }
                    }
                    Thread.Sleep(_model.ProgressSpeed);
                }
            }
            else
            {
                // This single-frame path draws the bar at End without changing the model.
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("<div  style=\"margin-left:438px;\">{0}%</div>", _model.ProgressBarGifEnd));
                sb.Append("<div style=\"margin-left:10px;\">");
                sb.Append("<img src=\"images/progress_bar_bg.png\"/>");
                sb.Append("</div>");
                sb.Append("<div style=\"overflow:hidden;margin-top:-14px;margin-left:10px;\">");
                sb.Append(string.Format("<img src=\"images/progress_bar.gif\" style=\"margin-left:-{0}px;\" />", (100 - _model.ProgressBarGifEnd) * 4.3));
                sb.Append("</div>");
                sb.Append("<div style=\"margin-top:-16px;margin-left:7px;\">");
                sb.Append("<img src=\"images/progress_bar_header.png\" />");
                sb.Append("</div>");
                if (!this.IsDisposed && this.IsHandleCreated)
                {
                    try
                    {
                        Invoke((MethodInvoker)delegate()
                        {
                            AppendString(sb.ToString());
                        });
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 内容信息
        /// </summary>
        private void ContentInfo()
        {
            // Concatenates the non-empty model sections in a fixed order: settings form, about,
            // phone message, feedback, connect feedback, warning, countdown, titled list and
            // upgrade info. The feedback and connect-feedback sections start with confirm disabled
            // until validation passes.
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(_model.SettingFrom))
            {
                sb.Append(_model.SettingFrom);
            }

            if (!string.IsNullOrEmpty(_model.AboutUs))
            {
                sb.Append(_model.AboutUs);
            }

            if (!string.IsNullOrEmpty(_model.PhoneMessage))
            {
                sb.Append(_model.PhoneMessage);
            }

            if (!string.IsNullOrEmpty(_model.Feedback))
            {
                sb.Append(_model.Feedback);
                btnConfirm.Attributes["class"] = "after-btn ib behavior";
                btnConfirm.IsEnabled = false;
            }

            if (!string.IsNullOrEmpty(_model.ConnectFeedback))
            {
                sb.Append(_model.ConnectFeedback);
                btnConfirm.Attributes["class"] = "after-btn ib behavior";
                btnConfirm.IsEnabled = false;
            }
            if (!string.IsNullOrEmpty(_model.WarningResult))
            {
                sb.Append(DialogMasterForm.WarningResult(_model.WarningResult, _model.WarningIcon));
            }

            if (!string.IsNullOrEmpty(_model.WaitCloseSecond))
            {
                sb.Append(DialogMasterForm.WaitCloseSecondResult(_model.WaitCloseSecond, _model.WaitCloseSecondDesc));
            }

            if (!string.IsNullOrEmpty(_model.ContentTitle))
            {
                // The list is written only when ContentTitle is set. ContentList entries without a
                // title are never shown.
                sb.Append("<dl class=\"tip-list\">");
                //标题
                if (!string.IsNullOrEmpty(_model.ContentTitle))
                {
                    sb.Append(string.Format("<dt>{0}</dt>", _model.ContentTitle));
                }
                //内容
                if (_model.ContentList != null)
                {
                    foreach (string s in _model.ContentList)
                    {
                        sb.Append(string.Format("<div style=\"height:22px;\" class=\"tip-cont\">{0}</div>", s));
                    }
                }
                sb.Append("</dl>");
            }

            if (!string.IsNullOrEmpty(_model.ProUpgradeInfo))
            {
                sb.Append(_model.ProUpgradeInfo);
            }

            //底部按钮
            if (!string.IsNullOrEmpty(_model.ConfirmButton) || !string.IsNullOrEmpty(_model.CancelButton))
            {
                // The button row is shown if either button text is present. Each button is then
                // shown only if it has its own text.
                btnContent.Attributes["style"] = "display:block;";
            }

            if (!string.IsNullOrEmpty(_model.ConfirmButton))
            {
                btnConfirm.Element.Text = _model.ConfirmButton;
                btnConfirm.Attributes["style"] = "display:block;";
            }

            if (!string.IsNullOrEmpty(_model.CancelButton))
            {
                btnCancel.Element.Text = _model.CancelButton;
                btnCancel.Attributes["style"] = "display:block;";
            }

            // Uses Invoke when called off the UI thread. If no section produced text, nothing is
            // written and the page's existing body stays.
            if (InvokeRequired && sb.Length > 0)
            {

                Invoke((MethodInvoker)delegate()
                {
                    dialogContent.Element.Children[0].InnerHtml = sb.ToString();
                });
            }
            else if (sb.Length > 0)
            {
                dialogContent.Element.Children[0].InnerHtml = sb.ToString();
            }

            // For feedback dialogs, the WinForms box is shown with placeholder text. TextChanged
            // is detached while the placeholder is set, so the counter and the cache are not
            // updated with it, and re-attaching it keeps a single subscription.
            if (!string.IsNullOrEmpty(_model.Feedback))
            {
                dialogContent.SetFocus();
                textBox1.Visible = true;
                textBox1.MouseClick += new MouseEventHandler(textBox1_MouseClick);
                textBox1.TextChanged -= new EventHandler(textBox1_TextChanged);
                textBox1.Text = "用的不爽或有意见，欢迎来神吐槽!";
                textBox1.TextChanged += new EventHandler(textBox1_TextChanged);
                textBox1.ScrollBars = ScrollBars.None;
                textBox1.LostFocus += new EventHandler(textBox1_LostFocus);
            }
        }


        /// <summary>
        /// 输入框失去焦点
        /// </summary>
        private void textBox1_LostFocus(object sender, EventArgs e)
        {
            // Whitespace-only text is replaced by the placeholder. That change fires TextChanged,
            // which counts the placeholder and disables confirm.
            string strtext = textBox1.Text.Trim();
            if (string.IsNullOrEmpty(strtext))
            {
                textBox1.Text = "用的不爽或有意见，欢迎来神吐槽!";
            }
        }

        /// <summary>
        /// 输入框单击事件
        /// </summary>
        private void textBox1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clicking clears the placeholder. The resulting TextChanged resets the counter to 0
            // and keeps confirm disabled.
            if (textBox1.Text == "用的不爽或有意见，欢迎来神吐槽!")
            {
                textBox1.Text = "";
            }

        }

        /// <summary>
        /// feedback 文本框输入长度读取进度
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Shows the length against 240 in the second child of the body, e.g. 12/240 after
            // twelve characters, and caches the text in feedBack. Confirm is enabled only when the
            // text is non-empty, is not the placeholder, and the last contact check passed.
            int len = textBox1.TextLength;
            if (len <= 240)
            {
                string sendText = string.Format("<span class=\"curr-J\" >{0}</span>/<span class=\"total-J\" >240</span>", len);
                this.dialogContent.Element.Children[0].Children[1].InnerHtml = sendText;
                feedBack.content = this.textBox1.Text;
                DataCache<FeedBackContent>.AddCache(DataCacheKey.FeedbackInfo, feedBack);
                FeedBackContent cacheFeedBack = DataCache<FeedBackContent>.GetCache(DataCacheKey.FeedbackInfo);
                if (string.IsNullOrEmpty(cacheFeedBack.content) || cacheFeedBack.content == "用的不爽或有意见，欢迎来神吐槽!" || !canFeedback)
                {
                    btnConfirm.Attributes["class"] = "after-btn ib behavior";
                    btnConfirm.IsEnabled = false;
                    return;
                }
                else
                {
                    if (canFeedback)
                    {
                        btnConfirm.Attributes["class"] = "now-btn ib behavior";
                        btnConfirm.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// 显示Html信息
        /// </summary>
        /// <param name="text">信息</param>
        private void AppendString(string text)
        {
            // Adds a status line under the bar: the cached ConnectStatus description, or a loading
            // message when none is cached. The result then replaces the progress element's HTML.
            var status = DataCache<ConnectStatus>.GetCache(DataCacheKey.ProgressBarGif);
            if (status == null)
            {
                text += "<div style=\"margin-left:10px;\">USB接口控件加载中...</div>";
            }
            else
            {
                text += string.Format("<div style=\"margin-left:10px;\">{0}</div>", status.ConnectStatusDes);
            }
            progressBar.Element.InnerHtml = text;
            progressBar.Attributes["style"] = "margin-top:-15px;margin-left:33px;";
        }

        /// <summary>
        /// Only primary-button down events count, and only alternate ones: the first closes the
        /// dialog if there is a parent form, and the next only resets isFirst.
        /// </summary>
        private void dialogClose_Mouse(object sender, Expemerent.UI.Behaviors.MouseEventArgs e)
        {
            if (e.MouseButtons.Equals(Expemerent.UI.Behaviors.MouseButtons.Primary) && e.MouseEvent.Equals(MouseEvent.Down))
            {
                if (isFirst)
                {
                    if (base.ParentForm != null)
                    {
                        DialogClose();
                    }
                    isFirst = false;
                }
                else
                {
                    isFirst = true;
                }
            }
        }

        /// <summary>
        /// Acts only while a form named ShowDialog is open and this dialog still has a live handle.
        /// On the UI thread it removes the DialogBase cache entry and reports Cancel to the parent.
        /// All exceptions are swallowed, including one caused by a null ParentForm.
        /// </summary>
        public void DialogClose()
        {

            try
            {
                Form formGroups = Application.OpenForms["ShowDialog"];
                if (formGroups != null)
                {
                    if (!this.IsDisposed && this.IsHandleCreated)
                    {
                        Invoke((MethodInvoker)delegate()
                        {
                            DataCache<DialogBase>.RemoveCache(DataCacheKey.DialogBase);
                            base.ParentForm.DialogResult = DialogResult.Cancel;
                        });
                    }

                }
            }
            catch { }
        }

        /// <summary>
        /// components is disposed only when it was assigned. All other cleanup goes through the
        /// base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the feedback box at (49, 90), 300×110, multiline and borderless, with
        /// TextChanged wired once here. ContentInfo later sets its ScrollBars to None.
        /// </summary>
        private void InitializeComponent()
        {
            textBox1 = new TextBox();
            SuspendLayout();
            // 
            // textBox1
            // 
            textBox1.BorderStyle = BorderStyle.None;
            textBox1.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, 134);
            textBox1.ForeColor = Color.FromArgb(153, 153, 153);
            textBox1.Location = new Point(49, 90);
            textBox1.Multiline = true;
            textBox1.Name = "textBox1";
            textBox1.ScrollBars = ScrollBars.Vertical;
            textBox1.Size = new Size(300, 110);
            textBox1.TabIndex = 0;
            textBox1.TextChanged += new EventHandler(textBox1_TextChanged);
            // 
            // DialogBase
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(textBox1);
            Name = "DialogBase";
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
