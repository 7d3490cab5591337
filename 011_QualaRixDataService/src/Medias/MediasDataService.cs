/*
 * Connects the desktop side to a phone's media. Listing pictures, videos, music and e-books goes
 * through Communicate.Media, while adding, deleting and exporting files goes through ADBManager.
 * Every Task-returning method does its work synchronously on the calling thread, then wraps the
 * finished result in Task.Factory.StartNew, so awaiting only hands back a value that was already
 * computed. Add and delete steps judge success by searching ADBManager output for "No such". For
 * confirmed files they publish Prism IEventAggregator events carrying the local and remote paths.
 * Pictures and other deletions instead refresh the phone's media records through
 * Communicate.Media. A caught exception yields result 1 with its message; success yields result 0
 * and data true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Common.ADB;
using QualaRix.Communicate;
using QualaRix.IDataService.DefineEvents;
using QualaRix.IDataService.Medias;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Model.Server;
using ServerResult = QualaRix.Model.Server.ServerResult<bool>;

namespace QualaRix.DataService.Medias
{
    /// <summary>
    /// Holds no fields; every call goes to static Communicate.Media or ADBManager members, so
    /// instances keep no state of their own.
    /// </summary>
    public class MediasDataService : IMediasDataService
    {

        #region 图片

        /// <summary>
        /// 获取图片列表
        /// </summary>
        /// <returns></returns>
        public Task<ServerResult<ObservableCollection<ServerPictureFolder>>> GetPictureListAsync()
        {
            // The request completes here, before any Task exists, and an exception from it reaches
            // the caller directly instead of faulting the returned task.
            var result = Communicate.Media.GetPictureListAsync();
            return Task.Factory.StartNew<ServerResult<ObservableCollection<ServerPictureFolder>>>(() => result);
        }



        #endregion



        #region 视频

        /// <summary>
        /// 获取视频列表
        /// </summary>
        /// <returns></returns>
        public Task<ServerResult<ObservableCollection<ServerVideo>>> GetVideoListAsync()
        {
            var result = new ServerResult<ObservableCollection<ServerVideo>>();
            // The list request runs synchronously on the caller's thread; StartNew below only
            // hands back its finished result.
            result = Communicate.Media.GetVideoListAsync();
            return Task.Factory.StartNew(() => result);
        }

        #endregion


        #region 音乐

        /// <summary>
        /// 获取音乐列表
        /// </summary>
        /// <returns></returns>
        public Task<ServerResult<ObservableCollection<ServerMusic>>> GetMusicListAsync()
        {
            var result = Communicate.Media.GetMusicListAsync();
            return Task.Factory.StartNew<ServerResult<ObservableCollection<ServerMusic>>>(() => result);
        }

        #endregion


        #region 电子书

        /// <summary>
        /// 获取电子书列表
        /// </summary>
        /// <returns></returns>
        public Task<ServerResult<List<ServerEbook>>> GetBookListAsync()
        {
            // The e-book upload folder is created on the phone if missing before the list request,
            // adding an ADB round trip to every call.
            CreateFodler(AppConfig.EboookUPloadPath);
            var result = Communicate.Media.GetBookListAsync();
            return Task.Factory.StartNew(() => result);
        }

        #endregion

        #region  公共方法
        /// <summary>
        ///  文件添加
        /// </summary>
        /// <param name="resourceType">根据路径可判断类型</param>
        /// <param name="localFilePathList"></param>
        /// <param name="localFilePathToMobile"></param>
        /// <param name="fileAddToPath">目标地址，如果为空则按照资源类型进行文件保存</param>
        /// <returns></returns>
        public Task<ServerResult> AddResourceAsync(ResourceType resourceType, List<string> localFilePathList,
            List<string> localFilePathToMobile, string fileAddToPath = null)
        {
            var adb = new ADBCommand();
            var result = new ServerResult();
            try
            {
                // Each case pairs localFilePathList[i] with localFilePathToMobile[i], so the
                // mobile list must be at least as long as the local one. A shorter list throws
                // ArgumentOutOfRangeException, which the catch turns into result 1 after earlier
                // files were already pushed and announced. A ResourceType value with no case does
                // no work and still reports success.
                switch (resourceType)
                {
                    case ResourceType.Boook:
                        CreateFodler(AppConfig.EboookUPloadPath);
                        for (int i = 0; i < localFilePathList.Count; i++)
                        {
                            // The name comes from the mobile target path, not the local one,
                            // because the check below looks for it inside the configured e-book
                            // folder.
                            var name = Path.GetFileName(HandleSpecialCharInPath.FanForPathWithBlank(localFilePathToMobile[i]));
                            ADBManager.AddResource(localFilePathList[i], localFilePathToMobile[i]);
                            var resultback =
                                ADBManager.TestResource(HandleSpecialCharInPath.HandleSpecial(AppConfig.EboookUPloadPath + name));
                            // Folder and name are joined by plain concatenation, so the check only
                            // finds the file when the configured path ends with its separator and
                            // the target lies directly in it. Output containing "No such" skips
                            // that file without an event and without failing the whole call.
                            if (resultback.IndexOf("No such", StringComparison.CurrentCultureIgnoreCase) != -1) continue;

                            var eventargs = new MediasEventArgs<object>()
                                {
                                    remotepath = localFilePathToMobile[i],
                                    localpath = localFilePathList[i]
                                };
                            // AddBookEvent subscribers receive both paths, and only for files the
                            // check confirmed on the phone.
                            ServiceLocator.Current.GetInstance<IEventAggregator>()
                                .GetEvent<AddBookEvent>().Publish(eventargs);
                        }
                        break;
                    case ResourceType.Music:
                        // Same flow as the e-book case, but against the music folder and raising
                        // AddMusicEvent.
                        CreateFodler(AppConfig.MusicUploadPath);
                        for (int i = 0; i < localFilePathList.Count; i++)
                        {
                            var name = Path.GetFileName(HandleSpecialCharInPath.FanForPathWithBlank(localFilePathToMobile[i]));
                            ADBManager.AddResource(localFilePathList[i], localFilePathToMobile[i]);
                            var resultback =
                                ADBManager.TestResource(HandleSpecialCharInPath.HandleSpecial(AppConfig.MusicUploadPath + name));
                            //添加不成功，不保存到本地数据库
                            if (resultback.IndexOf("No such", StringComparison.CurrentCultureIgnoreCase) != -1) continue;
                            var eventargs = new MediasEventArgs<object>()
                            {
                                remotepath = localFilePathToMobile[i],
                                localpath = localFilePathList[i]
                            };
                            ServiceLocator.Current.GetInstance<IEventAggregator>()
                                .GetEvent<AddMusicEvent>().Publish(eventargs);
                        }

                        break;
                    case ResourceType.Picture:
                        //图片不同样，首先判断是否为根目录，如果是从这里下手（就目前而言，图片和根目录操作，一次可以进行多个添加）
                        //如果不是根目录则比较麻烦
                        if (string.IsNullOrEmpty(fileAddToPath))
                        {
                            // Root and pictures folders are created only when fileAddToPath is
                            // null or empty, and without first testing whether they exist; with a
                            // destination given, nothing is created here.
                            ADBManager.CreateFolder(AppConfig.ResourceUploadRootPath);
                            ADBManager.CreateFolder(AppConfig.PicturesUploadPath);
                        }


                        for (int i = 0; i < localFilePathList.Count; i++)
                        {
                            // Pictures are not re-tested after the push; the media refresh and
                            // AddPictureEvent follow for every file.
                            ADBManager.AddResource(localFilePathList[i], localFilePathToMobile[i]);
                            // The size sent to the refresh is the local file's byte length; a
                            // missing local file throws FileNotFoundException, ending the loop
                            // with result 1.
                            var localfile = new FileInfo(HandleSpecialCharInPath.FanForPathWithBlank(localFilePathList[i]));
                            var size = localfile.Length.ToString();
                            var pc = HandleSpecialCharInPath.FanForPathWithBlank(localFilePathToMobile[i]);
                            // The bucket is the name of the folder directly holding the file.
                            // Trace with pc = "/a/b/c.jpg": pcpath = "/a/b", startindex = 2,
                            // length = 4 - 2 = 2, and pc.Substring(3, 2) = "b/", which becomes "b"
                            // once slashes are removed.
                            var pcpath = pc.Replace("/" + Path.GetFileName(pc), "");
                            var startindex = pcpath.LastIndexOf("/");
                            var length = pcpath.Length - pcpath.LastIndexOf("/");
                            var bucket = pc.Substring(startindex + 1, length).Replace("/", "");
                            // RefreshAddPicture's task is not awaited, but its Communicate.Media
                            // call has already run inside it before the task was created.
                            RefreshAddPicture(pc, Path.GetFileName(pc), size, bucket);




                            var eventargs = new MediasEventArgs<object>()
                                {
                                    remotepath = localFilePathToMobile[i],
                                    localpath = localFilePathList[i]
                                };
                            ServiceLocator.Current.GetInstance<IEventAggregator>()
                                .GetEvent<AddPictureEvent>().Publish(eventargs);

                        }

                        break;
                    case ResourceType.Video:
                        // Video follows the music flow, with AddVideos as the published event.
                        CreateFodler(AppConfig.VideoUploadPath);
                        for (int i = 0; i < localFilePathList.Count; i++)
                        {
                            var addsuccess = true;
                            var name = Path.GetFileName(HandleSpecialCharInPath.FanForPathWithBlank(localFilePathToMobile[i]));
                            ADBManager.AddResource(localFilePathList[i], localFilePathToMobile[i]);
                            var resultback =
                                ADBManager.TestResource(HandleSpecialCharInPath.HandleSpecial(AppConfig.VideoUploadPath + name));
                            //添加不成功，不保存到本地数据库
                            if (resultback.IndexOf("No such", StringComparison.CurrentCultureIgnoreCase) != -1) continue;
                            if (addsuccess)
                            {
                                var eventargs = new MediasEventArgs<object>()
                                {
                                    remotepath = localFilePathToMobile[i],
                                    localpath = localFilePathList[i]
                                };
                                ServiceLocator.Current.GetInstance<IEventAggregator>()
                                    .GetEvent<AddVideos>().Publish(eventargs);
                            }
                        }
                        break;
                }
                // Reached whenever no exception occurred, even if files were skipped by the "No
                // such" check, so success does not mean every file arrived.
                result.result = 0;
                result.data = true;

            }
            catch (Exception e)
            {
                // Any exception, including one from a null list or mismatched lengths, becomes
                // result 1 with its message; data keeps its default.
                result.result = 1;
                result.msg = e.Message;
            }
            return Task.Factory.StartNew(() => result);

        }

        /// <summary>
        /// 删除音乐，视频，电子书
        /// </summary>
        /// <param name="resourceType"></param>
        /// <param name="filePathList"></param>
        /// <returns></returns>
        public Task<ServerResult> DeleteResourceAsync(ResourceType resourceType, List<string> filePathList)
        {
            var result = new ServerResult();
            try
            {
                //如果是视频音乐，删除数据库记录
                if (resourceType == ResourceType.Video || resourceType == ResourceType.Music)
                {
                    // For video and music, each path is deleted and then re-tested, and the event
                    // is raised only once the file is confirmed gone.
                    foreach (string filePath in filePathList)
                    {
                        var resultback = ADBManager.DeleteResource(filePath);
                        // Any non-empty delete output, "No such" or otherwise, sets result 1 and
                        // data false. A later file that deletes cleanly resets them to 0 and true,
                        // so the final flags reflect the last file that reached either branch.
                        if (resultback.IndexOf("No such", StringComparison.CurrentCultureIgnoreCase) > -1
                             || resultback != "")
                        {
                            result.result = 1;
                            result.data = false;
                            continue;
                        }
                        // The event follows only when the re-test reports "No such"; if the file
                        // still exists, the loop moves on without touching result.
                        if (ADBManager.TestResource(filePath).IndexOf("No such", StringComparison.CurrentCultureIgnoreCase)
                            <= -1) continue;
                        {
                            var eventargs = new MediasEventArgs<object>()
                                {
                                    remotepath = filePath
                                };
                            if (resourceType == ResourceType.Video)
                            {
                                ServiceLocator.Current.GetInstance<IEventAggregator>()
                                .GetEvent<DeleteVideos>().Publish(eventargs);
                            }
                            else
                            {
                                ServiceLocator.Current.GetInstance<IEventAggregator>()
                                    .GetEvent<DeleteMusicEvent>().Publish(eventargs);
                            }
                            result.result = 0;
                            result.data = true;
                        }
                    }
                }
                else
                {
                    // Every type other than video or music is deleted without checking output,
                    // then removed from the media records with file format "0".
                    foreach (string filePath in filePathList)
                    {
                        ADBManager.DeleteResource(filePath);
                        // Backslashes are stripped only for the refresh, while the delete used the
                        // path as passed; "/x/a\ b.png" is refreshed as "/x/a b.png".
                        var path = filePath.Replace("\\", "");
                        RefreshDelete(path, "0");
                    }
                    // This branch reports success for all paths regardless of delete output.
                    result.result = 0;
                    result.data = true;

                }
            }
            catch (Exception e)
            {
                result.result = 1;
                result.msg = e.Message;

            }
            return Task.Factory.StartNew(() => result);
        }

        /// <summary>
        /// Copies each phone file into localPath under a name that does not collide with an
        /// existing local file.
        /// </summary>
        public Task<ServerResult> ExportResourceAsync(ResourceType resourceType, string localPath, List<string> filePathList)
        {
            var result = new ServerResult();
            try
            {
                foreach (var filePath in filePathList)
                {
                    // Double quotes are removed only to derive the local file name; the download
                    // still receives filePath unchanged.
                    var localFileName = filePath.Replace("\"", "");
                    string localChoosePath = Path.Combine(localPath, Path.GetFileName(localFileName));
                    var i = 1;
                    // If "song.mp3" exists, this tries "song-副本(1).mp3", then "song-副本(2).mp3",
                    // and so on until File.Exists is false.
                    while (File.Exists(localChoosePath))
                    {
                        var filename = Path.GetFileNameWithoutExtension(localFileName) + "-副本(" + i + ")" +
                                       Path.GetExtension(localFileName);
                        localChoosePath = Path.Combine(localPath, filename);
                        i++;
                    }
                    // The chosen local path is handed to the download wrapped in double quotes.
                    localChoosePath = "\"" + localChoosePath + "\"";
                    // An exception stops the loop; files before it stay downloaded and the call
                    // reports result 1.
                    ADBManager.DownloadResource(localChoosePath, filePath);
                }

                result.result = 0;
                result.data = true;
            }
            catch (Exception ex)
            {
                result.result = 1;
                result.msg = ex.Message;
            }
            return Task.Factory.StartNew(() => result);
        }

        /// <summary>
        /// Downloads to localPath exactly as given, without the quoting or collision renaming
        /// ExportResourceAsync applies.
        /// </summary>
        public Task<ServerResult> GetResourceToLocalByAdbCommandAsync(string localPath, string filePath)
        {
            var result = new ServerResult();
            try
            {
                ADBManager.DownloadResource(localPath, filePath);
                result.result = 0;
                result.data = true;
            }
            catch (Exception ex)
            {
                result.result = 1;
                result.msg = ex.Message;
            }
            return Task.Factory.StartNew(() => result);

        }
        #endregion

        /// <summary>
        /// Synchronous; type and path go to Communicate.Media unchanged and its image is returned
        /// as is.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage GetThumbnail(int type, string path)
        {
            return Communicate.Media.GetThumbnail(type, path);
        }

        public int MediaRefresh()
        {
            return Communicate.Media.MediaRefresh();
        }

        /// <summary>
        /// Maps the ring type to the action sent to Communicate.Media.SetRing: ring tone 0,
        /// notification sound 1, alarm sound 2. Any other RingType keeps the initial 0 and is sent
        /// as a ring tone.
        /// </summary>
        public int SetRing(RingType ringtype, string mobilePath)
        {
            var action=0;
            if (ringtype == RingType.RingTone)
            {
                action = 0;//铃声
            }
            else if (ringtype == RingType.NotificationSound)
            {
                action = 1;  // 短信
            }
            else if (ringtype == RingType.AlarmSound)
            {
                action = 2;  // 闹钟
            }
            // The int from Communicate.Media.SetRing is returned unchanged.
            var setRing =Communicate.Media.SetRing(action, mobilePath);
            return setRing;

        }

        /// <summary>
        /// 添加单个资源
        /// </summary>
        /// <param name="localFilePath"></param>
        /// <param name="localFilePathToMobile"></param>
        public void AddSingleResourceAsync(string localFilePath, string localFilePathToMobile)
        {
            var result = new ServerResult();
            // Runs the push synchronously despite the name and reports nothing; no existence
            // check, refresh or event follows.
            ADBManager.AddResource(localFilePath, localFilePathToMobile);
        }



        /// <summary>
        /// 删除单个资源
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Task<ServerResult> DeleteSingleResourceAsync(string filePath)
        {
            var result = new ServerResult();
            // Unlike DeleteResourceAsync, only "No such" in the output counts as failure; other
            // output still reports success. Exceptions are not caught and reach the caller before
            // any task is created.
            var resultback = ADBManager.DeleteResource(filePath);
            if (resultback.IndexOf("No such", StringComparison.CurrentCultureIgnoreCase) > -1)
            {
                result.result = 1;
                result.data = false;
            }
            else
            {
                result.result = 0;
                result.data = true;
            }
            return Task.Factory.StartNew(() => result);

        }

        public Task<ServerResult> ExportSingleResourceAsync(ResourceType resourceType, string localPath, string filePath)
        {
            var result = new ServerResult();
            try
            {
                // Downloads to localPath as given, with the same handling as
                // GetResourceToLocalByAdbCommandAsync.
                ADBManager.DownloadResource(localPath, filePath);
                result.result = 0;
                result.data = true;
            }
            catch (Exception ex)
            {
                result.result = 1;
                result.msg = ex.Message;
            }
            return Task.Factory.StartNew(() => result);

        }

        /// <summary>
        /// Runs synchronously and returns true unless the test output contains "No such"; any other
        /// output counts as present.
        /// </summary>
        public bool DetectResourceAsync(string filePath)
        {
            var detectbool = false;
            var result = ADBManager.TestResource(filePath);
            if (result.IndexOf("No such", StringComparison.CurrentCultureIgnoreCase) == -1)
            {
                detectbool = true;
            }
            return detectbool;

        }

        /// <summary>
        /// Creates the phone folder only when testing it reports "No such"; the e-book, music and
        /// video steps call it before pushing.
        /// </summary>
        private void CreateFodler(string mobilePath)
        {
            var result = ADBManager.TestResource(mobilePath);
            if (result.IndexOf("No such", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                ADBManager.CreateFolder(mobilePath);
            }
        }

        public Task<ServerResult<string>> FileByte(string mobilePath, string savePath)
        {
            var result = new ServerResult<string>();
            try
            {
                // The fetch result replaces the local one; only when the call throws is the fresh
                // result filled with code 1 and the message.
                result = Communicate.Media.FileFetch(mobilePath, savePath);
            }
            catch (Exception ex)
            {
                result.result = 1;
                result.msg = ex.Message;
            }
            return Task.Factory.StartNew(() => result);
        }

        /// <summary>
        /// 导入前检测sd卡空间
        /// </summary>
        /// <param name="path"></param>
        /// <param name="size"></param>
        /// <param name="mf"></param>
        /// <param name="action">add 添加 edit 编辑</param>
        /// <returns></returns>
        public Task<ServerResult<ServerSdcardState>> CheckSdcard(string path, string size,  ServerMediaRefresh mf, string action)
        {
            // mf must not be null, since its duration, title, artist, album, fileFormat and state
            // fields are read directly and nothing here is caught.
            var result = new ServerResult<ServerSdcardState>();
            result=Communicate.Media.CheckSdcardBeforeImport(
                    path, size, mf.duration, mf.title, mf.artist, mf.album, mf.fileFormat, mf.state, action);
            return Task.Factory.StartNew(() => result);
        }
        /// <summary>
        /// 文件导入方法
        /// </summary>
        /// <param name="path">手机端地址</param>
        /// <param name="size">文件大小</param>
        /// <param name="localPath">本地地址</param>
        /// <returns></returns>
        public Task<ServerResult<ServerImportBack>> FileImport(string path, string size, string localPath)
        {
            var result = new ServerResult<ServerImportBack>();
            // No try block, so failures from Communicate.Media.FileImport reach the caller
            // directly.
            result=Communicate.Media.FileImport(path, size, localPath);
            return Task.Factory.StartNew(() => result);
        }
        /// <summary>
        /// 刷新添加音视频
        /// </summary>
        /// <param name="path">手机端文件地址</param>
        /// <param name="fileFormat">视频0 音频1</param>
        /// <param name="duration">时间长度</param>
        /// <param name="title">标题(应与文件名一致) </param>
        /// <param name="size">文件大小</param>
        /// <param name="album">音频所属专辑</param>
        /// <param name="artist">音频艺术家</param>
        /// <returns></returns>
        public Task<ServerResult<string>> RefreshAudioVideo(string path, string fileFormat, string duration,
            string title, string size, string album, string artist)
        {
            var result = new ServerResult<string>();
            // This method always sends state "1", while RefreshDelete sends "-1" to the same
            // module.
            var state = "1";
            Communicate.Media.RefreshAddAudioVideo(path, fileFormat, state, duration, title, size, album, artist);
            // The returned result is a new ServerResult<string> with no fields set; the refresh
            // call's return is not passed back. RefreshDelete and RefreshAddPicture do the same.
            return Task.Factory.StartNew(() => result);
        }
        /// <summary>
        /// 删除音频视频,电子书
        /// </summary>
        /// <param name="path">手机端文件地址</param>
        /// <param name="fileFormat">视频0 音频1 电子书0</param>
        /// <returns></returns>
        public Task<ServerResult<string>> RefreshDelete(string path, string fileFormat)
        {
            var result = new ServerResult<string>();
            var state = "-1";
            Communicate.Media.RefreshDeleteMedia(path, fileFormat, state);
            return Task.Factory.StartNew(() => result);
        }


        /// <summary>
        /// 图片添加刷新
        /// </summary>
        /// <param name="path"></param>
        /// <param name="displayName"></param>
        /// <param name="size"></param>
        /// <param name="bucketDisplayName"></param>
        /// <returns></returns>
        public Task<ServerResult<string>> RefreshAddPicture(string path, string displayName, string size, string bucketDisplayName)
        {
            var result = new ServerResult<string>();
            var fileFormat = "1";
            var state = "1";
            // Arguments go in a different order than this method's parameters: display name, size,
            // path, bucket, then the fixed format "1" and state "1".
            Communicate.Media.RefreshAddPicture(displayName, size, path, bucketDisplayName, fileFormat, state);
            return Task.Factory.StartNew(() => result);
        }
    }
}
