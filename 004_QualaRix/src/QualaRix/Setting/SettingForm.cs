/*
 * Hosts a settings page rendered by Sciter inside a WinForms control. The constructor reads the
 * saved SettingsInfo through the settings service. OnLoad binds check boxes, a text box and three
 * buttons to elements of the HTML page by CSS selector, fills them from that object, then loads
 * the page. The OK button builds a new SettingsInfo from the controls and saves it, and both OK
 * and Cancel close the parent form and hide the mask form. All three button handlers share one
 * isFirst flag, so only every other left ButtonDown on them is acted on.
 */
using Expemerent.UI;
using Expemerent.UI.Behaviors;
using Expemerent.UI.Controls;
using QualaRix.IService;
using QualaRix.Model.Service;
using QualaRix.Service;
using System;
using System.Windows.Forms;
using MouseEventArgs = Expemerent.UI.Behaviors.MouseEventArgs;

namespace QualaRix.Setting
{
    public class SettingForm : SciterControl
    {
        /// <summary>
        /// Each control below is bound to a page element in OnLoad. The pairs isRom/isSd,
        /// clickMin/clickClose and startForm/linkForm are set to opposite values, and only the
        /// first of each pair is read back when saving.
        /// </summary>
        private CheckBoxControl isRomRadio;
        private CheckBoxControl isSdRadio;
        private CheckBoxControl clickMinRadio;
        private CheckBoxControl clickCloseRadio;
        private CheckBoxControl startFormRadio;
        private CheckBoxControl linkFormRadio;
        private CheckBoxControl noFormRadio;
        private CheckBoxControl IsStartSelfRadio;
        private CheckBoxControl apkRadio;
        private TextBoxControl downloadText;
        private ButtonControl Spathbtn;
        private ButtonControl Okbtn;
        private ButtonControl Cancelbtn;
        /// <summary>
        /// Read once in the constructor and used only to fill the controls in OnLoad; OK saves a
        /// new object and does not update this one.
        /// </summary>
        private SettingsInfo settingsInfo;
        private ISettingsService iSettingsService = Factory.iSettingsService;//设置信息服务

        public SettingForm()
        {
            this.InitializeComponent();
            // Replaces the 457 by 527 size that InitializeComponent sets just before.
            this.Size = new System.Drawing.Size(444, 454);
            // Must happen before OnLoad, which reads every field of this object.
            settingsInfo = iSettingsService.ReadSettings();
        }

        protected override void OnLoad(EventArgs evt)
        {
            base.OnLoad(evt);
            // Registered on the #dialogBox element before the individual controls.
            var inputControl = new InputControl { Selector = "#dialogBox" };
            this.SciterControls.Add(inputControl);

            this.isRomRadio = new CheckBoxControl() { Selector = "#IsRomRadio" };
            this.isRomRadio.Checked = settingsInfo.IsRom;
            this.isSdRadio = new CheckBoxControl() { Selector = "#IsSdRadio" };
            this.isSdRadio.Checked = !settingsInfo.IsRom;
            this.clickMinRadio = new CheckBoxControl() { Selector = "#clickMinRadio" };
            this.clickMinRadio.Checked = settingsInfo.IsCloseApp;
            this.clickCloseRadio = new CheckBoxControl() { Selector = "#clickCloseRadio" };
            this.clickCloseRadio.Checked = !settingsInfo.IsCloseApp;
            this.startFormRadio = new CheckBoxControl() { Selector = "#startformRadio" };
            this.startFormRadio.Checked = settingsInfo.StartSideWindows;
            this.linkFormRadio = new CheckBoxControl() { Selector = "#linkformRadio" };
            this.linkFormRadio.Checked = !settingsInfo.StartSideWindows;
            this.noFormRadio = new CheckBoxControl() { Selector = "#noformRadio" };
            // Set from IsSideWindows, independently of the startForm/linkForm pair above it.
            this.noFormRadio.Checked = settingsInfo.IsSideWindows;
            this.IsStartSelfRadio = new CheckBoxControl() { Selector = "#startSelfRadio" };
            this.IsStartSelfRadio.Checked = settingsInfo.IsStartSelf;
            this.apkRadio = new CheckBoxControl() { Selector = "#apkRadio" };
            this.apkRadio.Checked = settingsInfo.IsRelativeApk;
            this.downloadText = new TextBoxControl() { Selector = "#downloadText" };
            this.downloadText.Text = settingsInfo.FileSavePath;
            this.Spathbtn = new ButtonControl() { Selector = "#Spathbtn" };
            // All three buttons react to raw mouse events and filter for a left ButtonDown
            // themselves.
            this.Spathbtn.Mouse += Spathbtn_Mouse;
            this.Okbtn = new ButtonControl() { Selector = "#Okbtn" };
            this.Okbtn.Mouse += Okbtn_Mouse;
            this.Cancelbtn = new ButtonControl() { Selector = "#Cancelbtn" };
            this.Cancelbtn.Mouse += Cancelbtn_Mouse;
            // Every control is registered before the page is loaded below, so its selector has to
            // match an element in FeedBack.html.
            this.SciterControls.Add(isRomRadio);
            this.SciterControls.Add(isSdRadio);
            this.SciterControls.Add(clickMinRadio);
            this.SciterControls.Add(clickCloseRadio);
            this.SciterControls.Add(startFormRadio);
            this.SciterControls.Add(linkFormRadio);
            this.SciterControls.Add(noFormRadio);
            this.SciterControls.Add(IsStartSelfRadio);
            this.SciterControls.Add(apkRadio);
            this.SciterControls.Add(downloadText);
            this.SciterControls.Add(Spathbtn);
            this.SciterControls.Add(Okbtn);
            this.SciterControls.Add(Cancelbtn);
            // Loads the page only after all selectors are registered.
            LoadHtmlResource<ShowDialog>("HTML/FeedBack.html");
        }

