/*
 * Shows one large picture at a time from a list passed in through navigation parameters, with
 * previous and next commands that wrap around at the ends. OnNavigatedTo stores the list and the
 * current picture. Each move updates the shared current-picture field, rewrites the one-based
 * position text and calls GetBigImage. GetBigImage asks the media service for a full-size bitmap
 * and falls back to the picture's own image source if none comes back. When a bitmap is found,
 * ChangeImageStretch picks the stretch mode from the size of the cached file.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Unity;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IService;
using QualaRix.IService.Medias;
using QualaRix.Medias.Views;
using QualaRix.Model.Client;
using QualaRix.Model.Server;
using System;
using System.Collections.ObjectModel;
using System.IO;
using QualaRix.Infrastructure;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace QualaRix.Medias.ViewModels
{
    public class PictureBroswerViewModel : DialogRegionViewModel
    {
        #region 变量
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private IMediasService _mediasService;

        /// <summary>
        /// 历史图片列表
        /// </summary>
        private ObservableCollection<Picture> _pictureList;
        /// <summary>
        /// The current picture. Its position is found each time with IndexOf on the list rather
        /// than kept as an index, so moves depend on how Picture instances compare for equality.
        /// </summary>
        private Picture _picture;
        #endregion

        #region 命令
        /// <summary>
        /// 下一张图片命令
        /// </summary>
        DelegateCommand _nextPictureCommand;

        public DelegateCommand NextPictureCommand
        {
            get { return _nextPictureCommand; }
        }

        /// <summary>
        /// 上一张图片命令
        /// </summary>
        DelegateCommand _lastPictureCommand;

        public DelegateCommand LastPictureCommand
        {
            get { return _lastPictureCommand; }
        }
        #endregion

        #region 属性
        private ImageSource _imageSource;
        /// <summary>
        /// 图片资源
        /// </summary>
        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                RaisePropertyChanged(() => ImageSource);
            }
        }

        private string _progressValue;
        /// <summary>
        /// 图片进度
        /// </summary>
        public string ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                RaisePropertyChanged(() => ProgressValue);
            }
        }

        private Stretch _imageStretch;
        /// <summary>
        /// 图片拉伸模式
        /// </summary>
        public Stretch ImageStretch
        {
            get { return _imageStretch; }
            set
            {
                _imageStretch = value;
                RaisePropertyChanged(() => ImageStretch);
            }
        }
        #endregion

        public PictureBroswerViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IMediasService mediasService)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _mediasService = mediasService;

            // The commands are created without a can-execute check, so both stay enabled and act
            // on whatever list OnNavigatedTo last stored.
            _nextPictureCommand = new DelegateCommand(NextPicture);
            _lastPictureCommand = new DelegateCommand(LastPicture);
        }

        /// <summary>
        /// 窗体打开
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Any failure while reading parameters or loading the image is logged and swallowed,
            // so the dialog keeps its previous picture and state.
            try
            {
                NavigationUri nUri = navigationContext.Uri as NavigationUri;
                // Only a navigation that carries the list changes state. The current picture is
                // read along with it and must be set before the position text is computed.
                if (nUri.ContainsParameter(ParameterKey.PICTURE_LIST))
                {
                    //获取当前图片指针和展示图片列表
                    _picture = nUri.GetParamater<string, Picture>(ParameterKey.CURRENT_PICTURE);
                    _pictureList = nUri.GetParamater<string, ObservableCollection<Picture>>(ParameterKey.PICTURE_LIST);
                    // The position text is one-based: a picture at index 2 of 5 shows "3/5".
                    ProgressValue = (_pictureList.IndexOf(_picture) + 1) + "/" + _pictureList.Count;
                    GetBigImage();
                }
            }
            catch (Exception e)
            {
                LoggingHelper.Error(string.Format("Exception Type:{0}\nException Message:{1}", e.GetType().ToString(), e.Message), e, true);
            }
        }

        /// <summary>
        /// 获取大尺寸图片
        /// </summary>
        private void GetBigImage()
        {
            BitmapImage imageSource = _mediasService.GetImage(_picture);
            // When the service returns no bitmap, the list's own image is shown unstretched and
            // the cached-file size check is skipped.
            if (imageSource == null)
            {
                ImageSource = _picture.ImageSource;
                ImageStretch = System.Windows.Media.Stretch.None;
                return;
            }
            ImageSource = imageSource;
            ChangeImageStretch();
        }

        private void LastPicture()
        {
            int index = _pictureList.IndexOf(_picture);
            // Going back from the first item wraps to the last, and so does a picture not found in
            // the list (index -1). With 5 pictures, index 0 becomes 4 and the text reads "5/5".
            if (index <= 0)
            {
                index = _pictureList.Count - 1;
            }
            else
            {
                index--;
            }
            _picture = _pictureList[index];
            ProgressValue = (index + 1) + "/" + _pictureList.Count;
            GetBigImage();
        }

        private void NextPicture()
        {
            int index = _pictureList.IndexOf(_picture);
            // Moving on from the last item wraps to the first: with 5 pictures, index 4 becomes 0
            // and the text reads "1/5". A picture not found gives -1, which steps to 0.
            if (index == _pictureList.Count - 1)
            {
                index = 0;
            }
            else
            {
                index++;
            }
            _picture = _pictureList[index];
            ProgressValue = (index + 1) + "/" + _pictureList.Count;
            GetBigImage();
        }

        /// <summary>
        /// 修改图片拉伸模式
        /// </summary>
        private void ChangeImageStretch()
        {
            // Reads the cached file in the temp folder to measure it, so the path is built by
            // appending picture.path to the temp path plus "qualaRix". If no file exists there,
            // ImageStretch keeps its previous value.
            string path = Path.GetTempPath() + "qualaRix" + _picture.path;
            if (File.Exists(path))
            {
                BitmapImage img = new BitmapImage(new Uri(path));
                // If either dimension is over its limit, the mode switches to Uniform so the whole
                // image fits. An 800 by 500 image is scaled because its width exceeds 687, while a
                // 600 by 400 image is shown at its natural size.
                if (img.Width > 687 || img.Height > 580)
                {
                    ImageStretch = Stretch.Uniform;
                }
                else
                {
                    ImageStretch = Stretch.None;
                }
            }
        }
    }
}
