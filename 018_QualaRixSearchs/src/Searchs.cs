/*
 * Prism module that plugs the search feature into the shell. The constructor only stores the
 * injected container, region manager and event aggregator. Initialize then registers the search
 * input view under a name, maps ISearchService to SearchService, and attaches SearchInputView to
 * the search region.
 */
using System;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using QualaRix.IService.DefineEvents;
using QualaRix.IService.Search;
using QualaRix.Infrastructure;
using Unity;
using QualaRix.Searchs.Views;
using QualaRix.Service.Search;

namespace QualaRix.Searchs
{
    /// <summary>
    /// 搜索模块
    /// </summary>
    public class Searchs : IModule
    {
        private readonly IRegionViewRegistry regionViewRegistry;
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// 搜索模块构造
        /// </summary>
        /// <param name="container"></param>
        /// <param name="regionManager"></param>
        /// <param name="eventAggregator"></param>
        public Searchs(
            IUnityContainer container,
            IRegionManager regionManager,
            IEventAggregator eventAggregator
        )
        {
            _container = container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
        }

        public void Initialize()
        {
            #region 注册视图到容器
            // Registered as Object under the ViewNames.SearchInputView key so the container can
            // resolve the view by that name.
            _container.RegisterType<Object, SearchInputView>(ViewNames.SearchInputView);
            #endregion

            #region 注入服务
            // No lifetime manager is given, so Unity's default applies and each resolve of
            // ISearchService yields a new SearchService.
            _container.RegisterType<ISearchService, SearchService>();
            #endregion

            #region 注册搜索区域视图
            // Registering with the region lets Prism create and add the view when the search
            // region is created, rather than at this call.
            _regionManager.RegisterViewWithRegion(RegionNames.SearchRegion, typeof(SearchInputView));
            #endregion
        }
    }
}