        /// <summary>
        /// Shared by all three button handlers. A handler acts only while this is true and then
        /// sets it false, and the next qualifying press on any button just sets it back. Example:
        /// first press of Spathbtn opens the folder browser, the second only resets the flag, the
        /// third opens it again.
        /// </summary>
        bool isFirst = true;
        /// <summary>
        /// 选择下载路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Spathbtn_Mouse(object sender, MouseEventArgs e)
        {
            // Ignores other buttons and other mouse phases, such as ButtonUp or move.
            if (e.MouseButtons.Equals(Expemerent.UI.Behaviors.MouseButtons.Left) && e.MouseEvent.Equals(MouseEvent.ButtonDown))
            {
                if (isFirst)
                {
                    FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                    folderBrowserDialog.Description = "选择默认下载位置";
                    folderBrowserDialog.ShowNewFolderButton = true;
                    DialogResult dr = folderBrowserDialog.ShowDialog();
                    // If the browser is cancelled, the text box keeps its current path.
                    if (dr == DialogResult.OK)
                    {
                        this.downloadText.Text = folderBrowserDialog.SelectedPath;
                    }
                    // Cleared whether or not a folder was chosen.
                    this.isFirst = false;
                }
                else
                {
                    this.isFirst = true;
                }
            }
        }

        private void Okbtn_Mouse(object sender, MouseEventArgs e)
        {
            if (e.MouseButtons.Equals(Expemerent.UI.Behaviors.MouseButtons.Left) && e.MouseEvent.Equals(MouseEvent.ButtonDown))
            {
                if (isFirst)
                {
                    // This local shadows the field. Its values come only from the controls, not
                    // from the object read in the constructor.
                    SettingsInfo settingsInfo = new SettingsInfo()
                    {
                        IsRom = isRomRadio.Checked,
                        IsCloseApp = clickMinRadio.Checked,
                        IsStartSelf = IsStartSelfRadio.Checked,
                        FileSavePath = downloadText.Text,
                        IsRelativeApk = apkRadio.Checked,
                        IsSideWindows = noFormRadio.Checked,
                        StartSideWindows = startFormRadio.Checked
                    };
                    // Saved before any window is closed, so the new settings are persisted even
                    // though the form goes away next.
                    iSettingsService.SaveSettings(settingsInfo);
                    this.ParentForm.Close();
                    // Looked up by form name. The mask is hidden rather than closed and stored
                    // under the MaskForm cache key, so that instance stays reachable for later
                    // use.
                    Form maskForm = Application.OpenForms["MaskForm"];
                    if (maskForm != null)
                    {
                        Model.DataCache<Form>.AddCache(Model.DataCacheKey.MaskForm, maskForm);
                        maskForm.Hide();
                    }
                    this.isFirst = false;
                }
                else
                {
                    this.isFirst = true;
                }
            }
        }

        private void Cancelbtn_Mouse(object sender, MouseEventArgs e)
        {
            if (e.MouseButtons.Equals(Expemerent.UI.Behaviors.MouseButtons.Left) && e.MouseEvent.Equals(MouseEvent.ButtonDown))
            {

                if (isFirst)
                {
                    // Closes without saving, so any edits in the controls are dropped.
                    this.ParentForm.Close();
                    Form maskForm = Application.OpenForms["MaskForm"];
                    if (maskForm != null)
                    {
                        Model.DataCache<Form>.AddCache(Model.DataCacheKey.MaskForm, maskForm);
                        maskForm.Hide();
                    }
                    this.isFirst = false;
                }
                else
                {
                    this.isFirst = true;
                }
            }
        }




        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // The standard disposal pattern: the designer container is released only when
            // disposing managed resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(94, 98);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 12);
            this.label1.TabIndex = 1;
            // 
            // SettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.Controls.Add(this.label1);
            this.Name = "SettingForm";
            this.Size = new System.Drawing.Size(457, 527);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Created in InitializeComponent with zero width, so it occupies no visible space.
        /// </summary>
        private System.Windows.Forms.Label label1;
    }

}
