/*
 * Sets up a Prism module that, when Initialize runs, fills the shared Unity container and region
 * manager that were injected into its constructor. It registers views under ViewNames keys, then
 * shared view models and services, and finally attaches views to named regions. Registration comes
 * before the region work because the region callbacks and the direct AlertView resolve pull their
 * types out of that same container.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IService;
using QualaRix.IService.Base;
using QualaRix.IService.TaskCenter;
using QualaRix.Infrastructure;
using QualaRix.Model.Client;
using QualaRix.Service;
using QualaRix.Service.Base;
using QualaRix.Service.MessageBox;
using QualaRix.Service.TaskCenter;
using QualaRix.Settings.ViewModels;
using QualaRix.Settings.Views;
using System;

namespace QualaRix.Settings
{
    public class Settings : IModule
    {
        private readonly IRegionViewRegistry regionViewRegistry;


        private readonly IUnityContainer _container;

        private readonly IRegionManager _regionManager;

        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// The container supplies these dependencies when it builds the module, and Initialize is
        /// the only code here that uses them.
        /// </summary>
        public Settings(IUnityContainer container, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _container = container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
        }

        public void Initialize()
        {
            //注册组件 一般的服务
            _container.RegisterType<Object, LoadingView>(ViewNames.LoadingView);
            // Each view is registered against object under a string key, so a lookup by that key
            // alone, as region navigation does, can resolve it.
            _container.RegisterType<Object, IndexPage>(ViewNames.IndexPage);

            _container.RegisterType<Object, AlertView>(ViewNames.AlertView);

            _container.RegisterType<Object, LoadingView>(ViewNames.LoadingView);
            _container.RegisterType<Object, MainPage>(ViewNames.MainPage);

            _container.RegisterType<Object, NavigationPage>(ViewNames.NavigationPage);

            _container.RegisterType<Object, StartPage>(ViewNames.StartPage);
            _container.RegisterType<Object, SysSettingPage>(ViewNames.SysSettingPage);

            _container.RegisterType<Object, SettingsView>(ViewNames.SettingsView);

            _container.RegisterType<object, AboutUsPage>(ViewNames.AboutUsPage);
    
            _container.RegisterType<object, MoreInfoView>(ViewNames.MoreInfoView);

            _container.RegisterType<object, ConnectView>(ViewNames.ConnectView);
            _container.RegisterType<object, UnConnectView>(ViewNames.UnConnectView);

            #region newcom

            #region 公共service

        // RegisterInstance stores one prebuilt object, so every resolve of these view models
        // returns the same shared instance, created now with the aggregator and region manager.
        _container.RegisterInstance(new AlertViewModel(_eventAggregator, _regionManager));

             _container.RegisterInstance(new MainPageViewModel(_eventAggregator, _regionManager));
            _container.RegisterInstance(new NavigationPageViewModel(_eventAggregator, _regionManager));


            _container.RegisterInstance(new SysSettingViewModel(_eventAggregator, _regionManager));


             // The message box service gets the container and region manager, so it can resolve
             // the views registered above by name when it shows them.
             _container.RegisterInstance<IMessageBoxService>(new MessageBoxService(_container, _regionManager));

           // A mapping with no lifetime manager makes Unity build a new instance on each resolve,
           // unlike the RegisterInstance singletons.
           _container.RegisterType<QualaRix.IService.TaskCenter.IAppDownloadService, QualaRix.Service.TaskCenter.AppDownloadService>();

           _container.RegisterType<QualaRix.IService.Connect.IConnectService, QualaRix.Service.Connect.ConnectService>();

          _container.RegisterType<object, ProgressView>(ViewNames.ProgressView);

          _container.RegisterInstance<IProgressService>(new ProgressService(_container, _regionManager));



            _container.RegisterType<object, AlertMessageView>(ViewNames.AlertMessageView);




            // One AppContext object is held by the container and handed to everything that
            // resolves it.
            _container.RegisterInstance(new QualaRix.Common.AppContext());


            #endregion
            #endregion
            //注册区域 比如页面的头部区域，底部区域等 

            _regionManager.RegisterViewWithRegion(RegionNames.SystemRegion, () =>
            {
                // RegisterViewWithRegion stores the factory and runs it only when the region is
                // created, so IndexPage is resolved lazily.
                return _container.Resolve<IndexPage>();
            });


            // Unlike the other regions, this one is looked up through the indexer at once, so
            // AlertRegion must already exist when Initialize runs, or the lookup throws. AlertView
            // is also resolved and added immediately.
            _regionManager.Regions[RegionNames.AlertRegion].Add(_container.Resolve<AlertView>());

            _regionManager.RegisterViewWithRegion(RegionNames.MainRegion, () =>
            {
                return _container.Resolve<MainPage>();
            });

            _regionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, () =>
            {
                return _container.Resolve<NavigationPage>();
            });

            #region newcom

            #region 公共service

            // This is a per-resolve registration, made after the region setup.
            _container.RegisterType<IGetPhoneInfoService, GetPhoneInfoService>();

            #endregion

            #endregion
        }
    }
}
