/*
 * Prism module that, when Prism calls Initialize, registers its application page view and its app
 * service with the Unity container that the constructor received.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using QualaRix.Apps.Views;
using QualaRix.Infrastructure;
using QualaRix.IService.App;
using QualaRix.Service.App;

namespace QualaRix.Apps
{
    public class Apps:IModule
    {
        IRegionViewRegistry regionViewRegistry;
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;
        private readonly Microsoft.Practices.Prism.Events.IEventAggregator _eventAggregator;

        public Apps(IUnityContainer container, IRegionManager regionManager
            , Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
        {
            _container = container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
        }

        public void Initialize()
        {
            // Registering AppPage as Object under a name lets the view be resolved from just that
            // name, as Prism region navigation does.
            _container.RegisterType<Object,AppPage>(ViewNames.AppPage);
            // With no lifetime manager given, Unity creates a new AppService on each resolve.
            _container.RegisterType<IAppService,AppService>();
        }
    }
}
