/*
 * Registers the task center's two views, each under its ViewNames key, and its two service
 * implementations with the Unity container when Prism initializes the module. The constructor only
 * stores the injected container, region manager and event aggregator, and Initialize uses the
 * container alone.
 */
using QualaRix.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using QualaRix.IService.TaskCenter;
using QualaRix.Service.TaskCenter;

namespace QualaRix.TaskCenter
{
    /// <summary>
    /// 任务中心模块
    /// </summary>
    public class TaskCenter : IModule
    {
        #region 构造器及接口
        readonly IRegionViewRegistry regionViewRegistry;
        readonly IUnityContainer _container;
        readonly IRegionManager _regionManager;
        readonly IEventAggregator _eventAggregator;
        public TaskCenter(IUnityContainer container, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _container = container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
        }
        #endregion

        /// <summary>
        /// initial method
        /// </summary>
        public void Initialize()
        {
            // Each view is registered as object under a name, which lets Prism navigation resolve
            // it from that name.
            _container.RegisterType<object, Views.AppStoreView>(ViewNames.AppStoreView);
            _container.RegisterType<object, Views.TaskCenterView>(ViewNames.TaskCenterView);
            _container.RegisterType<ITaskCenterService, TaskCenterService>();
            _container.RegisterType<IAppDownloadService, AppDownloadService>();
        }
    }
}
