/*
 * Describes one e-book file for a list that shows it both on the computer and on the phone. It
 * holds the format, the local and phone paths, the file name, the modified time and the size, plus
 * a selection flag. All values, including size and time, are stored as ready-made strings. Each
 * setter stores and then raises a change unconditionally, so even reassigning the same value
 * notifies bound views.
 */
using QualaRix.Model.Server;
using System.Linq.Expressions;

namespace QualaRix.Model.Client
{
    /// <summary>
    /// 书
    /// </summary>
    public class Ebook : BaseModel
    {
        private string _format;
        /// <summary>
        /// 格式：pdf、txt、epub
        /// </summary>
        public string Format
        {
            get { return _format; }
            set
            {
                // No equality check precedes the notification, unlike the task classes, so
                // repeated writes of one value each refresh bindings.
                _format = value;
                RaisePropertyChanged(() => Format);
            }
        }

        private string _localpath;
        /// <summary>
        /// 本地路径
        /// </summary>
        public string Localpath
        {
            get { return _localpath; }
            set
            {
                _localpath = value;
                RaisePropertyChanged(() => Localpath);
            }
        }

        private string _remotepath;
        /// <summary>
        /// 手机路径
        /// </summary>
        public string Remotepath
        {
            get { return _remotepath; }
            set
            {
                _remotepath = value;
                RaisePropertyChanged(() => Remotepath);
            }
        }

        private string _name;
        /// <summary>
        /// 文件名
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        private string _revisetime;
        /// <summary>
        /// 修改日期
        /// </summary>
        public string Revisetime
        {
            get { return _revisetime; }
            set
            {
                _revisetime = value;
                RaisePropertyChanged(() => Revisetime);
            }
        }


        /// <summary>
        /// Size is kept only as display text with no numeric counterpart, unlike Music, which adds
        /// OrginSize.
        /// </summary>
        private string _size;
        /// <summary>
        /// 文件大小
        /// </summary>
        public string Size
        {
            get { return _size; }
            set
            {
                _size = value;
                RaisePropertyChanged(() => Size);
            }
        }

        private bool _isCheck;

        public bool IsChecked
        {
            get { return _isCheck; }
            set
            {
                _isCheck = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }
    }
}
