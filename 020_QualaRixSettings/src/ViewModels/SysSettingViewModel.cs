/*
 * Backs the system-settings menu with three commands. Each one first empties SysSettingRegion
 * through RegionViewsManager, so the menu closes before anything else appears. Settings and about
 * then navigate DialogRegion to their view through the injected region manager. Check-update hands
 * over to the update service instead.
 */
using System;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using QualaRix.Common;
using QualaRix.Infrastructure;
using QualaRix.IService.Update;

namespace QualaRix.Settings.ViewModels
{
    /// <summary>
    /// 系统设置菜单：设置、检查更新、关于我们
    /// </summary>
    public class SysSettingViewModel : BaseViewModel
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;

        public SysSettingViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            SettingsCommand = new DelegateCommand(() => NavigateDialog(ViewNames.SettingsView));
            AboutUsCommand = new DelegateCommand(() => NavigateDialog(ViewNames.AboutUsPage));
            CheckUpdateCommand = new DelegateCommand(() =>
            {
                RegionViewsManager.CloseSysSettingRegion();
                // The update service is resolved from the locator when the command runs, not when
                // the view model is built, so it only needs to be registered by then.
                ServiceLocator.Current.GetInstance<IAppUpdateService>().CheckUpdatePro();
            });
        }

        public DelegateCommand SettingsCommand { get; private set; }

        public DelegateCommand CheckUpdateCommand { get; private set; }

        public DelegateCommand AboutUsCommand { get; private set; }

        private void NavigateDialog(string viewName)
        {
            RegionViewsManager.CloseSysSettingRegion();
            _regionManager.RequestNavigate(RegionNames.DialogRegion, new NavigationUri(viewName, UriKind.Relative));
        }
    }
}
