// Stand-in for Expemerent.UI's behavior events (not served): what a handler reads of a click.
using System;
using Expemerent.UI.Dom;

namespace Expemerent.UI.Behaviors
{
    public enum MouseButtons
    {
        None = 0,
        Left = 1,
        Right = 2,
        Middle = 4,
        Primary = Left
    }

    public enum MouseEvent
    {
        MouseEnter,
        MouseLeave,
        MouseMove,
        MouseUp,
        MouseLBtnDown,
        MouseDClick,
        Down = MouseLBtnDown,
        ButtonDown = MouseLBtnDown
    }

    public class BehaviorEventArgs : EventArgs
    {
        /// <summary>The element the user acted on.</summary>
        public Element Source { get; set; }

        /// <summary>The element of the control whose handler runs.</summary>
        public Element Element { get; set; }
    }

    public class MouseEventArgs : EventArgs
    {
        public MouseButtons MouseButtons { get; set; }

        public MouseEvent MouseEvent { get; set; }

        public Element Element { get; set; }
    }
}
