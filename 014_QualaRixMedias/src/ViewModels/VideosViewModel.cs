/*
 * Backs the video list page for a connected phone. Navigating to the page loads the list once
 * through the media service on a task, and a BackgroundWorker then queues a thumbnail fetch for
 * each video back onto the UI dispatcher. Import, export, delete and play each run their service
 * call on a task, wrapped by the progress service and followed by a message box. Import and delete
 * do not change the list themselves: it changes when AddVideos or DeleteVideos events are handled
 * on the dispatcher. The deleteAll flag stops a reload once a delete has emptied the list, and a
 * phone disconnect clears both the list and that flag.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.IDataService.DefineEvents;
using QualaRix.IService;
using QualaRix.IService.DefineEvents;
using QualaRix.IService.Medias;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Service.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using WinForm = System.Windows.Forms;

namespace QualaRix.Medias.ViewModels
{
    public class VideosViewModel : BaseViewModel
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Media and message-box services are injected, while the progress and phone-info services
        /// are resolved from the ServiceLocator at each use.
        /// </summary>
        IMediasService _mediasService;
        IMessageBoxService _messageBoxService;

        #region 定义属性
        /// <summary>
        /// Created lazily by the VideosList getter, so reads of VideosList never return null.
        /// </summary>
        private ObservableCollection<Video> _videoList;
        private bool _isClick;
        /// <summary>
        /// Starts true, so the select-all state is on before any load; it is set false when the
        /// list is empty or the load fails.
        /// </summary>
        private bool _isAll = true;
        ObservableCollection<ImageSource> _imageList;
        /// <summary>
        /// Created in InitMethod and started only from GetVideoList's load callback, which checks
        /// IsBusy first.
        /// </summary>
        BackgroundWorker _backgroundWorkerForVideo;
        private Visibility _nodataVisibility = Visibility.Collapsed;
        /// <summary>
        /// Set once a delete leaves the list empty; while true, GetVideoList returns without asking
        /// the service, and only ClearVideoCache on disconnect resets it.
        /// </summary>
        private bool deleteAll = false;
        #endregion

        #region 重写方法
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Called on every navigation, but GetVideoList fetches only when the list is empty, so
            // returning to the page keeps the current list.
            GetVideoList();
        }
        #endregion

        #region 构造函数
        DelegateCommand<Video> _addVideoCommand;
        DelegateCommand _selectAllCommand;
        DelegateCommand _exportVideoCommand;
        DelegateCommand _deleteVideoCommand;
        DelegateCommand<Video> _playVideoCommand;


        public VideosViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IMediasService mediaService, IMessageBoxService iMessageBoxService)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _mediasService = mediaService;
            _messageBoxService = iMessageBoxService;

            _changeGrey = new DelegateCommand(BtnChangeGrey);
            _addVideoCommand = new DelegateCommand<Video>(AddVideo);
            _selectAllCommand = new DelegateCommand(SelectAll);
            _exportVideoCommand = new DelegateCommand(ExportVideo);
            _deleteVideoCommand = new DelegateCommand(DeleteVideo);
            _playVideoCommand = new DelegateCommand<Video>(PlayVideo);
            // Handlers for added and deleted videos post their work to the dispatcher, because
            // VideosList is bound to the UI.
            _eventAggregator.GetEvent<AddVideos>().Subscribe(AddChange);//监听添加视频
            _eventAggregator.GetEvent<DeleteVideos>().Subscribe(DeleteChang);//监听删除视频
            // Subscribed through the aggregator resolved from the ServiceLocator rather than the
            // injected one; ClearVideoCache acts only on a disconnect.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PhoneConnectEvent>().Subscribe(ClearVideoCache);
            // Must run in the constructor, because the load callback in GetVideoList reads
            // _backgroundWorkerForVideo.IsBusy and would fail on a null worker.
            InitMethod();
        }

        public Visibility NoDataVisibility
        {
            get
            {
                return _nodataVisibility;
            }
            set
            {
                // Raises PropertyChanged only on a real change, so setting the same value
                // repeatedly causes no rebinding.
                if (_nodataVisibility != value)
                {
                    _nodataVisibility = value;
                    this.RaisePropertyChanged(() => this.NoDataVisibility);
                }
            }
        }

        public ObservableCollection<Video> VideosList
        {
            get
            {
                if (_videoList == null)
                {
                    _videoList = new ObservableCollection<Video>();
                }

                return _videoList;
            }

            set
            {
                if (_videoList == null)
                {
                    _videoList = new ObservableCollection<Video>();
                }
                // Replaces the whole collection instance, so views see the new list only through
                // the PropertyChanged raised next; assigning null makes the getter create a fresh
                // empty collection on the next read.
                _videoList = value;
                this.RaisePropertyChanged(() => this.VideosList);
            }

        }

        /// <summary>
        /// Set by SelectAll and BtnChangeGrey to whether at least one video is checked.
        /// </summary>
        public bool IsClick
        {
            get
            {
                return _isClick;
            }

            set
            {
                _isClick = value;
                this.RaisePropertyChanged(() => this.IsClick);
            }
        }

        /// <summary>
        /// Set false by BtnChangeGrey when there are no videos and by GetVideoList when loading
        /// yields none.
        /// </summary>
        public bool IsAll
        {
            get
            {
                return _isAll;
            }

            set
            {
                this._isAll = value;
                this.RaisePropertyChanged(() => this.IsAll);
            }
        }

        public ObservableCollection<ImageSource> ImageList
        {
            get
            {
                return _imageList;
            }

            set
            {
                this._imageList = value;
                this.RaisePropertyChanged(() => this.ImageList);
            }
        }

        /// <summary>
        /// 文件部分选中，部分未选中
        /// </summary>
        DelegateCommand _changeGrey;

        public DelegateCommand ChangeGrey
        {
            get
            {
                return _changeGrey;
            }
        }

        public DelegateCommand<Video> PlayVideoCommand
        {
            get
            {
                return _playVideoCommand;
            }
        }

        /// <summary>
        /// 导入视频
        /// </summary>
        public DelegateCommand<Video> AddVideoCommand
        {
            get
            {
                return _addVideoCommand;
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        public DelegateCommand SelectAllCommand
        {
            get
            {
                return _selectAllCommand;
            }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public DelegateCommand ExportVideoCommand
        {
            get
            {
                return _exportVideoCommand;
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteVideoCommand
        {
            get
            {
                return _deleteVideoCommand;
            }
        }

        #endregion

        #region 定义方法

        /// <summary>
        /// 初始化方法
        /// </summary>
        public void InitMethod()
        {
            _backgroundWorkerForVideo = new BackgroundWorker();
            _backgroundWorkerForVideo.WorkerReportsProgress = true;
            _backgroundWorkerForVideo.WorkerSupportsCancellation = true;
            // Only DoWork is attached, so IsBusy is the only completion signal that GetVideoList
            // can check.
            _backgroundWorkerForVideo.DoWork += new DoWorkEventHandler(_backgroundWorkerForVideo_DoWork);
        }

        /// <summary>
        /// 在后台获取视频数据中的缩略图
        /// </summary>
        void _backgroundWorkerForVideo_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread but only queues work: each thumbnail fetch is posted at
            // Background priority and then executes on the UI thread, so DoWork finishes once all
            // fetches are queued, not once they are fetched.
            foreach (var video in VideosList)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate()
                    {
                        // Each delegate captures its own video, because C# 5 and later give a
                        // foreach loop variable a fresh copy per iteration.
                        video.ImageSourece = _mediasService.GetThumbnail(1, video.MobilePath);
                    }));
            }
        }

        #endregion

        #region 添加视频
        /// <summary>
        /// 添加视频
        /// </summary>
        /// <param name="videoList"></param>
        private void AddVideo(Video videoList)
        {
            WinForm.OpenFileDialog fileDialog = new WinForm.OpenFileDialog();
            fileDialog.Filter = "所有支持类型(*.mp4,*.rmvb,*.avi，*.flv,*.3gp,*.wmv,*.f4v,*.mov,*.mkv,*.mpg)|*.mp4;*.flv;*.rmvb;*.3gp;*.wmv;*.f4v;*.mov;*.mkv;*.mpg;*.avi";
            // Several files can be picked at once, and the service receives all of them in one
            // AddVideoAsync call.
            fileDialog.Multiselect = true;
            if (fileDialog.ShowDialog() == WinForm.DialogResult.OK)
            {
                try
                {
                    var tmpList = fileDialog.FileNames.ToList();
                    if (tmpList != null)
                    {
                        //不管是视频还是音乐都是一次添加多个，当时开启一个线程多次调用服务端方法添加视频切音乐
                        Task.Factory.StartNew(() =>
                            {
                                ServiceLocator.Current.GetInstance<IProgressService>().Show("开始导入视频，请稍等...", null);

                                // The phone paths already listed are read on the task thread and
                                // passed to the service together with the chosen local files.
                                List<string> remotePathList = this.VideosList.Select(item => item.MobilePath).ToList();
                                // Blocking on Result keeps the task thread waiting, so the
                                // progress window stays open until the service answers.
                                var result = _mediasService.AddVideoAsync(tmpList, remotePathList).Result;
                                if (result.Result == StatusCode.OK)
                                {
                                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                                    _messageBoxService.Show("添加视频成功", true);
                                }
                                else
                                {
                                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                                    _messageBoxService.Show("添加视频失败," + result.Msg, true);
                                }

                                // Phone memory info is refreshed after both success and failure.
                                ServiceLocator.Current.GetInstance<GetPhoneInfoService>().GetPhoneMemoryInfo();
                            });
                    }
                }
                catch (Exception ex)
                {
                    // This catch covers only building the file list and starting the task;
                    // exceptions thrown inside the task are not caught here.
                    _messageBoxService.Show(ex.ToString(), true);
                }
            }

        }
        #endregion

        #region 全选


        private void SelectAll()
        {
            // An empty list returns at once, leaving IsClick unchanged.
            if (VideosList.Count > 0)
            {
                // Checks are set by walking a copy of the list rather than the
                // ObservableCollection itself.
                List<Video> VideosListTemp = VideosList.ToList<Video>();
                VideosListTemp.ForEach(item => { item.IsChecked = true; });

                if (VideosList.Where(item => item.IsChecked == true).Count() > 0)
                {
                    IsClick = true;
                }
                else
                {
                    IsClick = false;
                }
            }
        }
        #endregion

        #region 改变按钮的灰色


        /// <summary>
        /// Example: 3 videos with 1 checked gives IsAll true and IsClick true; 3 videos with none
        /// checked gives IsAll true and IsClick false; no videos sets both to false.
        /// </summary>
        private void BtnChangeGrey()
        {
            if (VideosList.Count > 0)
            {
                IsAll = true;
                IEnumerable<Video> temp = VideosList.Where(item => item.IsChecked == true);
                int Num = temp.Count();

                if (Num > 0)
                {
                    IsClick = true;
                }
                else
                {
                    IsClick = false;
                }
            }
            else
            {
                IsClick = false;
                IsAll = false;
            }

        }
        #endregion

        #region 视频播放

        /// <summary>
        /// 播放视频
        /// </summary>
        /// <param name="video"></param>
        private void PlayVideo(Video video)
        {
            // The video's MobilePath is read inside the task, and the blocking service call runs
            // off the UI thread.
            Task.Factory.StartNew(() =>
                {
                    string filepath = video.MobilePath;

                    var result = _mediasService.PlayVideo(filepath).Result;
                    // A message box appears only for StatusCode.ERROR; any other result shows
                    // nothing.
                    if (result.Result == StatusCode.ERROR)
                    {
                        _messageBoxService.Show(result.Msg, true);
                    }
                });
        }
        #endregion

        #region 视频导出
        /// <summary>
        /// 视频导出
        /// </summary>
        private void ExportVideo()
        {
            List<string> exportFileList = VideosList.Where(item => item.IsChecked).Select(item => item.MobilePath).ToList();
            // Nothing checked returns before the folder dialog opens.
            if (exportFileList.Count == 0)
            {
                return;
            }
            var folderDialog = new WinForm.FolderBrowserDialog() { Description = "选择导出路径", ShowNewFolderButton = true };
            var result = folderDialog.ShowDialog();
            if (result == WinForm.DialogResult.OK)
            {
                Task.Factory.StartNew(() =>
                {
                    ServiceLocator.Current.GetInstance<IProgressService>().Show("正在导出视频...", null);
                    // Read inside the task after the dialog has closed; exportFileList was
                    // captured before the dialog, so later check changes do not affect it.
                    var exportPath = folderDialog.SelectedPath;
                    var exportResult = _mediasService.ExportDatuimAsync(ResourceType.Video, exportPath, exportFileList).Result;
                    // The progress window is closed before the result is checked, so it closes on
                    // both outcomes; the failure message, unlike import, does not include
                    // result.Msg.
                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                    if (exportResult.Result == StatusCode.OK)
                    {
                        _messageBoxService.Show("导出成功", true);
                    }
                    else
                    {
                        _messageBoxService.Show("导出失败", true);
                    }
                });
            }


        }
        #endregion

        #region 删除视频


        /// <summary>
        /// 删除视频
        /// </summary>
        private void DeleteVideo()
        {
            if (VideosList.Count == 0)
            {
                return;
            }
            // The paths are captured before confirmation, so the videos checked when the command
            // ran are the ones deleted.
            var deleteVideoFileList = VideosList.Where(item => item.IsChecked).Select(item => item.MobilePath).ToList();
            if (deleteVideoFileList.Count == 0)
            {
                return;
            }


            _messageBoxService.ShowDialog("确定删除视频吗？", "警告", (dialogResult) =>
            {
                if (dialogResult == DialogResult.Yes)
                {
                    Task.Factory.StartNew(() =>
                    {
                        ServiceLocator.Current.GetInstance<IProgressService>().Show("正在删除视频，请稍等...", null);
                        var result = _mediasService.DeleteVideoAsync(deleteVideoFileList).Result;
                        if (result.Result == StatusCode.OK)
                        {
                            ServiceLocator.Current.GetInstance<IProgressService>().Close();
                            _messageBoxService.Show("删除成功", true);

                            // Reads the count on the task thread after the service returns; it is
                            // zero only if DeleteVideos events have already emptied the list, and
                            // DeleteChang sets the same flag itself.
                            if (VideosList.Count == 0)
                            {
                                deleteAll = true;
                            }
                        }
                        else
                        {
                            ServiceLocator.Current.GetInstance<IProgressService>().Close();
                            _messageBoxService.Show("删除失败", true);
                        }
                        ServiceLocator.Current.GetInstance<GetPhoneInfoService>().GetPhoneMemoryInfo();
                    });
                }
            }, DialogType.YesNo);
        }
        #endregion

        #region 加载视频
        /// <summary>
        /// 获取视频
        /// </summary>
        private void GetVideoList()
        {
            try
            {
                if (VideosList == null || VideosList.Count == 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // Checked again on the task because another load may have filled the list
                        // since the caller's check.
                        if (VideosList.Count > 0)
                        {
                            return;
                        }
                        // After a delete has emptied the list, no reload happens and
                        // NoDataVisibility is left unchanged here.
                        if (deleteAll)
                        {
                            return;
                        }
                        ServiceLocator.Current.GetInstance<IProgressService>().Show("正在获取视频，请稍等...", null);
                        var result = _mediasService.GetVideoListAsync().Result;
                        // The result is applied on the dispatcher because VideosList and the
                        // visibility properties are bound to the UI.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate()
                            {
                                if (result.Result == StatusCode.OK)
                                {
                                    // A busy worker is still fetching the thumbnails of a list an
                                    // earlier load of the same videos has just shown; that list
                                    // stays, as RunWorkerAsync would throw while the worker is
                                    // busy.
                                    if (result.Data != null && !_backgroundWorkerForVideo.IsBusy)
                                    {
                                        VideosList = result.Data;
                                        _backgroundWorkerForVideo.RunWorkerAsync();
                                    }
                                    // Covers an empty result and a null Data when nothing was
                                    // listed before; either case shows the no-data state and sets
                                    // IsAll false.
                                    if (VideosList.Count == 0)
                                    {
                                        NoDataVisibility = Visibility.Visible;
                                        this.IsAll = false;
                                    }
                                }
                                else
                                {
                                    NoDataVisibility = Visibility.Visible;
                                    this.IsAll = false;
                                }

                                // The progress window shown on the task is closed here on every
                                // path through this callback.
                                ServiceLocator.Current.GetInstance<IProgressService>().Close();
                            }));
                    });
                }


            }
            catch (Exception)
            {
                // Only exceptions from the synchronous part land here; failures inside the task
                // never reach this catch.
                NoDataVisibility = Visibility.Visible;
                this.IsAll = false;
            }
        }


        /// <summary>
        /// 添加播放视频
        /// </summary>
        /// <param name="args"></param>
        public void AddChange(MediasEventArgs<object> args)
        {
            Task.Factory.StartNew(new Action(delegate()
            {
                // The task only posts to the dispatcher, so building the Video, loading its image
                // and adding it all happen on the UI thread.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate()
                {
                    Video item = new Video();
                    // The title is the remote file name without its extension, for example
                    // "clip.mp4" gives "clip".
                    item.Title = Path.GetFileNameWithoutExtension(args.remotepath);
                    item.MobilePath = args.remotepath;
                    // The image comes from the first frame of the local file; if that yields
                    // nothing, the phone thumbnail is used, and if that is null, the packaged
                    // default image.
                    var imageUrl = _mediasService.CatchFirstFrame(args.localpath);
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        item.ImageSourece = new System.Windows.Media.Imaging.BitmapImage(new Uri(imageUrl));
                    }
                    else
                    {
                        System.Windows.Media.Imaging.BitmapImage bitmapImage = _mediasService.GetThumbnail(1, item.MobilePath);
                        if (bitmapImage != null)
                        {
                            item.ImageSourece = bitmapImage;
                        }
                        else
                        {
                            item.ImageSourece = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/QualaRix.Resources;component/Images/Media/photo_default_150.png", System.UriKind.RelativeOrAbsolute));
                        }
                    }

                    VideosList.Add(item);
                    // Recomputes IsClick and IsAll now that the list has grown, for example
                    // turning IsAll true after the first video is added.
                    BtnChangeGrey();
                }));
            }));
        }

        /// <summary>
        /// 从界面中删除视频
        /// </summary>
        /// <param name="args"></param>
        public void DeleteChang(MediasEventArgs<object> args)
        {
            Task.Factory.StartNew(new Action(delegate()
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate()
                {
                    // The event's remote path goes through
                    // HandleSpecialCharInPath.FanHandleSpecial before it is compared with
                    // MobilePath, and only the first match is removed.
                    Video removeItem = VideosList.ToList().Where(item => item.MobilePath == HandleSpecialCharInPath.FanHandleSpecial(args.remotepath)).ToList().FirstOrDefault();
                    if (removeItem != null)
                    {
                        VideosList.Remove(removeItem);
                    }
                    // Runs even when no video matched, so the flags always reflect the current
                    // list.
                    BtnChangeGrey();
                    if (VideosList.Count == 0)
                    {
                        // An emptied list blocks reloads in GetVideoList until the phone
                        // disconnects.
                        deleteAll = true;
                    }
                }));
            })); 
        }
        #endregion


        #region 清除视频的本地缓存
        private void ClearVideoCache(PhoneConnectStatusEventArgs args)
        {
            // Only a disconnect acts: it empties the list, resets deleteAll so the next navigation
            // reloads, and pauses music; any exception from these steps is swallowed.
            if (!args.IsConnect)
            {
                try
                {
                    VideosList.Clear();
                    deleteAll = false;
                    _mediasService.PauseMusic();                    
                }
                catch (Exception)
                {

                }
            }
        }
        #endregion

    }
}
