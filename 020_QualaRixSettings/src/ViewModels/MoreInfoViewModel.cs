/*
 * Supplies the phone details for a dialog region view: each time the view is navigated to, it
 * copies the AboutPhone object kept on AppContext into PhoneInfo, which raises a change notice for
 * the binding.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using System;
using System.Windows;
using System.Windows.Threading;
using QualaRix.Common;
using QualaRix.IService;
using QualaRix.Infrastructure;
using QualaRix.Common.Tools;
using QualaRix.Model.Client;
namespace QualaRix.Settings.ViewModels
{
    public class MoreInfoViewModel : DialogRegionViewModel
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // A null AboutPhoneInfo keeps the previous PhoneInfo, an empty AboutPhone at first, so
            // this path never sets PhoneInfo to null.
            if (CommonServiceLocator.ServiceLocator.Current.GetInstance<AppContext>().AboutPhoneInfo != null)
            {
                PhoneInfo = CommonServiceLocator.ServiceLocator.Current.GetInstance<AppContext>().AboutPhoneInfo;
            }
        }
	    private AboutPhone phoneInfo=new AboutPhone();
	public AboutPhone PhoneInfo
        {
            get { return phoneInfo; }
	    set
	    {
	        // The notice is raised only for a different instance; navigating again with the same
	        // AppContext object raises nothing.
	        if (phoneInfo != value)
	        {
	            phoneInfo = value;
                RaisePropertyChanged(() => PhoneInfo);
	        }
	    }
	}
        #region 构造函数
        public MoreInfoViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
        }

        #endregion

    }
}
