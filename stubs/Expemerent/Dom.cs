// Stand-in for Expemerent.UI's DOM over the Sciter engine (not served): elements of the page,
// held in an AngleSharp document. Every change marks the page to be shown again.
using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;

namespace Expemerent.UI.Dom
{
    [Flags]
    public enum ElementState
    {
        None = 0,
        Hover = 1,
        Focus = 2,
        Checked = 4,
        Disabled = 8
    }

    /// <summary>The attributes of an element; assigning null removes one.</summary>
    public class AttributeCollection
    {
        private readonly Element element;
        private readonly Func<Element> bound;
        private readonly Dictionary<string, string> pending;

        internal AttributeCollection(Element element)
        {
            this.element = element;
        }

        /// <summary>The attributes of a bound control: set before the page loads, they are
        /// kept and given to its element when it is bound.</summary>
        internal AttributeCollection(Func<Element> bound, Dictionary<string, string> pending)
        {
            this.bound = bound;
            this.pending = pending;
        }

        public string this[string name]
        {
            get
            {
                var target = element ?? bound();
                if (target == null)
                {
                    string value;
                    return pending.TryGetValue(name, out value) ? value : null;
                }
                return target.Node.GetAttribute(name);
            }
            set
            {
                var target = element ?? bound();
                if (target == null)
                {
                    pending[name] = value;
                    return;
                }
                if (value == null)
                {
                    target.Node.RemoveAttribute(name);
                }
                else
                {
                    target.Node.SetAttribute(name, value);
                }
                target.Page.Changed();
            }
        }
    }

    public class ElementCollection
    {
        private readonly Element parent;

        internal ElementCollection(Element parent)
        {
            this.parent = parent;
        }

        public int Count { get { return parent.Node.Children.Length; } }

        public Element this[int index]
        {
            get { return parent.Page.Wrap(parent.Node.Children[index]); }
        }
    }

    public class Element
    {
        internal Element(IElement node, Page page)
        {
            Node = node;
            Page = page;
        }

        internal IElement Node { get; private set; }

        internal Page Page { get; private set; }

        public AttributeCollection Attributes { get { return new AttributeCollection(this); } }

        public ElementCollection Children { get { return new ElementCollection(this); } }

        public string Tag { get { return Node.LocalName; } }

        /// <summary>
        /// This stub never sets Focus, unlike Sciter, which reports an element's focus in its
        /// state; only Hover, Checked and Disabled are set here.
        /// </summary>
        public ElementState State
        {
            get
            {
                var state = ElementState.None;
                if (Page.Hovered != null && (Page.Hovered == Node || Node.Contains(Page.Hovered)))
                {
                    state |= ElementState.Hover;
                }
                if (Node.HasAttribute("checked"))
                {
                    state |= ElementState.Checked;
                }
                if (Node.HasAttribute("disabled"))
                {
                    state |= ElementState.Disabled;
                }
                return state;
            }
        }

        public string Text
        {
            get { return Node.LocalName == "input" || Node.LocalName == "textarea" ? Node.GetAttribute("value") ?? Node.TextContent : Node.TextContent; }
            set
            {
                if (Node.LocalName == "input")
                {
                    Node.SetAttribute("value", value);
                }
                else
                {
                    Node.TextContent = value;
                }
                Page.Changed();
            }
        }

        public string InnerHtml
        {
            get { return Node.InnerHtml; }
            set
            {
                Node.InnerHtml = value;
                Page.Changed();
            }
        }

        public string OuterHtml
        {
            get { return Node.OuterHtml; }
            set
            {
                var id = Node.Id;
                Node.OuterHtml = value;
                Page.Changed();
            }
        }

        /// <summary>The first element below this one that the CSS selector matches, or null.</summary>
        public Element Find(string selector)
        {
            var found = Node.QuerySelector(selector);
            return found == null ? null : Page.Wrap(found);
        }

        public void Delete()
        {
            Node.Remove();
            Page.Changed();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Element;
            return other != null && other.Node == Node;
        }

        public override int GetHashCode()
        {
            return Node.GetHashCode();
        }
    }
}
