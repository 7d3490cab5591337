/*
 * Client-side app record that adds bindable UI state to the server app detail: processing state,
 * download path, selection, image and icon location. Each setter raises a property change through
 * the inherited RaisePropertyChanged. Setting apkDownloadPath also announces IsCanUpdate, which
 * has no field of its own and is derived from that path.
 */
using QualaRix.Model.Server;
using QualaRix.Common.Tools;
using System.Windows.Media.Imaging;

namespace QualaRix.Model.Client
{
    /// <summary>
    /// 应用详细
    /// </summary>
    public class AppDetail : ServerAppDetail
    {
        private AppProcess _appProcess;
        private string _apkDownloadPath;
        private bool _isChecked;
        private BitmapImage _imageSource;
        private string iconLocation;

        /// <summary>
        /// 应用处理状态
        /// </summary>
        public AppProcess AppProcess 
        {
            get { return _appProcess; }
            set 
            {
                if (_appProcess != value)
                {
                    _appProcess = value; 
                    RaisePropertyChanged(() => AppProcess); 
                }
            }
        }

        /// <summary>
        /// 客户端版本号
        /// </summary>
        public string versionName { get; set; }

        /// <summary>
        /// 新版本推荐软件客户端下载地址（添加局域网后为局域网地址）
        /// 我的应用可升级列表中软件（添加局域网后为局域网地址）
        /// </summary>
        public string apkDownloadPath
        {
            get { return _apkDownloadPath; }
            set 
            {
                if (_apkDownloadPath != value)
                {
                    _apkDownloadPath = value;
                    RaisePropertyChanged(() => apkDownloadPath);
                    // IsCanUpdate is recomputed from apkDownloadPath on every read, so this extra
                    // notification is the only way bindings learn that its value may have changed.
                    RaisePropertyChanged(() => IsCanUpdate);
                }
            }
        }

        /// <summary>
        /// 我的应用是否可更新
        /// </summary>
        public bool IsCanUpdate
        {
            get
            {
                // Null and empty both mean not updatable: a path of "" gives false, and any
                // non-empty string, even whitespace, gives true.
                if (string.IsNullOrEmpty(apkDownloadPath))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if(value != _isChecked)
                {
                    _isChecked = value;
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }

        /// <summary>
        /// 对应图片
        /// </summary>
        public BitmapImage ImageSource
        {
            get { return _imageSource; }
            set
            {
                // Unlike the other setters in this class, ImageSource and IconLocation raise a
                // change on every assignment, even when the value is unchanged.
                _imageSource = value;
                RaisePropertyChanged(() => ImageSource);
            } 
        }

        /// <summary>
        /// 应用图标路径
        /// </summary>
        public string IconLocation
        {
            get { return iconLocation; }
            set
            {
                iconLocation = value;
                RaisePropertyChanged(() => IconLocation);
            }
        }
    }
}
