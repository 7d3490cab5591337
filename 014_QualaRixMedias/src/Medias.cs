/*
 * A Prism module whose Initialize registers the media page views in the Unity container as object
 * under their ViewNames keys, so they can be resolved by name. It also maps IMediasService to
 * MediasService for the media view models.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using QualaRix.Infrastructure;
using QualaRix.IDataService;
using QualaRix.IService.Medias;
using QualaRix.Medias.Views;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Service;
using QualaRix.Service.Medias;

namespace QualaRix.Medias
{
    public class Medias:IModule
    {
        private readonly IRegionViewRegistry regionViewRegistry;
        //容器
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="container"></param>
        /// <param name="regionManager"></param>
        /// <param name="eventAggregator"></param>
        public Medias(IUnityContainer container, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _container = container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
            // Each view is registered against object with a name and no lifetime manager, so each
            // resolve of that name creates a new view instance.
            _container.RegisterType<object, PicturesView>(ViewNames.PicturesView);
            _container.RegisterType<object, VideosView>(ViewNames.VideosView);
            _container.RegisterType<object, MusicView>(ViewNames.MusicView);
            _container.RegisterType<object, EbookView>(ViewNames.EbookView);
            _container.RegisterType<object, PictureBroswerView>(ViewNames.PictureBroswerView);

            // No name and no lifetime manager are given, so every resolve of IMediasService yields
            // a fresh MediasService.
            _container.RegisterType<IMediasService, MediasService>();
        }

    }
}
