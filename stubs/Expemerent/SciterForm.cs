// Stand-in for the Sciter HTML engine's WinForms host Expemerent.UI (not served; Sciter is a
// native renderer that does not run here). SciterForm and SciterControl are UserControls that
// load a page embedded in an assembly, bind their SciterControls to elements by selector, and
// show the page plainly as WinForms controls: text as labels, links, buttons and elements with
// an id as clickable labels, text inputs, checkboxes and radios usable. CSS is not applied. The
// page is shown again whenever its DOM changes. A click raises the bound controls'
// Mouse and BehaviorEvent twice (sinking, then bubbling) and ButtonControl.Click once; typing
// raises BehaviorEvent twice as well.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Expemerent.UI.Behaviors;
using Expemerent.UI.Controls;
using Expemerent.UI.Dom;
using Element = Expemerent.UI.Dom.Element;

namespace Expemerent.UI
{
    public class DocumentCompleteEventArgs : EventArgs
    {
    }

    /// <summary>The bound controls of a page; one added after the page loaded is bound at once.</summary>
    public class SciterControlCollection : Collection<BindableControl>
    {
        private readonly SciterForm owner;

        internal SciterControlCollection(SciterForm owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, BindableControl item)
        {
            base.InsertItem(index, item);
            owner.Page.Bind(item);
        }
    }

    public class SciterForm : UserControl
    {
        public SciterForm()
        {
            Page = new Page(this);
            SciterControls = new SciterControlCollection(this);
        }

        internal Page Page { get; private set; }

        internal void RaiseMouseDown()
        {
            OnMouseDown(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0));
        }

        public SciterControlCollection SciterControls { get; private set; }

        public event EventHandler<DocumentCompleteEventArgs> DocumentComplete;

