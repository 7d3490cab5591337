/*
 * Connects the SMS view to its view model: the constructor sets the model as data context and
 * subscribes two callbacks that adjust list box state. One scrolls the detail list to its last
 * row; the other selects or clears the message-list row matching an id. Both work through the
 * dispatcher.
 */
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using QualaRix.SMSs.ViewModels;

namespace QualaRix.SMSs.Views
{
    /// <summary>
    /// SMSView.xaml 的交互逻辑
    /// </summary>
    public partial class SMSView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SMSView(SMSViewModel model)
        {
            InitializeComponent();
            DataContext = model;
            model.SelectedItemChangedCallBack += content =>
                                                   {
                                                       // Queued at Background priority, so the scroll runs
                                                       // after higher-priority binding and layout work
                                                       // already queued.
                                                       Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate()
                                                                                          {
                                                                                              // An empty list is skipped, since Items[Count - 1]
                                                                                              // would then be Items[-1].
                                                                                              if (listboxSMSDetail.Items != null &&
                                                                                                  listboxSMSDetail.Items.Count > 0)
                                                                                              {
                                                                                                  listboxSMSDetail.ScrollIntoView(
                                                                                                      listboxSMSDetail.Items[
                                                                                                          listboxSMSDetail.Items.Count - 1]);
                                                                                              }
                                                                                          }));
                                                   };
            model.CheckBoxChangedCallBack += content =>
                {
                    if (listBoxSMS.ItemsSource != null)
                    {
                        // Stays -1 when content is empty, and the else branch uses that to clear
                        // the selection.
                        int selectedIndex = -1;
                        if (!string.IsNullOrEmpty(content))
                        {
                            // The where clause bumps selectedIndex once per item it tests, and
                            // FirstOrDefault stops at the first id match, so a match on the third
                            // item leaves it at 2. With no match, sms is null.
                            var sms = (from data in (listBoxSMS.ItemsSource as System.Collections.ObjectModel.ObservableCollection<Model.Client.SMS>) where (++selectedIndex) != -1 && data.id == content select data).FirstOrDefault();
                            // A found message whose IsSelect is false leaves the list selection
                            // unchanged.
                            if (sms != null && sms.IsSelect)
                            {
                                Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                       new ThreadStart(delegate { listBoxSMS.SelectedIndex = selectedIndex; }
                                                       ));
                            }
                        }
                        else
                        {
                            // Empty content sets SelectedIndex to -1, which clears the selection.
                            Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                   new ThreadStart(delegate { listBoxSMS.SelectedIndex = selectedIndex; }
                                                   ));
                        }
                    }
                };
        }
    }
}
