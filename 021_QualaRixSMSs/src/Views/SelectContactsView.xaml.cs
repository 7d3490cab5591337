/*
 * Wires the contact picker view to its view model, whose two callbacks each clear the selection in
 * one of the view's two list boxes.
 */
using System.Windows.Controls;
using QualaRix.SMSs.ViewModels;

namespace QualaRix.SMSs.Views
{
    /// <summary>
    /// SelectContactsView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectContactsView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SelectContactsView(SelectContactsViewModel model)
        {
            InitializeComponent();
            DataContext = model;
            // The no-item callback clears lbContacts, and the item callback clears
            // lbSelectContacts.
            model.SelectedNoItemChangedCallBack += SetNoSelectListBoxIndex;
            model.SelectedItemChangedCallBack += SetListBoxIndex;
        }

        /// <summary>
        /// 清除可选联系人列表选择项
        /// </summary>
        private void SetNoSelectListBoxIndex()
        {
            // Writes only when a row is selected; -1 means nothing is selected.
            if (lbContacts.SelectedIndex != -1)
            {
                lbContacts.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// 清除已选联系人列表选择项
        /// </summary>
        private void SetListBoxIndex()
        {
            // Same guard as for lbContacts: the index is reset only when a row is selected.
            if (lbSelectContacts.SelectedIndex != -1)
            {
                lbSelectContacts.SelectedIndex = -1;
            }
        }
    }
}
