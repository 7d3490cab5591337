// Stand-in for libfuncs, the program's Chromium browser control (not served; Chromium is a
// native renderer that does not run here). ChromeApp fetches a page over HTTP (so through the
// http_proxy setting) and shows it plainly: text as labels, links as clickable labels. There is
// no JavaScript engine: a link "javascript:obj.method('arg')" calls that method of the object
// registered under obj (RegisterJsObject), as the page's script would; a link to another
// scheme (such as the program's own) is handed to the new-window listener; an http link is
// loaded. The registered listeners fire as a page loads (frame start, document complete, frame
// end); the others are kept for the callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;

namespace libfuncs
{
    public delegate void DocumentCompletedEvent();
    public delegate void FrameLoadStartEvent();
    public delegate void FrameLoadEndEvent();
    public delegate void FileDownloadCompletedEvent();
    public delegate void ComponentInitialized();
    public delegate void ElementEventListener();
    public delegate void FileDownloadingEvent(long totalSize, long loadedSize);
    public delegate void ToolTipEventListener(string text);
    public delegate void ContextMenuBeforeEvent(long menuType, long editFlags, string imageUrl, string linkUrl, string selectText, string pageUrl, string frameUrl);
    public delegate void NewWindowEvent(string newUrl);
    public delegate string CallCSharpMethodListener(string methodName, string paramValues);
    public delegate void CacheConnectListener(string dbName);
    public delegate int CacheExecuteListener(string commandText);
    public delegate string CacheQueryListener(string commandText);
    public delegate void CacheCloseListener();

    public class CSettings
    {
        public string Locale { get; set; }
    }

    public class BrowserCore
    {
        internal BrowserCore()
        {
        }

        public string Address { get; internal set; }
    }

    public class ChromeApp : Panel
    {
        private readonly Dictionary<string, object> jsObjects = new Dictionary<string, object>();
        private readonly List<Delegate> listeners = new List<Delegate>();
        private readonly List<string> history = new List<string>();
        private readonly FlowLayoutPanel page = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
        private int position = -1;
        private IDocument document;

        public ChromeApp() : this(new CSettings())
        {
        }

        public ChromeApp(CSettings settings)
        {
            Settings = settings;
            Core = new BrowserCore();
            Controls.Add(page);
        }

        public CSettings Settings { get; private set; }

        public BrowserCore Core { get; private set; }

        public bool IsBrowserInitialized { get { return true; } }

        public string Address { get { return Core.Address; } }

        public string Title { get { return document == null ? null : document.Title; } }

        public bool CanGoForward { get { return position < history.Count - 1; } }

        public bool CanGoBack { get { return position > 0; } }

        public void RegisterJsObject(string name, object obj)
        {
            jsObjects[name] = obj;
        }

        public void RegisterEvent(Delegate listener)
        {
            listeners.Add(listener);
            if (listener is ComponentInitialized)
            {
                ((ComponentInitialized)listener)();
            }
        }

        private void Raise<T>(Action<T> call) where T : class
        {
            foreach (var listener in listeners.OfType<T>().ToList())
            {
                call(listener);
            }
        }

        public void Load(string url)
        {
            history.RemoveRange(position + 1, history.Count - position - 1);
            history.Add(url);
            position = history.Count - 1;
            Show(url);
        }

        private void Show(string url)
        {
            Core.Address = url;
            Raise<FrameLoadStartEvent>(l => l());
            string html;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    html = client.DownloadString(url.Trim());
                }
            }
            catch (Exception ex)
            {
                html = "<html><head><title></title></head><body>" + WebUtility.HtmlEncode(ex.Message) + "</body></html>";
            }
            LoadHtml(html);
        }

        public void LoadHtml(string html)
        {
            document = new HtmlParser().ParseDocument(html);
            Render();
            Raise<DocumentCompletedEvent>(l => l());
            Raise<FrameLoadEndEvent>(l => l());
        }

        private void Render()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(Render));
                return;
            }
            page.SuspendLayout();
            page.Controls.Clear();
            if (document.Body != null)
            {
                Walk(document.Body);
            }
            page.ResumeLayout();
        }

        private void Walk(IElement node)
        {
            foreach (var child in node.ChildNodes)
            {
                var element = child as IElement;
                if (element == null)
                {
                    string text = child.TextContent.Trim();
                    if (text.Length > 0)
                    {
                        page.Controls.Add(new Label { Text = text, AutoSize = true });
                    }
                    continue;
                }
                if (element.LocalName == "script" || element.LocalName == "style")
                {
                    continue;
                }
                if (element.LocalName == "a")
                {
                    string href = element.GetAttribute("href") ?? "";
                    var link = new LinkLabel { Text = element.TextContent.Trim(), AutoSize = true, Tag = href };
                    link.LinkClicked += (s, e) => Follow(href);
                    page.Controls.Add(link);
                    continue;
                }
                Walk(element);
                if ((element.LocalName == "li" || element.LocalName == "div" || element.LocalName == "p" || element.LocalName.StartsWith("h")) && page.Controls.Count > 0)
                {
                    page.SetFlowBreak(page.Controls[page.Controls.Count - 1], true);
                }
            }
        }

        /// <summary>What the page does for a link. A javascript: link is percent-decoded first, as
        /// browsers do.</summary>
        public void Follow(string href)
        {
            if (href.StartsWith("javascript:"))
            {
                href = Uri.UnescapeDataString(href);
            }
            var call = Regex.Match(href, @"^javascript:\s*(\w+)\.(\w+)\('(.*)'\)\s*;?$");
            if (call.Success)
            {
                object target;
                if (jsObjects.TryGetValue(call.Groups[1].Value, out target))
                {
                    target.GetType().GetMethod(call.Groups[2].Value).Invoke(target, new object[] { call.Groups[3].Value.Replace("\\'", "'") });
                }
                return;
            }
            if (href.StartsWith("http://") || href.StartsWith("https://"))
            {
                Load(href);
                return;
            }
            Raise<NewWindowEvent>(l => l(href));
        }

        public void SetCookiePath(string path)
        {
        }

        public string GetElementValueById(string id)
        {
            var element = document == null ? null : document.GetElementById(id);
            return element == null ? null : element.GetAttribute("value") ?? element.TextContent;
        }

        public void SetElementValueById(string id, string value)
        {
            var element = document == null ? null : document.GetElementById(id);
            if (element != null)
            {
                element.SetAttribute("value", value);
                Render();
            }
        }

        public void AddElementEventListener(string id, string eventName, ElementEventListener listener)
        {
            listeners.Add(listener);
        }

        /// <summary>No script engine: a script is not run, but written to the console.</summary>
        public void ExecuteScript(string script)
        {
            Console.WriteLine("ExecuteScript: " + script);
        }

        public object EvaluateScript(string script)
        {
            return null;
        }

        public void Forward()
        {
            if (CanGoForward)
            {
                Show(history[++position]);
            }
        }

        public void Back()
        {
            if (CanGoBack)
            {
                Show(history[--position]);
            }
        }

        public void Reload()
        {
            if (position >= 0)
            {
                Show(history[position]);
            }
        }

        public void Stop()
        {
        }

        public void Undo()
        {
        }

        public void SelectAll()
        {
        }

        public void Copy()
        {
        }

        public void Paste()
        {
        }

        public void Print()
        {
        }

        public void ViewSource()
        {
        }

        public string GetUserAgent()
        {
            return "QualaRix stand-in browser";
        }
    }
}
