/*
 * Puts one browser engine inside a WinForms user control and passes the engine's callbacks on as
 * .NET events. A static field holds the engine, so every instance of the control shares it.
 * Loading the control creates the engine on first use and calls Start. Start registers each
 * callback: page and frame loads raise the public events, download progress drives a small
 * progress window and tooltip text appears near the mouse. The four cache callbacks go straight to
 * a CacheDB that opens, queries and closes a local SQLite file. CallMethod lets the engine call
 * public methods of the hosting form by name, and most other public members forward to the engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using libfuncs;
using QualaRix.Common;
using System.Reflection;
using System.Data.SQLite;


namespace ralsarex
{
    /// <summary>
    /// Signature of newWindowEventHandler, which receives the URL of the requested new window.
    /// </summary>
    public delegate void NewWindowEventHandler(ChromeWebBrowser sender, NewWindowEventArgs e);

    public class CSharpBrowserSettings : CSettings
    {
        public CSharpBrowserSettings()
            : base()
        {
           
        }
    }


    /// <summary>
    /// Event data for DocumentCompletedEventHandler and PageLoadStartEventHandler; Sender holds the
    /// shared engine, not this control.
    /// </summary>
    public class ChromeResultArgs : EventArgs
    {
        public Object Sender;
   
        public string Uri
        {
            get;
            set;
        }

        /// <summary>
        /// documentComplete sets this to 1 when the loaded page has an empty title and to 0
        /// otherwise; page-start events leave it at its default of 0.
        /// </summary>
        public int ErroCode
        {
            get;
            set;
        }

        public ChromeResultArgs() { }
        public ChromeResultArgs(int erroCode, string uri, Object sender) {
            this.ErroCode = erroCode;
            this.Uri = uri;
            this.Sender = sender;
        }
    }

    public class NewWindowEventArgs : EventArgs
    {
        string _newurl = string.Empty;
        string _title = string.Empty;
        public string NewUrl
        {
            get { return _newurl; }
            set { _newurl = value; }
        }
    }


    public class ChromeWebBrowser : UserControl
    {
        public delegate void TCallBackElementEventListener();
        /// <summary>
        /// Static, so every ChromeWebBrowser in the process shares one engine; only a Load that
        /// finds it null creates it, and Free disposes it for all instances.
        /// </summary>
        private static ChromeApp chrome = null;
        private Menus menus;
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
        private CallCSharpMethodListener callMethod;
        private NewWindowEvent newWindow;
        /// <summary>
        /// Target of the four cache listeners that Start binds directly to its Connect, Execute,
        /// Query and Close methods.
        /// </summary>
        private CacheDB cachedb = new CacheDB();
        public event EventHandler ComponentInitializedEventHandler;
        public event EventHandler DocumentCompletedEventHandler;
        public event EventHandler PageLoadFinishEventHandler;
        public event EventHandler PageLoadStartEventHandler;
        private Form downloadForm;
        private System.ComponentModel.IContainer components = null;
        private ToolTip myToolTip = new ToolTip();
        private CSharpBrowserSettings _settings = new CSharpBrowserSettings();
        /// <summary>
        /// Keeps a reference to each wrapper delegate handed to the engine by
        /// AppendElementEventListener for as long as this control lives.
        /// </summary>
        private List<ElementEventListener> elementEventList = new List<ElementEventListener>();
    
        public ChromeWebBrowser()
        {
            this.InitializeComponent();
            // The property is static, so this turns off WinForms cross-thread checking for every
            // control in the process, not just this one.
            Control.CheckForIllegalCrossThreadCalls = false;
            
        }
        public ChromeWebBrowser(CSharpBrowserSettings settings)
            : this()
        {
            _settings = settings;
        }
        /// <summary>
        /// Only the Load that finds no engine builds the menus and switches the captions to
        /// English; every Load then calls Start to attach the shared engine to this control.
        /// </summary>
        private void ChromeWebBrowser_Load(object sender, EventArgs e)
        {
            
            if (chrome == null)
            {
                chrome = new ChromeApp(_settings);
                menus = new Menus(this);
                SetLanguage(BrowserLanguage.English);
                // The engine starts at 1x1; OpenUrl docks it to fill the control when it finds the
                // width still at 1.
                chrome.Width = 1;
                chrome.Height = 1;
                // Registers a CallbackObjectForJs instance with the engine under the name
                // callbackObj.
                chrome.RegisterJsObject("callbackObj", new CallbackObjectForJs());
                chrome.Click += new EventHandler(chrome_Click);
                chrome.MouseClick += new MouseEventHandler(chrome_MouseClick);          
            }
            Start();
           
        }

        private void chrome_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private void chrome_Click(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// Runs the page's get_status function. The package name is quoted but versionCode is
        /// inserted as written, so ("app", "12", 3) becomes get_status("app",12,3). Being static,
        /// it uses the shared engine and needs it to exist.
        /// </summary>
        public static void UpdateAppStatus(string appPkgName, string versionCode, int status)
        {
            string script = "get_status(\"" + appPkgName + "\"," + versionCode + "," + status + ")";
            chrome.ExecuteScript(script);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }
        /// <summary>
        /// Each registration is guarded by its own field, so repeated Start calls on one control
        /// register nothing twice. Free clears the load, download, initialization and tooltip
        /// fields, so those are registered again on a new engine.
        /// </summary>
        public void Start()
        {
            if (chrome != null)
            {
                if (componentInitialized == null)
                {
                    componentInitialized = new ComponentInitialized(this.componentInitializedEvent);
                    chrome.RegisterEvent(componentInitialized);
                }

                // Adding the shared engine to this control's Controls moves it out of any other
                // parent, so it shows in whichever control started last.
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
                if (callMethod == null)
                {
                    callMethod = new CallCSharpMethodListener(this.CallMethod);
                    chrome.RegisterEvent(callMethod);
                }
               
                if (newWindow == null)
                {
                    newWindow = new NewWindowEvent(this.NewWindowEvent);
                    chrome.RegisterEvent(newWindow);
                }

                // Keeps the engine above any other child controls in the z-order.
                chrome.BringToFront();
            }

        }

        /// <summary>
        /// Disposing and nulling the static engine affects every instance; the next Load of any
        /// control creates a new engine.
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
        /// Rewrites the static captions in Constant, then calls menus.Update; menus is only
        /// assigned in the Load that created the engine.
        /// </summary>
        public void SetLanguage(BrowserLanguage language)
        {
            Constant.SetLanguage(language);
            menus.Update();
        }
        /// <summary>
        /// Blocks the caller while pumping window messages with Application.DoEvents until the
        /// engine exists and reports IsBrowserInitialized, so this can be called before Load has
        /// run; the waits have no timeout.
        /// </summary>
        public void OpenUrl(string Url)
        {
            while (true)
            {
                if (chrome != null)
                {
                    break;
                }
                Application.DoEvents();
            }
            if (chrome != null)
            {
                while (true)
                {
                    if (chrome.IsBrowserInitialized)
                    {
                        break;
                    }
                    Application.DoEvents();
                }
                // A width still at 1 marks the first navigation, which switches the engine from
                // its placeholder size to filling the control.
                if (chrome.Width == 1) { 
                    chrome.Dock = DockStyle.Fill; 
                }
                chrome.Load(Url);
               
            }
        }

        public void SetCookiePath(string path) {
            if (chrome != null) {
                chrome.SetCookiePath(path);
            }
        }

        /// <summary>
        /// Returns an empty string when there is no engine.
        /// </summary>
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

        /// <summary>
        /// This and the forwarders below call the engine directly, so they need it to exist.
        /// </summary>
        public void Undo()
        {
            chrome.Undo();
        }
        public void Stop()
        {
            chrome.Stop();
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
        
        /// <summary>
        /// Wraps the parameterless callback in an ElementEventListener, stores it in
        /// elementEventList and asks the engine to attach it to element id for eventName.
        /// </summary>
        public void AppendElementEventListener(string id, string eventName, TCallBackElementEventListener callFunc)
        {
            ElementEventListener listener = new ElementEventListener(callFunc.Invoke);
            elementEventList.Add(listener);
            chrome.AddElementEventListener(id, eventName, listener);
        }
       

        public void ExecuteScript(string script)
        {
            if (chrome != null)
            {
                chrome.ExecuteScript(script);
               
            }
        }
        /// <summary>
        /// Returns null when there is no engine, otherwise whatever the engine evaluates.
        /// </summary>
        public object EvaluateScript(string script) {
            if (chrome != null){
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
        /// Formats a byte count using integer division, so results are cut off rather than rounded:
        /// 1023 gives "1023 B", 1536 gives "1 KB" and 5,500,000 gives "5 MB". Anything of 1 MB or
        /// more stays in MB.
        /// </summary>
        private string CompareFileSize(long size) { 
            string str=string.Empty;
            if (size < 1024)
            {
                str=size.ToString() + " B";
            }
            else if (size >= 1024 && size < 1024 * 1024)
            {
                long tmp = size / 1024;
                str = tmp.ToString() + " KB";
            }
            else {
                str = (size / 1024 / 1024).ToString() + " MB";
            }
            return str;
        
        }

        /// <summary>
        /// Looks up a public method by name on the form that contains this control. Each value is
        /// converted by the simple name of its parameter's type: String, Int32, Boolean and Double
        /// are handled, any other parameter receives null, and parsing follows the current culture.
        /// </summary>
        private string CallMethod(string methodName, string paramValues) {
            
            Type tp = this.FindForm().GetType();
            MethodInfo mi = tp.GetMethod(methodName);
            ParameterInfo[] paramInfos = mi.GetParameters();
            // The split limit is the parameter count, so the last parameter takes the rest of the
            // text, commas included: "x,y,z" for two string parameters gives "x" and "y,z". Fewer
            // values than parameters makes pvalues[index] throw, and text that cannot be parsed
            // makes Parse throw.
            string[] pvalues = paramValues.Split(new char[] { ',' }, paramInfos.Length);

            //params
            object[] paramValueList = new object[paramInfos.Length];

            

            int index = 0;
            foreach (ParameterInfo paramInfo in paramInfos)
            {
                switch (paramInfo.ParameterType.Name)
                {
                    case "String":
                        paramValueList[index] = pvalues[index];
                        break;
                    case "Int32":
                        paramValueList[index] = Int32.Parse(pvalues[index]);
                        break;
                    case "Boolean":
                        paramValueList[index] = Boolean.Parse(pvalues[index]);
                        break;
                    case "Double":
                        paramValueList[index] = Double.Parse(pvalues[index]);
                        break;
                }
                index++;
            }

            // The method's return value is passed back as its ToString text, and a null return
            // becomes an empty string.
            Object returnVal = mi.Invoke(this.FindForm(), paramValueList);
            string ret = string.Empty;

            if (returnVal != null) ret = returnVal.ToString();
            return ret;
        }
      
        /// <summary>
        /// Reads the address from the engine's Core and returns an empty string when there is no
        /// engine.
        /// </summary>
        public String Url
        {
            get {
                if (chrome != null)
                {
                    return chrome.Core.Address;
                }
                else {
                    return "";
                }
            }
        }
        public String UserAgent
        {
            get {
                return chrome.GetUserAgent();
            }
        }
        public String Title
        {
            get
            {
                return chrome.Title;
            }
        }
     
 
        /// <summary>
        /// This and the private handlers below are what the engine calls back; each raises its
        /// public event only when it has subscribers.
        /// </summary>
        private void componentInitializedEvent()
        {
            EventArgs e = new EventArgs();
            if (this.ComponentInitializedEventHandler != null)
            {
                ComponentInitializedEventHandler(this, e);
            }
        }
        private void documentComplete()
        {
            ChromeResultArgs res = new ChromeResultArgs();
            res.Sender = chrome;
            res.Uri = chrome.Address;
          
            // A page with no title is reported with ErroCode 1, for example a failed load that
            // leaves the title empty; a titled page gets 0.
            if (String.IsNullOrEmpty(chrome.Title))
            {
                res.ErroCode = 1;
            }
            else {
                res.ErroCode = 0;
            }

            if (this.DocumentCompletedEventHandler != null)
            {
                DocumentCompletedEventHandler(this, res);
            }
        }
        private void frameLoadEnd()
        {
            EventArgs e = new EventArgs();
            if (this.PageLoadFinishEventHandler != null)
            {
                PageLoadFinishEventHandler(this, e);
            }
        }
        private void frameStartStart()
        {
            ChromeResultArgs res = new ChromeResultArgs();
            res.Sender = chrome;
            res.Uri = chrome.Address;
            if (this.PageLoadStartEventHandler != null)
            {
                PageLoadStartEventHandler(this, res);
            }
        }

        /// <summary>
        /// Builds the progress window on the first progress callback and reuses it after that. Each
        /// call sets every Label's text to loaded/total, both formatted by CompareFileSize, and
        /// calls Update so the text repaints at once. ControlBox is off, so the window has no close
        /// button, and downloaded closes it.
        /// </summary>
        private void downloading(long totalSize, long loadedSize)
        {
            string totalStr = CompareFileSize(totalSize);
            string loadStr = CompareFileSize(loadedSize);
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
                Label label = new Label();
                label.Left = 20;
                label.Top = 50;
                label.Width = 250;
                label.Text = "已下载：" + loadStr + "/" + totalStr;
                downloadForm.Controls.Add(label);
            }
            downloadForm.Show();
            downloadForm.BringToFront();
            foreach(Control con in downloadForm.Controls){
                if(con is Label){
                   Label lab=(Label)con;
                   lab.Text = "已下载：" + loadStr + "/" + totalStr;
                   lab.Update();
                }
            }
            downloadForm.Update();

        }

        /// <summary>
        /// Closes the window and forgets it, so the next download builds a new one.
        /// </summary>
        private void downloaded() {
            if (downloadForm!= null)
            {
                downloadForm.Close();
            }
            downloadForm = null;
        }
        /// <summary>
        /// Empty text removes all tooltips. Otherwise the text is wrapped and shown 20 pixels right
        /// of and 10 pixels below the mouse, in this control's client coordinates.
        /// </summary>
        private void ShowToolTipText(string text) {
            if (chrome == null) { 
                return;
            }
            if (String.IsNullOrEmpty(text))
            {
                myToolTip.RemoveAll();
                return;
            }
             
            int strLen=text.Length;
            int maxCharNum = 40;
            int cutNum=strLen / maxCharNum;
            // Each insertion shifts the later text by one place, so after the first line each
            // break comes 39 original characters later: 100 characters become lines of 40, 39 and
            // 21.
            for (int i = 1; i <= cutNum; i++)
            {
                string newstr = text.Insert(maxCharNum * i, "\n");
                text=newstr;
            }
            myToolTip.ShowAlways = false;
            myToolTip.UseAnimation = true;
            myToolTip.UseFading = true;
            Point positionInScreen = MousePosition;
            Point positionInForm = this.PointToClient(positionInScreen);
            myToolTip.Show(text, chrome, positionInForm.X + 20, positionInForm.Y + 10);
        }
        private void ConextMenuBeforeShow(long menuType, long editFlags, string imageUrl, string linkUrl, string selectText, string pageUrl, string frameUrl)
        {
           
        }

        /// <summary>
        /// Raised by NewWindowEvent with the requested URL in NewWindowEventArgs.NewUrl.
        /// </summary>
        public event NewWindowEventHandler newWindowEventHandler;

        private void NewWindowEvent(string newUrl)
        {
            
            NewWindowEventArgs res = new NewWindowEventArgs();
            res.NewUrl = newUrl;
            if (this.newWindowEventHandler != null)
            {
                newWindowEventHandler(this, res);
            }
        }

        /// <summary>
        /// Disposes only the designer container; the shared engine is released by Free.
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
        /// Its key effect is hooking Load to ChromeWebBrowser_Load, which creates or attaches the
        /// engine.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.GrayText;
            this.Name = "ChromeWebBrowser";
            this.Size = new System.Drawing.Size(527, 288);
            this.Load += new System.EventHandler(this.ChromeWebBrowser_Load);
            this.ResumeLayout(false);
        }
    }
}
