/*
 * Adapts the phone media data service for the client. Server lists of pictures, videos, books and
 * music become client models. Files are pushed to the phone, pulled from it and deleted there, and
 * videos and music are played on the PC. Each public call waits on the data service's task through
 * .Result and fills a ClientResult, where Result 0 means success and 1 means failure, with a
 * message when needed. That result is returned inside a task created only after the work is done.
 * Bulk add and export loops drive the progress window from the service locator, and add and delete
 * loops publish one Prism event per file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using QualaRix.Common;
using QualaRix.Common.ADB;
using QualaRix.Common.Tools;
using QualaRix.DataService.Medias;
using QualaRix.IDataService;
using QualaRix.IDataService.DefineEvents;
using QualaRix.IDataService.Medias;
using QualaRix.IService;
using QualaRix.IService.Medias;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Model.Server;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;

namespace QualaRix.Service.Medias
{
    /// <summary>
    /// The only instance field is the data service. Every call builds its own result object, while
    /// music playback goes through the static MusicPlayer members, which all instances share.
    /// </summary>
    public class MediasService : IMediasService
    {
        /// <summary>
        /// Constructed directly rather than resolved through the service locator, so each
        /// MediasService holds its own data service instance.
        /// </summary>
        private readonly IMediasDataService mediasDataService = new MediasDataService();

        /// <summary>
        /// Copies each server folder's bucket name and path into a PictureFolder, and each of its
        /// images into a Picture with name, id, path and size. A folder whose images list is null
        /// keeps images null rather than empty, so consumers must allow for both.
        /// </summary>
        public Task<ClientResult<ObservableCollection<PictureFolder>>> GetPictureListAsync()
        {
            var result = new ClientResult<ObservableCollection<PictureFolder>>();

            try
            {
                //图片获取
                ServerResult<ObservableCollection<ServerPictureFolder>> pictureFolders =
                    mediasDataService.GetPictureListAsync().Result;

                // Data is set only when the server reports success, and it is then an empty
                // collection if no folders came back. On a server failure Data stays unset, but
                // Result still mirrors the server's own code.
                if (pictureFolders.IsSuccess)
                {
                    var list = new ObservableCollection<PictureFolder>();
                    if (pictureFolders.data != null && pictureFolders.data.Count > 0)
                    {
                        foreach (ServerPictureFolder item in pictureFolders.data)
                        {
                            var pic = new PictureFolder();
                            pic.bucketName = item.bucketName;
                            pic.bucketPath = item.bucketPath;
                            if (item.images != null)
                            {
                                pic.images = new List<Picture>();
                                foreach (ServerPicture server in item.images)
                                {
                                    var sama = new Picture();
                                    sama.displayName = server.displayName;
                                    sama.id = server.id;
                                    sama.path = server.path;
                                    sama.size = server.size;
                                    pic.images.Add(sama);
                                }
                            }
                            list.Add(pic);
                        }
                    }
                    result.Data = list;
                }
                result.Result = pictureFolders.result;
            }
            catch (Exception e)
            {
                // Any exception while waiting or converting gives Result 1 and the exception's
                // message, with Data left unset.
                result.Result = 1;
                result.Msg = e.Message;
            }

            // The list is already complete at this point, so the returned task only hands it back.
            // Waiting on it never overlaps with the loading, which has already run on the caller's
            // thread.
            return Task.Factory.StartNew(() => result);
        }

        /// <summary>
        /// 视频获取
        /// </summary>
        public Task<ClientResult<ObservableCollection<Video>>> GetVideoListAsync()
        {
            // Unlike pictures, the server's result code is not consulted here: any run without an
            // exception reports 0, even when the list is empty or the server response is null.
            // Each video keeps only its phone path and a title taken from the file name, so
            // "/sdcard/Movies/clip.mp4" gives the title "clip".
            var result = new ClientResult<ObservableCollection<Video>>();
            try
            {
                var datalist = new ObservableCollection<Video>();
                ServerResult<ObservableCollection<ServerVideo>> videolist =
                    mediasDataService.GetVideoListAsync().Result;
                if (videolist != null && videolist.data != null && videolist.data.Count > 0)
                {
                    foreach (ServerVideo item in videolist.data)
                    {
                        var model = new Video();
                        model.MobilePath = item._data;
                        model.Title = Path.GetFileNameWithoutExtension(item._data);
                        datalist.Add(model);
                    }
                }
                result.Data = datalist;
                result.Result = 0;
            }
            catch (Exception e)
            {
                result.Result = 1;
                // On failure Data is still an empty collection rather than null, so bindings
                // always get a list to enumerate.
                result.Data = new ObservableCollection<Video>();
                result.Msg = e.Message;
            }

            return Task.Factory.StartNew(() => result);
        }

        //电子书获取
        public Task<ClientResult<List<Ebook>>> GetBookListAsync()
        {
            var result = new ClientResult<List<Ebook>>();

            // This wait sits outside the try, so an exception from the data service task escapes
            // to the caller instead of becoming Result 1.
            ServerResult<List<ServerEbook>> allBook = mediasDataService.GetBookListAsync().Result;
            try
            {
                var list = new List<Ebook>();
                // Success needs server result 0 and at least one book. An empty book list is
                // reported as failure, with Result 1 and an empty Data list.
                if (allBook.result == 0 && allBook != null && allBook.data.Count > 0)
                {
                    foreach (ServerEbook item in allBook.data)
                    {
                        var t = new Ebook();

                        t.Remotepath = item.path;
                        t.Format = item.suffix;
                        // Without a server name, Name stays null. Otherwise the extension is
                        // dropped, so "notes.txt" shows as "notes".
                        if (item.name != null)
                            t.Name = Path.GetFileNameWithoutExtension(item.name);
                        // Size text comes from CountSize, so "2048" becomes "2.00 KB". The
                        // modified date goes through StringToDatetime, which returns the raw text
                        // if it cannot be converted.
                        t.Size = CountSize(item.size);
                        t.Revisetime = StringToDatetime(item.date_modified);
                        list.Add(t);
                    }
                    result.Data = list;
                    result.Result = 0;
                }
                else
                {
                    result.Result = 1;
                    result.Data = new List<Ebook>();
                }
            }
            catch (Exception e)
            {
                result.Msg = e.Message;
                result.Result = 1;
                result.Data = new List<Ebook>();
            }
            return Task.Factory.StartNew(() => result);
        }

        //音乐获取
        public Task<ClientResult<ObservableCollection<Music>>> GetMusicListAsync()
        {
            var result = new ClientResult<ObservableCollection<Music>>();
            var list = new ObservableCollection<Music>();
            // This wait sits outside the try, so a failing data service task escapes to the
            // caller. Inside the try, a null data list throws on Count, which the catch turns into
            // Result 1.
            ServerResult<ObservableCollection<ServerMusic>> musiclist = mediasDataService.GetMusicListAsync().Result;
            try
            {
                #region 将接口返回类型转化为客户端所需的模型

                if (musiclist.data.Count > 0)
                {
                    foreach (ServerMusic item in musiclist.data)
                    {
                        var m = new Music();
                        m.Album = item.album;
                        m.Artist = item.artist;
                        m.Mobilepath = item._data;
                        m.Title = Path.GetFileNameWithoutExtension(item._data);
                        // A null size shows "unknown". An empty size string is not null, so it
                        // reaches CountSize, which returns it unchanged.
                        if (item._size != null)
                            m.Size = CountSize(item._size);
                        else
                            m.Size = "unknown";
                        // The duration text is read as milliseconds. For example, "185000" goes
                        // through SecTotime and is shown as "03:05".
                        if (string.IsNullOrEmpty(item.duration))
                        {
                            m.Time = "unknown";
                        }
                        else
                        {
                            m.Time = SecTotime(item.duration);
                        }
                        list.Add(m);
                    }
                }

                result.Data = list;
                result.Result = 0;
                #endregion
            }
            catch (Exception e)
            {
                // Models converted before the exception stay in Data, so a partial list is
                // returned together with Result 1.
                result.Data = list;
                result.Result = 1;
                result.Msg = e.Message;
            }

            return Task.Factory.StartNew(() => result);
        }

        //添加资源
        public Task<ClientResult<bool>> AddResourceAsync(ResourceType resourceType, List<string> localFilePath,
                                                         List<string> allPathInMobile, string fileAddToPath = null)
        {
            // Builds the phone target name for every file first, then escapes both lists, then
            // makes a single data service call for the whole batch. HandleSameFileName also
            // appends each chosen target to allPathInMobile, so the caller's list grows by one
            // entry per file.
            var result = new ClientResult<bool>();
            var newFileNameList = new List<string>();
            // Capacity only presizes the list. HandleSameFileName fills it with exactly one target
            // per local file, in the same order as localFilePath.
            newFileNameList.Capacity = localFilePath.Capacity;
            HandleSameFileName(resourceType, localFilePath, allPathInMobile, newFileNameList, fileAddToPath);

            // Escaping happens after renaming, so the clash check in HandleSameFileName compares
            // unescaped names with the phone listing.
            localFilePath = HandleSpecialCharInPath.ForPathWithBlankList(localFilePath);
            newFileNameList = HandleSpecialCharInPath.ForPathWithBlankList(newFileNameList);

            ServerResult<bool> success = mediasDataService.AddResourceAsync(resourceType,
                                                                            localFilePath,
                                                                            newFileNameList,
                                                                            fileAddToPath).Result;
            // There is no try here, so an exception from the data service task propagates to the
            // caller. Otherwise the server's code, flag and message are copied as they came back.
            result.Result = success.result;
            result.Data = success.data;
            result.Msg = success.msg;
            return Task.Factory.StartNew(() => result);
        }

        //删除资源
        public Task<ClientResult<bool>> DeleteResourceAsync(ResourceType resourceType, List<string> filePath)
        {
            // The caller's list is rewritten in place, so after this call it holds the escaped
            // paths.
            for (int i = 0; i < filePath.Count; i++)
            {
                filePath[i] = HandleSpecialCharInPath.HandleSpecial(filePath[i]);
            }
            var result = new ClientResult<bool>();
            // One data service call deletes the whole batch. Its result, flag and message are
            // copied through without any further checks.
            ServerResult<bool> success = mediasDataService.DeleteResourceAsync(resourceType, filePath).Result;
            result.Result = success.result;
            result.Data = success.data;
            result.Msg = success.msg;
            return Task.Factory.StartNew(() => result);
        }

        //导出资源
        public Task<ClientResult<bool>> ExportResourceAsync(ResourceType resourceType, string localPath,
                                                            List<string> filePath)
        {
            var result = new ClientResult<bool>();

            HandleSpecialCharInPath.ForPathWithBlankList(filePath);
            ServerResult<bool> success = mediasDataService.ExportResourceAsync(resourceType, localPath, filePath).Result;

            // The server's result is copied unchanged, so export success is whatever the data
            // service reports for the batch.
            result.Result = success.result;
            result.Data = success.data;
            result.Msg = success.msg;
            return Task.Factory.StartNew(() => result);
        }

        /// <summary>
        /// 导出资源
        /// </summary>
        /// <param name="localPath">存放文件本地路徑</param>
        /// <param name="filePath">文件路徑</param>
        public Task<ClientResult<bool>> GetResourceToLocalByAdbCommandAsync(string localPath, string filePath)
        {
            // Both paths are escaped for blanks before the pull. Only the returned data flag is
            // checked, not the server's result code. When the flag is false, the result keeps its
            // constructed defaults and carries no message.
            var result = new ClientResult<bool>();
            filePath = HandleSpecialCharInPath.ForPathWithBlank(filePath);
            localPath = HandleSpecialCharInPath.ForPathWithBlank(localPath);
            ServerResult<bool> success = mediasDataService.GetResourceToLocalByAdbCommandAsync(localPath, filePath).
                                                            Result;
            if (success.data)
            {
                result.Data = true;
                result.Result = 0;
            }
            return Task.Factory.StartNew(() => result);
        }

        /// <summary>
        /// 获取视频首帧
        /// </summary>
        public string CatchFirstFrame(string localPath)
        {
            // A null or empty string from CatchImg is returned as "", so callers only need a
            // single empty check.
            string str = CatchImage.CatchImg(localPath);
            if (string.IsNullOrEmpty(str))
            {
                return "";
            }
            return str;
        }

        /// <summary>
        /// 播放视频
        /// </summary>
        public Task<ClientResult<bool>> PlayVideo(string mobilePath)
        {
            // Plays a video from a local copy. The phone path is mirrored under
            // AppConfig.TempVideoPath; for example, "/sdcard/Movies/a.mp4" maps to TempVideoPath +
            // "\sdcard\Movies\a.mp4". An existing copy is reused. Otherwise the file is pulled
            // first and then opened with the system's default handler.
            var result = new ClientResult<bool>();

            try
            {
                var progressWindow = ServiceLocator.Current.GetInstance<IProgressService>();
                progressWindow.Show("正在缓冲视频至本地...", null);
                string localPath = AppConfig.TempVideoPath + Path.GetDirectoryName(mobilePath);
                string loacalFilePath = localPath + "\\" + Path.GetFileName(mobilePath);
                // A phone path with ".." segments could resolve outside the temp video folder.
                // Such a target is refused before any folder is created or file written.
                if (!IsUnderFolder(AppConfig.TempVideoPath, loacalFilePath))
                {
                    progressWindow.Close();
                    result.Data = false;
                    result.Result = 1;
                    result.Msg = "播放出现错误";
                }
                else if (File.Exists(loacalFilePath))
                {
                    progressWindow.Close();
                    PlayVideoMethod(result, loacalFilePath);
                }
                else
                {
                    // The mirrored folder chain is created in one call, because CreateDirectory
                    // also creates every missing parent.
                    if (!Directory.Exists(localPath))
                    {
                        Directory.CreateDirectory(localPath);
                    }
                    // GetFileByte reports failure in its result instead of throwing. Success is
                    // therefore judged by whether the local file exists after the pull.
                    GetFileByte(mobilePath, loacalFilePath);
                    progressWindow.Close();
                    if (File.Exists(loacalFilePath))
                    {
                        PlayVideoMethod(result, loacalFilePath);
                    }
                    else
                    {
                        result.Data = false;
                        result.Result = 1;
                        // A pull that produced no file is reported with the message that the
                        // original video path has changed.
                        result.Msg = "原视频路径已改变";
                    }
                }
            }
            catch (Exception)
            {
                result.Result = 1;
                result.Msg = "播放出现错误";
            }
            return Task.Factory.StartNew(() => result);
        }

        private static bool IsUnderFolder(string baseFolder, string path)
        {
            // Adding a separator before normalizing makes the root end in one. That way a sibling
            // such as "C:\tmpX" does not pass as inside "C:\tmp". The comparison ignores case,
            // matching how Windows treats file names.
            string root = Path.GetFullPath(baseFolder + Path.DirectorySeparatorChar);
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes its outcome into the result object passed in. The process is started by file name
        /// alone, so Windows opens the video with whatever program is associated with its
        /// extension. If no program can start, Result is 1 with the message about the system
        /// player.
        /// </summary>
        private static void PlayVideoMethod(ClientResult<bool> result, string loacalPath)
        {
            try
            {
                Process.Start(new ProcessStartInfo {FileName = loacalPath, CreateNoWindow = false});
                result.Data = true;
                result.Result = 0;
            }
            catch (Exception)
            {
                result.Data = false;
                result.Result = 1;
                result.Msg = "请确定系统播放器存在";
            }
        }

        //播放音乐
        public Task<ClientResult<int>> PlayMusic(string path, IntPtr Handle)
        {
            // Only local files are played. A missing path gives Result 1 with the "song no longer
            // exists" message and never touches the player.
            ClientResult<int> success = new ClientResult<int>();
            if (File.Exists(path))
            {
                success = PlayMethod(path, Handle);
            }
            else
            {
                success.Result = 1;
                success.Msg = "歌曲位置已不存在";
            }
            return Task.Factory.StartNew(() => success);
        }

        //获取music的总时间
        public int PlayTotalTime()
        {
            // The static MusicPlayer returns the length for whatever track PlayMethod last opened.
            int TotalMusicTime = MusicPlayer.GetMusicLength();
            return TotalMusicTime;
        }

        //暂停音乐
        public void PauseMusic()
        {
            // Pausing calls CloseMusic. Playing again therefore goes back through PlayMusic, which
            // opens the file anew.
            MusicPlayer.CloseMusic();
        }

        //添加铃声
        public bool SetRingtones(string musicPath)
        {
            // A SetRing status of 0 means success, and any other value gives false. The SMS and
            // alarm setters below follow the same rule with their own ring types.
            var status = mediasDataService.SetRing(RingType.Ring, musicPath);
            if (status == 0)
                return true;
            else
                return false;
        }

        //添加短信提示音
        public bool SetSMSRing(string musicPath)
        {
            // Same status rule as SetRingtones, for the SMS ring type.
            var status = mediasDataService.SetRing(RingType.SMSRing, musicPath);
            if (status == 0)
                return true;
            else
                return false;
        }

        //添加闹钟提示音
        public bool SetAlarmtone(string musicPath)
        {
            // Same status rule as SetRingtones, for the alarm ring type.
            var status = mediasDataService.SetRing(RingType.TimeAlert, musicPath);
            if (status == 0)
                return true;
            else
                return false;
        }

        //获取图片缩约图
        public BitmapImage GetImage(Picture picture)
        {
            // Keeps a cache of phone pictures under the system temp folder, in a "qualaRix" tree
            // that mirrors each phone path. A cached file is read straight from disk. Otherwise it
            // is pulled through the data service first and then read. Any failure, including a
            // path that would leave the cache, returns null.
            BitmapImage imagesource = null;
            try
            {
                String filepath = picture.path;
                // Path.GetTempPath ends with a separator, so this yields a folder such as
                // "...\Temp\qualaRix".
                string temppath = Path.GetTempPath() + "qualaRix";
                if (!Directory.Exists(temppath))
                {
                    Directory.CreateDirectory(temppath);
                }
                // This first value is only a placeholder. It is replaced after the loop by the
                // mirrored path built from the phone path's segments.
                string tempfile = temppath + "\\qualaRix" + Path.GetExtension(filepath);
                // The phone path is split on '/'. A segment without an extension is treated as a
                // folder and created under the temp folder. A segment with an extension is treated
                // as the file name. For example, "/sdcard/DCIM/a.jpg" creates
                // "...\qualaRix\sdcard" and "...\qualaRix\sdcard\DCIM", and gives
                // "\sdcard\DCIM\a.jpg". A folder name containing a dot counts as a file segment
                // and is not created.
                var arraypath = filepath.Split('/');
                string mulpath = string.Empty;
                foreach (var i in arraypath)
                {
                    if (!string.IsNullOrEmpty(i))
                    {
                        if (string.IsNullOrEmpty(Path.GetExtension(i)))
                        {
                            mulpath = mulpath + "\\" + i;
                            string tespath = temppath + mulpath;
                            // A ".." segment has an empty extension, so it takes the folder branch
                            // and could climb out of the cache. The check runs before
                            // CreateDirectory, so no folder is made outside the cache.
                            if (!IsUnderFolder(temppath, tespath))
                            {
                                return null;
                            }
                            if (!Directory.Exists(tespath))
                            {
                                Directory.CreateDirectory(tespath);
                            }
                        }
                        else
                        {
                            mulpath = mulpath + "\\" + i;
                        }
                    }
                }
                tempfile = temppath + mulpath;
                // The full path is checked again here, because segments that look like files were
                // appended without the per-folder check.
                if (!IsUnderFolder(temppath, tempfile))
                {
                    return null;
                }
                if (File.Exists(tempfile))
                {
                    // The file is read completely and the reader closed before decoding. The
                    // BitmapImage then decodes from a MemoryStream, so it never holds the cache
                    // file open.
                    var br = new BinaryReader(File.Open(tempfile, FileMode.Open,
                                                        FileAccess.Read, FileShare.Read));
                    var fi = new FileInfo(tempfile);
                    // The cast to int limits a readable cache file to int.MaxValue bytes.
                    byte[] byData = br.ReadBytes((int) fi.Length);
                    br.Close();
                    imagesource = new BitmapImage();
                    imagesource.BeginInit();
                    imagesource.StreamSource = new MemoryStream(byData);
                    imagesource.EndInit();
                }
                else
                {
                    // Both the phone path and the cache path are escaped for blanks before being
                    // handed to the pull command.
                    string remotepath = HandleSpecialCharInPath.ForPathWithBlank(filepath);
                    string localpath = HandleSpecialCharInPath.ForPathWithBlank(tempfile);
                    ServerResult<bool> success = mediasDataService.GetResourceToLocalByAdbCommandAsync(localpath,
                                                                                                       remotepath).
                                                                    Result;
                    // The image is loaded only if the server code is 0, the data flag is true, and
                    // the file then exists locally. On every other branch imagesource stays null.
                    if (success.result == 0 && success.data)
                    {
                        if (File.Exists(tempfile))
                        {
                            BinaryReader br = new BinaryReader(File.Open(tempfile, FileMode.Open));
                            FileInfo fi = new FileInfo(tempfile);
                            Byte[] byData = br.ReadBytes((int) fi.Length);
                            br.Close();
                            imagesource = new BitmapImage();
                            imagesource.BeginInit();
                            imagesource.StreamSource = new MemoryStream(byData);
                            imagesource.EndInit();
                        }
                        else
                        {
                            // These fields change only the local server result object; the caller
                            // still receives null for this picture.
                            success.result = 1;
                            success.msg = "获取文件失败";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Null means no image for any failure, because the empty catch above swallows every
            // exception.
            return imagesource;
        }

        public bool MediaRefresh()
        {
            // Here success is status 200, unlike the ring setters, which expect 0.
            var status = mediasDataService.MediaRefresh();
            if (status == 200)
                return true;
            else
                return false;
        }

        // 获取视频音乐图片的第一帧
        public BitmapImage GetThumbnail(int type, string path)
        {
            // Passed straight through to the data service with no extra handling of type or path.
            return mediasDataService.GetThumbnail(type, path);
        }

        //添加视频
        public Task<ClientResult<bool>> AddVideoAsync(List<string> localFilePath, List<string> allPathInMobile)
        {
            // Imports videos one at a time. For each file it shows a progress line, then checks SD
            // card space and presence while sending the file's metadata, then uploads into
            // "qualaRix/Movies/". Result becomes 0 once any file imports. An SD card failure ends
            // the loop, but files imported before it stay imported.
            var result = new ClientResult<bool>();
            result.Result = 1;
            for (int i = 0; i < localFilePath.Count; i++)
            {
                string file = "";
                // Names over 20 characters are shown as their first 18 plus "...". A 25-character
                // name is therefore displayed as 21 characters.
                if (Path.GetFileName(localFilePath[i]).Length > 20)
                {
                    file = Path.GetFileName(localFilePath[i]).Substring(0, 18) + "...";
                }
                else
                {
                    file = Path.GetFileName(localFilePath[i]);
                }
                var progressWindow = ServiceLocator.Current.GetInstance<IProgressService>();
                progressWindow.Update("正在添加视频，请稍等...", "正在导入 " + file+ "   "+(i + 1) + "/" + localFilePath.Count);

                // No clash renaming happens on this path: the target is always the plain file name
                // under the fixed folder.
                string remotePath = "qualaRix/Movies/" + Path.GetFileName(localFilePath[i]);
                // The size is the local file length in bytes, as text such as "1048576". The same
                // string goes to both the card check and the import.
                string size = GetFileSize(localFilePath[i]);
                var meidefile = new ServerMediaRefresh();
                // The shared metadata type marks videos with "1", music with "2" and books with
                // "0". The delete paths send the same codes to RefreshDelete.
                meidefile.fileFormat = "1";
                meidefile.state = "1";
                meidefile.size = size;
                meidefile.title = Path.GetFileNameWithoutExtension(localFilePath[i]);
                meidefile.album = "Movies";
                meidefile.artist = "unknown";
                meidefile.duration = "unknown";

                ServerResult<ServerSdcardState> sdcardResult = mediasDataService.CheckSdcard(remotePath, size, meidefile,
                                                                                              "insert").Result;
                // Message "502" selects the out-of-space text and "501" the missing-card text. Any
                // other code leaves Msg as it was. break rather than continue skips every
                // remaining file.
                if (sdcardResult.result == 1)
                {
                    if (sdcardResult.msg == "502")
                    {
                        result.Msg = "手机sd卡空间不足";
                    }
                    if (sdcardResult.msg == "501")
                    {
                        result.Msg = "未找到手机sd卡";
                    }
                    break;
                }
                ServerResult<ServerImportBack> success = mediasDataService.FileImport(remotePath, size,
                                                                                       localFilePath[i]).Result;
                // The published event carries the absolute phone path from the import reply and
                // the local source path, so listeners can add the item without reloading.
                if (success.result == 0)
                {
                    result.Result = 0;
                    var mediasEventArgs = new MediasEventArgs<object>
                    {
                        remotepath = success.data.absolutePath,
                        localpath = localFilePath[i]
                    };
                    //发布添加视频的事件
                    ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<AddVideos>().Publish(mediasEventArgs);
                }
                else
                {
                    result.Msg = "";
                    progressWindow.Update("第" + (i + 1) + "视频" + file + "添加失败，共" + localFilePath.Count + "个", null);
                    // The one-second pause keeps the failure line visible before the next file's
                    // progress text replaces it.
                    Thread.Sleep(1000);
                }
            }
            // The window is closed after the loop on every path, including after the SD card
            // break.
            ServiceLocator.Current.GetInstance<IProgressService>().Close();
            return Task.Factory.StartNew(() => result);
        }

        /// <summary>
        /// 添加音乐
        /// </summary>
        public Task<ClientResult<bool>> AddMusicAsync(List<string> localFilePath, List<string> allPathInMobile,
                                                      Music music)
        {
            // Follows the same per-file flow as AddVideoAsync, but into "qualaRix/Music/". It adds
            // tag data and duration to the metadata, and sends the local path as well.
            var result = new ClientResult<bool>();
            result.Result = 1;
            for (int i = 0; i < localFilePath.Count; i++)
            {
                string file = "";
                if (Path.GetFileName(localFilePath[i]).Length > 20)
                {
                    file = Path.GetFileName(localFilePath[i]).Substring(0, 18) + "...";
                }
                else
                {
                    file = Path.GetFileName(localFilePath[i]);
                }
                var progressWindow = ServiceLocator.Current.GetInstance<IProgressService>();
                progressWindow.Update("正在添加音乐，请稍等...", "正在导入 " + file+ "    " + (i + 1) + "/" + localFilePath.Count);
                // The tag reader runs once per field. Entry 1 of its result is used as the album
                // and entry 3 as the artist.
                string album = GetSongInfo.getSongInfoFromWma(localFilePath[i], IntPtr.Zero)[1];
                string artist = GetSongInfo.getSongInfoFromWma(localFilePath[i], IntPtr.Zero)[3];
                string size = GetFileSize(localFilePath[i]);
                string remotePath = "qualaRix/Music/" + Path.GetFileName(localFilePath[i]);
                var meidefile = new ServerMediaRefresh();
                // The duration is scaled by 1000, matching the millisecond values that SecTotime
                // divides by 1000 when the list is read back. For example, 185 is stored as
                // "185000".
                meidefile.duration = (GetMp3Time.Getduration(localFilePath[i])*1000).ToString();
                meidefile.size = size;
                meidefile.path = localFilePath[i];
                meidefile.title = Path.GetFileNameWithoutExtension(localFilePath[i]);
                meidefile.fileFormat = "2";
                meidefile.state = "1";
                meidefile.album = album;
                meidefile.artist = artist;

                ServerResult<ServerSdcardState> sdcardResult = mediasDataService.CheckSdcard(remotePath, size, meidefile,
                                                                                              "insert").Result;
                // Same SD card handling as for videos: a failed check sets a known message where
                // it can and stops the remaining files.
                if (sdcardResult.result == 1)
                {
                    if (sdcardResult.msg == "502")
                    {
                        result.Msg = "手机sd卡空间不足";
                    }
                    if (sdcardResult.msg == "501")
                    {
                        result.Msg = "未找到手机sd卡";
                    }
                    break;
                }

                ServerResult<ServerImportBack> success = mediasDataService.FileImport(remotePath, size,
                                                                                       localFilePath[i]).Result;
                if (success.result == 0)
                {
                    result.Result = 0;
                    var mediasEventArgs = new MediasEventArgs<object>
                    {
                        remotepath = success.data.absolutePath,
                        localpath = localFilePath[i].Trim()
                    };
                    //发布添加音乐的事件
                    ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<AddMusicEvent>().Publish(mediasEventArgs);
                }
                else
                {
                    // A failed import leaves Result as it was, so one earlier success still makes
                    // the whole call report 0.
                    progressWindow.Update("第" + (i + 1) + "音乐" + file + "添加失败，共" + localFilePath.Count + "个", null);
                    result.Msg = "";
                    Thread.Sleep(1000);
                }
            }
            ServiceLocator.Current.GetInstance<IProgressService>().Close();
            return Task.Factory.StartNew(() => result);
        }

        //添加电子书
        public Task<ClientResult<bool>> AddEbookAsync(List<string> localFilePath, List<string> allPathInMobile)
        {
            // Same flow as AddVideoAsync, but the target is "subook/suite/". The metadata carries
            // only size, format "0" and state, and CheckSdcard gets an empty action text instead
            // of "insert".
            var result = new ClientResult<bool>();
            result.Result = 1;
            for (int i = 0; i < localFilePath.Count; i++)
            {
                string file = "";
                if (Path.GetFileName(localFilePath[i]).Length > 20)
                {
                    file = Path.GetFileName(localFilePath[i]).Substring(0, 18) + "...";
                }
                else
                {
                    file = Path.GetFileName(localFilePath[i]);
                }
                var progressWindow = ServiceLocator.Current.GetInstance<IProgressService>();
                progressWindow.Update("正在添加电子书，请稍等...", "正在导入 " + file+"     " + (i + 1) + "/" + localFilePath.Count);
                string size = GetFileSize(localFilePath[i]);
                string remotepath = "subook/suite/" + Path.GetFileName(localFilePath[i]);
                var meidefile = new ServerMediaRefresh();
                meidefile.size = size;
                meidefile.fileFormat = "0";
                meidefile.state = "1";

                ServerResult<ServerSdcardState> sdcardresult = mediasDataService.CheckSdcard(remotepath, size,
                                                                                              meidefile, "").Result;
                if (sdcardresult.result == 1)
                {
                    if (sdcardresult.msg == "502")
                    {
                        result.Msg = "手机sd卡空间不足";
                    }
                    if (sdcardresult.msg == "501")
                    {
                        result.Msg = "未找到手机sd卡";
                    }
                    break;
                }
                ServerResult<ServerImportBack> serverresult = mediasDataService.FileImport(remotepath, size,
                                                                                            localFilePath[i]).Result;
                if (serverresult.result == 0)
                {
                    result.Result = 0;
                    var mediasEventArgs = new MediasEventArgs<object>
                    {
                        remotepath = serverresult.data.absolutePath,
                        localpath = localFilePath[i]
                    };
                    //发布添加电子书的事件
                    ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<AddBookEvent>().Publish(mediasEventArgs);
                }
                else
                {
                    // Unlike the video and music loops, a failed import here leaves Msg untouched,
                    // so an SD card message from the check is never cleared.
                    progressWindow.Update("第" + (i + 1) + "电子书" + file + "添加失败，共" + localFilePath.Count + "个", null);
                    Thread.Sleep(1000);
                }
            }
            ServiceLocator.Current.GetInstance<IProgressService>().Close();
            return Task.Factory.StartNew(() => result);
        }

        public Task<ClientResult<bool>> DeleteVideoAsync(List<string> filePath)
        {
            // Deletes files one at a time. A file counts as removed only if the delete reports
            // true and DetectResourceAsync then returns false for it. Only then is the media index
            // updated with format "1" and the event published. Result is 0 once any file is
            // confirmed removed.
            var result = new ClientResult<bool>();
            result.Result = 1;
            try
            {
                for (int i = 0; i < filePath.Count; i++)
                {
                    // The escaped path goes to the phone delete and check commands. The original
                    // path goes to RefreshDelete and the event, so listeners can match it against
                    // their lists.
                    string str = HandleSpecialCharInPath.HandleSpecial(filePath[i]);
                    if (mediasDataService.DeleteSingleResourceAsync(str).Result.data)
                    {
                        if (!mediasDataService.DetectResourceAsync(str))
                        {
                            result.Result = 0;
                            mediasDataService.RefreshDelete(filePath[i], "1");
                            var mediasEventArgs = new MediasEventArgs<object> { remotepath = filePath[i] };
                            //发布删除视频的事件
                            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<DeleteVideos>().Publish(
                                mediasEventArgs);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends the loop, keeping earlier deletions, and stores the full
                // exception text, stack included, in Msg.
                result.Msg = e.ToString();
            }
            return Task.Factory.StartNew(() => result);
        }

        public Task<ClientResult<bool>> DeleteMusicAsync(List<string> filePath)
        {
            // Same as DeleteVideoAsync with format "2", plus debug logging per file.
            var result = new ClientResult<bool>();
            result.Result = 1;
            try
            {
                LoggingHelper.Debug("delete Muisc Begin");
                for (int i = 0; i < filePath.Count; i++)
                {
                    LoggingHelper.Debug("delete " + filePath[i]);
                    string str = HandleSpecialCharInPath.HandleSpecial(filePath[i]);
                    if (mediasDataService.DeleteSingleResourceAsync(str).Result.data)
                    {
                        if (!mediasDataService.DetectResourceAsync(str))
                        {
                            result.Result = 0;
                            // A RefreshDelete failure is only logged. The event is still published
                            // and the loop goes on, so the view drops the song even if the media
                            // index was not updated.
                            try
                            {
                                LoggingHelper.Debug("RefreshDelete Muisc Begin");
                                mediasDataService.RefreshDelete(filePath[i], "2");
                            }
                            catch (Exception e)
                            {
                                LoggingHelper.Debug("RefreshDelete Muisc Error");
                                LoggingHelper.Debug(e.Message);
                            }
                            var mediasEventArgs = new MediasEventArgs<object> { remotepath = filePath[i] };
                            //发布删除音乐的事件
                            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<DeleteMusicEvent>().
                                Publish(mediasEventArgs);
                        }
                    }
                }
                LoggingHelper.Debug("delete Muisc End");
            }
            catch (Exception e)
            {
                result.Msg = e.ToString();
                // The outer catch both stores the full exception text in Msg and logs it as an
                // error.
                LoggingHelper.Error(string.Format("Exception Type:{0}\nException Message:{1}", e.GetType(), e.Message),
                                    e, true);
            }
            return Task.Factory.StartNew(() => result);
        }

        public Task<ClientResult<bool>> DeleteEbookAsync(List<string> filePath)
        {
            // Same confirm-then-publish flow as the other deletes, but no media index update is
            // sent for books.
            var result = new ClientResult<bool>();
            result.Result = 1;
            try
            {
                for (int i = 0; i < filePath.Count; i++)
                {
                    string str = HandleSpecialCharInPath.HandleSpecial(filePath[i]);
                    if (mediasDataService.DeleteSingleResourceAsync(str).Result.data)
                    {
                        if (!mediasDataService.DetectResourceAsync(str))
                        {
                            result.Result = 0;

                            var mediasEventArgs = new MediasEventArgs<object> { remotepath = filePath[i] };
                            //发布删除电子书的事件
                            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<DeleteBook>().Publish(
                                mediasEventArgs);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result.Msg = e.ToString();
            }
            return Task.Factory.StartNew(() => result);
        }

        //导出资源
        public Task<ClientResult<bool>> ExportDatuimAsync(ResourceType resourceType, string localPath,
                                                          List<string> filePath)
        {
            // Pulls each phone file into localPath under a free local name, showing one progress
            // line per file. The type label feeds only the progress text, and any type not listed
            // leaves it empty. Result becomes 0 once a file is pulled successfully.
            var result = new ClientResult<bool>();
            result.Result = 1;
            string res = "";
            if (resourceType == ResourceType.Picture)
            {
                res = "图片";
            }
            if (resourceType == ResourceType.Video)
            {
                res = "视频";
            }
            if (resourceType == ResourceType.Music)
            {
                res = "音乐";
            }
            if (resourceType == ResourceType.Book)
            {
                res = "电子书";
            }
            // A name that cannot be a local file name (Path throws) ends the export as failed,
            // as the list and delete calls do, so the caller closes its progress box.
            try
            {
                for (int i = 0; i < filePath.Count; i++)
                {
                    var progressWindow = ServiceLocator.Current.GetInstance<IProgressService>();
                    progressWindow.Update("正在导出" + res + "，请稍等...", "当前第" + (i + 1) + "个，共" + filePath.Count + "个");
                    int count = 0;
                    // Quotes are stripped only to build the local file name. GetFileByte still
                    // receives the path exactly as given.
                    string filepath = filePath[i].Replace("\"", "");
                    // Path.GetFileName on the phone path keeps only the last segment, so
                    // "/sdcard/Music/a.mp3" saves as localPath\a.mp3.
                    string savepath = Path.Combine(localPath, Path.GetFileName(filepath));
                    int index = 1;
                    // Finds the first free name. With "a.mp3" and "a-副本(1).mp3" already present,
                    // savepath ends as "a-副本(2).mp3". The index restarts at 1 for each file.
                    while (File.Exists(savepath))
                    {
                        string newname = string.Concat(Path.GetFileNameWithoutExtension(filepath), "-副本(", index,
                                                       ")", Path.GetExtension(filepath));
                        savepath = Path.Combine(localPath, newname);
                        index++;
                    }
                    ClientResult<string> success = GetFileByte(filePath[i], savepath);
                    if (success.Result == 0)
                    {
                        var out_m = new ServerResult<bool>();
                        if (out_m.result == 0)
                        {
                            result.Result = 0;
                        }
                        else
                        {
                            progressWindow.Update("跳过" + (i + 1) + "个，共" + filePath.Count + "个", null);
                            count++;
                            if (count == filePath.Count)
                            {
                                result.Msg = out_m.msg;
                            }
                        }
                    }
                    else
                    {
                        // A failed pull is skipped with a progress line, and the loop moves on to
                        // the next file.
                        progressWindow.Update("跳过" + (i + 1) + "个，共" + filePath.Count + "个", null);
                    }
                }
            }
            catch (Exception e)
            {
                // Files exported before the exception stay on disk, but the call reports Result 1
                // with the full exception text.
                result.Result = 1;
                result.Msg = e.ToString();
            }
            return Task.Factory.StartNew(() => result);
        }

        //导出
        private byte[] FileToByte(string path, string savePath)
        {
            // Reads the whole file at path into one array sized to its length; savePath plays no
            // part.
            var fs = new FileInfo(path).OpenRead();
            var by = new byte[fs.Length];
            fs.Read(by, 0, Convert.ToInt32(fs.Length));
            return by;
        }

        /// <summary>
        /// Shared by PlayVideo and ExportDatuimAsync. Failure always comes back in the result
        /// rather than as an exception, with one message for a pull the server refused and another
        /// for an exception.
        /// </summary>
        public ClientResult<string> GetFileByte(string path, string savePath)
        {
            var result = new ClientResult<string>();
            try
            {
                ServerResult<string> success = mediasDataService.FileByte(path, savePath).Result;
                if (success.IsSuccess)
                {
                    result.Data = success.data;
                    result.Result = 0;
                }
                else
                {
                    result.Result = 1;
                    result.Msg = "导出失败";
                }
            }
            catch (Exception)
            {
                result.Result = 1;
                result.Msg = "导出出错";
            }
            return result;
        }

        private ClientResult<bool> ByteToFile(byte[] by, string path)
        {
            var result = new ClientResult<bool>();
            return result;
        }

        /// <summary>
        /// 处理相同文件名的文件
        /// </summary>
        /// <param name="localFilePath">文件路径</param>
        /// <param name="allPathInMobile">文件所在文件夹中的全部文件</param>
        /// <param name="localPathTomobile">文件添加到的地方</param>
        /// <param name="fileAddToPath">这是当添加的文件有固定的地方时，文件名所添加到的地方，当图片拖入和添加图片时值不为Null，其它文件类型默认为Null;为其它任意值时表示文件直接添加到所指路径</param>
        private static void HandleSameFileName(ResourceType resourceType, List<string> localFilePath,
                                               List<string> allPathInMobile, List<string> localPathTomobile,
                                               string fileAddToPath = null)
        {
            // Chooses the phone folder for the type and builds folder plus file name for each
            // local file. Any name already on the phone is renamed by appending "(1)", "(2)" and
            // so on. Each chosen target is recorded, so later files in the same batch avoid it as
            // well. A match needs the same name without extension and the same extension, compared
            // exactly, including case.
            string remote = "";
            if (resourceType == ResourceType.Book)
            {
                remote = AppConfig.EboookUPloadPath;
            }
            else if (resourceType == ResourceType.Music)
            {
                remote = AppConfig.MusicUploadPath;
            }
            else if (resourceType == ResourceType.Picture)
            {
                if (string.IsNullOrEmpty(fileAddToPath))
                {
                    remote = AppConfig.PicturesUploadPath;
                }
                else
                {
                    // Any non-empty fileAddToPath is used verbatim as the picture folder. It is
                    // joined to the file name by plain concatenation, so it must end with its own
                    // separator.
                    remote = fileAddToPath;
                }
            }
            else if (resourceType == ResourceType.Video)
            {
                remote = AppConfig.VideoUploadPath;
            }
            // A type outside the four listed leaves remote empty, so its targets are bare file
            // names.
            for (int i = 0; i < localFilePath.Count; i++)
            {
                localPathTomobile.Add(remote + Path.GetFileName(localFilePath[i]));
            }
            for (int i = 0; i < localFilePath.Count; i++)
            {
                string name = Path.GetFileNameWithoutExtension(localFilePath[i]);
                List<string> all_name_temp = null;
                // Pictures are compared against every listed phone path. Other types are compared
                // only against paths under "/qualaRix/" or "/subook/suite/".
                if (resourceType == ResourceType.Picture)
                {
                    // Pictures are checked against the whole listing, because they may go into any
                    // folder given by fileAddToPath.
                    all_name_temp = allPathInMobile;
                }
                else
                {
                    all_name_temp =
                        allPathInMobile.FindAll(
                            item => item.IndexOf("/qualaRix/") >= 0 || item.IndexOf("/subook/suite/") >= 0);
                }
                // With no names to compare against, the loop ends for this and all remaining
                // files, which keep their plain names.
                if (all_name_temp == null || all_name_temp.Count <= 0)
                {
                    break;
                }
                int index = 1;
                string newName = name;
                // Keeps raising the suffix until no listed path has the same name and extension.
                // With "x/a.jpg" and "x/a(1).jpg" on the phone, a new "a.jpg" becomes "a(2)".
                while (all_name_temp.FirstOrDefault(item => Path.GetFileNameWithoutExtension(item) == newName
                                                            &&
                                                            Path.GetExtension(localFilePath[i]) ==
                                                            Path.GetExtension(item)) != null)
                {
                    newName = name + "(" + index + ")";
                    index++;
                }
                // Replace swaps every occurrence of the old name plus extension in the whole
                // target, not only in its last segment.
                name = localPathTomobile[i].Replace(
                    name + Path.GetExtension(localPathTomobile[i]),
                    newName + Path.GetExtension(localPathTomobile[i]));
                localPathTomobile[i] = name;
                // Adding the chosen target makes a second "a.jpg" in the same batch get a higher
                // suffix. For non-picture types this only matters if the target contains one of
                // the filtered folders.
                allPathInMobile.Add(localPathTomobile[i]);
            }
        }

        //创建一个文件夹
        private void CreateFodler(string mobilePath)
        {
            // The folder is created only when TestResource's output contains "No such", compared
            // without regard to case. Any other output leaves the phone untouched.
            string res = ADBManager.TestResource(mobilePath);
            if (res.IndexOf("No such", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                ADBManager.CreateFolder(mobilePath);
            }
        }

        /// <summary>
        /// 把文件的大小转换KB,MB,GB,TB
        /// </summary>
        private static string CountSize(string Size)
        {
            // Formats a byte count with two decimals in the largest unit it reaches. For example,
            // "1536" gives "1.50 KB", "500" gives "500.00 Byte", and 1048576 gives "1.00 MB".
            // Empty input, or text that does not parse as a number, comes back unchanged.
            try
            {
                if (string.IsNullOrEmpty(Size))
                {
                    return Size;
                }
                const double intKb = 1024;
                double intMb = intKb * 1024;
                double intGb = intMb * 1024;
                double intTb = intGb * 1024;
                string m_strSize = "";
                double FactSize = 0;
                // Spaces inside the text are removed before parsing, so "1 536" reads as 1536.
                // Parsing uses the current culture.
                FactSize = Convert.ToDouble(Size.Trim().Replace(" ", ""));

                if (FactSize < intKb)
                {
                    m_strSize = FactSize.ToString("F2") + " Byte";
                }
                else if (FactSize >= intKb && FactSize < intMb)
                {
                    double i = FactSize / intKb;
                    m_strSize = i.ToString("F2") + " KB";
                }
                else if (FactSize >= intMb && FactSize < intGb)
                {
                    double i = FactSize / intMb;
                    m_strSize = i.ToString("F2") + " MB";
                }
                else if (FactSize >= intGb && FactSize < intTb)
                {
                    double i = FactSize / intGb;
                    m_strSize = i.ToString("F2") + " GB";
                }
                else if (FactSize >= intTb)
                {
                    m_strSize = (FactSize / intTb).ToString("F2") + " TB";
                }
                return m_strSize;
            }
            catch (Exception)
            {
                return Size;
            }
        }

        /// <summary>
        /// 把时间转换成max:min:sec格式
        /// </summary>
        private string SecTotime(string str)
        {
            // Turns a millisecond count into minutes and seconds, dropping any fraction of a
            // second. Unparseable text, including null, comes back unchanged.
            try
            {
                //如果是文件播放时间是mlsec=>res毫秒    
                int res = int.Parse(str.Trim().Replace(" ", ""))/1000;
                //定义分     
                int min = 0;
                //最大     
                int max = 0;
                // Under ten seconds returns early: "7000" gives "00:07". From ten to fifty-nine
                // seconds, minutes stay 0, so "45000" gives "00:45".
                if (res < 10)
                    return ("00:0" + res).ToString();
                if (res >= 60)
                {
                    min = res/60;
                    res = res%60;
                }
                // From sixty minutes up the output has three parts with no padding: "3725000" is
                // 3725 seconds, which is 62 minutes and 5 seconds, and gives "1:2:5".
                if (min >= 60)
                {
                    max = min/60;
                    return max.ToString() + ":" + (min%60).ToString() + ":" + res.ToString();
                }
                if (res <= 9)
                    return "0" + min.ToString() + ":0" + res.ToString();
                else if (res > 9)
                    return "0" + min.ToString() + ":" + res.ToString();
                else
                    return "0" + min.ToString() + ":" + res.ToString();
               
            }
            catch (Exception)
            {
                return str;
            }
        }

        /// <summary>
        /// 把时间转换成年月日时分秒格式
        /// </summary>
        private string StringToDatetime(string str)
        {
            string dataTime = "";
            try
            {
                // Shows month, day, hours and minutes without the year, using the literal Chinese
                // month and day characters. Any conversion failure returns the input text.
                dataTime = ConvertDateTime.GetTime(str).ToString("MM月dd日 HH:mm");
            }
            catch (Exception)
            {
                dataTime = str;
            }
            return dataTime;
        }

        /// <summary>
        /// 播放音乐
        /// </summary>
        private ClientResult<int> PlayMethod(string localPath, IntPtr Handle)
        {
            // Closes any current track first, so the shared player holds only one file. It then
            // opens the new file against the given window handle and plays it. A failed open or
            // any exception closes the player again and returns Result 1 with a message.
            var result = new ClientResult<int>();
            //stop/close 
            try
            {
                MusicPlayer.CloseMusic();

                //open/play 
                bool status = MusicPlayer.OpenMusic(localPath, Handle);
                if (!status)
                {
                    MusicPlayer.CloseMusic();
                    result.Msg = "该歌曲无法播放";
                    result.Result = 1;
                    return result;
                }
                MusicPlayer.play();
                result.Result = 0;
                return result;
            }
            catch
            {
                MusicPlayer.CloseMusic();
                result.Msg = "歌曲位置改变或已删除";
                result.Result = 1;
                return result;
            }
        }

        //取文件大小
        private string GetFileSize(string path)
        {
            // Undoes the blank escaping before reading, so a path that was escaped earlier still
            // finds the local file. A missing file throws FileNotFoundException, which propagates
            // out of the add methods.
            var file = new FileInfo(HandleSpecialCharInPath.FanForPathWithBlank(path));
            string size = file.Length.ToString();
            return size;
        }
    }
}