        /// <summary>Loads the page embedded in T's assembly under path (e.g. "HTML/PanelTop.htm").</summary>
        public void LoadHtmlResource<T>(string path)
        {
            var assembly = typeof(T).Assembly;
            string suffix = "." + path.Replace('/', '.').Replace('\\', '.');
            string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                throw new FileNotFoundException("No embedded page " + path + " in " + assembly.GetName().Name);
            }
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                LoadHtml(reader.ReadToEnd());
            }
        }

        public void LoadHtml(string html)
        {
            Page.Load(html);
            foreach (var control in SciterControls)
            {
                Page.Bind(control);
            }
            Page.Render();
            var handler = DocumentComplete;
            if (handler != null)
            {
                handler(this, new DocumentCompleteEventArgs());
            }
        }

        public Element RootElement
        {
            get { return Page.Document == null ? null : Page.Wrap(Page.Document.DocumentElement); }
        }
    }

    public class SciterControl : SciterForm
    {
    }

    /// <summary>The page of one SciterForm and the WinForms controls that show it.</summary>
    internal class Page
    {
        /// <summary>
        /// Line breaks here follow from these tag names alone, whereas Sciter lays out each element
        /// by its CSS display value, so a styled span or div may break differently.
        /// </summary>
        private static readonly string[] Blocks = { "div", "p", "ul", "ol", "li", "table", "tr", "h1", "h2", "h3", "h4", "h5", "h6", "br", "dl", "dt", "dd", "form" };
        private readonly SciterForm host;
        private readonly FlowLayoutPanel panel;
        private readonly List<BindableControl> bound = new List<BindableControl>();
        private readonly Dictionary<IElement, Control> shown = new Dictionary<IElement, Control>();
        private bool dirty;
        private bool rendering;

        public Page(SciterForm host)
        {
            this.host = host;
            panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, WrapContents = true, BackColor = SystemColors.Window };
            host.Controls.Add(panel);
        }

        public AngleSharp.Html.Dom.IHtmlDocument Document { get; private set; }

        public IElement Hovered { get; private set; }

        public void Load(string html)
        {
            // Sciter draws in the form's own window, so the WinForms controls the form holds
            // stand above the page.
            panel.SendToBack();
            Document = new HtmlParser().ParseDocument(html);
        }

        public Element Wrap(IElement node)
        {
            return node == null ? null : new Element(node, this);
        }

        public void Bind(BindableControl control)
        {
            if (!bound.Contains(control))
            {
                bound.Add(control);
            }
            if (Document != null && control.Selector != null)
            {
                control.Element = Wrap(Document.QuerySelector(control.Selector));
            }
        }

        public void Changed()
        {
            dirty = true;
            if (rendering)
            {
                return;
            }
            if (host.IsHandleCreated && !host.IsDisposed)
            {
                host.BeginInvoke(new MethodInvoker(() => { if (dirty) { Render(); } }));
            }
            else if (!host.IsDisposed)
            {
                Render();
            }
        }

        public void Focus(Element element)
        {
            Control control;
            if (shown.TryGetValue(element.Node, out control))
            {
                control.Focus();
            }
        }

        public void Render()
        {
            if (Document == null || host.IsDisposed)
            {
                return;
            }
            rendering = true;
            dirty = false;
            panel.SuspendLayout();
            // The field being typed in keeps the focus across the redraw.
            IElement focused = shown.Where(p => p.Value.Focused).Select(p => p.Key).FirstOrDefault();
            foreach (Control old in panel.Controls.Cast<Control>().ToList())
            {
                old.Dispose();
            }
            panel.Controls.Clear();
            shown.Clear();
            if (Document.Body != null)
            {
                Walk(Document.Body);
            }
            panel.ResumeLayout();
            Control again;
            if (focused != null && shown.TryGetValue(focused, out again))
            {
                again.Focus();
                var box = again as TextBox;
                if (box != null)
                {
                    box.SelectionStart = box.TextLength;
                }
            }
            rendering = false;
        }

        private static bool Hidden(IElement node)
        {
            // Here only an inline display:none, a script element or a style element hides an
            // element; Sciter also hides whatever the page's style sheets hide.
            return (node.GetAttribute("style") ?? "").Replace(" ", "").Contains("display:none") || node.LocalName == "script" || node.LocalName == "style";
        }

        private bool Clickable(IElement node)
        {
            return node.LocalName == "a" || node.LocalName == "button" || node.LocalName == "li" || node.HasAttribute("id")
                || bound.Any(c => c.Element != null && c.Element.Node == node);
        }

        private void Walk(IElement node)
        {
            if (Hidden(node))
            {
                return;
            }
            string type = (node.GetAttribute("type") ?? "text").ToLowerInvariant();
            if (node.LocalName == "input" && (type == "checkbox" || type == "radio"))
            {
                var box = type == "checkbox" ? (ButtonBase)new CheckBox { AutoCheck = false, Checked = node.HasAttribute("checked") }
                    : new RadioButton { AutoCheck = false, Checked = node.HasAttribute("checked") };
                box.Text = node.GetAttribute("title") ?? "";
                box.AutoSize = true;
                box.Click += (s, e) => Toggle(node, type);
                Add(node, box, false);
                return;
            }
            if (node.LocalName == "input" && (type == "button" || type == "submit"))
            {
                var button = new Button { Text = node.GetAttribute("value") ?? "", AutoSize = true };
                button.Click += (s, e) => Dispatch(node);
                Add(node, button, false);
                return;
            }
            if (node.LocalName == "input" || node.LocalName == "textarea")
            {
                var text = new TextBox { Text = node.LocalName == "input" ? node.GetAttribute("value") ?? "" : node.TextContent, Width = 200, Multiline = node.LocalName == "textarea" };
                if (text.Multiline)
                {
                    text.Height = 60;
                }
                int max;
                if (int.TryParse(node.GetAttribute("maxlength"), out max))
                {
                    text.MaxLength = max;
                }
                text.Enabled = !node.HasAttribute("disabled");
                text.TextChanged += (s, e) => Typed(node, text.Text);
                text.MouseDown += (s, e) => Dispatch(node);
                Add(node, text, false);
                return;
            }
            bool onlyText = node.Children.All(c => !Blocks.Contains(c.LocalName) && !Clickable(c) && c.LocalName != "input" && c.LocalName != "textarea");
            if (Clickable(node) && onlyText)
            {
                string label = Squash(node.TextContent);
                if (label.Length == 0)
                {
                    if (node.LocalName != "a" && node.LocalName != "button")
                    {
                        return;
                    }
                    label = "[" + (node.GetAttribute("title") ?? (string.IsNullOrEmpty(node.Id) ? null : node.Id) ?? node.GetAttribute("name") ?? node.GetAttribute("class") ?? node.LocalName) + "]";
                }
                var link = new LinkLabel { Text = label, AutoSize = true, Enabled = !node.HasAttribute("disabled") };
                link.LinkClicked += (s, e) => Dispatch(node);
                Add(node, link, Blocks.Contains(node.LocalName));
                return;
            }
            foreach (var child in node.ChildNodes)
            {
                var element = child as IElement;
                if (element != null)
                {
                    Walk(element);
                }
                else if (child.NodeType == NodeType.Text && Squash(child.TextContent).Length > 0)
                {
                    Add(null, new Label { Text = Squash(child.TextContent), AutoSize = true }, false);
                }
            }
            if (Blocks.Contains(node.LocalName) && panel.Controls.Count > 0)
            {
                panel.SetFlowBreak(panel.Controls[panel.Controls.Count - 1], true);
            }
        }

        private static string Squash(string text)
        {
            return string.Join(" ", (text ?? "").Split(new[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private void Add(IElement node, Control control, bool breakAfter)
        {
            if (node != null)
            {
                shown[node] = control;
                control.MouseEnter += (s, e) => Hovered = node;
                control.MouseLeave += (s, e) => { if (Hovered == node) { Hovered = null; } };
            }
            panel.Controls.Add(control);
            if (breakAfter)
            {
                panel.SetFlowBreak(control, true);
            }
        }

        private void Toggle(IElement node, string type)
        {
            if (type == "radio")
            {
                string name = node.GetAttribute("name");
                foreach (var other in Document.QuerySelectorAll("input[type=radio]").Where(r => r.GetAttribute("name") == name))
                {
                    other.RemoveAttribute("checked");
                }
                node.SetAttribute("checked", "checked");
            }
            else
            {
                // Sciter's click changes the box's state, not its attribute: a handler that reads
                // the attribute (a table row's box) sets it itself. A bound CheckBoxControl reads
                // the new state as Checked, and a box that no handler changes follows its state.
                bool before = node.HasAttribute("checked");
                bool own = bound.Any(c => c is CheckBoxControl && c.Element != null && c.Element.Node == node);
                if (own)
                {
                    Flip(node);
                }
                Dispatch(node);
                if (!own && node.HasAttribute("checked") == before)
                {
                    Flip(node);
                    Render();
                }
                return;
            }
            dirty = true;
            Dispatch(node);
        }

        private void Flip(IElement node)
        {
            if (node.HasAttribute("checked"))
            {
                node.RemoveAttribute("checked");
            }
            else
            {
                node.SetAttribute("checked", "checked");
            }
            dirty = true;
        }

        private void Typed(IElement node, string text)
        {
            if (node.LocalName == "input")
            {
                node.SetAttribute("value", text);
            }
            else
            {
                node.TextContent = text;
            }
            foreach (var control in bound.Where(c => c.Element != null && c.Element.Node == node).ToList())
            {
                control.OnTextChanged();
            }
            // Like a click, a change goes down to the element and back up (sinking, bubbling).
            var controls = Containing(node).ToList();
            foreach (var control in controls.Concat(Enumerable.Reverse(controls)))
            {
                control.OnBehavior(Wrap(node));
            }
        }

        /// <summary>The bound controls whose element is node or holds it, outermost first.</summary>
        private IEnumerable<BindableControl> Containing(IElement node)
        {
            return bound.Where(c => c.Element != null && (c.Element.Node == node || c.Element.Node.Contains(node)))
                .OrderBy(c => Depth(c.Element.Node)).ToList();
        }

        private static int Depth(INode node)
        {
            int depth = 0;
            for (var n = node.Parent; n != null; n = n.Parent)
            {
                depth++;
            }
            return depth;
        }

        /// <summary>A click on node, as Sciter reports it to the bound controls.</summary>
        public void Dispatch(IElement node)
        {
            Hovered = node;
            rendering = true;
            try
            {
                var controls = Containing(node).ToList();
                var source = Wrap(node);
                foreach (var control in controls)
                {
                    control.OnMouse(Behaviors.MouseButtons.Left, MouseEvent.MouseLBtnDown);
                    control.OnBehavior(source);
                }
                foreach (var control in Enumerable.Reverse(controls))
                {
                    control.OnMouse(Behaviors.MouseButtons.Left, MouseEvent.MouseLBtnDown);
                    control.OnBehavior(source);
                }
                // Sciter draws in the form's own window: the press reaches the form's MouseDown
                // after the elements' events, and the click follows on release.
                host.RaiseMouseDown();
                foreach (var control in Enumerable.Reverse(controls))
                {
                    control.OnClick();
                }
            }
            finally
            {
                rendering = false;
            }
            if (dirty && !host.IsDisposed)
            {
                Render();
            }
        }
    }
}
