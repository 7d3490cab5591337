/*
 * Shows a MusicViewModel as the data context and, on each width change, sizes the second list
 * column to fill what the other columns leave.
 */
using QualaRix.Medias.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace QualaRix.Medias.Views {
    public partial class MusicView : UserControl {
        public MusicView(MusicViewModel viewModel) {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Height-only changes return early.
            if (!e.WidthChanged) {
                return;
            }

            var listView = (ListView)sender;
            var gridView = listView.View as GridView;
            //得到GridView的宽度
            gridView.Columns[1].Width = listView.ActualWidth;
            //减去其他列的宽度
            for (int i = 0; i < gridView.Columns.Count; i++) {
                // Column 1 itself is skipped; a width of 800 minus columns of 100 and 150 leaves
                // it 550.
                if (i != 1) {
                    gridView.Columns[1].Width -= gridView.Columns[i].ActualWidth;
                }
            }
        }
    }
}
