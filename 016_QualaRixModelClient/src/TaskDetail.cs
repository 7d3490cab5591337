/*
 * Base record for an app download or install task, shared by the download list and, through
 * IXmlDbObject, the XML store. It carries the task's identity, source and status; the app's name,
 * package, version and icon; the server and local file locations; and size and progress figures.
 * Every property except SequenceNumber compares the incoming value with the stored one and raises
 * a change only when they differ. This means repeated identical writes do not refresh bindings.
 */
using System.Linq.Expressions;
using QualaRix.Model.Server;
using QualaRix.Common;
using QualaRix.Common.Tools;

namespace QualaRix.Model.Client
{
    public class TaskDetail : BaseModel, IXmlDbObject
    {
        /// <summary>
        /// SequenceNumber comes from IXmlDbObject and raises no notification, so views bound to it
        /// are not refreshed when it changes.
        /// </summary>
        public long SequenceNumber { get; set; }

        private string id;
        public string Id
        {
            get { return id; }
            set
            {
                // Id starts null; the first non-null assignment raises a change, but a second
                // assignment of the same string does not.
                if (value != id)
                {
                    id = value;
                    RaisePropertyChanged(() => Id);
                }
            }

        }

        private TaskSource _taskSource;
        /// <summary>
        /// The leading underscore is part of the public property name, so bindings must use
        /// _TaskSource exactly.
        /// </summary>
        public TaskSource _TaskSource
        {
            get { return _taskSource; }
            set
            {
                // Enum values compare by number, so switching from ADD to its alias NewApp raises
                // nothing, because both are 0.
                if (value != _taskSource)
                {
                    _taskSource = value;
                    RaisePropertyChanged(() =>  _TaskSource);
                }
            }
        }

        private TaskStatus currentStatus;
        public TaskStatus CurrentStatus
        {
            get { return currentStatus; }
            set
            {
                if (value != currentStatus)
                {
                    currentStatus = value;
                    RaisePropertyChanged(() => CurrentStatus);
                }
            }

        }

        private string appName;
        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName
        {
            get { return appName; }
            set
            {
                if (value != appName)
                {
                    appName = value;
                    RaisePropertyChanged(() => AppName);
                }
            }
        }

        private string appPkgName;
        /// <summary>
        /// 应用包名
        /// </summary>
        public string AppPkgName
        {
          get { return appPkgName; }
          set
          {
              if (value != appPkgName)
              {
                  appPkgName = value;
                  RaisePropertyChanged(() => AppPkgName);
              }
          }
        }

        private int versionCode;
        /// <summary>
        /// 应用版本号
        /// </summary>
        public int VersionCode
        {
            get { return versionCode; }
            set
            {
                if (value != versionCode)
                {
                    versionCode = value;
                    RaisePropertyChanged(() => VersionCode);
                }
            }
        }

        /// <summary>
        /// Its doc calls the icon an absolute address, but the setter does not check that and
        /// stores any string.
        /// </summary>
        private string appICON;
        /// <summary>
        /// 应用图标，绝对地址
        /// </summary>
        public string AppICON
        {
            get { return appICON; }
            set
            {
                if (value != appICON)
                {
                    appICON = value;
                    RaisePropertyChanged(() => AppICON);
                }
            }
        }

        /// <summary>
        /// ServerUri is a plain string, so no URI parsing or validation happens when it is set.
        /// </summary>
        private string serverUri;
        public string ServerUri
        {
            get { return serverUri; }
            set
            {
                if (value != serverUri)
                {
                    serverUri = value;
                    RaisePropertyChanged(() => ServerUri);
                }
            }
        }

        private string fileLocalPath;
        /// <summary>
        /// 文件本地全路径
        /// </summary>
        public string FileLocalPath
        {
            get { return fileLocalPath; }
            set
            {
                if (value != fileLocalPath)
                {
                    fileLocalPath = value;
                    RaisePropertyChanged(() => FileLocalPath);
                }
            }
        }

        /// <summary>
        /// AppSize is a long, so it can hold values beyond int.MaxValue, unlike Music's int
        /// OrginSize.
        /// </summary>
        private long appSize;
        /// <summary>
        /// 文件大小
        /// </summary>
        public long AppSize
        {
            get { return appSize; }
            set
            {
                if (value != appSize)
                {
                    appSize = value;
                    RaisePropertyChanged(() => AppSize);
                }
            }
        }

        /// <summary>
        /// Position and percent are doubles with no range check, so any value, negative or above
        /// the total, is stored as given.
        /// </summary>
        private double downloadPosition;
        /// <summary>
        /// 下载位置,字节位置
        /// </summary>
        public double DownloadPosition
        {
            get { return downloadPosition; }
            set
            {
                // The comparison uses double !=, and NaN never equals itself, so each NaN
                // assignment raises a change again.
                if (value != downloadPosition)
                {
                    downloadPosition = value;
                    RaisePropertyChanged(() => DownloadPosition);
                }
            }
        }

        private double downloadPercent;
        /// <summary>
        /// 下载进程百分比
        /// </summary>
        public double DownloadPercent
        {
            get { return downloadPercent; }
            set
            {
                if (value != downloadPercent)
                {
                    downloadPercent = value;
                    RaisePropertyChanged(() => DownloadPercent);
                }
            }
        }

        /// <summary>
        /// Speed and completion time are preformatted text, and no numeric form is kept for either.
        /// </summary>
        private string appDownloadSpeed;
        public string AppDownloadSpeed
        {
            get { return appDownloadSpeed; }
            set
            {
                if (value != appDownloadSpeed)
                {
                    appDownloadSpeed = value;
                    RaisePropertyChanged(() => AppDownloadSpeed);
                }
            }
        }

        private string completeTime;
        /// <summary>
        /// 完成时间
        /// </summary>
        public string CompleteTime
        {
            get { return completeTime; }
            set
            {
                if (value != completeTime)
                {
                    completeTime = value;
                    RaisePropertyChanged(() => CompleteTime);
                }
            }
        }
    }
}
