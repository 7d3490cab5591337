using Microsoft.Practices.Prism.Commands;
using QualaRix.Infrastructure;

namespace QualaRix.Common
{
    /// <summary>
    /// Base of the view models shown in the dialog region; CloseCommand closes that region.
    /// </summary>
    public class DialogRegionViewModel : BaseViewModel
    {
        public DialogRegionViewModel()
        {
            CloseCommand = new DelegateCommand(RegionViewsManager.CloseDialogRegion);
        }

        public DelegateCommand CloseCommand { get; private set; }
    }
}
