/*
 * Drives a two-level picture browser for a connected phone: first a list of picture folders, then
 * the pictures of one chosen folder, with commands to add, delete, export, select and open
 * pictures. OnNavigatedTo loads the folders once through the media service, and
 * GoToPictureListView copies a folder's images into PictureList and starts a background worker
 * that queues thumbnail loads onto the UI dispatcher. The two Visibility properties record which
 * level is showing, and add and delete keep the folder's images list and ChildrenCount in step
 * with PictureList. Files added on the phone arrive through AddPictureEvent; each is copied into a
 * temp tree and given a 160x160 JPEG thumbnail. Service calls block on .Result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QualaRix.Common;
using QualaRix.Common.Tools;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ObjectBuilder2;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.IDataService;
using QualaRix.IDataService.DefineEvents;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Xml.Linq;
using QualaRix.IService;
using QualaRix.IService.Medias;
using QualaRix.IService.DefineEvents;
using QualaRix.Infrastructure;
using CommonServiceLocator;
using System.Windows.Forms;
using QualaRix.Service.Base;

namespace QualaRix.Medias.ViewModels
{
    public class PicturesViewModel : BaseViewModel
    {
        #region Fields


        /// <summary>
        /// Folder whose pictures are on screen. GoToPictureListView sets it and
        /// GoToPictureFolderListView clears it to null; AddPictureCompleted and DeletePicture
        /// dereference it while the picture list is visible.
        /// </summary>
        private PictureFolder _currentPictureFolder;

        /// <summary>
        /// Created once by InitMethod from the constructor. Its DoWork only queues dispatcher
        /// items, so the worker itself finishes quickly.
        /// </summary>
        private BackgroundWorker _backgroundWorkerForPicture;

        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;

        private IMessageBoxService _messageBoxService;
       
        private IMediasService _mediasService;

        /// <summary>
        /// Stays null until OnNavigatedTo loads it or AddPictureCompleted creates it; the
        /// disconnect handler clears it in place.
        /// </summary>
        private ObservableCollection<PictureFolder> _pictureFolderList;
        /// <summary>
        /// Holds the pictures of _currentPictureFolder; it is set to null when leaving a folder.
        /// </summary>
        private ObservableCollection<Picture> _pictureList;
        private DelegateCommand<PictureFolder> _goToPictureListViewCommand;
        private DelegateCommand _goToPictureFolderListViewCommand;
        private DelegateCommand _addPictureCommand;
        private DelegateCommand _allSelectPictureCommand;
        private DelegateCommand _exportPictureCommand;
        private DelegateCommand _deletePictureCommand;
        private DelegateCommand<Picture> _showPictureBroswerViewCommand;
        private DelegateCommand _checkboxClickCommand;
        
        /// <summary>
        /// Last folder chosen for export, used to preselect the folder dialog next time; it lasts
        /// only as long as this view model.
        /// </summary>
        private string _defaultExportPath = string.Empty;

        /// <summary>
        /// This flag and the next both start collapsed. OnNavigatedTo shows the folder list, and
        /// the two Go* methods swap them, so at most one is Visible after navigation.
        /// </summary>
        private Visibility _pictureFolderListVisibile = Visibility.Collapsed;
        /// <summary>
        /// Besides driving the view, AddPicture and AddPictureCompleted read this value to decide
        /// whether a single folder is open.
        /// </summary>
        private Visibility _pictureListVisibile = Visibility.Collapsed;
      
        /// <summary>
        /// True when at least one picture is checked (CheckboxClick) or after select-all; reset to
        /// false whenever a folder is opened.
        /// </summary>
        private bool _isSelected;
      

        #endregion Fields

        #region 构造
        /// <summary>
        /// Each command is bound to a private handler. The two event subscriptions make this view
        /// model react to uploads and phone disconnects even while it is not the visible view.
        /// </summary>
        public PicturesViewModel(
            IEventAggregator eventAggregator,
            IRegionManager regionManager,
            IMediasService mediasService,
            IMessageBoxService messageBoxService)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            
            _mediasService = mediasService;
            _messageBoxService = messageBoxService;
            _goToPictureListViewCommand = new DelegateCommand<PictureFolder>(GoToPictureListView);
            _goToPictureFolderListViewCommand = new DelegateCommand(GoToPictureFolderListView);
            _showPictureBroswerViewCommand = new DelegateCommand<Picture>(ShowPictureBroswerView);
            _addPictureCommand = new DelegateCommand(AddPicture);
            _allSelectPictureCommand = new DelegateCommand(SelectAllPicture);
            _exportPictureCommand = new DelegateCommand(ExportPicture);
            _deletePictureCommand = new DelegateCommand(DeletePicture);
            _checkboxClickCommand = new DelegateCommand(CheckboxClick);

            //图片新增成功事件订阅
            _eventAggregator.GetEvent<AddPictureEvent>().Subscribe(AddPictureCompleted);

            //订阅手机连接状态事件
            _eventAggregator.GetEvent<PhoneConnectEvent>().Subscribe(MobileConnectStatusChanged);
           

            // Must run before any folder is opened, because GoToPictureListView starts the worker
            // created here.
            InitMethod();
        }

        #endregion
        #region Propertys

        public ObservableCollection<PictureFolder> PictureFolderList
        {
            get
            {
                return _pictureFolderList;
            }
            set
            {
                if (_pictureFolderList == null)
                {
                    _pictureFolderList = new ObservableCollection<PictureFolder>();
                }
                _pictureFolderList = value;
                this.RaisePropertyChanged(() => PictureFolderList);
            }
        }

        public Visibility PictureFolderListVisibile
        {
            get
            {
                return _pictureFolderListVisibile;
            }
            set
            {
                _pictureFolderListVisibile = value;
                this.RaisePropertyChanged(() => PictureFolderListVisibile);
            }
        }

        public Visibility PictureListVisibile
        {
            get
            {
                return _pictureListVisibile;
            }
            set
            {
                _pictureListVisibile = value;
                this.RaisePropertyChanged(() => PictureListVisibile);
            }
        }

        /// <summary>
        /// The getter creates an empty collection when the field is null. After
        /// GoToPictureFolderListView sets the field to null, the next read therefore yields a fresh
        /// empty list, and callers never see null.
        /// </summary>
        public ObservableCollection<Picture> PictureList
        {
            get
            {
                if (_pictureList == null)
                {
                    _pictureList = new ObservableCollection<Picture>();
                }
                return _pictureList;
            }
            set
            {
                _pictureList = value;
                this.RaisePropertyChanged(() => PictureList);
            }
        }

        public DelegateCommand<PictureFolder> GoToPictureListViewCommand
        {
            get
            {
                return _goToPictureListViewCommand;
            }
        }

        public DelegateCommand GoToPictureFolderListViewCommand
        {
            get
            {
                return _goToPictureFolderListViewCommand;
            }
        }

        public DelegateCommand AddPictureCommand
        {
            get
            {
                return _addPictureCommand;
            }
        }
        public DelegateCommand AllSelectPictureCommand
        {
            get
            {
                return _allSelectPictureCommand;
            }
        }

        public DelegateCommand ExportPictureCommand
        {
            get
            {
                return _exportPictureCommand;
            }
        }

        public DelegateCommand DeletePictureCommand
        {
            get
            {
                return _deletePictureCommand;
            }
        }

        public DelegateCommand<Picture> ShowPictureBroswerViewCommand
        {
            get
            {
                return _showPictureBroswerViewCommand;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                this.RaisePropertyChanged(() => IsSelected);
            }
        }

        public DelegateCommand CheckboxClickCommand
        {
            get
            {
                return _checkboxClickCommand;
            }
            set
            {
                _checkboxClickCommand = value;
            }
        }

        #endregion
        #region Override
        
        /// <summary>
        /// Loads folders only when the list is null or empty, so returning to this view keeps the
        /// loaded folders and whatever level was open. GetPictureListAsync is awaited by .Result,
        /// which blocks the navigating thread until the service answers.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                if (PictureFolderList == null || PictureFolderList.Count == 0)
                {
                    ServiceLocator.Current.GetInstance<IProgressService>().Show("正在获取图片，请稍等...");

                    //获取图片分组
                    ClientResult<ObservableCollection<PictureFolder>> pictureFolderResult = _mediasService.GetPictureListAsync().Result;
                    // On failure the list stays null or empty, so the next navigation tries the
                    // load again.
                    if (pictureFolderResult.IsSuccess)
                    {
                        PictureFolderList = pictureFolderResult.Data;
                    }

                    // The folder level is shown even when the load failed, giving an empty folder
                    // list.
                    PictureFolderListVisibile = Visibility.Visible;
                    PictureListVisibile = Visibility.Collapsed;

                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                }

            }
            catch (Exception ex)
            {
                string str = string.Format("Exception Type:{0}\nException Message:{1}", ex.GetType().ToString(), ex.Message);
                LoggingHelper.Error(str, ex, true);
                // Closes the progress indicator here as well, since the exception may have skipped
                // the Close call in the try block.
                ServiceLocator.Current.GetInstance<IProgressService>().Close();
            }
        }
        #endregion Override
        #region Methods
        /// <summary>
        /// Progress reporting and cancellation are enabled, but only DoWork is attached; there is
        /// no ProgressChanged or RunWorkerCompleted handler.
        /// </summary>
        public void InitMethod()
        {
            _backgroundWorkerForPicture = new BackgroundWorker();
            _backgroundWorkerForPicture.WorkerReportsProgress = true;
            _backgroundWorkerForPicture.WorkerSupportsCancellation = true;
            _backgroundWorkerForPicture.DoWork += new System.ComponentModel.DoWorkEventHandler(_backgroundWorkerForPicture_DoWork);
        }

        //图片缩略图异步加载
        private void _backgroundWorkerForPicture_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on a worker thread but reads PictureList. Each picture still lacking a
            // thumbnail gets one Background-priority dispatcher item, so GetThumbnail runs on the
            // UI thread one picture at a time, after input and rendering work. Pictures already
            // flagged, by CopyAddFileToTemp or by an earlier visit to the same folder, are skipped
            // because the Picture objects are shared with the folder.
            foreach (var item in PictureList)
            {
                if (!item.IsSetImageSource)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)(() =>
                    {

                        // Each lambda captures its own item, since a C# 5 and later foreach
                        // variable is fresh on every iteration.
                        var movieImage = _mediasService.GetThumbnail(0, item.path);

                        item.ImageSource = movieImage;
                        item.IsSetImageSource = true;

                    }));
                }
            }
        }

        //查看某一文件夹下的图片列表
        private void GoToPictureListView(PictureFolder pictureFolder)
        {
            // A null parameter, for example from a binding with no item, leaves the view
            // unchanged.
            if (pictureFolder == null)
            {
                return;
            }

            _currentPictureFolder = pictureFolder;

            PictureFolderListVisibile = Visibility.Collapsed;
            PictureListVisibile = Visibility.Visible;

            // No picture is checked at this point, because leaving a folder unchecks all of them.
            IsSelected = false;

            // The new collection copies the folder's list, but the Picture objects are shared.
            // Thumbnails set on them persist in the folder, while removals must be made on both
            // lists, as DeletePicture does.
            PictureList = new ObservableCollection<Picture>(pictureFolder.images);

            // RunWorkerAsync throws InvalidOperationException if the worker is still busy, so this
            // relies on the previous run having ended.
            _backgroundWorkerForPicture.RunWorkerAsync(pictureFolder.images);

        }

        private void GoToPictureFolderListView()
        {
            if (_backgroundWorkerForPicture.IsBusy)
            {
                _backgroundWorkerForPicture.CancelAsync();
            }

            PictureListVisibile = Visibility.Collapsed;
            PictureFolderListVisibile = Visibility.Visible;

            // Unchecks every picture before dropping the list, because the same objects remain in
            // the folder's images and would otherwise appear checked on the next visit.
            PictureList.ForEach(item => { item.IsChecked = false; });

            // Raising the change makes bindings read the getter, which returns a new empty
            // collection.
            PictureList = null;
            _currentPictureFolder = null;
        }

        //添加
        private void AddPicture()
        {
            // Uses the WinForms dialog with multi-select and an image-type filter; Cancel closes
            // it with no further action.
            System.Windows.Forms.OpenFileDialog openDialog = new System.Windows.Forms.OpenFileDialog();
            openDialog.Filter = "图片文件|*.png;*.jpg;*.jpeg;*.gif;*.bmp";
            openDialog.RestoreDirectory = true;
            openDialog.Title = "选择图片";
            openDialog.Multiselect = true;
            var dialogResult = openDialog.ShowDialog();

            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                //手机文件目录已经存在的文件
                List<string> existList = PictureList.Select(item => item.path).ToList();

                //本地选中的文件
                List<string> localFileList = openDialog.FileNames.ToList();

                // With a folder open, the upload targets that folder's bucketPath; at the folder
                // level no target path is passed. Success is reported, failure is silent. No items
                // are added here; the lists grow in AddPictureCompleted when AddPictureEvent
                // arrives.
                if (this.PictureListVisibile == Visibility.Visible)
                {
                    ClientResult<bool> addResult = _mediasService.AddResourceAsync(ResourceType.Pictures, localFileList, existList, _currentPictureFolder.bucketPath).Result;
                    if (addResult.IsSuccess)
                    {
                        _messageBoxService.Show("添加成功");
                    }
                }
                else
                {
                    ClientResult<bool> addResult = _mediasService.AddResourceAsync(ResourceType.Pictures, localFileList, existList).Result;
                    if (addResult.IsSuccess)
                    {
                        _messageBoxService.Show("添加成功");
                    }
                }

                // Refreshes the phone memory figures after every confirmed dialog, whether or not
                // the upload succeeded.
                ServiceLocator.Current.GetInstance<GetPhoneInfoService>().GetPhoneMemoryInfo();
            }
        }

        //全选或者取消全选
        private void SelectAllPicture()
        {
            // Toggles between all-checked and all-unchecked. With 3 of 5 checked, all 5 become
            // checked. With all 5 checked, all are cleared. An empty list gives 0 == 0, so it
            // takes the uncheck branch and sets IsSelected to false.
            if (this.PictureList.Where(i => i.IsChecked).Count() == PictureList.Count)
            {
                PictureList.ForEach(item => { item.IsChecked = false; });
                IsSelected = false;
            }
            else
            {
                PictureList.ForEach(item => { item.IsChecked = true; });
                IsSelected = true;
            }
        }

        //删除图片
        private void DeletePicture()
        {
            //选中的文件
            List<string> checkedFileList = PictureList.Where(item => item.IsChecked).Select(item => item.path).ToList();

            // With nothing checked, no confirmation is shown.
            if (checkedFileList.Count == 0)
            {
                return;
            }

            

            // The deletion runs inside the callback and only for Yes. The service is given the
            // paths captured before the dialog opened.
            _messageBoxService.ShowDialog("确定要删除吗？", "警告", dialog =>
            {
                if (dialog == QualaRix.Model.Client.DialogResult.Yes)
                {
                    // Blocks on .Result inside the dialog callback. On failure nothing is reported
                    // and the lists are left unchanged.
                    ClientResult<bool> deleteResult = _mediasService.DeleteResourceAsync(ResourceType.Pictures, checkedFileList).Result;

                    if (deleteResult.IsSuccess)
                    {
                        _messageBoxService.Show("删除成功");

                        // List changes are queued on the dispatcher at Background priority, so
                        // they run on the UI thread after pending work.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)(() =>
                        {
                            // Re-reads IsChecked when the queued work runs rather than reusing
                            // checkedFileList. ToList takes a snapshot, because removing from
                            // PictureList while enumerating the live query would throw.
                            var listTemp = PictureList
                           .Where(item => item.IsChecked)
                           .ToList();

                            listTemp.ForEach(item =>
                            {
                                PictureList.Remove(item);

                                _currentPictureFolder.images.Remove(item);
                                // Recomputed after each removal, so the folder level shows the new
                                // count: 8 images with 3 deleted gives 5.
                                _currentPictureFolder.ChildrenCount = _currentPictureFolder.images.Count;
                            });

                            // An emptied folder is removed from the folder list before the view
                            // switches back. The order matters because GoToPictureFolderListView
                            // sets _currentPictureFolder to null.
                            if (_currentPictureFolder.ChildrenCount == 0)
                            {
                                PictureFolderList.Remove(_currentPictureFolder);
                                GoToPictureFolderListView();
                            }

                            // Memory figures are refreshed only after a successful delete.
                            ServiceLocator.Current.GetInstance<GetPhoneInfoService>().GetPhoneMemoryInfo();
                        }));


                    }
                }


            }, DialogType.YesNo);

        }
       
        //导出
        private void ExportPicture()
        {
            //选中的文件
            List<string> checkedFileList = PictureList.Where(item => item.IsChecked).Select(item => item.path).ToList();

            // With nothing checked, the folder dialog is not shown.
            if (checkedFileList.Count == 0)
            {
                return;
            }

            //导出的目标
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = "选择导出路径";
            folderBrowserDialog.ShowNewFolderButton = true;
            // Preselects the folder used by the last export, if any.
            if (!string.IsNullOrEmpty(_defaultExportPath))
            {
                folderBrowserDialog.SelectedPath = _defaultExportPath;
            }
            var dialogResult = folderBrowserDialog.ShowDialog();

            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // The path is remembered even if the export then fails.
                _defaultExportPath = folderBrowserDialog.SelectedPath;

                // Blocks on .Result and, unlike add and delete, reports both success and failure.
                ClientResult<bool> exportResult = _mediasService.ExportResourceAsync(ResourceType.Pictures, _defaultExportPath, checkedFileList).Result;
                if (exportResult.IsSuccess)
                {
                    _messageBoxService.Show("导出成功");
                }
                else
                {
                    _messageBoxService.Show("导出失败");
                }
            }
        }

        private void ShowPictureBroswerView(Picture picture)
        {
            // Opens the picture browser in the dialog region. It passes the clicked picture and
            // the PictureList collection object itself, so the browser works on the current list.
            var uri = new NavigationUri(ViewNames.PictureBroswerView, UriKind.RelativeOrAbsolute);
            uri.AddParameter(ParameterKey.CURRENT_PICTURE, picture);
            uri.AddParameter(ParameterKey.PICTURE_LIST, PictureList);
            _regionManager.RequestNavigate(RegionNames.DialogRegion, uri);
        }

        
        /// <summary>
        /// Builds a Picture from the remote path with double quotes stripped, and takes the display
        /// name from its last segment. For example, "\"/sdcard/DCIM/a.jpg\"" becomes path
        /// "/sdcard/DCIM/a.jpg" and name "a.jpg". With a folder open, the picture joins that
        /// folder; otherwise it joins the upload folder in the folder list.
        /// </summary>
        private void AddPictureCompleted(MediasEventArgs<object> obj)
        {
            //更新列表
            if (this.PictureListVisibile == Visibility.Visible)
            {
                Picture pc = new Picture();
                pc.path = obj.remotepath.Replace("\"", "");
                pc.displayName = System.IO.Path.GetFileName(pc.path);
                PictureList.Add(pc);

                // _currentPictureFolder is non-null here because the picture list only becomes
                // visible through GoToPictureListView.
                _currentPictureFolder.images.Add(pc);
                _currentPictureFolder.ChildrenCount = _currentPictureFolder.images.Count;
                
               
                // Builds the thumbnail at once; IsSetImageSource then makes the background worker
                // skip this picture on a later visit.
                CopyAddFileToTemp(pc, obj.localpath);
            }
            else
            {
                Picture pc = new Picture();
                pc.path = obj.remotepath.Replace("\"", "");
                pc.displayName = System.IO.Path.GetFileName(pc.path);

                //文件夹列表
                if (PictureFolderList == null)
                {
                    PictureFolderList = new ObservableCollection<PictureFolder>();
                }
                // Finds the upload folder by exact match with AppConfig.PicturesUploadPath or by a
                // case-sensitive substring match on the fixed fragment. If neither matches, a new
                // "Pictures" folder is created with the upload path.
                var fold = PictureFolderList.FirstOrDefault(i => (i as PictureFolder).bucketPath == AppConfig.PicturesUploadPath || (i as PictureFolder).bucketPath.Contains("qualaRix/Pictures"));
                if (fold == null)
                {
                    PictureFolder pictureFolder = new PictureFolder();
                    pictureFolder.bucketPath = AppConfig.PicturesUploadPath;
                    pictureFolder.bucketName = "Pictures";
                    pictureFolder.images = new List<Picture>();

                    pictureFolder.images.Add(pc);
                    pictureFolder.ChildrenCount = pictureFolder.images.Count;
                    PictureFolderList.Add(pictureFolder);
                }
                else
                {
                    fold.images.Add(pc);
                    fold.ChildrenCount = fold.images.Count;
                }
              
              
                CopyAddFileToTemp(pc, obj.localpath);
            }
        }

        /// <summary>
        /// Copies the added local file into a temp tree that mirrors the remote path, then builds
        /// its 160x160 thumbnail from that copy. Example: "/sdcard/DCIM/a.jpg" becomes
        /// "&lt;temp&gt;qualaRix\sdcard\DCIM\a.jpg". GetTempPath ends with a backslash.
        /// </summary>
        private void CopyAddFileToTemp(Picture picture, string localPath)
        {
            string remotePath = picture.path;

            //创建用户临时目录
            string diskZalroniaSuTempPath = System.IO.Path.GetTempPath() + "qualaRix"; //临时文件夹路径
            // Creates the temp root on first use. GetTempPath ends with a separator, so the name
            // is appended directly.
            if (!Directory.Exists(diskZalroniaSuTempPath))
            {
                Directory.CreateDirectory(diskZalroniaSuTempPath);
            }

            //创建文件夹结构
            string[] directorys = remotePath.Split('/');
            string currentPath = string.Empty;
            foreach (var item in directorys)
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(System.IO.Path.GetExtension(item)))
                {
                    currentPath += ("\\" + item);
                    string diskItemPath = diskZalroniaSuTempPath + currentPath;
                    // Each directory is checked before it is created. If a segment would lead
                    // outside the temp root, the method returns with no copy and no thumbnail, and
                    // the picture keeps no ImageSource until the worker loads one.
                    if (!IsInsideFolder(diskZalroniaSuTempPath, diskItemPath))
                    {
                        return;
                    }
                    if (!Directory.Exists(diskItemPath))
                    {
                        Directory.CreateDirectory(diskItemPath);
                    }
                }
                else
                {
                    currentPath += ("\\" + item);
                }
            }
            // The full file path is checked again, because segments with an extension were never
            // checked in the loop.
            string filePath = diskZalroniaSuTempPath + currentPath;
            if (!IsInsideFolder(diskZalroniaSuTempPath, filePath))
            {
                return;
            }
            localPath = localPath.Replace("\"", "");
            // Creates the parent folder here too. A folder segment containing a dot, such as
            // "my.album", was treated as a file in the loop and not created. File.Copy then
            // overwrites any earlier copy.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
            System.IO.File.Copy(localPath, filePath, true);

            ////加载再显示出来
            System.Drawing.Image sourceImage = System.Drawing.Image.FromFile(filePath);
            System.Drawing.Bitmap bitmap = CreateThumbnail(sourceImage, 160, 160, System.Drawing.Brushes.White);
            BitmapSource bm = BitmapToBitmapSource(bitmap);
            bitmap.Dispose();
            sourceImage.Dispose();
            // The thumbnail is encoded directly from the converted bitmap source.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bm));
            using (MemoryStream ms = new MemoryStream())
            {
                BitmapImage m = new BitmapImage();
                encoder.Save(ms);
                m.BeginInit();
                // The BitmapImage reads from its own stream built over the byte array, so closing
                // ms afterwards does not affect it.
                m.StreamSource = new MemoryStream(ms.ToArray());
                m.EndInit();
                ms.Close();
                picture.ImageSource = m;
                picture.IsSetImageSource = true;
            }

        }

        /// <summary>
        /// Returns true only when the full path begins with the full root plus a backslash. The
        /// root itself therefore does not count: folder "C:\T\x" and path "C:\T\x" compare "C:\T\x"
        /// against "C:\T\x\" and give false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            // The trailing backslash stops a sibling such as "...\qualaRix2" from matching the
            // root "...\qualaRix". GetFullPath resolves "..", so "qualaRix\..\x" falls outside the
            // root. The comparison ignores case, as Windows paths do.
            string root = System.IO.Path.GetFullPath(folder).TrimEnd('\\') + "\\";
            return System.IO.Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        //按图片原尺寸比例缩放图片     
        public static System.Drawing.Bitmap CreateThumbnail(System.Drawing.Image originalBmp, int desiredWidth, int desiredHeight, System.Drawing.Brush backgroundColor)
        {
            // An image already at the target size is returned as a new Bitmap of the same pixels,
            // without redrawing.
            if (originalBmp.Width == desiredWidth && originalBmp.Height == desiredHeight)
            {
                return new System.Drawing.Bitmap(originalBmp);
            }

            int imgDisplayWidth, imgDisplayHeight;

            // Images larger in either dimension are scaled down to fit; smaller ones keep their
            // size and are centred on the canvas without enlargement.
            if (originalBmp.Width > desiredWidth || originalBmp.Height > desiredHeight)
            {
                // Compares aspect ratios by cross-multiplying instead of dividing. For 400x200
                // into 160x160: 32000 < 64000, so the width becomes 160 and the height
                // round(200*160/400) = 80. A square 320x320 takes the else branch and becomes
                // 160x160.
                if (desiredWidth * originalBmp.Height < desiredHeight * originalBmp.Width)
                {
                    imgDisplayWidth = desiredWidth;
                    // Math.Round on decimal uses banker's rounding, so an exact .5 goes to the
                    // even neighbour.
                    imgDisplayHeight = (int)Math.Round((decimal)originalBmp.Height * (decimal)desiredWidth / (decimal)originalBmp.Width);
                }
                else
                {
                    imgDisplayHeight = desiredHeight;
                    imgDisplayWidth = (int)Math.Round((decimal)originalBmp.Width * (decimal)desiredHeight / (decimal)originalBmp.Height);
                }
            }
            else
            {
                imgDisplayWidth = originalBmp.Width;
                imgDisplayHeight = originalBmp.Height;
            }

            // Centres the image. For 400x200 the offsets are x = 0 and y = 40. For a 100x50 image
            // they are x = 30 and y = 55. Halves round to even: (160-83)/2 = 38.5 gives 38.
            int x = (int)Math.Round((desiredWidth - imgDisplayWidth) / 2d);
            int y = (int)Math.Round((desiredHeight - imgDisplayHeight) / 2d);

            System.Drawing.Bitmap tnBmp = new System.Drawing.Bitmap(desiredWidth, desiredHeight);
            using (System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(tnBmp))
            {
                graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // Fills the whole canvas first, so the bands around a non-square image take the
                // background brush, which is white in CopyAddFileToTemp.
                graphic.FillRectangle(backgroundColor, 0, 0, desiredWidth, desiredHeight);
                graphic.DrawImage(originalBmp, x, y, imgDisplayWidth, imgDisplayHeight);
            }
            return tnBmp;
        }

        /// <summary>
        /// Saves the bitmap in its RawFormat into a stream. BitmapCacheOption.OnLoad reads all the
        /// data during EndInit, before the using block disposes the stream, and Freeze lets the
        /// image be used from other threads.
        /// </summary>
        private BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            var tempBitmap = new BitmapImage();

            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, bitmap.RawFormat);

                tempBitmap.BeginInit();
                tempBitmap.StreamSource = ms;
                tempBitmap.CacheOption = BitmapCacheOption.OnLoad;
                tempBitmap.EndInit();
                tempBitmap.Freeze();

            }

            return tempBitmap;
        }

        private BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap creates a GDI bitmap handle owned by the caller. DeleteObject releases it
            // after the WPF source is built; without that step each call would leave a GDI object
            // allocated.
            IntPtr hBitmap = bitmap.GetHbitmap();
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            return bitmapSource;
        }


        /// <summary>
        /// Native gdi32 DeleteObject, used by BitmapToBitmapSource to free the HBITMAP.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        private void CheckboxClick()
        {
            //进入编辑状态
            int length = PictureList.Where(i => i.IsChecked).Count();
            // IsSelected only needs one checked picture here: 1 of 10 gives true. SelectAllPicture
            // instead tests whether all are checked.
            if (length > 0)
            {
                IsSelected = true;
            }
            else
            {
                IsSelected = false;
            }
        }

        private void MobileConnectStatusChanged(PhoneConnectStatusEventArgs args)
        {
            // Only a disconnect has an effect here. Both collections are cleared in place, so
            // bindings keep the same instances. Because OnNavigatedTo reloads only when the folder
            // list is empty, the next navigation fetches the folders again. Visibility and
            // _currentPictureFolder are left unchanged.
            if (args.IsConnect == false)
            {
                if (this.PictureFolderList != null)
                {
                    this.PictureFolderList.Clear();
                }

                if (this.PictureList != null)
                {
                    this.PictureList.Clear();
                }
            }

        }

        #endregion
    }
}
