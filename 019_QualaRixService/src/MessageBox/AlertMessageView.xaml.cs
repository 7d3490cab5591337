/*
 * Code-behind for the alert dialog: it only loads its XAML, and the caller assigns the view model
 * as DataContext.
 */
using System.Windows.Controls;

namespace QualaRix.Service.MessageBox
{
    /// <summary>
    /// AlertMessageView.xaml 的交互逻辑
    /// </summary>
    public partial class AlertMessageView : UserControl
    {
        public AlertMessageView()
        {
            InitializeComponent();
        }
    }
}
