// Stand-in for Expemerent.UI's bound controls (not served): each finds its element by Selector
// when the page loads, and raises the events the page's user gives it.
using System;
using System.Collections.Generic;
using Expemerent.UI.Behaviors;
using Expemerent.UI.Dom;

namespace Expemerent.UI.Controls
{
    public class BindableControl
    {
        private readonly Dictionary<string, string> pending = new Dictionary<string, string>();
        private Element element;
        internal string PendingText;

        public string Selector { get; set; }

        /// <summary>The element, once the page is loaded; what was set before is given to it.</summary>
        public Element Element
        {
            get { return element; }
            internal set
            {
                element = value;
                if (element == null)
                {
                    return;
                }
                foreach (var attribute in pending)
                {
                    element.Attributes[attribute.Key] = attribute.Value;
                }
                pending.Clear();
                if (PendingText != null)
                {
                    element.Text = PendingText;
                    PendingText = null;
                }
            }
        }

        public AttributeCollection Attributes { get { return new AttributeCollection(() => element, pending); } }

        public bool IsVisible
        {
            get { return !(Attributes["style"] ?? "").Replace(" ", "").Contains("display:none"); }
            set
            {
                string style = (Attributes["style"] ?? "").Replace("display:none;", "").Replace("display: none;", "");
                Attributes["style"] = value ? style : style + "display:none;";
            }
        }

        public bool IsEnabled
        {
            get { return Attributes["disabled"] == null; }
            set { Attributes["disabled"] = value ? null : "disabled"; }
        }

        public void SetFocus()
        {
            if (Element != null)
            {
                Element.Page.Focus(Element);
            }
        }

        public event EventHandler<BehaviorEventArgs> BehaviorEvent;

        public event EventHandler<Behaviors.MouseEventArgs> Mouse;

        internal virtual void OnBehavior(Element source)
        {
            var handler = BehaviorEvent;
            if (handler != null)
            {
                handler(this, new BehaviorEventArgs { Source = source, Element = Element });
            }
        }

        internal void OnMouse(MouseButtons buttons, MouseEvent mouseEvent)
        {
            var handler = Mouse;
            if (handler != null)
            {
                handler(this, new Behaviors.MouseEventArgs { MouseButtons = buttons, MouseEvent = mouseEvent, Element = Element });
            }
        }

        internal virtual void OnClick()
        {
        }

        internal virtual void OnTextChanged()
        {
        }
    }

    public class InputControl : BindableControl
    {
    }

    public class ButtonControl : InputControl
    {
        public event EventHandler Click;

        internal override void OnClick()
        {
            var handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class TextBoxControl : InputControl
    {
        public string Text
        {
            get { return Element == null ? PendingText : Element.Text; }
            set
            {
                if (Element == null)
                {
                    PendingText = value;
                }
                else
                {
                    Element.Text = value;
                }
            }
        }

        public event EventHandler TextChanged;

        internal override void OnTextChanged()
        {
            var handler = TextChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class CheckBoxControl : InputControl
    {
        public bool Checked
        {
            get { return Attributes["checked"] != null; }
            set { Attributes["checked"] = value ? "checked" : null; }
        }
    }
}
