/*
 * Registers this module's two dialog views and its SMS and contacts services in the Unity
 * container when Prism initializes the module.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Unity;
using QualaRix.Common;
using QualaRix.Infrastructure;
using QualaRix.IService;
using QualaRix.IService.Contacts;
using QualaRix.SMSs.Views;
using QualaRix.Service;
using QualaRix.Service.Contacts;

namespace QualaRix.SMSs
{
  public class SMSs : Microsoft.Practices.Prism.Modularity.IModule
  {
    private readonly IUnityContainer _container;
    private readonly IRegionManager _regionManager;
    private readonly IEventAggregator _eventAggregator;

    public SMSs(IUnityContainer container, IRegionManager regionManager, IEventAggregator eventAggregator)
    {
      _container = container;
      _regionManager = regionManager;
      _eventAggregator = eventAggregator;
    }

    public void Initialize()
    {
      //注册短信main view 元素
      _container.RegisterType<object, SMSView>(ViewNames.SMSView);
      //注册选择联系人view 元素
      _container.RegisterType<object, SelectContactsView>(ViewNames.SelectContactsView);

      //注册短信service
      _container.RegisterType<ISmsService, SmsService>();
      //注册联系人service
      _container.RegisterType<IContactsService, ContactsService>();
    }
  }
}
