/*
 * Adds list-view state to a phone picture: a selection flag, a displayed BitmapImage and a plain
 * path string.
 */
using System.Linq.Expressions;
using QualaRix.Model.Server;
using System;
using System.Windows.Media.Imaging;

namespace QualaRix.Model.Client
{
    public class Picture : ServerPicture
    {
        /// <summary>
        /// path and IsSetImageSource are plain properties that raise no change notification, unlike
        /// IsChecked and ImageSource.
        /// </summary>
        private string _path = string.Empty;
        public string path
        {
            get { return _path; }
            set { _path = value; }
        }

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

        /// <summary>
        /// Every Picture builds its own placeholder BitmapImage from a resource path when
        /// constructed, and shows it until a real image is assigned.
        /// </summary>
        private BitmapImage imageSource=new BitmapImage(new Uri("/QualaRix.Resources;component/Images/Media/photo_default_150.png", UriKind.RelativeOrAbsolute));
        /// <summary>
        /// 图片源
        /// </summary>
        public BitmapImage ImageSource
        {
            get { return imageSource; }
            set
            {
                imageSource = value;
                RaisePropertyChanged(() => ImageSource);
            }
        }

        public bool IsSetImageSource { get; set; }
    }
}
