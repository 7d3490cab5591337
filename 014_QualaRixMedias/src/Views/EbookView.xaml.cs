/*
 * Shows an EbookViewModel as its data context and keeps the second GridView column filling the
 * width the other columns leave.
 */
using QualaRix.Medias.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace QualaRix.Medias.Views
{
    /// <summary>
    /// EbookView.xaml 的交互逻辑
    /// </summary>
    public partial class EbookView : UserControl
    {
        public EbookView(EbookViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }

        //listview 视图控件类型
        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                ListView lv = sender as ListView;
                GridView gv = lv.View as GridView;
                // Column 1 first gets the full ListView width, minus each other column's
                // ActualWidth: 800 wide with columns of 100 and 150 leaves 550.
                gv.Columns[1].Width = lv.ActualWidth;

                for (int i = 0; i < gv.Columns.Count; i++)
                {
                    if (i != 1)
                        gv.Columns[1].Width -= gv.Columns[i].ActualWidth;
                }

            }
        }

    }
}
