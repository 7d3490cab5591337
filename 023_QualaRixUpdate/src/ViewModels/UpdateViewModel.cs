/*
 * Drives the update dialog with the same start flow as the check-update dialog, but without cancel
 * or speed display. Navigation loads the web update info from AppContext. The update command moves
 * to the progress layout on a background task and starts the update service. ProUpdateEvent
 * supplies only the percentage. Closing this dialog ends the whole process instead of returning to
 * another view.
 */
namespace QualaRix.Update.ViewModels
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using CommonServiceLocator;
    using QualaRix.Common;
    using QualaRix.Infrastructure;
    using QualaRix.IService.DefineEvents;
    using QualaRix.IService.Update;
    using QualaRix.Model.Client.DefineEventArgs;
    using QualaRix.Model.Server;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    public class UpdateViewModel : DialogRegionViewModel
    {
        readonly IRegionManager _regionManager;
        readonly IEventAggregator _eventAggregator;
        readonly IAppUpdateService appUpdateService;
        public UpdateViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            // Taken from the service locator, so it is the same shared instance the module
            // registered.
            appUpdateService = ServiceLocator.Current.GetInstance<IAppUpdateService>();
            _updateCommand = new DelegateCommand(Comfirm);
            // Uses Prism's default subscription, so ProProgress runs on the publishing thread and
            // the view model is held only weakly.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ProUpdateEvent>().Subscribe(this.ProProgress);
        }

        WebUpdateInfo _webUpdateInfo;
        /// <summary>
        /// 应用程序web端信息
        /// </summary>
        public WebUpdateInfo WebUpdateInfo
        {
            get { return _webUpdateInfo; }
            set
            {
                // Change notification is raised only when the != comparison finds a different
                // value.
                if (value != _webUpdateInfo)
                {
                    _webUpdateInfo = value;
                    this.RaisePropertyChanged(() => WebUpdateInfo);
                }
            }
        }

        DelegateCommand _updateCommand;
        /// <summary>
        /// 更新命令
        /// </summary>
        public DelegateCommand UpdateCommand
        {
            get { return _updateCommand; }
        }
        /// <summary>
        /// 关闭程序
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                // A new command is built on each read of the property.
                return new DelegateCommand(() =>
                {
                    // Terminates the process at once with exit code 0; unlike the check-update
                    // dialog, no cancel event is published and no navigation happens first.
                    System.Environment.Exit(0);
                });
            }
        }

        /// <summary>
        /// Collapsed until Comfirm runs, while IsNoProgressShow starts at Visible, the zero value
        /// of Visibility.
        /// </summary>
        Visibility _isProgressShow = Visibility.Collapsed;
        /// <summary>
        /// 是否显示进度条
        /// </summary>
        public Visibility IsProgressShow
        {
            get { return _isProgressShow; }
            set
            {
                if (_isProgressShow != value)
                {
                    _isProgressShow = value;
                    this.RaisePropertyChanged(() => IsProgressShow);
                }
            }
        }

        Visibility _isNoProgressShow;
        /// <summary>
        ///是否显示更新确定
        /// </summary>
        public Visibility IsNoProgressShow
        {
            get { return _isNoProgressShow; }
            set
            {
                if (_isNoProgressShow != value)
                {
                    _isNoProgressShow = value;
                    this.RaisePropertyChanged(() => IsNoProgressShow);
                }
            }
        }

        double downloadPercent;
        /// <summary>
        ///下载更新百分比
        /// </summary>
        public double DownloadPercent
        {
            get { return downloadPercent; }
            set
            {
                if (downloadPercent != value)
                {
                    downloadPercent = value;
                    this.RaisePropertyChanged(() => DownloadPercent);
                }
            }
        }

        /// <summary>
        /// 更新进度
        /// </summary>
        /// <param name="obj"></param>
        private void ProProgress(ProUpdateEventArgs obj)
        {
            // Only the percentage is taken here; any speed carried by the event is ignored in this
            // dialog.
            DownloadPercent = obj.percentDouble;
        }
        /// <summary>
        /// 开启更新进度
        /// </summary>
        private void Comfirm()
        {
            // The layout switch happens on the background task before UpdateStart, so the bar is
            // shown while the blocking call runs off the UI thread.
            Task.Factory.StartNew(() =>
            {

                IsProgressShow = Visibility.Visible;
                IsNoProgressShow = Visibility.Collapsed;
                appUpdateService.UpdateStart();
            });
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The info is assigned before base.OnNavigatedTo here, the reverse of the order in
            // CheckUpdateViewModel.
            WebUpdateInfo = ServiceLocator.Current.GetInstance<AppContext>().WebUpdateInfo;
            base.OnNavigatedTo(navigationContext);
        }
    }
}
