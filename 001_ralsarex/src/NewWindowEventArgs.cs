/*
 * Event data carrying one URL through NewUrl, an empty string until a handler or sender sets it.
 */
using System;

namespace ralsarex
{
    public class NewWindowEventArgs : EventArgs
    {
        private string _newurl = string.Empty;
        private string _title = string.Empty;

        public String NewUrl
        {
            get { return _newurl; }
            set { _newurl = value; }
        }

    }
}
