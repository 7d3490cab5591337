/*
 * Code-behind for the progress popup: each instance creates its own ProgressViewModel on the given
 * region manager and makes it the DataContext.
 */
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;

namespace QualaRix.Service
{
    /// <summary>
    /// ProgressView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressView : UserControl
    {
        public ProgressView(IRegionManager regionManager)
        {
            InitializeComponent();
            ProgressViewModel model = new ProgressViewModel(regionManager);
            DataContext = model;
        }
    }
}
