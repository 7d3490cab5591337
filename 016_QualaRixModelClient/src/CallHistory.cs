/*
 * Client-side call record that adds a bindable selection flag and a display type name to the
 * server call record; both setters raise a property change through the inherited
 * RaisePropertyChanged only when the new value differs from the stored one.
 */
using QualaRix.Model.Server;

namespace QualaRix.Model.Client
{
    /// <summary>
    /// 通话记录
    /// </summary>
    public class CallHistory : ServerCallHistory
    {
        private bool _isChecked;
        private string _typeName;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }

        /// <summary>
        ///  显示类型
        /// </summary>
        public string TypeName
        {
            get { return _typeName; }
            set
            {
                if (value != _typeName)
                {
                    _typeName = value;
                    RaisePropertyChanged(() => TypeName);
                }
            }
        }
    }
}
