/*
 * Draws the main window's top bar from an HTML resource and binds its elements by CSS selector to
 * buttons, a search box and a red-dot indicator. It drives the window that is passed in: minimize,
 * maximize and restore, dragging to move it, opening the task center, and closing or hiding it to
 * the tray. Typing or clicking in the search box opens a search popup, and the settings button
 * opens a small menu popup. Both popups are stored under the same DataCache key, so at most one is
 * tracked at a time, and DialogClose closes it together with any open "maskform". The red dot
 * follows TopRedPointRaise notifications, but only after the HTML document has finished loading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Expemerent.UI;
using Expemerent.UI.Behaviors;
using Expemerent.UI.Controls;
using QualaRix.Model;
using QualaRix.Setting;
using QualaRix.Model.Extension;
using QualaRix.Model.Service;
using QualaRix.Service;
using QualaRix.IService;
using QualaRix.TaskCenters;

namespace QualaRix.Default
{
    /// <summary>
    /// Every control binding, event subscription and service registration happens only when a
    /// non-null main form is passed; with null the panel stays an empty Sciter form.
    /// </summary>
    public class PanelTop : SciterForm
    {
        #region 调用系统移动窗体
        /// <summary>
        /// WM_SYSCOMMAND with SC_MOVE + HTCAPTION (0xF012) asks Windows to start its own move loop,
        /// as if the caption were being dragged; PanelTop_MouseMove uses it.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_MOVE = 0xF010;
        public const int HTCAPTION = 0x0002;
        public const int LVM_SETICONSPACING = (0x1000 + 53);  // Icon Vertical Spacing
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        #endregion
        /// <summary>
        /// Toggled on each left-button press handled by the *_Mouse handlers, so only every other
        /// press acts. All four handlers share this one flag, so a press on one control changes
        /// what the next press on another does.
        /// </summary>
        private bool isFirst = true;
        /// <summary>
        /// Set false when the search box handles a press, so the panel's next MouseDown skips
        /// DialogClose once instead of closing the popup that press opened.
        /// </summary>
        private bool isDown = true;
        /// <summary>
        /// The window this bar controls; its state, size and handle are changed here rather than
        /// this form's.
        /// </summary>
        private Form _mainForm;
        TextBoxControl txtSearch;
        ButtonControl btnMin;
        ButtonControl btnSet;
        InputControl contentContrl;
        ButtonControl btnMax;
        BindableControl redpoint;
        private System.ComponentModel.IContainer components;
        public PanelTop(Form mainForm)
        {
            InitializeComponent();

            if (mainForm != null)
            {
                this.MouseDoubleClick += PanelTop_MouseDoubleClick;
                this.MouseMove += PanelTop_MouseMove;
                this.MouseDown += PanelTop_MouseDown;
                // Bound to the whole #topbar element.
                contentContrl = new InputControl() { Selector = "#topbar" };

                btnMin = new ButtonControl() { Selector = "#btnMin" };
                btnMin.Click += new System.EventHandler(btnMin_Click);

                btnMax = new ButtonControl() { Selector = "#btnMax" };
                btnMax.Click += new System.EventHandler(btnMax_Click);

                var btnClose = new ButtonControl() { Selector = "#btnClose" };
                btnClose.Click += new System.EventHandler(btnClose_Click);

                btnSet = new ButtonControl() { Selector = "#btnSet" };
                btnSet.Click += new System.EventHandler(btnSet_Click);
                var btnDownLoad = new ButtonControl() { Selector = "#btnDownLoad" };
                btnDownLoad.Click += new System.EventHandler(btnDownLoad_Click);

                txtSearch = new TextBoxControl() { Selector = "#searchbox" };
                txtSearch.TextChanged += new System.EventHandler(txtSearch_TextChanged);
                this.txtSearch.Mouse += new System.EventHandler<Expemerent.UI.Behaviors.MouseEventArgs>(this.txtSearch_Mouse);
                this.redpoint = new BindableControl() { Selector = "#redpoint" };
                DocumentComplete += PanelTop_DocumentComplete;
                // Hidden before the controls are registered; the task-center check below may show
                // it again.
                this.redpoint.IsVisible = false;
                SciterControls.Add(btnMin);
                SciterControls.Add(btnMax);
                SciterControls.Add(btnClose);
                SciterControls.Add(txtSearch);
                SciterControls.Add(contentContrl);
                SciterControls.Add(btnSet);
                SciterControls.Add(btnDownLoad);
                SciterControls.Add(this.redpoint);
                // Stays false until DocumentComplete fires; RedPointShow ignores notifications
                // until then.
                isLoadingComplate = false;
                this.LoadHtmlResource<MainForm>("HTML/PanelTop.htm");
                this._mainForm = mainForm;
                // The width is copied once here and is not updated when the main form is later
                // resized.
                this.Width = _mainForm.Width;
                // RedPointShow may be called from a non-UI thread, which is why it marshals
                // through Invoke.
                Factory.iRegisterService.RegisterContainer(RegisterType.TopRedPointRaise, this.RedPointShow);
                // The dot starts visible when this query returns at least one entry; a null or
                // empty list leaves it hidden.
                IList<AppDetail> downloadingAppList = Factory.iAppDownloadService.GetTaskCenterComplete(false);
                if (downloadingAppList != null && downloadingAppList.Count > 0)
                {
                    this.redpoint.IsVisible = true;
                }
            }
        }
        
        /// <summary>
        /// Opens a new TaskCenter filling the main form's content panel on each click; it assumes
        /// the main form is a MainForm.
        /// </summary>
        private void btnDownLoad_Click(object sender, EventArgs e)
        {
            MainForm form = this._mainForm as MainForm;
            TaskCenter taskCenter = new TaskCenter();
            taskCenter.Dock = DockStyle.Fill;
            form.SetPanelContentControl(taskCenter);
        }
        /// <summary>
        /// Toggles between maximized and normal and swaps the button's class so the HTML shows the
        /// matching icon. PanelTop_MouseDoubleClick repeats this logic, so the two must be changed
        /// together.
        /// </summary>
        private void btnMax_Click(object sender, EventArgs e)
        {
            if (this._mainForm.WindowState == FormWindowState.Maximized)
            {
                this._mainForm.WindowState = FormWindowState.Normal;
                btnMax.Element.Attributes["class"] = "max h-2 w-2 ib vm behavior";
            }
            else
            {
                // Caps the maximized size at the primary screen's working area; with a 1920x1080
                // screen and a 40-pixel taskbar that gives 1920x1040.
                this._mainForm.MaximumSize = new System.Drawing.Size(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
                this._mainForm.WindowState = FormWindowState.Maximized;
                btnMax.Element.Attributes["class"] = "nomal h-2 w-2 ib vm behavior";
            }
        }

        /// <summary>
        /// Minimizes the window, or restores it when it is already minimized.
        /// </summary>
        private void btnMin_Click(object sender, EventArgs e)
        {
            if (this._mainForm.WindowState == FormWindowState.Minimized)
            {
                this._mainForm.WindowState = FormWindowState.Normal;
            }
            else
            {
                this._mainForm.WindowState = FormWindowState.Minimized;
            }
        }
        
        /// <summary>
        /// On a qualifying left press with text present and no popup cached, it opens a search
        /// popup for the current text and registers it under ShowSearchView. Unlike
        /// txtSearch_TextChanged, it does not store the SearchView under ShowSearch.
        /// </summary>
        private void txtSearch_Mouse(object sender, Expemerent.UI.Behaviors.MouseEventArgs e)
        {
            if (e.MouseButtons.Equals(Expemerent.UI.Behaviors.MouseButtons.Left))
            {
                if (e.MouseEvent.Equals(Expemerent.UI.Behaviors.MouseEvent.MouseLBtnDown))
                {
                    if (isFirst )
                    {
                        isDown = false;
                        var showDialog = DataCache<ShowDialog>.GetCache(DataCacheKey.ShowSearchView);
                        if (txtSearch.Text != string.Empty && showDialog == null)
                        {
                            // An open form named "maskform" is closed before the new popup is
                            // shown.
                            Form maskForm = Application.OpenForms["maskform"];
                            if (maskForm != null)
                            {
                                maskForm.Close();
                            }
                            if (showDialog != null && !showDialog.IsDisposed)
                            {
                                showDialog.Close();
                            }
                            ShowDialog showdlg = new ShowDialog(new SearchView(txtSearch.Text) { }, this.ParentForm, 440, 55);
                            DataCache<ShowDialog>.AddCache(DataCacheKey.ShowSearchView, showdlg);
                            // Puts focus back on the search box so the user can keep typing after
                            // the popup opens.
                            this.txtSearch.SetFocus();
                        }
                        isFirst = false;
                    }
                    else
                    {
                        isFirst = true;
                    }     
                 }
            
            }
            
            
        }
        private void PanelTop_DocumentComplete(object sender, DocumentCompleteEventArgs e)
        {
            this.isLoadingComplate = true;
        }
        /// <summary>
        /// Sets the dot's visibility from the notification's boolean. Calls that arrive before the
        /// document has loaded are dropped, not queued.
        /// </summary>
        public void RedPointShow(EventArgsInfo argisInfo)
        {
            if (isLoadingComplate)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => { redpoint.IsVisible = argisInfo.EventArgsBool; }));
                }
                else
                {
                    redpoint.IsVisible = argisInfo.EventArgsBool;
                }
            }
        }
        /// <summary>
        /// A click anywhere on the bar closes the open popup, except for the one MouseDown skipped
        /// after the search box handled a press.
        /// </summary>
        void PanelTop_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (isDown)
            {
                DialogClose();
            }
            else
            {
                isDown = true;
            }
        }
        /// <summary>
        /// Double-clicking the bar toggles maximize in the same way as btnMax_Click.
        /// </summary>
        void PanelTop_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this._mainForm.WindowState == FormWindowState.Maximized)
            {
                this._mainForm.WindowState = FormWindowState.Normal;
                btnMax.Element.Attributes["class"] = "max h-2 w-2 ib vm behavior";
            }
            else
            {
                this._mainForm.MaximumSize = new System.Drawing.Size(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
                this._mainForm.WindowState = FormWindowState.Maximized;
                btnMax.Element.Attributes["class"] = "nomal h-2 w-2 ib vm behavior";
            }
        }
        /// <summary>
        /// A left-button drag moves the window, unless the search box or the settings button is
        /// hovered; this is checked by looking for "Hover" in the text of the element's state.
        /// </summary>
        void PanelTop_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            if ((e.Button == System.Windows.Forms.MouseButtons.Left) && (
                 ((this.txtSearch.Element.State).ToString().IndexOf("Hover") == -1)
                &&
                 ((this.btnSet.Element.State).ToString().IndexOf("Hover") == -1)
                ))
            {
                // A maximized window is not dragged.
                if (_mainForm.WindowState == FormWindowState.Maximized)
                {
                    return;
                }
                // The popup is closed before the move starts so it is not left behind at the old
                // position.
                DialogClose();            
                // Off Windows there is no user32 and no system move loop.
                if (QualaRix.SuspensionFrame.Win32.OnWindows)
                {
                    // Mouse capture is released first so the system move loop started by
                    // SendMessage can take over the mouse.
                    ReleaseCapture();
                    SendMessage(this._mainForm.Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
                }
            }


        }
        /// <summary>
        /// Closes the mask form and whatever ShowDialog is cached under ShowSearchView, which may
        /// be the search popup or the settings menu, and then clears both cache keys. It does
        /// nothing when neither is open.
        /// </summary>
        private void DialogClose()
        {
            var showdlg = DataCache<ShowDialog>.GetCache(DataCacheKey.ShowSearchView);
            Form maskForm = Application.OpenForms["maskform"];
            if (maskForm != null)
            {
                maskForm.Close();
            }

            if (showdlg != null)
            {
                showdlg.Close();
                DataCache<ShowDialog>.RemoveCache(DataCacheKey.ShowSearchView);
                DataCache<ShowDialog>.RemoveCache(DataCacheKey.ShowSearch);
            }
        }
        /// <summary>
        /// For example, typing "a" opens a popup for "a", typing "ab" reuses the cached view
        /// through ShowApp("ab"), and deleting back to empty closes the popup and clears both keys.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            var showdlg = DataCache<ShowDialog>.GetCache(DataCacheKey.ShowSearchView);
            if (showdlg == null)
            {
                if (txtSearch.Text != string.Empty)
                {
                    SearchView searchView = new SearchView(txtSearch.Text);

                    // lastSearchView keeps a copy of the view, taken before the dialog is built.
                    // The copy puts itself in the cache, so the shown view is put back there.
                    lastSearchView = searchView.Clone() as SearchView;
                    // The view is cached under ShowSearch so later keystrokes can reach it without
                    // rebuilding the dialog.
                    DataCache<SearchView>.AddCache(DataCacheKey.ShowSearch, searchView);

                    showdlg = new ShowDialog(searchView, this.ParentForm, 440, 55);
                    DataCache<ShowDialog>.AddCache(DataCacheKey.ShowSearchView, showdlg);
                    this.txtSearch.SetFocus();
                }

            }
            else
            {
                // The branch taken depends only on whether a popup is cached under ShowSearchView,
                // whatever kind of popup that is.
                if (txtSearch.Text != string.Empty)
                {
                    var searchView = DataCache<SearchView>.GetCache(DataCacheKey.ShowSearch);
                    searchView.ShowApp(txtSearch.Text);
                    this.txtSearch.SetFocus();
                }

                if (txtSearch.Text == string.Empty)
                {
                    // Any exception while closing is swallowed, which can leave the cache keys in
                    // place if Close throws.
                    try
                    {
                        Form maskForm = Application.OpenForms["maskform"];
                        if (maskForm != null)
                        {
                            maskForm.Close();
                        }
                        showdlg.Close();
                        DataCache<ShowDialog>.RemoveCache(DataCacheKey.ShowSearchView);
                        DataCache<SearchView>.RemoveCache(DataCacheKey.ShowSearch);
                    }
                    catch (Exception exp)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Assigned in txtSearch_TextChanged.
        /// </summary>
        SearchView lastSearchView;

        /// <summary>
        /// Handles the maximize toggle through the behavior mouse event, gated by the shared
        /// isFirst flag. The class strings set here leave out the "behavior" token that
        /// btnMax_Click keeps.
        /// </summary>
        private void btnMax_Mouse(object sender, Expemerent.UI.Behaviors.MouseEventArgs e)
        {
            if (e.MouseButtons.Equals(Expemerent.UI.Behaviors.MouseButtons.Left))
            {
                if (e.MouseEvent.Equals(Expemerent.UI.Behaviors.MouseEvent.MouseLBtnDown))
                {
                    if (isFirst )
                    {
                        if (_mainForm.WindowState == FormWindowState.Maximized)
                        {
                            _mainForm.WindowState = FormWindowState.Normal;
                            btnMax.Element.Attributes["class"] = "max h-2 w-2 ib vm";
                        }
                        else
                        {
                            _mainForm.MaximumSize = new System.Drawing.Size(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
                            _mainForm.WindowState = FormWindowState.Maximized;
                            btnMax.Element.Attributes["class"] = "nomal h-2 w-2 ib vm";
                        }
                        isFirst = false;
                    }
                    else
                    {
                        isFirst = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the minimize toggle through the behavior mouse event, gated by the shared
        /// isFirst flag.
        /// </summary>
        private void btnMin_Mouse(object sender, Expemerent.UI.Behaviors.MouseEventArgs e)
        {
            if (e.MouseButtons.Equals(Expemerent.UI.Behaviors.MouseButtons.Left))
            {
                if (e.MouseEvent.Equals(Expemerent.UI.Behaviors.MouseEvent.MouseLBtnDown))
                {
                    if (isFirst )
                    {
                        if (_mainForm.WindowState == FormWindowState.Minimized)
                        {
                            _mainForm.WindowState = FormWindowState.Normal;
                        }
                        else
                        {
                            _mainForm.WindowState = FormWindowState.Minimized;
                        }
                        isFirst = false;
                    }
                    else
                    {
                        isFirst = true;
                    }
                }
            }
        }
        /// <summary>
        /// Acts on ParentForm, not _mainForm. Any exception, including one from reading the
        /// settings, is swallowed and the window stays open.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                SettingsInfo settingInfo = Factory.iSettingsService.ReadSettings();
                // When IsCloseApp is false, or no settings are stored, the parent form is disposed;
                // when it is true the window goes to the tray through HideToTP.
                if (settingInfo == null || !settingInfo.IsCloseApp)
                {
                    
                    this.ParentForm.Dispose();
                }
                else
                {
                    MainForm mainForm = (this.ParentForm as MainForm);
                    mainForm.HideToTP();
                }
            }
            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// Opens the settings menu popup only when nothing is cached under ShowSearchView, so
        /// clicks do nothing while the search popup is open. Because the menu is cached under the
        /// same key, DialogClose closes it too.
        /// </summary>
        private void btnSet_Click(object sender, EventArgs e)
        {
            var showdlg = DataCache<ShowDialog>.GetCache(DataCacheKey.ShowSearchView);
            if (showdlg == null)
            {

                ShowDialog showdlg2 = new ShowDialog(new SettingBtn() { }, this.ParentForm, 130, 50);
                DataCache<ShowDialog>.AddCache(DataCacheKey.ShowSearchView, showdlg2);
            }
        }

        /// <summary>
        /// Handles the task-center button through the behavior mouse event, gated by isFirst; it
        /// has the same effect as btnDownLoad_Click.
        /// </summary>
        private void btnDownLoad_Mouse(object sender, Expemerent.UI.Behaviors.MouseEventArgs e)
        {
            if (e.MouseButtons.Equals(Expemerent.UI.Behaviors.MouseButtons.Left))
            {
                if (e.MouseEvent.Equals(Expemerent.UI.Behaviors.MouseEvent.MouseLBtnDown))
                {
                    if (isFirst )
                    {
                        MainForm form = this._mainForm as MainForm;
                        TaskCenter taskCenter = new TaskCenter();
                        taskCenter.Dock = DockStyle.Fill;
                        form.SetPanelContentControl(taskCenter);
                        isFirst = false;
                    }
                    else
                    {
                        isFirst = true;
                    }
                }
            }
        }
        /// <summary>
        /// Disposes the designer container when there is one, then lets the base form release the
        /// rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets only font-based auto-scaling and the form's name; the layout itself comes from the
        /// HTML.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PanelTop
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PanelTop";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Written by the constructor and PanelTop_DocumentComplete and read by RedPointShow.
        /// </summary>
        bool isLoadingComplate;
    }
}
