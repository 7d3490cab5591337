/*
 * Registers the contact module's two views with the Unity container when Prism initialises the
 * module, each under a name from ViewNames so navigation can resolve that view by the string. The
 * region manager and event aggregator are only stored and are not used by Initialize.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using QualaRix.Contacts.Views;
using QualaRix.Infrastructure;

namespace QualaRix.Contacts
{
    /// <summary>
    /// 联系人模块加载
    /// </summary>
    public class Contacts : IModule
    {
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;

        public Contacts(IUnityContainer container, IRegionManager regionManager,IEventAggregator eventAggregator)
        {
            _container = container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
        }

        public void Initialize()
        {
            //联系人视图注入
            _container.RegisterType<object, ContactPage>(ViewNames.ContactPage);
            _container.RegisterType<object, AddContactsView>(ViewNames.AddContactsView);
        }
    }
}
