/*
 * Exposes the product version to the about page's bindings and reloads it from VersionConfigHelper
 * each time region navigation lands on the page.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IService;
using QualaRix.IService.Base;
using QualaRix.Infrastructure;
using QualaRix.Model.Server;


namespace QualaRix.Settings.ViewModels
{
    public class AboutUsPageViewModel : DialogRegionViewModel 
    {

        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;

        private string versionName;


        /// <summary>
        /// The version is read on every navigation rather than in the constructor, so the bound
        /// value is set again whenever the page is shown.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            VersionName = VersionConfigHelper.GetProVersionCode();

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AboutUsPageViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

        }



        public string VersionName
        {
            get { return versionName; }
            set
            {
                // Change notification fires only when the value differs, so navigating back with
                // the same version raises no event.
                if (versionName != value)
                {
                    versionName = value;
                    this.RaisePropertyChanged(() => VersionName);
                }
            }
        }



    }
}
