/*
 * Links two "select all" checkboxes on a WPF page to an AppPageViewModel. Ticking or unticking one
 * stores its state on the view model, copies it to every item of the matching app list while that
 * list's tab is selected, and then calls BatchCanEnable. The view model can also set a checkbox's
 * state through a CallBack assigned here; that path detaches the checkbox's handlers so the items
 * are left alone. Tab changes are also reported to the view model.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ValroFen.NoData;
using QualaRix.Apps.ViewModels;

namespace QualaRix.Apps.Views
{
    /// <summary>
    /// Interaction logic for AppPage.xaml
    /// </summary>
    public partial class AppPage
    {
        public AppPage(AppPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            sysCheckBox.Checked += sysCheckBox_Checked;
            sysCheckBox.Unchecked += sysCheckBox_Unchecked;
            updateCheckBox.Checked += updateCheckBox_Checked;
            updateCheckBox.Unchecked += updateCheckBox_Unchecked;
            // The callback is set from a background-priority dispatcher post queued by a worker
            // task, so it is in place only after the UI thread clears higher-priority work; until
            // then CallBack is not this lambda.
            Task.Factory.StartNew(() =>
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                {
                    viewModel.CallBack = result =>
                    {
                        // Index 2 picks the system-app box and any other index picks the update
                        // box, matching the tab checks in the handlers below.
                        if (viewModel.SelectedIndex == 2)
                        {
                            // The handlers are removed before IsChecked is assigned and re-added
                            // afterwards, so a state pushed by the view model does not overwrite
                            // every item's IsChecked.
                            sysCheckBox.Checked -= sysCheckBox_Checked;
                            sysCheckBox.Unchecked -= sysCheckBox_Unchecked;
                            sysCheckBox.IsChecked = result;
                            sysCheckBox.Unchecked += sysCheckBox_Unchecked;
                            sysCheckBox.Checked += sysCheckBox_Checked;
                        }
                        else
                        {
                            updateCheckBox.Checked -= updateCheckBox_Checked;
                            updateCheckBox.Unchecked -= updateCheckBox_Unchecked;
                            updateCheckBox.IsChecked = result;
                            updateCheckBox.Unchecked += updateCheckBox_Unchecked;
                            updateCheckBox.Checked += updateCheckBox_Checked;
                        }
                    };
                }));
            });
        }

        private void sysCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            var vm = (DataContext as AppPageViewModel);
            // Checked and Unchecked run the same body, and GetValueOrDefault turns an
            // indeterminate (null) state into false.
            vm.CheckAllSysApp = checkBox.IsChecked.GetValueOrDefault(false);
            // Items are changed only while the system tab (index 2) is active; otherwise only the
            // flag is stored.
            if (vm.SysApps != null && vm.SelectedIndex == 2)
            {
                foreach (var item in vm.SysApps)
                {
                    item.IsChecked = vm.CheckAllSysApp;
                }
            }
            // Runs whatever the active tab, so batch enabling is re-evaluated after every toggle.
            vm.BatchCanEnable();
        }

        private void sysCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            var vm = (DataContext as AppPageViewModel);
            vm.CheckAllSysApp = checkBox.IsChecked.GetValueOrDefault(false);
            if (vm.SysApps != null && vm.SelectedIndex == 2)
            {
                foreach (var item in vm.SysApps)
                {
                    item.IsChecked = vm.CheckAllSysApp;
                }
            }
            vm.BatchCanEnable();
        }

        private void updateCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            var vm = (DataContext as AppPageViewModel);
            // Same logic as the system handlers, but for update apps on tab index 1.
            vm.CheckAllUpdateApp = checkBox.IsChecked.GetValueOrDefault(false);
            if (vm.UpdateApps != null && vm.SelectedIndex == 1)
            {
                foreach (var item in vm.UpdateApps)
                {
                    item.IsChecked = vm.CheckAllUpdateApp;
                }
            }
            vm.BatchCanEnable();
        }

        private void updateCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            var vm = (DataContext as AppPageViewModel);
            vm.CheckAllUpdateApp = checkBox.IsChecked.GetValueOrDefault(false);
            if (vm.UpdateApps != null && vm.SelectedIndex == 1)
            {
                foreach (var item in vm.UpdateApps)
                {
                    item.IsChecked = vm.CheckAllUpdateApp;
                }
            }
            vm.BatchCanEnable();
        }

        private void TabControlApp_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from nested selectors such as a ListBox, so only
            // events raised by a TabControl itself reach the view model.
            if (e.OriginalSource is TabControl)
            {
                var vm = (DataContext as AppPageViewModel);
                vm.SelectedIndexChanged();
                vm.BatchCanEnable();
            }
        }
    }
}
