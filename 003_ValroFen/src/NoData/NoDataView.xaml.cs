/*
 * Code-behind of a user control whose content comes entirely from its XAML, loaded by
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ValroFen.NoData
{
    /// <summary>
    /// 无数据时显示的提示
    /// </summary>
    public partial class NoDataView : UserControl
    {
        public NoDataView()
        {
            InitializeComponent();
        }
    }
}
