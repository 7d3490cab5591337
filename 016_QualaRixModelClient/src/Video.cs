/*
 * Holds one video from the phone for a list view: selection, local and phone paths, title and a
 * thumbnail. The four text and flag setters raise a change every time, while the thumbnail setter
 * compares first.
 */
using System.Linq.Expressions;
using QualaRix.Model.Server;
using System.Windows.Media.Imaging;

namespace QualaRix.Model.Client
{
    /// <summary>
    /// 影音文件
    /// </summary>
    public class Video : BaseModel
    {
        private bool _isChecked;
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        private string _localPath;

        /// <summary>
        /// 本地路径
        /// </summary>
        public string LocalPath
        {
            get { return _localPath; }
            set
            {
                _localPath = value;
                RaisePropertyChanged(() => LocalPath);
            }
        }

        private string title;
        /// <summary>
        /// 视频标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        private string mobilePath;
        /// <summary>
        /// 手机路径
        /// </summary>
        public string MobilePath
        {
            get { return mobilePath; }
            set
            {
                mobilePath = value;
                RaisePropertyChanged(() => MobilePath);
            }
        }
        /// <summary>
        /// The thumbnail starts null, unlike Picture's placeholder, so a row shows no image until
        /// one is assigned.
        /// </summary>
        private BitmapImage _bitmapIma;

        public BitmapImage ImageSourece
        {
            get { return _bitmapIma; }
            set
            {
                // BitmapImage does not override equality, so this compares references, and a new
                // BitmapImage of the same file still counts as a change.
                if (_bitmapIma != value)
                {
                    _bitmapIma = value;
                    RaisePropertyChanged(() => ImageSourece);
                }
            }
        }
    }
}
