/*
 * Hosts a ChromeApp browser inside a WinForms UserControl and exposes its navigation, editing,
 * script and element access as plain methods. On the first Load the control creates the ChromeApp
 * at 1x1 pixels and attaches the localized context menu and the callbackObj script object. Start
 * then adds the browser to the control and registers one delegate per browser callback, including
 * the cache database handlers. OpenUrl docks the browser to fill the control on first use, browser
 * callbacks are re-raised as public EventHandler events, and download progress shows in a small
 * form that closes when the download finishes. Constant holds the menu captions that SetLanguage
 * switches between Chinese and English.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using libfuncs;
using System.Windows.Forms;

namespace ralsarex
{
    /// <summary>
    /// Selects the caption set that Constant.SetLanguage writes into the menu text fields.
    /// </summary>
    public enum BrowserLanguage
    {
        Chinese,
        English,
    }

    public class ChromeWebBrowser : UserControl
    {
        public delegate void TCallBackElementEventListener();

        private IContainer components = null;

        public ChromeWebBrowser()
        {
            InitializeComponent();
            // Turns off the WinForms check that throws when a control is touched from a thread
            // other than the one that created it; the browser callbacks below update controls such
            // as the download form and tooltip directly.
            CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// Null until the first Load and again after Free; many wrappers below check it, but the
        /// editing, navigation, element-listener and LoadHtml ones call it directly and need it to
        /// exist.
        /// </summary>
        private ChromeApp chrome = null;
        private CacheDB cachedb = new CacheDB();
        private Menus menus;
        private ToolTip myToolTip = new ToolTip();
        /// <summary>
        /// Each delegate field doubles as a registered flag: Start registers a handler only while
        /// its field is null, so repeated Start calls don't register it twice.
        /// </summary>
        private DocumentCompletedEvent elementEvent1;
        private FrameLoadStartEvent elementEvent2;
        private FrameLoadEndEvent elementEvent3;
        private FileDownloadingEvent fileDownloading;
        private FileDownloadCompletedEvent fileDownloaded;
        private ComponentInitialized componentInitialized;
        private ToolTipEventListener toolTipEvent;
        private ContextMenuBeforeEvent contextMenuBeforeEvent;
        private CacheConnectListener cacheConnectListener;
        private CacheExecuteListener cacheExecuteListener;
        private CacheQueryListener cacheQueryListener;
        private CacheCloseListener cacheCloseListener;
        /// <summary>
        /// Holds every element listener added through AppendElementEventListener for the life of
        /// the control; nothing removes entries.
        /// </summary>
        private List<ElementEventListener> elementEventList = new List<ElementEventListener>();
        private void ChromeWebBrowser_Load(object sender, EventArgs e)
        {
            if (chrome == null)
            {
                chrome = new ChromeApp();
                menus = new Menus(this);
                SetLanguage(BrowserLanguage.Chinese);
                chrome.ContextMenu = menus.GetPopupMenu();
                // The browser starts at 1x1 so it is effectively hidden; OpenUrl uses Width == 1
                // to detect first use and docks it.
                chrome.Width = 1;
                chrome.Height = 1;

                // Page script reaches CallbackObjectForJs.showMessage through this name.
                chrome.RegisterJsObject("callbackObj", new CallbackObjectForJs());
            }
            // Start runs on every Load, even when chrome already existed, but its null checks keep
            // each handler registered once.
            Start();
        }
       
        public void Start()
        {
            if (chrome != null)
            {
                if (componentInitialized == null)
                {
                    componentInitialized = new ComponentInitialized(this.componentInitializedEvent);
                    chrome.RegisterEvent(componentInitialized);
                }
                this.Controls.Add(chrome);
                if (elementEvent1 == null)
                {
                    elementEvent1 = new DocumentCompletedEvent(this.documentComplete);
                    chrome.RegisterEvent(elementEvent1);
                }
                if (elementEvent2 == null)
                {
                    elementEvent2 = new FrameLoadStartEvent(this.frameStartStart);
                    chrome.RegisterEvent(elementEvent2);
                }
                if (elementEvent3 == null)
                {
                    elementEvent3 = new FrameLoadEndEvent(this.frameLoadEnd);
                    chrome.RegisterEvent(elementEvent3);
                }
                if (fileDownloading == null)
                {
                    fileDownloading = new FileDownloadingEvent(this.downloading);
                    chrome.RegisterEvent(fileDownloading);
                }
                if (fileDownloaded == null)
                {
                    fileDownloaded = new FileDownloadCompletedEvent(this.downloaded);
                    chrome.RegisterEvent(fileDownloaded);
                }
                if (toolTipEvent == null)
                {
                    toolTipEvent = new ToolTipEventListener(this.ShowToolTipText);
                    chrome.RegisterEvent(toolTipEvent);
                }
                if (contextMenuBeforeEvent == null)
                {
                    contextMenuBeforeEvent = new ContextMenuBeforeEvent(this.ConextMenuBeforeShow);
                    chrome.RegisterEvent(contextMenuBeforeEvent);
                }

                // All four cache listeners route to the single CacheDB created with this control.
                if (cacheConnectListener == null)
                {
                    cacheConnectListener = new CacheConnectListener(cachedb.Connect);
                    chrome.RegisterEvent(cacheConnectListener);
                }
                if (cacheExecuteListener == null)
                {
                    cacheExecuteListener = new CacheExecuteListener(cachedb.Execute);
                    chrome.RegisterEvent(cacheExecuteListener);
                }
                if (cacheQueryListener == null)
                {
                    cacheQueryListener = new CacheQueryListener(cachedb.Query);
                    chrome.RegisterEvent(cacheQueryListener);
                }
                if (cacheCloseListener == null)
                {
                    cacheCloseListener = new CacheCloseListener(cachedb.Close);
                    chrome.RegisterEvent(cacheCloseListener);
                }
                chrome.BringToFront();
            }
        }
        /// <summary>
        /// Disposes the browser and leaves chrome null; afterwards Start and the null-checked
        /// wrappers do nothing until a new ChromeApp exists.
        /// </summary>
        public void Free()
        {
            elementEvent1 = null;
            elementEvent2 = null;
            elementEvent3 = null;
            fileDownloading = null;
            fileDownloaded = null;
            componentInitialized = null;
            toolTipEvent = null;
            chrome.Dispose();
            chrome = null;
        }
        /// <summary>
        /// Changes static captions shared by every instance, then refreshes this instance's menu if
        /// it exists; during the first Load it runs right after menus is created, before the popup
        /// menu is attached.
        /// </summary>
        public void SetLanguage(BrowserLanguage language)
        {
            Constant.SetLanguage(language);
            if (menus != null)
            {
                menus.Update();
            }
        }
        public void OpenUrl(string Url)
        {
            if (chrome != null)
            {
                // Width still 1 means the first URL for this browser, so it is docked to fill the
                // control and becomes visible.
                if (chrome.Width == 1)
                {
                    chrome.Dock = DockStyle.Fill;
                }
                // Before the browser reports it is initialized the URL is dropped, not queued.
                if (chrome.IsBrowserInitialized)
                {
                    chrome.Load(Url);
                }
            }
        }
        public void SetCookiePath(string path)
        {
            if (chrome != null)
            {
                chrome.SetCookiePath(path);
            }
        }
        public string GetElementValueById(string id)
        {
            if (chrome != null)
            {
                return chrome.GetElementValueById(id);
            }
            return "";
        }
        public void SetElementValueById(string id, string value)
        {
            if (chrome != null)
            {
                chrome.SetElementValueById(id, value);
            }
        }
        public void SelectAll()
        {
            chrome.SelectAll();
        }
        public void Copy()
        {
            chrome.Copy();
        }
        public void Paste()
        {
            chrome.Paste();
        }
        public void Reload()
        {
            chrome.Reload();
        }
        public void Print()
        {
            chrome.Print();
        }
        public void ViewSource()
        {
            chrome.ViewSource();
        }
        public void LoadHtml(string htmlText)
        {
            chrome.LoadHtml(htmlText);
        }
        public void AppendElementEventListener(string id, string eventName, TCallBackElementEventListener callFunc)
        {
            // Wraps the caller's delegate in the ElementEventListener type the browser expects and
            // keeps a reference to that wrapper in elementEventList.
            ElementEventListener chromeCallFunc = callFunc.Invoke;
            elementEventList.Add(chromeCallFunc);
            chrome.AddElementEventListener(id, eventName, chromeCallFunc);
        }
        public void ExecuteScript(string script)
        {
            if (chrome != null)
            {
                chrome.ExecuteScript(script);
            }
        }
        public object EvaluateScript(string script)
        {
            if (chrome != null)
            {
                return chrome.EvaluateScript(script);
            }
            return null;
        }
        public void GoForward()
        {
            chrome.Forward();
        }
        public void GoBack()
        {
            chrome.Back();
        }
        public bool canGoForward()
        {
            return chrome.CanGoForward;
        }
        public bool canGoBack()
        {
            return chrome.CanGoBack;
        }
        /// <summary>
        /// Integer division truncates toward zero: 1536 gives "1 KB" and 5,000,000 gives 4882 KB,
        /// then "4 MB". Anything under 1024, negatives included, is shown in bytes.
        /// </summary>
        private string CompareFileSize(long size)
        {
            string fileSize = string.Empty;
            if (size < 1024)
            {
                fileSize = size.ToString() + " B";
            }
            else if (size >= 1024 && size < 1024 * 1024)
            {
                long k = size / 1024;
                fileSize = k.ToString() + " KB";
            }
            else
            {
                fileSize = (size / 1024 / 1024).ToString() + " MB";
            }
            return fileSize;
        }
        public string Url
        {
            get
            {
                if (chrome != null)
                {
                    // Current address as reported by the browser core; empty when no browser
                    // exists.
                    return chrome.Core.Address;
                }
                return "";
            }
        }
        public bool IsBrowserInitialized
        {
            get
            {
                return ((chrome != null) && chrome.IsBrowserInitialized);
            }
        }

        public event EventHandler ComponentInitializedEventHandler;
        /// <summary>
        /// Each private handler from here on is registered with the browser in Start and re-raises
        /// its callback as a public event with empty EventArgs; with no subscribers it does
        /// nothing. frameStartStart feeds PageLoadStartEventHandler and frameLoadEnd feeds
        /// PageLoadFinishEventHandler.
        /// </summary>
        private void componentInitializedEvent()
        {
            EventArgs arge = new EventArgs();
            if (ComponentInitializedEventHandler != null)
            {
                ComponentInitializedEventHandler(this, arge);
            }
        }

        public event EventHandler DocumentCompletedEventHandler;
        private void documentComplete()
        {
            EventArgs arge = new EventArgs();
            if (DocumentCompletedEventHandler != null)
            {
                DocumentCompletedEventHandler(this, arge);
            }
        }

        public event EventHandler PageLoadFinishEventHandler;
        private void frameLoadEnd()
        {
            EventArgs arge = new EventArgs();
            if (PageLoadFinishEventHandler != null)
            {
                PageLoadFinishEventHandler(this, arge);
            }
        }

        public event EventHandler PageLoadStartEventHandler;
        private void frameStartStart()
        {
            EventArgs arge = new EventArgs();
            if (PageLoadStartEventHandler != null)
            {
                PageLoadStartEventHandler(this, arge);
            }
        }

        Form downloadForm = null;
        /// <summary>
        /// Called on each progress callback; the form is built once per download with a fixed size,
        /// no control box and centered on screen, then shown, brought to front and relabeled with
        /// this call's sizes.
        /// </summary>
        private void downloading(long totalSize, long loadedSize)
        {
            string total = CompareFileSize(totalSize);
            string loaded = CompareFileSize(loadedSize);
            if (downloadForm == null)
            {
                downloadForm = new Form();
                downloadForm.Text = "下载中";
                downloadForm.Width = 280;
                downloadForm.Height = 150;
                downloadForm.MaximizeBox = false;
                downloadForm.MinimizeBox = false;
                downloadForm.ControlBox = false;
                downloadForm.StartPosition = FormStartPosition.CenterScreen;
                {
                    Label label = new Label();
                    label.Left = 20;
                    label.Top = 50;
                    label.Width = 250;
                    label.Text = "已下载：" + loaded + "/" + total;
                    downloadForm.Controls.Add(label);
                }
            }
            downloadForm.Show();
            downloadForm.BringToFront();
            // Updates every Label on the form, which here is the single progress label, and
            // repaints it at once so progress shows between callbacks.
            foreach (Control ctrl in downloadForm.Controls)
            {
                if (ctrl is Label)
                {
                    Label label = (Label)ctrl;
                    label.Text = "已下载：" + loaded + "/" + total;
                    label.Update();
                }
            }
            downloadForm.Update();
        }

        /// <summary>
        /// Clearing downloadForm makes the next progress callback build a new form.
        /// </summary>
        private void downloaded()
        {
            if (downloadForm != null)
            {
                downloadForm.Close();
            }
            downloadForm = null;
        }
        private void ShowToolTipText(string text)
        {
            // Tooltips are skipped while no browser exists; an empty text removes any shown
            // tooltip.
            if (chrome == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(text))
            {
                myToolTip.RemoveAll();
                return;
            }

            // Inserts a line break every 40 characters, but each insert shifts later text, so
            // lines after the first hold 39 characters. Example: 85 characters give x = 2, breaks
            // at 40 and 80, and lines of 40, 39 and 6 characters.
            int cnt = text.Length;
            int fix = 40;
            int x = cnt / fix;
            for (int k = 1; k <= x; k++)
            {
                text = text.Insert(fix * k, "\n");
            }
            myToolTip.ShowAlways = false;
            myToolTip.UseAnimation = true;
            myToolTip.UseFading = true;
            // The screen pointer position is converted to this control's client coordinates, and
            // the tooltip is placed 20 px right and 10 px below it relative to chrome.
            Point mouseCurr = MousePosition;
            Point mouseClt = this.PointToClient(mouseCurr);
            myToolTip.Show(text, chrome, mouseClt.X + 20, mouseClt.Y + 10);
        }

        private void ConextMenuBeforeShow(long menuType, long editFlags, string imageUrl, string linkUrl, string selectText, string pageUrl, string frameUrl)
        {
            // Hands the right-click context (menu type, edit flags, image, link, selection, page
            // and frame URLs) to Menus before the popup menu appears.
            menus.SetMenuType(menuType, editFlags, imageUrl, linkUrl, selectText, pageUrl, frameUrl);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout setup; its one behavioral step is hooking Load, which is what creates chrome and
        /// calls Start.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.GrayText;
            this.Name = "ChromeWebBrowser";
            this.Size = new Size(527, 288);
            this.Load += new EventHandler(this.ChromeWebBrowser_Load);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Static caption store: SetLanguage overwrites only the MENU_TEXT_ fields, while the
    /// MENU_NAME_ values stay fixed for every language. Because the fields are static, a language
    /// change applies to all browser instances.
    /// </summary>
    class Constant
    {
        public static void SetLanguage(BrowserLanguage language)
        {
            switch (language)
            {
                case BrowserLanguage.Chinese:
                    MENU_TEXT_FORWARD = "前进";
                    MENU_TEXT_BACK = "返回";
                    MENU_TEXT_ALLSELECT = "全选";
                    MENU_TEXT_COPY = "复制";
                    MENU_TEXT_PASTE = "粘贴";
                    MENU_TEXT_SAVEIMG = "保存图片";
                    MENU_TEXT_PRINT = "打印";
                    MENU_TEXT_FLUSH = "刷新";
                    MENU_TEXT_VIEWSOURCE = "查看源码";
                    break;

                case BrowserLanguage.English:
                    MENU_TEXT_FORWARD = "Forward";
                    MENU_TEXT_BACK = "Back";
                    MENU_TEXT_ALLSELECT = "Select All";
                    MENU_TEXT_COPY = "Copy";
                    MENU_TEXT_PASTE = "Paste";
                    MENU_TEXT_SAVEIMG = "Save Image";
                    MENU_TEXT_PRINT = "Print";
                    MENU_TEXT_FLUSH = "Reload";
                    MENU_TEXT_VIEWSOURCE = "View Source";
                    break;
            }
        }
        /// <summary>
        /// Initial values match the Chinese set, so captions are Chinese before any SetLanguage
        /// call.
        /// </summary>
        public static string MENU_TEXT_FORWARD = "前进";
        public static string MENU_NAME_FORWARD = "menuForward";
        public static string MENU_TEXT_BACK = "返回";
        public static string MENU_NAME_BACK = "menuBack";
        public static string MENU_TEXT_ALLSELECT = "全选";
        public static string MENU_NAME_ALLSELECT = "all select";
        public static string MENU_TEXT_COPY = "复制";
        public static string MENU_NAME_COPY = "menuCopy";
        public static string MENU_TEXT_PASTE = "粘贴";
        public static string MENU_NAME_PASTE = "menuPaste";
        public static string MENU_TEXT_SAVEIMG = "保存图片";
        public static string MENU_NAME_SAVEIMG = "menuSaveImg";
        public static string MENU_TEXT_PRINT = "打印";
        public static string MENU_NAME_PRINT = "menuPrint";
        public static string MENU_TEXT_FLUSH = "刷新";
        public static string MENU_NAME_FLUSH = "menuFlush";
        public static string MENU_TEXT_VIEWSOURCE = "查看源码";
        public static string MENU_NAME_VIEWSOURCE = "menuViewSource";
    }
}
