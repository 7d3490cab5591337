/*
 * Code-behind for a contacts page. It sets the given view model as the data context and keeps a
 * call-history checkbox in step with that view model in both directions. When the user toggles the
 * box, the handlers store its state, copy it to every call-history entry on tab index 1 and ask
 * the view model to refresh button states. When the view model pushes a state through CallBack,
 * the box is updated without running those handlers. Tab selection changes are forwarded to the
 * view model.
 */
using QualaRix.Contacts.ViewModels;
using QualaRix.Model.Client;
using System.Windows;
using System.Windows.Controls;

namespace QualaRix.Contacts.Views
{
    /// <summary>
    /// ContactPage.xaml 的交互逻辑
    /// </summary>
    public partial class ContactPage : UserControl
    {
        private static object symObj = new object();

        public ContactPage(ContactPageViewModel model)
        {
            InitializeComponent();
            base.DataContext = model;
            this.cbCallHistory.Checked += new System.Windows.RoutedEventHandler(cbCallHistory_Checked);
            this.cbCallHistory.Unchecked += new System.Windows.RoutedEventHandler(cbCallHistory_Unchecked);
            // The handlers are detached while IsChecked is set, so a pushed state doesn't raise
            // Checked or Unchecked and overwrite each entry's own check state. Removing a fresh
            // delegate works because delegates compare equal by target and method.
            model.CallBack = (result) =>
            {
                this.cbCallHistory.Checked -= new System.Windows.RoutedEventHandler(cbCallHistory_Checked);
                this.cbCallHistory.Unchecked -= new System.Windows.RoutedEventHandler(cbCallHistory_Unchecked);
                this.cbCallHistory.IsChecked = result;
                this.cbCallHistory.Unchecked += new System.Windows.RoutedEventHandler(cbCallHistory_Unchecked);
                this.cbCallHistory.Checked += new System.Windows.RoutedEventHandler(cbCallHistory_Checked);
            };
        }

        private void cbCallHistory_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            ContactPageViewModel _viewModel = DataContext as ContactPageViewModel;
            // IsChecked is nullable, so an indeterminate (null) box counts as false.
            _viewModel.CheckCallHistoryStatus = cb.IsChecked == true ? true : false;
            // Entries change only with a list present and the tab at index 1. Otherwise only the
            // status flag is stored.
            if (_viewModel.CallHistoryList != null && _viewModel.SelectedIndex == 1)
            {
                foreach (CallHistory Call in _viewModel.CallHistoryList)
                {
                    Call.IsChecked = _viewModel.CheckCallHistoryStatus;
                }
                _viewModel.GetButtonEnbledStatus();
            }
        }
        /// <summary>
        /// Same steps as the Unchecked handler; the new state is read from the box itself.
        /// </summary>
        private void cbCallHistory_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            ContactPageViewModel _viewModel = DataContext as ContactPageViewModel;
            _viewModel.CheckCallHistoryStatus = cb.IsChecked == true ? true : false;
            if (_viewModel.CallHistoryList != null && _viewModel.SelectedIndex == 1)
            {
                foreach (CallHistory Call in _viewModel.CallHistoryList)
                {
                    Call.IsChecked = _viewModel.CheckCallHistoryStatus;
                }
                _viewModel.GetButtonEnbledStatus();
            }
        }
        private void tabControl_SelectionChanged_1(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tabs. Only events whose
            // original source is a TabControl reach the view model.
            System.Windows.Controls.TabControl tab = e.OriginalSource as System.Windows.Controls.TabControl;
            if (tab != null)
            {
                ContactPageViewModel viewModel = this.DataContext as ContactPageViewModel;
                viewModel.SelectedIndexChanged();
            }
        }
    }
}
