/*
 * Backs the busy dialog shown while an update runs. It holds the update service from the shared
 * container, and navigation only defers to the base dialog view model.
 */
namespace QualaRix.Update.ViewModels
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using CommonServiceLocator;
    using QualaRix.Common;
    using QualaRix.Infrastructure;
    using QualaRix.IService.Update;
    using QualaRix.Model.Server;

    public class UpdateBusyViewModel : DialogRegionViewModel
    {
        readonly IRegionManager _regionManager;
        readonly IEventAggregator _eventAggregator;
        readonly IAppUpdateService appUpdateService;
        public UpdateBusyViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            // Throws during construction if IAppUpdateService is not yet registered in the
            // container.
            appUpdateService = ServiceLocator.Current.GetInstance<IAppUpdateService>();
            
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }

        private void StartUpdate()
        {
            appUpdateService.UpdateStart();
        }
    }
}
