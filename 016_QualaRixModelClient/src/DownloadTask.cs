/*
 * Extends a download task with the state that one row of a download list binds to. That state is a
 * check box, status and size text, and the visibility and enabled flags of the row's resume,
 * pause, delete and restart controls. Every bindable setter compares first and reports a change
 * only when the value differs, so reassigning the current value raises nothing. Five delegate
 * slots let the download code hand progress, speed, size and completion callbacks to whoever
 * displays the row. These slots carry no change notification of their own.
 */
using System;
using System.Linq.Expressions;
using QualaRix.Common;
using System.Windows;
namespace QualaRix.Model.Client
{
    public class DownloadTask : TaskDetail
    {
        /// <summary>
        /// Text fields start as empty strings, not null, so a row shows blank text until the
        /// download code fills them.
        /// </summary>
        private string taskStatusName = string.Empty;
        private bool isChecked;
        private string downloadSize = string.Empty;
        /// <summary>
        /// Starting state: the row can be checked and deleted, and restart is enabled but hidden.
        /// Resume and pause are both hidden, and pause is also disabled, so a new task shows only
        /// its delete control.
        /// </summary>
        private bool checkEnable = true;
        private Visibility resumeVisiable = Visibility.Collapsed;
        private Visibility pauseVisiable = Visibility.Collapsed;
        private bool pauseEnable;
        private bool deleteEnable = true;
        private Visibility deleteVisiable = Visibility.Visible;
        private Visibility restartVisiable = Visibility.Collapsed;
        private bool restartEnable = true;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (value != isChecked)
                {
                    isChecked = value;
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }

        public string TaskStatusName
        {
            get { return taskStatusName; }
            set
            {
                // Strings compare by value, so assigning an equal but separate string instance
                // raises no change.
                if (value != taskStatusName)
                {
                    taskStatusName = value;
                    RaisePropertyChanged(()=>TaskStatusName);
                }
            }
        }

        public string DownloadSize
        {
            get { return downloadSize; }
            set
            {
                if (value != downloadSize)
                {
                    downloadSize = value;
                    RaisePropertyChanged(() => DownloadSize);
                }
            }
        }

        public bool CheckEnable
        {
            get { return checkEnable; }
            set
            {
                if (value != checkEnable)
                {
                    checkEnable = value;
                    RaisePropertyChanged(() => CheckEnable);
                }
            }
        }

        /// <summary>
        /// Each Visibility property holds Visible, Hidden or Collapsed, and only a different value
        /// raises a change. For example, setting Collapsed on a fresh row does nothing.
        /// </summary>
        public Visibility ResumeVisiable
        {
            get { return resumeVisiable; }
            set
            {
                if (value != resumeVisiable)
                {
                    resumeVisiable = value;
                    RaisePropertyChanged(() => ResumeVisiable);
                }
            }
        }

        public Visibility PauseVisiable
        {
            get { return pauseVisiable; }
            set
            {
                if (value != pauseVisiable)
                {
                    pauseVisiable = value;
                    RaisePropertyChanged(() => PauseVisiable);
                }
            }
        }
        public bool PauseEnable
        {
            get { return pauseEnable; }
            set
            {
                if (value != pauseEnable)
                {
                    pauseEnable = value;
                    RaisePropertyChanged(() => PauseEnable);
                }
            }
        }

        public bool DeleteEnable
        {
            get { return deleteEnable; }
            set
            {
                if (value != deleteEnable)
                {
                    deleteEnable = value;
                    RaisePropertyChanged(() => DeleteEnable);
                }
            }
        }

        public Visibility DeleteVisiable
        {
            get { return deleteVisiable; }
            set
            {
                if (value != deleteVisiable)
                {
                    deleteVisiable = value;
                    RaisePropertyChanged(() => DeleteVisiable);
                }
            }
        }

        public Visibility RestartVisiable
        {
            get { return restartVisiable; }
            set
            {
                if (value != restartVisiable)
                {
                    restartVisiable = value;
                    RaisePropertyChanged(() => RestartVisiable);
                }
            }
        }
        public bool RestartEnable
        {
            get { return restartEnable; }
            set
            {
                if (value != restartEnable)
                {
                    restartEnable = value;
                    RaisePropertyChanged(() => RestartEnable);
                }
            }
        }

        /// <summary>
        /// Each callback slot holds a single delegate, and setting one replaces whatever was
        /// stored. Reading a slot gives null when nothing was assigned, so callers that invoke it
        /// need a null check.
        /// </summary>
        public Action DownloadCompletedEvent
        {
            get { return downloadCompletedEvent; }
            set { downloadCompletedEvent = value; }
        }

        public Action<string> DownloadSpeedChangedEvent
        {
            get { return downloadSpeedChangedEvent; }
            set { downloadSpeedChangedEvent = value; }
        }

        public Action<string> DownloadSizeChangedEvent
        {
            get { return downloadSizeChangedEvent; }
            set { downloadSizeChangedEvent = value; }
        }

        /// <summary>
        /// Unlike the other slots, this one passes a long, the same type as the inherited AppSize.
        /// </summary>
        public Action<long> GetAppSizeEvent
        {
            get { return getAppSizeEvent; }
            set { getAppSizeEvent = value; }
        }

        /// <summary>
        /// Progress arrives as a double, matching the inherited DownloadPercent and
        /// DownloadPosition properties.
        /// </summary>
        public Action<double> DownloadProgressChangedEvent
        {
            get { return downloadProgressChangedEvent; }
            set { downloadProgressChangedEvent = value; }
        }
       
        private Action downloadCompletedEvent;
        private Action<string> downloadSpeedChangedEvent;
        private Action<string> downloadSizeChangedEvent;
        private Action<long> getAppSizeEvent;
        private Action<double> downloadProgressChangedEvent;
    }
}
