/*
 * Code-behind for one message bar: each instance creates its own MessageViewModel on the given
 * region manager and uses it as DataContext.
 */
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;

namespace QualaRix.Service
{
    /// <summary>
    /// MessageView.xaml 的交互逻辑
    /// </summary>
    public partial class MessageView : UserControl
    {
        public MessageView(IRegionManager regionManager)
        {
            InitializeComponent();
            var model = new MessageViewModel(regionManager);
            DataContext = model;
        }
    }
}
