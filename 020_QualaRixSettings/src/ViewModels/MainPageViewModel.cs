/*
 * Backs the settings main window: its constructor receives Prism's event aggregator and region
 * manager and keeps them in fields for the life of the instance.
 */
using QualaRix.Common;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;

namespace QualaRix.Settings.ViewModels
{
    /// <summary>
    /// 管理员主窗口VM
    /// </summary>
    public class MainPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Both fields are readonly, so they can be assigned only in the constructor and never
        /// replaced afterwards.
        /// </summary>
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// 构造函数
        /// </summary>
        public MainPageViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
        }
    }
}
