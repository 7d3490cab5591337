/*
 * Registers what the update screens need when the host calls Initialize. The update data service,
 * the app update service and the settings service go into the Unity container as single shared
 * instances. The three update views are keyed by their ViewNames entries, so region navigation can
 * build them by name.
 */
namespace QualaRix.Update
{
    using Microsoft.Practices.Prism.Modularity;
    using Unity;
    using QualaRix.DataService.Update;
    using QualaRix.Infrastructure;
    using QualaRix.IDataService.Update;
    using QualaRix.IService.Settings;
    using QualaRix.IService.Update;
    using QualaRix.Service.Settings;
    using QualaRix.Service.Update;
    using QualaRix.Update.Views;

    public class Update : IModule
    {
        readonly IUnityContainer _container;

        public Update(IUnityContainer container)
        {
            _container = container;
        }


        public void Initialize()
        {
            //注册数据层服务
            _container.RegisterInstance(typeof(IUpdateDataService), new UpdateDataService());
            //注册服务层服务
            _container.RegisterInstance(typeof(IAppUpdateService),new AppUpdateService());
            _container.RegisterInstance(typeof(ISettingsService),new SettingsService());
            //注册本地视图信息
            _container.RegisterType<object, CheckUpdateView>(ViewNames.CheckUpdateView);
            _container.RegisterType<object, UpdateView>(ViewNames.UpdateView);
            _container.RegisterType<object, UpdateBusyView>(ViewNames.UpdateBusyView);
        }
    }
}
