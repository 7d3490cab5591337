/*
 * Displays a ResultSearch through a dependency property, filling four list boxes: the app store
 * list in full, plus at most three contacts, installed apps and SMS entries each. Clicks on a
 * header or an item turn the element's Tag into a SearchType and publish a SearchTypeEvent through
 * the Prism event aggregator. Each click then also publishes ShowTaskCenterEvent with
 * IsAppStoreShow set. The mouse-down handler repeats the selection handler's publishing, so
 * clicking an item that is already selected still raises the events.
 */
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using QualaRix.IService.DefineEvents;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Common.Tools;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QualaRix.Searchs.Views
{
    public partial class SearchResultView : UserControl
    {
        /// <summary>
        /// Defaults to null and routes every change through the static callback below.
        /// </summary>
        private static readonly DependencyProperty SearchListProperty =
            DependencyProperty.Register("SearchList", typeof (ResultSearch), typeof (SearchResultView),
                new PropertyMetadata(null, ResultSearchChanged));

        /// <summary>
        /// WPF calls this static callback for the property, and it forwards the old and new values
        /// to the instance overload; the `as` check ignores any other owner type.
        /// </summary>
        private static void ResultSearchChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var view = obj as SearchResultView;
            if (view != null)
            {
                view.ResultSearchChanged((ResultSearch) e.OldValue, (ResultSearch) e.NewValue);
            }
        }

        public ResultSearch SearchList
        {
            get { return (ResultSearch) GetValue(SearchListProperty); }
            set { SetValue(SearchListProperty, value); }
        }

        /// <summary>
        /// A null result clears all four lists. A list with five contacts shows the first three,
        /// while an empty or null list sets ItemsSource to null. Any exception is logged at debug
        /// level and swallowed, so the lists assigned before the failure keep their new values.
        /// </summary>
        private void ResultSearchChanged(ResultSearch oldValue, ResultSearch newValue)
        {
            try
            {
                if (null == newValue)
                {
                    listBoxAppStore.ItemsSource = null;
                    listBoxContacts.ItemsSource = null;
                    listBoxInstall.ItemsSource = null;
                    listBoxSMS.ItemsSource = null;
                }
                else
                {
                    // The app store list is bound as is, with no three-item cap and no empty
                    // check.
                    listBoxAppStore.ItemsSource = newValue.AppStoreAppList;
                    // ToList copies the first three items, so later changes to ContactsList do not
                    // reach the list box.
                    listBoxContacts.ItemsSource = newValue.ContactsList == null || newValue.ContactsList.Count == 0
                        ? null
                        : newValue.ContactsList.Take(3).ToList();
                    listBoxInstall.ItemsSource = newValue.MobileAppList == null || newValue.MobileAppList.Count == 0
                        ? null
                        : newValue.MobileAppList.Take(3).ToList();
                    listBoxSMS.ItemsSource = newValue.SMSList == null || newValue.SMSList.Count == 0
                        ? null
                        : newValue.SMSList.Take(3).ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Debug("ResultSearchChanged异常：" + ex.Message);
            }
        }

        public SearchResultView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Header点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchResultHearderClick(object sender, MouseButtonEventArgs e)
        {
            // 使当前控件获取焦点
            Focus();
            var header = sender as FrameworkElement;
            if (header == null) {
                return;
            }
            // The header's Tag must hold a SearchType member name. Parsing ignores case, and text
            // that matches no member makes Enum.Parse throw.
            var strSearchType = header.Tag.ToString();
            var searchType = (SearchType) Enum.Parse(typeof (SearchType), strSearchType, true);
            // For header clicks, Data carries the SearchType itself, and IsHeader lets subscribers
            // tell header clicks from item clicks.
            var eventArgs = new SearchTypeEventArgs<object>
                            {
                                SearchType = searchType,
                                IsHeader = true,
                                Data = searchType
                            };
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<SearchTypeEvent>()
                .Publish(eventArgs);
            // Published after the search event for every search type, always with IsAppStoreShow
            // true.
            var eventArgsTask = new ShowTaskCenterEventArgs();
            eventArgsTask.IsAppStoreShow = true;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish(eventArgsTask);
        }

        /// <summary>
        /// 搜索结果选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchResultItemClick(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            // SelectionChanged also fires when the selection is cleared; a null SelectedItem
            // publishes nothing.
            if (listBox == null || listBox.SelectedItem == null) {
                return;
            }
            // The ListBox's own Tag, not the item's, supplies the search type.
            var strSearchType = listBox.Tag.ToString();
            var searchType = (SearchType) Enum.Parse(typeof (SearchType), strSearchType, true);
            var eventArgs = new SearchTypeEventArgs<object>
                            {
                                SearchType = searchType,
                                IsHeader = false,
                                Data = listBox.SelectedItem
                            };
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<SearchTypeEvent>()
                .Publish(eventArgs);
            var eventArgsTask = new ShowTaskCenterEventArgs();
            eventArgsTask.IsAppStoreShow = true;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish(eventArgsTask);
        }

        // 解决重复点击Item无法触发SelctedChanged情况
        private void SearchResultItem_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 使当前控件获取焦点
            Focus();
            // The sender must be a FrameworkElement whose Tag names a SearchType, as in the header
            // handler.
            var strSearchType = (sender as FrameworkElement).Tag.ToString();
            var searchType = (SearchType) Enum.Parse(typeof (SearchType), strSearchType, true);
            // The data is the DataContext of the element actually clicked, which inside an item
            // template is the bound result item.
            var data = (e.OriginalSource as FrameworkElement).DataContext;
            var eventArgs = new SearchTypeEventArgs<object>
            {
                SearchType = searchType,
                IsHeader = false,
                Data = data
            };
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<SearchTypeEvent>()
                .Publish(eventArgs);
            var eventArgsTask = new ShowTaskCenterEventArgs();
            eventArgsTask.IsAppStoreShow = true;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish(eventArgsTask);
        }
    }
}
