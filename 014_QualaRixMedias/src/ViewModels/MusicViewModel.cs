/*
 * Shows the music tracks held on a connected phone and runs phone actions on the tracks the user
 * has checked. OnNavigatedTo loads the list in a background task through IMediasService.
 * AddMusicEvent and DeleteMusicEvent then add or remove single rows on the UI dispatcher, and a
 * phone disconnect empties the list. The checked rows drive HeaderCheckBox, IsClick and IsSetRing,
 * which BtnChangeGray recomputes after each change. Playback copies a track into a local cache
 * folder, plays the copy, and starts a thread that resets the row once the track's length has
 * passed. The deleteAll flag is shared by the load, delete and disconnect paths.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Common.Tools;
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
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Threading;

namespace QualaRix.Medias.ViewModels
{
    /// <summary>
    /// Prism view model for the music page; all mutable state lives in the fields below and is read
    /// and written from both thread-pool tasks and the UI dispatcher.
    /// </summary>
    public class MusicViewModel : BaseViewModel
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Backs IsClick, which BtnChangeGray sets to true whenever at least one row is checked.
        /// </summary>
        private bool _isClick;
        /// <summary>
        /// Backs IsSetRing, which BtnChangeGray sets to true only when exactly one row is checked.
        /// </summary>
        private bool _isSetRing;
        private Visibility _nodataVisibility = Visibility.Collapsed;
        private bool _isHeaderCheck;
        /// <summary>
        /// Set to true once a delete leaves MusicList empty, so OnNavigatedTo does not reload.
        /// ClearMusicCache sets it back to false on disconnect.
        /// </summary>
        private bool deleteAll;
        IMediasService _mediasService;
        private ObservableCollection<Music> _musicList;

        private Visibility _musicVisibility;
        private readonly DelegateCommand<object> _changeGreyCommand;
        private readonly DelegateCommand _addMusicCommand;
        private readonly DelegateCommand<Music> _setRingtonesCommand;
        private readonly DelegateCommand _setSMSRingCommand;
        private readonly DelegateCommand _alarmtoneCommand;
        private readonly DelegateCommand _exportMusicCommand;
        private readonly DelegateCommand _deleteMusicCommand;
        private readonly DelegateCommand<Music> _playMusicCommand;
        private readonly DelegateCommand _allSelectCommand;
        /// <summary>
        /// Taken once by the field initializer when the view model is built; it stays zero if
        /// IntPtrHandle fails. It is passed to the tag reader in AddChange and to the service's
        /// PlayMusic.
        /// </summary>
        private IntPtr windowHandle = IntPtrHandle();//窗体Handle
        IMessageBoxService _messageBoxService;
        /// <summary>
        /// Thread running ChangeSoureceBackground for the track that last started playing;
        /// PlayMusic aborts it before starting another track or pausing.
        /// </summary>
        private Thread th;

        /// <summary>
        /// Prism navigation hook; the load runs in a thread-pool task because it waits on
        /// GetMusicListAsync with .Result.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The MusicList getter never returns null, so this branch runs only when
                        // the list is empty; navigating back to a filled page keeps the rows
                        // already shown.
                        if (MusicList == null || MusicList.Count == 0)
                        {
                            if (MusicList.Count > 0)
                            {
                                return;
                            }
                            // After every track has been deleted, an empty list is the expected
                            // state, so the device is not queried again until a disconnect clears
                            // the flag.
                            if (deleteAll)
                            {
                                return;
                            }
                            ServiceLocator.Current.GetInstance<IProgressService>().Show("正在获取音乐，请稍等...", null);
                            // .Result blocks this background task until the service call finishes.
                            ClientResult<ObservableCollection<Music>> result = _mediasService.GetMusicListAsync().Result;
                            // A Result of 0 counts as success here and in every other ClientResult
                            // check in this class.
                            if (result.Result == 0)
                            {
                                // With null Data the current, empty list is kept and the no-data
                                // panel is shown below.
                                if (result.Data != null)
                                {
                                    ObservableCollection<Music> _data = new ObservableCollection<Music>(result.Data);
                                    MusicList = _data;
                                }

                                if (MusicList.Count == 0)
                                {
                                    NoDataVisibility = Visibility.Visible;
                                }
                                else
                                {
                                    NoDataVisibility = Visibility.Collapsed;
                                }
                            }
                            // Reached after both a zero and a non-zero Result; only an exception
                            // skips it and goes to the catch block.
                            ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while loading shows the no-data panel. The progress box is
                        // closed on this path too.
                        LoggingHelper.Debug(ex.Message);
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        NoDataVisibility = Visibility.Visible;
                    }
                });
        }

        /// <summary>
        /// Binds each command to its private handler and subscribes to the add, delete and
        /// phone-connect events. The first two come from the injected aggregator, while the connect
        /// event is taken from ServiceLocator's aggregator.
        /// </summary>
        public MusicViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IMediasService mediasService, IMessageBoxService messageBoxService)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _mediasService = mediasService;
            _messageBoxService = messageBoxService;
            _changeGreyCommand = new DelegateCommand<object>(BtnChangeGray);
            _addMusicCommand = new DelegateCommand(AddMusic);
            _setRingtonesCommand = new DelegateCommand<Music>(SetRingtones);
            _setSMSRingCommand = new DelegateCommand(SetSMSRing);
            _alarmtoneCommand = new DelegateCommand(Alarmtone);
            _exportMusicCommand = new DelegateCommand(ExportMusic);
            _deleteMusicCommand = new DelegateCommand(DeleteMusic);
            _playMusicCommand = new DelegateCommand<Music>(PlayMusic);
            _allSelectCommand = new DelegateCommand(AllSelect);

            _eventAggregator.GetEvent<AddMusicEvent>().Subscribe(AddChange);
            _eventAggregator.GetEvent<DeleteMusicEvent>().Subscribe(DeleteChang);
            // Only a disconnect acts on this event; see ClearMusicCache.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PhoneConnectEvent>().Subscribe(ClearMusicCache);
        }


        /// <summary>
        /// Raises PropertyChanged only when the value really changes, so repeated assignments from
        /// the load path do not refresh the view.
        /// </summary>
        public Visibility NoDataVisibility
        {

            get
            {
                return _nodataVisibility;
            }

            set
            {
                if (_nodataVisibility != value)
                {
                    _nodataVisibility = value;
                    RaisePropertyChanged(() => NoDataVisibility);
                }
            }

        }

        public Visibility MusicListVisibility
        {

            get
            {
                return _musicVisibility;
            }
            set
            {
                if (_musicVisibility != value)
                {
                    _musicVisibility = value;
                    RaisePropertyChanged(() => MusicListVisibility);
                }
            }

        }

        /// <summary>
        /// The getter creates an empty collection on first read, so callers can use Count and Add
        /// without a null check. The setter swaps in a whole new collection and raises
        /// PropertyChanged, so the view rebinds to it.
        /// </summary>
        public ObservableCollection<Music> MusicList
        {
            get
            {
                if (_musicList == null)
                {
                    _musicList = new ObservableCollection<Music>();
                }
                return _musicList;
            }
            set
            {
                if (_musicList == null)
                {
                    _musicList = new ObservableCollection<Music>();
                }

                _musicList = value;
                RaisePropertyChanged(() => MusicList);
            }



        }

        public bool IsClick
        {
            get { return _isClick; }
            set
            {
                if (_isClick != value)
                {
                    _isClick = value;
                    RaisePropertyChanged(() => IsClick);
                }
            }
        }

        public bool IsSetRing
        {
            get { return _isSetRing; }
            set
            {
                if (_isSetRing != value)
                {
                    _isSetRing = value;
                    RaisePropertyChanged(() => IsSetRing);
                }
            }
        }


        /// <summary>
        /// Bound to the select-all checkbox. AllSelect reads the value the view has just written,
        /// and BtnChangeGray sets it back from the checked row count.
        /// </summary>
        public bool HeaderCheckBox
        {
            get { return _isHeaderCheck; }
            set
            {
                if (_isHeaderCheck != value)
                {
                    _isHeaderCheck = value;
                    RaisePropertyChanged(() => HeaderCheckBox);
                }
            }
        }
        /// <summary>
        /// The parameter is the row whose checkbox was clicked; BtnChangeGray flips its IsChecked
        /// and updates the button state.
        /// </summary>
        public DelegateCommand<object> ChangeGreyCommand
        {
            get { return _changeGreyCommand; }
        }
        public DelegateCommand AddMusicCommand
        {
            get
            {
                return _addMusicCommand;
            }
        }
        public DelegateCommand<Music> SetRingtonesCommand
        {
            get { return _setRingtonesCommand; }
        }

        public DelegateCommand SetSMSRingCommand
        {
            get { return _setSMSRingCommand; }
        }
        public DelegateCommand AlarmtoneCommand
        {
            get { return _alarmtoneCommand; }
        }

        public DelegateCommand ExportMusicCommand
        {
            get { return _exportMusicCommand; }
        }
        public DelegateCommand DeleteMusicCommand
        {
            get { return _deleteMusicCommand; }
        }
        public DelegateCommand AllSelectCommand
        {
            get { return _allSelectCommand; }
        }

        public DelegateCommand<Music> PlayMusicCommand
        {
            get
            {
                return _playMusicCommand;
            }
        }

        /// <summary>
        /// Handler for AddMusicEvent. It builds a Music row from the event's local and remote paths
        /// and tag data read from the local file. The work is posted to the UI dispatcher because
        /// MusicList is bound to the view.
        /// </summary>
        public void AddChange(MediasEventArgs<object> args)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new MethodInvoker(() =>
                {
                    Music m = new Music();
                    m.Mobilepath = (string)args.remotepath;
                    // The local path goes through FanForPathWithBlank before the tag reader sees
                    // it. Entries 0, 1, 3 and 4 of the returned array are used below; entry 2 is
                    // not.
                    string[] info = GetSongInfo.getSongInfoFromWma(HandleSpecialCharInPath.FanForPathWithBlank((string)args.localpath), windowHandle);

                    m.Time = info[0];
                    m.Album = info[1];
                    // The title comes from the device path rather than the tags; for example
                    // "Music/song.mp3" gives "song".
                    m.Title = Path.GetFileNameWithoutExtension((string)args.remotepath);
                    m.Artist = info[3];
                    m.Size = info[4];
                    MusicList.Add(m);
                    // At least one row now exists, so the no-data panel is hidden.
                    NoDataVisibility = Visibility.Collapsed;
                }));
        }

        /// <summary>
        /// Handler for DeleteMusicEvent; it removes the row whose Mobilepath equals the event's
        /// remote path, on the UI dispatcher.
        /// </summary>
        public void DeleteChang(MediasEventArgs<object> args)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    string conditionPath = args.remotepath;
                    // Searches a copy of the list and takes only the first row with that path; a
                    // missing path changes nothing but the state refresh below.
                    Music item = MusicList.ToList().Where(i => i.Mobilepath == conditionPath).ToList().FirstOrDefault();
                    if (item != null)
                    {
                        try
                        {
                            if (item.IsPlaying)
                            {
                                // A row being removed while it plays is paused first. A failure is
                                // only logged, so the removal still takes place.
                                _mediasService.PauseMusic();
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggingHelper.Debug(ex.Message);
                        }
                        MusicList.Remove(item);
                    }
                    Music model = new Music();
                    // BtnChangeGray flips IsChecked on a throwaway Music, so the call only
                    // recomputes HeaderCheckBox, IsClick and IsSetRing from the rows that remain.
                    BtnChangeGray(model);
                    // Marks the empty state so the next navigation does not reload; see
                    // OnNavigatedTo.
                    if (MusicList.Count == 0)
                    {
                        deleteAll = true;
                    }
                }));
        }

        /// <summary>
        /// 添加音乐
        /// </summary>
        private void AddMusic()
        {
            List<string> ll = MusicList.Where(item => item.IsChecked).Select(item => item.Mobilepath).ToList();
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The dialog lists only .mp3, .flac and .ogg files, and the user may select several.
            openFileDialog.Filter = "所有支持的类型(*.mp3,*.flac,*.ogg)|*.mp3;*.flac;*.ogg";//过滤文件类型
            openFileDialog.Multiselect = true;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                List<string> result = openFileDialog.FileNames.ToList();
                if (result.Count > 0)
                {
                    // The dialog runs on the calling thread, while the upload and its message
                    // boxes run in a thread-pool task.
                    Task.Factory.StartNew(
                        () =>
                        {

                            // The device paths of every listed track are handed to AddMusicAsync
                            // along with the chosen local files.
                            List<string> disRepeatPath = MusicList.Select(item => item.Mobilepath).ToList();
                            ServiceLocator.Current.GetInstance<IProgressService>().Show("正在添加音乐...", null);
                            Music muscicInfo = new Music();
            
                            ClientResult<bool> temp = _mediasService.AddMusicAsync(result, disRepeatPath, muscicInfo).Result;
                            if (temp.Result == 0)
                            {
                                ServiceLocator.Current.GetInstance<IProgressService>().Close();
                                _messageBoxService.Show("添加成功", true);
                                // MediaRefresh is called only after a successful add.
                                _mediasService.MediaRefresh();
                            }
                            else
                            {
                                ServiceLocator.Current.GetInstance<IProgressService>().Close();
                                _messageBoxService.Show("添加失败," + temp.Msg, true);
                            }
                            // Phone memory info is refreshed after both success and failure.
                            ServiceLocator.Current.GetInstance<GetPhoneInfoService>().GetPhoneMemoryInfo();
                        });
                }
            }
        }

        /// <summary>
        /// 导出音乐
        /// </summary>
        private void ExportMusic()
        {
            // Only checked rows are exported; with none checked, no folder dialog is shown.
            List<string> path = MusicList.Where(item => item.IsChecked).Select(item => item.Mobilepath).ToList();
            if (path.Count == 0)
            {
                return;
            }
            FolderBrowserDialog folderDialog = new FolderBrowserDialog
            {
                Description = "选择导出路径",
                ShowNewFolderButton = true,
            };

            System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Task.Factory.StartNew(() =>
                {
                    // The folder chosen in the closed dialog is read inside the task and sent with
                    // ResourceType.MUSIC and the checked device paths.
                    string exPath = folderDialog.SelectedPath;
                    ServiceLocator.Current.GetInstance<IProgressService>().Show("正在导出音乐...", null);
                    ClientResult<bool> temp = _mediasService.ExportDatuimAsync(ResourceType.MUSIC, exPath, path).Result;
                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                    if (temp.Result == 0)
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

        /// <summary>
        /// 删除音乐
        /// </summary>
        private void DeleteMusic()
        {
            // Returns without asking when the list is empty or nothing is checked. The deletion
            // itself runs only after the user confirms in the ShowDialog callback.
            if (MusicList.Count == 0)
            {
                return;
            }
            List<string> path = MusicList.Where(item => item.IsChecked).Select(item => item.Mobilepath).ToList();
            if (path.Count == 0)
            {
                return;
            }

            _messageBoxService.ShowDialog("确定删除音乐吗？", "警告", dialogResult =>
            {
                if (dialogResult == QualaRix.Model.Client.DialogResult.OK)
                {
                    Task.Factory.StartNew(() =>
                    {

                        ServiceLocator.Current.GetInstance<IProgressService>().Show("正在删除音乐，请稍等...", null);
                        // Rows are not taken out of MusicList here; DeleteChang removes them when
                        // a DeleteMusicEvent arrives.
                        ClientResult<bool> result = _mediasService.DeleteMusicAsync(path).Result;
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        if (result.Result == 0)
                        {
                            _messageBoxService.Show("删除成功", true);
                            if (MusicList.Count == 0)
                            {
                                deleteAll = true;
                            }
                        }
                        else
                        {
                            _messageBoxService.Show("删除失败", true);
                        }
                        // Phone memory info is refreshed whatever the delete result was.
                        ServiceLocator.Current.GetInstance<GetPhoneInfoService>().GetPhoneMemoryInfo();
                    });
                }
            });

        }

        /// <summary>
        /// 设为铃声
        /// </summary>
        /// <param name="m"></param>
        private void SetRingtones(Music m)
        {
            // Uses the checked rows, not the parameter. With several rows checked, only the first
            // in list order is sent, and with none the task ends silently.
            Task.Factory.StartNew(() =>
            {
                List<string> listdata = MusicList.Where(item => item.IsChecked).Select(item => item.Mobilepath).ToList();
                if (listdata.Count == 0)
                {
                    return;
                }
                // For example, with rows 2 and 5 checked, row 2's device path is set as the
                // ringtone.
                string musicPath = listdata.First().ToString();
                bool temp = _mediasService.SetRingtones(musicPath);
                if (temp)
                {
                    _messageBoxService.Show("设置成功", true);
                }
                else
                {
                    _messageBoxService.Show("设置失败", true);
                }
            });
        }

        /// <summary>
        /// 设置为短信提示音
        /// </summary>
        private void SetSMSRing()
        {
            // Same pattern as SetRingtones, but sends the first checked path to SetSMSRing.
            Task.Factory.StartNew(() =>
            {
                List<string> listdata = MusicList.Where(item => item.IsChecked).Select(item => item.Mobilepath).ToList();
                if (listdata.Count == 0)
                {
                    return;
                }
                string musicPath = listdata.First().ToString();
                bool temp = _mediasService.SetSMSRing(musicPath);
                if (temp)
                {
                    _messageBoxService.Show("设置成功", true);
                }
                else
                {
                    _messageBoxService.Show("设置失败", true);
                }
            });
        }

        /// <summary>
        /// 设为闹钟
        /// </summary>
        private void Alarmtone()
        {
            // Same pattern as SetRingtones, but sends the first checked path to SetAlarmtone.
            Task.Factory.StartNew(() =>
            {
                List<string> listdata = MusicList.Where(item => item.IsChecked).Select(item => item.Mobilepath).ToList();
                if (listdata.Count == 0)
                {
                    return;
                }
                string musicPath = listdata.First().ToString();
                bool temp = _mediasService.SetAlarmtone(musicPath);
                if (temp)
                {
                    _messageBoxService.Show("设置成功", true);
                }
                else
                {
                    _messageBoxService.Show("设置失败", true);
                }
            });
        }

        /// <summary>
        /// 全选状态下反向操作
        /// </summary>
        private void AllSelect()
        {
            // Copies the select-all checkbox state onto every row, then sets the button flags.
            // Does nothing when the list is empty.
            if (MusicList != null && MusicList.Count > 0)
            {
                List<Music> models = MusicList.ToList();
                if (HeaderCheckBox)
                {
                    models.ForEach(item => item.IsChecked = true);
                    IsClick = true;
                }

                if (!HeaderCheckBox)
                {
                    models.ForEach(item => item.IsChecked = false);
                    IsClick = false;
                }
                if (models.Count() == 1)
                {
                    IsSetRing = true;
                    IsClick = true;
                }
                if (models.Count() > 1)
                {
                    IsSetRing = false;
                    IsClick = true;
                }
                if (models.Count() == 0)
                {
                    IsSetRing = false;
                    IsClick = false;
                }
                // BtnChangeGray runs last and recomputes IsClick, IsSetRing and HeaderCheckBox
                // from the rows' real checked state, so its result overrides the values set just
                // above.
                Music m = new Music();
                BtnChangeGray(m);
            }
        }
        /// <summary>
        /// 根据选中的个数修改按钮与数据列表状态框
        /// </summary>
        /// <param name="obj"></param>
        private void BtnChangeGray(object obj)
        {
            // Bound dynamically so any object with a bool IsChecked can be passed; an object
            // without that member throws a RuntimeBinderException here.
            dynamic model = obj;
            // Toggles the passed row; callers that only want the flags recomputed pass a new Music
            // that is not in the list.
            model.IsChecked = !model.IsChecked;

            if (MusicList != null || MusicList.Count > 0)
            {
                // A deferred query, so each Count() below re-counts the checked rows. For example,
                // with 5 rows: 1 checked gives IsSetRing and IsClick true and HeaderCheckBox
                // false; 5 checked gives HeaderCheckBox and IsClick true and IsSetRing false; 0
                // checked clears all three.
                var List = MusicList.Where(item => item.IsChecked);
                if (List.Count() == MusicList.Count && List.Count() > 0)
                {
                    HeaderCheckBox = true;
                }

                if (List.Count() == 1)
                {
                    IsSetRing = true;
                    IsClick = true;
                }
                if (List.Count() < MusicList.Count)
                {
                    HeaderCheckBox = false;
                }
                if (List.Count() > 1)
                {
                    IsSetRing = false;
                    IsClick = true;
                }
                if (List == null || List.Count() == 0)
                {
                    HeaderCheckBox = false;
                    IsSetRing = false;
                    IsClick = false;
                }
            }
            else
            {
                IsSetRing = false;
                IsClick = false;
                HeaderCheckBox = false;
            }
        }

        /// <summary>
        /// 播放音乐
        /// </summary>
        /// <param name="music"></param>
        private void PlayMusic(Music music)
        {
            // Checks the format, caches and plays a track that is not playing, or pauses one that
            // is. All of it starts on a thread-pool task, and the player calls are posted to the
            // UI dispatcher.
            Task.Factory.StartNew(() =>
            {
                //格式检查
                if (CheckFormat(music.Mobilepath))
                {
                    // The message names the extension without its dot; for example ".flac" becomes
                    // "flac".
                    _messageBoxService.Show("暂不支持" + Path.GetExtension(music.Mobilepath).Replace(".", "") + "格式播放", true);
                    return;
                }
                // The cache mirrors the track's device folder under AppConfig.TempMusicPath, and
                // the file name is appended to it for the existence check, the download and
                // playback.
                string cachePath = AppConfig.TempMusicPath + "\\" + Path.GetDirectoryName(music.Mobilepath);
                if (!music.IsPlaying)
                {
                    //缓存文件夹不存在时则创建
                    cachePath = AppConfig.TempMusicPath + "\\" + Path.GetDirectoryName(music.Mobilepath);
                    if (!Directory.Exists(cachePath))
                    {
                        Directory.CreateDirectory(cachePath);
                    }
                     // The track is downloaded only if no cached copy exists, so later plays reuse
                     // the local file. The row's play and cache buttons swap visibility while
                     // GetFileByte runs.
                     if (!File.Exists(cachePath + "\\" + Path.GetFileName(music.Mobilepath)))
                        {
                            music.PlayBtnVisibility = Visibility.Collapsed;
                            music.CacheBtnVisibility = Visibility.Visible;
                            _mediasService.GetFileByte(music.Mobilepath, cachePath + "\\" + Path.GetFileName(music.Mobilepath));
                            music.PlayBtnVisibility = Visibility.Visible;
                            music.CacheBtnVisibility = Visibility.Collapsed;
                            // A copy still missing after the download means the track could not be
                            // fetched; the message is shown and nothing plays.
                            if (!File.Exists(cachePath + "\\" + Path.GetFileName(music.Mobilepath)))
                            {
                                _messageBoxService.Show("缓冲音乐失败，路径可能已改变", true);
                                return;
                            }
                        }
                        // The rest of the start path runs on the UI dispatcher at Background
                        // priority, because it changes bound rows.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                        {
                            // Stops the previous track's timer so it cannot later reset rows after
                            // a new track starts.
                            if (th != null)
                            {
                                th.Abort();
                            }

                            // Every row still marked as playing is reset, so at most the new track
                            // shows as playing.
                            MusicList.ToList().Where(i => i.IsPlaying).ToList().ForEach(i =>
                            {
                                i.IsPlaying = false;
                                i.ImageSourece = "/QualaRix.Resources;component/Images/Media/music/bofang.png";
                            });
                            ClientResult<int> playresult = _mediasService.PlayMusic(cachePath + "\\" + Path.GetFileName(music.Mobilepath), windowHandle).Result;
                            if (playresult.IsSuccess)
                            {
                               music.IsPlaying = true;//标记正在播放
                                music.ImageSourece = "/QualaRix.Resources;component/Images/Media/music/zhanting.png";

                                // Getduration's value is treated as seconds, cut to an int and
                                // multiplied by 1000; for example 215.7 gives 215 and Millisecond
                                // "215000". A result of 0 falls back to the player's
                                // PlayTotalTime.
                                int lenth = (int)QualaRix.Common.GetMp3Time.Getduration(cachePath + "\\" + Path.GetFileName(music.Mobilepath));
                                if (lenth != 0)
                                {
                                    music.Millisecond =(lenth * 1000).ToString();
                                }
                                else
                                {
                                    music.Millisecond = (_mediasService.PlayTotalTime() * 1000).ToString();
                                }
                                 // The timer thread gets this row and resets it after Millisecond
                                 // milliseconds, unless it is aborted first.
                                 th = new Thread(new ParameterizedThreadStart(ChangeSoureceBackground));
                                th.Priority = ThreadPriority.AboveNormal;
                                th.Start(music);

                            }
                            else
                            {
                                _messageBoxService.Show(playresult.Msg, true);
                            }
                        }));
                        // Ends the start path so the pause code below runs only for a track that
                        // was already playing.
                        return;
                }
                else if (th != null)
                {
                    th.Abort();
                }
                    
                // The pause runs on the UI dispatcher after the timer thread, if any, has been
                // aborted.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                {
                    _mediasService.PauseMusic();
                    music.IsPlaying = false;
                    music.ImageSourece = "/QualaRix.Resources;component/Images/Media/music/bofang.png";
                }));
            });
        }
        ///<summary>
        ///格式检查
        ///</summary>
        private bool CheckFormat(string path)
        {
            if (Path.GetExtension(path) != ".mp3" && Path.GetExtension(path) != ".wma" && Path.GetExtension(path) != ".au")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 换背景
        /// </summary>
        /// <param name="ms"></param>
        public  void ChangeSoureceBackground(Object ms)
        {
            int Lenth = 0;
            int.TryParse(((Music)ms).Millisecond.ToString(),out Lenth);
            if (ms as Music != null && (ms as Music).ImageSourece !=null && Lenth!=0)
            {
                // Lengths under 30000 ms are handled with one sleep.
                if (Lenth / 30000 == 0)
                {
                    Thread.Sleep(Lenth);
                }
                else
                {
                    // Longer tracks sleep in chunks; for example 95000 ms gives three sleeps of
                    // 29990 ms and then 95000 % 30000 + 1 = 5001 ms, 94971 ms in all.
                    for (int i = 0; i < Lenth / 30000; i++)
                    {
                        Thread.Sleep(29990);//为了添加播放时间检查时 影响修改背景图片
                    }
                    Thread.Sleep(Lenth % 30000 + 1);
                }

                // The reset is posted to the UI dispatcher because the row is bound to the view;
                // an abort from PlayMusic before this point skips it.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    (ms as Music).IsPlaying = false;
                    (ms as Music).ImageSourece = "/QualaRix.Resources;component/Images/Media/music/bofang.png";
                }));
            }
        }

        /// <summary>
        /// 获取IntPtr类型的窗体Handle
        /// </summary>
        /// <returns></returns>
        private static IntPtr IntPtrHandle()
        {
            try
            {
                IntPtr ptr;
                ptr = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                return ptr;
            }
            catch (Exception)
            {
                return new IntPtr(0);
            }
        }

        /// <summary>
        /// Acts only on a disconnect: it empties the list, pauses playback and clears deleteAll, so
        /// the next navigation loads the list from the device again.
        /// </summary>
        private void ClearMusicCache(PhoneConnectStatusEventArgs args)
        {
            if (!args.IsConnect)
            {
                MusicList.Clear();
                _mediasService.PauseMusic();
                deleteAll = false;
            }
        }
    }
}
