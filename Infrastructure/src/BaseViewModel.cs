using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;

namespace QualaRix.Common
{
    /// <summary>
    /// Base of the modules' view models: change notification, and navigation that reuses the
    /// existing view.
    /// </summary>
    public class BaseViewModel : NotificationObject, INavigationAware
    {
        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
