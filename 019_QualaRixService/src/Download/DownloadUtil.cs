/*
 * Downloads files over HTTP, either on worker threads or on the calling thread, through one lazily
 * created DownloadUtil instance. StartDownload records each worker in a shared static list and
 * starts it. The worker resumes from the length of any partial file by requesting a byte range,
 * writes chunks of up to 1024 bytes, and reports percent, speed and size by setting fields on the
 * matching unfinished DownloadTask. PauseDownload and DeleteDownload abort a worker and drop its
 * entry, while a finishing worker removes its own. DownloadFile instead restarts from zero
 * synchronously, publishes progress through ProUpdateEvent, and stops early once a
 * CancellProUpdateEvent has set the cancel flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Net;
using System.Windows;
using QualaRix.Common;
using QualaRix.Common.Tools;
using CommonServiceLocator;
using QualaRix.DataService.TaskCenter;
using QualaRix.Model.Client;
using QualaRix.IService.TaskCenter;
using QualaRix.IService.DefineEvents;
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;
using System.Collections.ObjectModel;

namespace QualaRix.Service.Download
{
    /// <summary>
    /// 创建下载线程类型
    /// </summary>
    public class DownloadThread
    {
        /// <summary>
        /// Holds one StartDownload entry. StartDownload sets only Id, LocalFilePath, DownloadUri
        /// and this thread; it hands the callbacks straight to the worker rather than storing them
        /// in the properties below.
        /// </summary>
        private Thread downloadThread;
        /// <summary>
        /// 下载线程
        /// </summary>
        public Thread Thread
        {
            get { return downloadThread; }
            set { downloadThread = value; }
        }
        private string id;
        /// <summary>
        /// 当前下载ID
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string localFilePath;
        /// <summary>
        /// 下载路径
        /// </summary>
        public string LocalFilePath
        {
            get { return localFilePath; }
            set { localFilePath = value; }
        }
        private Action<double> downloadProgressChanged;
        /// <summary>
        /// 下载进度改变事件
        /// </summary>
        public Action<double> DownloadProgressChanged
        {
            get { return downloadProgressChanged; }
            set { downloadProgressChanged = value; }
        }
        private Action<string> downloadSpeedChanged;
        /// <summary>
        /// 下载速度改变事件
        /// </summary>
        public Action<string> DownloadSpeedChanged
        {
            get { return downloadSpeedChanged; }
            set { downloadSpeedChanged = value; }
        }
        private Action<string> downloadSizeChanged;
        /// <summary>
        /// 已下载文件大小改变事件
        /// </summary>
        public Action<string> DownloadSizeChanged
        {
            get { return downloadSizeChanged; }
            set { downloadSizeChanged = value; }
        }
        private Action downloadCompleted;
        /// <summary>
        /// 下载完成事件委托
        /// </summary>
        public Action DownloadCompleted
        {
            get { return downloadCompleted; }
            set { downloadCompleted = value; }
        }
        private Action<long> getAppSizeEvent;
        /// <summary>
        /// 下载文件大小文件委托
        /// </summary>
        public Action<long> GetAppSizeEvent
        {
            get { return getAppSizeEvent; }
            set { getAppSizeEvent = value; }
        }

        /// <summary>
        /// 下载URL
        /// </summary>
        private string downloadUri = string.Empty;
        /// <summary>
        /// Together with LocalFilePath, this is how a finishing worker finds its own entry to
        /// remove, whereas pause and delete match on Id and LocalFilePath.
        /// </summary>
        public string DownloadUri
        {
            get { return downloadUri; }
            set { downloadUri = value; }
        }
    }
    /// <summary>
    /// 文件下载工具类
    /// </summary>
    public class DownloadUtil : IDownloadService
    {
        /// <summary>
        /// 下载线程集合
        /// </summary>
        private static List<DownloadThread> downloadThreads;

        /// <summary>
        /// Set on the first read of Instance; later reads return the same object, which works on
        /// the static thread list.
        /// </summary>
        private static DownloadUtil instance;

        public Action<List<DownloadThread>> LoadDownloadThreadHandler;

        /// <summary>
        /// 获取下载句柄
        /// </summary>
        public static DownloadUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DownloadUtil();
                }
                return DownloadUtil.instance;
            }
        }

        /// <summary>
        /// Set from CancellProUpdateEvent and read only by DownloadFile, which clears it at its
        /// start so an earlier cancel does not stop a new download.
        /// </summary>
        private bool NoCanCancellProUpdate = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        private DownloadUtil()
        {
            // The list is created here rather than at its declaration. The subscription below
            // needs the service locator to already provide IEventAggregator when Instance is first
            // read.
            downloadThreads = new List<DownloadThread>();
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<CancellProUpdateEvent>().Subscribe(CancellProUpdate);
            if (this.LoadDownloadThreadHandler != null)
            {
                this.LoadDownloadThreadHandler(downloadThreads);
            }
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="id">唯一ID</param>
        /// <param name="downloadUri">下载地址</param>
        /// <param name="localFileFullPath">下载文件完整目录</param>
        /// <param name="DownloadProgressChanged">进度改变事件</param>
        /// <param name="DownloadCompleted">下载完成事件</param>
        public void StartDownload(string id, string downloadUri, string localFileFullPath, Action<double> DownloadProgressChanged,
            Action DownloadCompleted, Action<string> DownloadSpeedChangedEvent, Action<string> DownloadSizeChangedEvent, Action<long> GetAppSizeEvent)
        {
            // Returns as soon as the worker starts; results arrive only through the callbacks and
            // the task records the worker updates. The entry is built first so that PauseDownload
            // and DeleteDownload can find it by Id and LocalFilePath.
            DownloadThread downloadThread = new DownloadThread();
            downloadThread.Id = id;
            downloadThread.LocalFilePath = localFileFullPath;
            downloadThread.DownloadUri = downloadUri;
            Thread thread = new Thread(() => { DownloadFileThread(id, localFileFullPath, downloadUri, DownloadProgressChanged, DownloadCompleted, DownloadSpeedChangedEvent, DownloadSizeChangedEvent, GetAppSizeEvent); });
            downloadThread.Thread = thread;
            // The list is shared by the callers' threads and the workers, so each use of it locks
            // it.
            lock (downloadThreads)
            downloadThreads.Add(downloadThread);
            // Starting only after the Add means the entry is listed before the worker can finish
            // and try to remove it.
            downloadThread.Thread.Start();
        }

        /// <summary>
        /// 暂停下载
        /// </summary>
        /// <param name="id">要暂停下载的记录id</param>
        public void PauseDownload(string id, string localFileFullPath)
        {
            // Aborting makes the worker throw ThreadAbortException, whose catch block marks the
            // task Paused and saves it. The partial file stays on disk, so a later StartDownload
            // resumes from its length. Remove runs even when nothing matched; with a null argument
            // it just returns false.
            lock (downloadThreads)
            {
                DownloadThread downloadThread = downloadThreads.FirstOrDefault(ele => ele.LocalFilePath == localFileFullPath && ele.Id == id);
                if (downloadThread != null && downloadThread.Thread != null)
                {
                    Thread currentDownloadThread = downloadThread.Thread;
                    currentDownloadThread.Abort();
                }
                downloadThreads.Remove(downloadThread);
            }
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="id">要取消下载的记录id</param>
        public void DeleteDownload(string id, string localFileFullPath)
        {
            // Matches on the same Id and path pair as PauseDownload and aborts the worker the same
            // way, so the worker's catch block runs here too. This method itself touches neither
            // the file nor the task record.
            lock (downloadThreads)
            {
                var downloadThread = downloadThreads.FirstOrDefault(ele => ele.LocalFilePath == localFileFullPath && ele.Id == id);
                if (downloadThread != null)
                {
                    if (downloadThread.Thread != null)
                    {
                        Thread currentDownloadThread = downloadThread.Thread;
                        currentDownloadThread.Abort();
                    }
                    downloadThreads.Remove(downloadThread);
                }
            }
        }

        /// <summary>
        /// 多线程下载任务中心
        /// </summary>
        private void DownloadFileThread(string id, string localFileFullPath, string downloadUri,
            Action<double> downloadProgressChanged, Action downloadCompleted, Action<string> downloadSpeedChanged, Action<string> downloadSizeChanged, Action<long> getAppSizeEvent)
        {
            // Runs on the worker thread and reports progress by setting DownloadPercent,
            // AppDownloadSpeed and DownloadSize on the unfinished DownloadTask with this id,
            // looked up through TaskCenterDataService. When no such task exists, those updates are
            // skipped while the download goes on.
            FileInfo TargetFileInfo = new FileInfo(localFileFullPath);

            FileStream wFileStream = null;

            try
            {
                //判断要下载的文件夹是否存在  
                if (!Directory.Exists(Path.GetDirectoryName(localFileFullPath)))
                {
                    // Creating the folder first lets Create below succeed for a path whose folders
                    // do not exist yet.
                    Directory.CreateDirectory(Path.GetDirectoryName(localFileFullPath));
                }
                // The length of any partial file becomes the resume offset. It is 0 for a new
                // file; a 3 MB leftover gives 3,145,728, and the rest is then requested from that
                // byte on.
                long downloadedPosition = 0;
                if (!TargetFileInfo.Exists)
                {
                    wFileStream = TargetFileInfo.Create();
                    downloadedPosition = wFileStream.Length;
                }
                else
                {
                    wFileStream = TargetFileInfo.OpenWrite();
                    downloadedPosition = wFileStream.Length;
                    // OpenWrite leaves the position at 0, so seeking by the file length moves it
                    // to the end, and new bytes follow the partial ones instead of overwriting
                    // them.
                    wFileStream.Seek(downloadedPosition, SeekOrigin.Current);
                }
                // Disposing at the end of this block closes the file on every path out of it,
                // including exceptions.
                using (var fs = wFileStream)
                {
                    HttpWebRequest Myrq = (HttpWebRequest)HttpWebRequest.Create(new Uri(downloadUri, UriKind.Absolute));
                    // Sends a Range header of the form bytes=N- to ask for the rest of the file
                    // from the offset; with N = 0 it asks for the whole file.
                    Myrq.AddRange(downloadedPosition);
                    HttpWebResponse myrp = (HttpWebResponse)Myrq.GetResponse();
                    if (myrp != null)
                    {
                        // A server that ignores the range sends the whole file (200, not 206): it
                        // is written over the partial bytes from the start instead of after them.
                        if (downloadedPosition > 0 && myrp.StatusCode == HttpStatusCode.OK)
                        {
                            wFileStream.SetLength(0);
                            downloadedPosition = 0;
                        }
                        using (Stream stream = myrp.GetResponseStream())
                        {
                            if (stream != null)
                            {
                                byte[] nbytes = new byte[1024];
                                // Content-Length covers only the requested rest, so the resume
                                // offset is added back. For example, 2,000,000 bytes on disk plus
                                // 8,000,000 sent gives a full size of 10,000,000.
                                long appFullSize = myrp.ContentLength + downloadedPosition;
                                // 计算应用文件大小
                                if (getAppSizeEvent != null)
                                {
                                    getAppSizeEvent(appFullSize);
                                }
                                // The first chunk is read before the loop. Each pass writes the
                                // chunk in hand and then reads the next, so the loop ends on the
                                // first Read that returns 0, at the end of the stream.
                                int nReadSize = stream.Read(nbytes, 0, nbytes.Count());
                                long curReadSize = downloadedPosition + nReadSize;
                                // Percent is rounded to whole numbers. After the first 1024 bytes
                                // of the example above, 2,001,024 of 10,000,000 gives 20.01, shown
                                // as 20.
                                double appPercent = Math.Round(curReadSize * 100.00 / appFullSize, 0);

                                double newAppPercent = 0.00;

                                string appSpeed = string.Empty;
                                string curSpeed = string.Empty;

                                // Speed is measured over windows of just over one second. Once
                                // more than 1000 ms have passed since startTime, isRefreshTime
                                // makes the next pass restart the clock and zero the byte count.
                                bool isRefreshTime = false;
                                TimeSpan startTime = new TimeSpan(DateTime.Now.Ticks);
                                double curPackSpeed = 0;
                                string str = string.Empty;
                                string st = string.Empty;
                                string totalSize = ConvertSize.ByteToMB(appFullSize, 1);
                                double totalPercent = 0.00;
                                while (nReadSize > 0)
                                {
                                    if (isRefreshTime)
                                    {
                                        startTime = new TimeSpan(DateTime.Now.Ticks);
                                        curPackSpeed = 0;
                                    }
                                    wFileStream.Write(nbytes, 0, nReadSize);
                                    nReadSize = stream.Read(nbytes, 0, nbytes.Count());
                                    curReadSize += nReadSize;
                                    totalPercent += nReadSize;
                                    curPackSpeed += nReadSize;
                                    newAppPercent = Math.Round(curReadSize * 100.00 / appFullSize, 0);
                                    TimeSpan span = new TimeSpan(DateTime.Now.Ticks);
                                    TimeSpan downloadTimePerMillSecond = span.Subtract(startTime).Duration();
                                    if (downloadTimePerMillSecond.TotalMilliseconds > 1000)
                                    {
                                        isRefreshTime = true;
                                        // Converts the window's bytes into KB per second. For
                                        // example, 512,000 bytes over 1250 ms gives 500 KB / 1.25
                                        // s = 400, shown as "400K/S".
                                        double currentSpeed = Math.Round(curPackSpeed / 1024 / downloadTimePerMillSecond.TotalMilliseconds * 1000, 0);
                                        curSpeed = currentSpeed.ToString() + "K/S";
                                    }
                                    else
                                    {
                                        isRefreshTime = false;
                                    }

                                    // Only a change of the rounded percent touches the task, so it
                                    // is updated when the whole-number percent moves rather than
                                    // after every chunk.
                                    if (appPercent != newAppPercent)
                                    {
                                        appPercent = newAppPercent;
                                        //保存下载进度等
                                        ObservableCollection<DownloadTask> list = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                                        if (list.Where(ele => ele.Id == id).ToList().Count > 0)
                                        {
                                            ObservableCollection<DownloadTask> list1 = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                                            list1.Where(ele => ele.Id == id).FirstOrDefault().DownloadPercent = appPercent;
                                        }
                                    }
                                    // curSpeed changes only at the end of a window, so the task's
                                    // speed is written at most once per window.
                                    if (appSpeed != curSpeed)
                                    {
                                        appSpeed = curSpeed;
                                         //保存下载速度
                                        ObservableCollection<DownloadTask> list = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                                        if (list.Where(ele => ele.Id == id).ToList().Count > 0)
                                        {
                                            ObservableCollection<DownloadTask> list1 = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                                            list1.Where(ele => ele.Id == id).FirstOrDefault().AppDownloadSpeed = appSpeed;
                                        }
                                    }

                                    // The size text is compared with the last one written, so the
                                    // task is updated only when ConvertSize.ByteToMB yields a
                                    // different string. The task shows that text, a slash, and the
                                    // full size text.
                                    st = ConvertSize.ByteToMB(curReadSize, 1);
                                    if (st != str)
                                    {
                                        str = st;
                                        ObservableCollection<DownloadTask> list = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                                        if (list.Where(ele => ele.Id == id).ToList().Count > 0)
                                        {
                                            ObservableCollection<DownloadTask> list1 = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                                            list1.Where(ele => ele.Id == id).FirstOrDefault().DownloadSize = str + "/" + totalSize;
                                        } 
                                    }
                                }

                                // If the last size text written differs from the full size text,
                                // the task is set to show the full size on both sides of the slash
                                // once the stream has ended.
                                if (totalSize != str)
                                {
                                    ObservableCollection<DownloadTask> list = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                                    if (list.Where(ele => ele.Id == id).ToList().Count > 0)
                                    {
                                        ObservableCollection<DownloadTask> list1 = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                                        list1.Where(ele => ele.Id == id).FirstOrDefault().DownloadSize = totalSize + "/" + totalSize;
                                    }
                                }

                                // A finishing worker finds its entry by path and URI rather than
                                // by id. The entry is found only if PauseDownload or
                                // DeleteDownload has not already removed it.
                                lock (downloadThreads)
                                {
                                    var res = downloadThreads.FirstOrDefault(ele => ele.LocalFilePath == localFileFullPath && ele.DownloadUri == downloadUri);
                                    if (res != null)
                                    {
                                        downloadThreads.Remove(res);
                                    }
                                }
                                //完成下载
                                wFileStream.Flush();
                                // The file is closed before downloadCompleted runs, so the
                                // callback sees the finished file already released by this stream.
                                wFileStream.Close();
                                stream.Flush();
                                stream.Close();
                                if (downloadCompleted != null)
                                {
                                    downloadCompleted();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any failure ends up here, including a ThreadAbortException from PauseDownload or
                // DeleteDownload. The file is closed with its partial bytes kept, the task is
                // marked Paused and saved through IAppDownloadService, and the error is logged.
                if (wFileStream != null)
                {
                    wFileStream.Close();
                }
                TargetFileInfo = null;
                ObservableCollection<DownloadTask> list = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                if (list.Where(ele => ele.Id == id).ToList().Count > 0)
                {
                    ObservableCollection<DownloadTask> list1 = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask();
                    list1.Where(ele => ele.Id == id).FirstOrDefault().CurrentStatus = Common.TaskStatus.Paused;
                    IAppDownloadService service = ServiceLocator.Current.GetInstance<IAppDownloadService>();
                    service.UpdateDownloadTask(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == id).FirstOrDefault());
                }
                LoggingHelper.Error("文件下载失败", exp, true);
            }
            return;
        }

        /// <summary>
        /// 下载文件（每次重新下载）
        /// </summary>
        /// <param name="localFileFullPath">下载文件保存路径</param>
        /// <param name="downloadUri">下载文件URL</param>
        /// <param name="downloadProgressChanged">下载进度改变事件</param>
        /// <param name="downloadCompleted">下载完成事件</param>
        /// <returns>更新被取消时返回False,否则返回True</returns>
        public bool DownloadFile(string localFileFullPath, string downloadUri, Action<double> downloadProgressChanged,
            Action downloadCompleted, Action<string> downloadSpeedChanged, Action<string> downloadSizeChanged, Action<long> getAppSizeEvent)
        {
            // Runs on the caller's thread and deletes any existing file, so the download always
            // starts from byte 0. It returns false only when the cancel flag is found set right
            // after a percent change. It returns true on success, and also after any exception
            // that the empty catch below swallows.
            NoCanCancellProUpdate = false;
            FileInfo TargetFileInfo = new FileInfo(localFileFullPath);
            //判断要下载的文件是否存在  
            if (TargetFileInfo.Exists)
            {
                //如果文件存在则直接删除重新下载
                TargetFileInfo.Delete();
            }
            //如果文件不存在创建一个新文件
            long downloadedPosition = 0;
            // The file stays inside the using block below, so returning false on cancel still
            // closes it, keeping the bytes written so far.
            FileStream wFileStream = TargetFileInfo.Create();
            downloadedPosition = wFileStream.Length;
            using (var fs = wFileStream)
            {
                HttpWebRequest Myrq = (HttpWebRequest)HttpWebRequest.Create(new Uri(downloadUri, UriKind.Absolute));
                Myrq.AddRange(downloadedPosition);
                HttpWebResponse myrp = null;
                try
                {
                    myrp = (HttpWebResponse)Myrq.GetResponse();
                    if (myrp != null)
                    {
                        using (Stream stream = myrp.GetResponseStream())
                        {
                            if (stream != null)
                            {
                                byte[] nbytes = new byte[1024];
                                long appFullSize = myrp.ContentLength + downloadedPosition;
                                // 计算应用文件大小
                                if (getAppSizeEvent != null)
                                {
                                    getAppSizeEvent(appFullSize);
                                }
                                int nReadSize = stream.Read(nbytes, 0, nbytes.Count());
                                long curReadSize = downloadedPosition + nReadSize;
                                double appPercent = Math.Round(curReadSize * 100.00 / appFullSize, 0);

                                ProUpdateEventArgs eventArgs = null;

                                double newAppPercent = 0.00;

                                string appSpeed = string.Empty;
                                string curSpeed = string.Empty;

                                bool isRefreshTime = false;
                                TimeSpan startTime = new TimeSpan(DateTime.Now.Ticks);
                                double curPackSpeed = 0;
                                string str = string.Empty;
                                string st = string.Empty;
                                // Unlike the worker, this method formats sizes inline as megabytes
                                // rounded to one decimal with an "M" suffix. For example,
                                // 1,572,864 bytes gives "1.5M" and 5,242,880 gives "5M"; the
                                // decimal separator follows the current culture.
                                string totalSize = Math.Round((double)appFullSize / 1024 / 1024, 1).ToString() + "M";
                                while (nReadSize > 0)
                                {
                                    if (isRefreshTime)
                                    {
                                        startTime = new TimeSpan(DateTime.Now.Ticks);
                                        curPackSpeed = 0;
                                    }
                                    wFileStream.Write(nbytes, 0, nReadSize);
                                    nReadSize = stream.Read(nbytes, 0, nbytes.Count());
                                    curReadSize += nReadSize;
                                    curPackSpeed += nReadSize;
                                    newAppPercent = Math.Round(curReadSize * 100.00 / appFullSize, 0);
                                    TimeSpan span = new TimeSpan(DateTime.Now.Ticks);
                                    TimeSpan downloadTimePerMillSecond = span.Subtract(startTime).Duration();
                                    if (downloadTimePerMillSecond.TotalMilliseconds > 1000)
                                    {
                                        isRefreshTime = true;
                                        double currentSpeed = Math.Round(curPackSpeed / 1024 / downloadTimePerMillSecond.TotalMilliseconds * 1000, 0);
                                        curSpeed = currentSpeed.ToString() + "K/S";
                                    }
                                    else
                                    {
                                        isRefreshTime = false;
                                    }

                                    // Each whole-percent change publishes ProUpdateEvent with the
                                    // percent and the latest speed text. It is also the only point
                                    // where a cancel takes effect, so a cancel arriving between
                                    // changes is acted on at the next one.
                                    if (appPercent != newAppPercent)
                                    {
                                        appPercent = newAppPercent;
                                        eventArgs = new ProUpdateEventArgs();
                                        eventArgs.percentDouble = appPercent;
                                        eventArgs.speedDouble = curSpeed;
                                        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ProUpdateEvent>().Publish(eventArgs);
                                        if (NoCanCancellProUpdate)
                                        {
                                            return false;
                                        }
                                    }
                                    // Speed and size go to the callbacks only when their text
                                    // changes, mirroring how the worker writes them to the task.
                                    if (downloadSpeedChanged != null && curSpeed != appSpeed)
                                    {
                                        appSpeed = curSpeed;
                                        downloadSpeedChanged(appSpeed);
                                    }
                                    str = Math.Round((double)curReadSize / 1024 / 1024, 1).ToString() + "M";
                                    if (downloadSizeChanged != null && str != st)
                                    {
                                        st = str;
                                        downloadSizeChanged(st + "/" + totalSize);
                                    }
                                }

                                // The list only gets entries from StartDownload, so an entry is
                                // removed here only if a worker was started with the same path and
                                // URI.
                                lock (downloadThreads)
                                {
                                    var res = downloadThreads.FirstOrDefault(ele => ele.LocalFilePath == localFileFullPath && ele.DownloadUri == downloadUri);
                                    if (res != null)
                                    {
                                        downloadThreads.Remove(res);
                                    }
                                }
                                //完成下载
                                wFileStream.Flush();
                                wFileStream.Close();
                                stream.Flush();
                                stream.Close();
                                if (downloadCompleted != null)
                                {
                                    downloadCompleted();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //不做处理
                }
                return true;
            }
        }

        /// <summary>
        /// 收到取消更新不可取消更新的通知
        /// </summary>
        /// <param name="obj"></param>
        private void CancellProUpdate(CancellProUpdateEventArgscs obj)
        {
            // The event's cancell value becomes the flag DownloadFile checks at its next percent
            // change; a false value lets a running DownloadFile continue.
            this.NoCanCancellProUpdate = obj.cancell;
        }
    }
}
