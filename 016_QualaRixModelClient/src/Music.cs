/*
 * Holds one song from the phone for a list view: album, artist, phone path, title, and size and
 * duration text. It also holds row state: selection, playing, an enabled flag, an IsInLocal flag,
 * a play-button image and two button visibilities. Most setters store the value and raise a change
 * every time, while the two Visibility properties compare first and stay silent on an unchanged
 * value. OrginSize is a plain auto-property without notification, so bindings to it do not refresh
 * when it changes.
 */
using System.Linq.Expressions;
using QualaRix.Model.Server;
using System.Windows;
namespace QualaRix.Model.Client
{
    public class Music : BaseModel
    {
        private bool _isChecked = false;
        private bool _isPlaying = false;
        /// <summary>
        /// _data backs Mobilepath, and the property name, not the field name, is what bindings see.
        /// </summary>
        private string _data;

        private string _album;
        /// <summary>
        /// 专辑
        /// </summary>
        public string Album
        {
            get { return _album; }
            set
            {
                _album = value;
                RaisePropertyChanged(() => Album);
            }
        }

        private string _artist;

        /// <summary>
        /// 作者
        /// </summary>
        public string Artist
        {
            get { return _artist; }
            set
            {
                _artist = value;
                RaisePropertyChanged(() => Artist);
            }
        }

        /// <summary>
        /// 手机路径
        /// </summary>
        public string Mobilepath
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged(() => Mobilepath);
            }
        }

        private string _title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        private string _size;
        /// <summary>
        /// 大小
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

        /// <summary>
        /// Numeric size beside the Size text; as an int it cannot store values above int.MaxValue
        /// (2,147,483,647).
        /// </summary>
        public int OrginSize { get; set; }

        private string _time;
        /// <summary>
        /// 时长：分钟：秒
        /// </summary>
        public string Time
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged(() => Time);
            }
        }

        /// <summary>
        /// Milliseconds are kept as a string rather than a number, so any arithmetic on them needs
        /// parsing first.
        /// </summary>
        private string millisecond;
        /// <summary>
        /// 毫秒
        /// </summary>
        public string Millisecond
        {
            get { return millisecond; }
            set
            {
                millisecond = value;
                RaisePropertyChanged(() => Millisecond);
            }
        }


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
        /// IsPlaying is independent of ImageSourece here; changing one does not update the other.
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                RaisePropertyChanged(() => IsPlaying);
            }
        }

        /// <summary>
        /// Starts at an image inside the QualaRix.Resources assembly, so each row shows that
        /// picture until a caller assigns another path.
        /// </summary>
        private string _imageSourece = "/QualaRix.Resources;component/Images/Media/music/bofang.png";
        public string ImageSourece
        {
            get { return _imageSourece; }
            set
            {
                _imageSourece = value;
                RaisePropertyChanged(() => ImageSourece);
            }
        }

        /// <summary>
        /// With no initializer this starts at Visibility.Visible, the enum's zero value, while
        /// CacheBtnVisibility below starts Collapsed.
        /// </summary>
        private Visibility _playBtnVisibility;
        public Visibility PlayBtnVisibility
        {
            get { return _playBtnVisibility; }
            set
            {
                if (_playBtnVisibility != value)
                {
                    _playBtnVisibility = value;
                    RaisePropertyChanged(() => PlayBtnVisibility);
                }
            }
        }
        private Visibility _cacheBtnVisibility = Visibility.Collapsed;
        public Visibility CacheBtnVisibility
        {
            get { return _cacheBtnVisibility; }
            set
            {
                if (_cacheBtnVisibility != value)
                {
                    _cacheBtnVisibility = value;
                    RaisePropertyChanged(() => CacheBtnVisibility);
                }
            }
        }
        /// <summary>
        /// Rows start enabled; IsInLocal and IsPlaying start false.
        /// </summary>
        private bool _isEnable=true;

        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                RaisePropertyChanged(() => IsEnable);
            }
        }

        private bool _isInLocal;

        public bool IsInLocal
        {
            get { return _isInLocal; }
            set
            {
                _isInLocal = value;
                RaisePropertyChanged(() => IsInLocal);
            }
        }

      

    }
}
