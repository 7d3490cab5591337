/*
 * Runs a two-tab page, with index 0 for contacts and index 1 for call history, over lists supplied
 * by IContactsService. Users can check items, import an XML file, export to a folder, and delete
 * one or many items. Most loads and batch operations run on a worker task that shows the progress
 * service. Each one then posts the list assignment back through the WPF dispatcher and ends with
 * GetButtonEnbledStatus, which recomputes the enable flags, select-all flags, CallBack and tab
 * count labels. Navigation that carries a contacts list shows that list instead of reloading, and
 * aggregator events deliver search results and phone disconnects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;

using QualaRix.Common;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.IService;
using QualaRix.IService.DefineEvents;
using QualaRix.IService.Contacts;
using QualaRix.Infrastructure;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QualaRix.Contacts.ViewModels
{
    /// <summary>
    /// Relies on BaseViewModel for RaisePropertyChanged and for the OnNavigatedTo hook. The view is
    /// expected to call SelectedIndexChanged itself, because setting SelectedIndex loads nothing.
    /// </summary>
    public class ContactPageViewModel : BaseViewModel
    {
        /// <summary>
        /// True while the contacts tab shows a list handed in by navigation. SelectedIndexChanged
        /// then skips reloading tab 0. Switching to tab 1 resets it, so a later return to tab 0 can
        /// reload from the service.
        /// </summary>
        private bool _isSearchNavigated = false;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IContactsService _contactsService;
        private readonly IMessageBoxService _messageBoxService;
        private ObservableCollection<Model.Client.Contacts> _contactsList;
        private ObservableCollection<CallHistory> _callHistoryList;
        /// <summary>
        /// 0 selects contacts and 1 selects call history. Import, export, batch delete and
        /// SelectItem treat any nonzero value as call history. SelectAllData, GetButtonEnbledStatus
        /// and SelectedIndexChanged test for 1 exactly.
        /// </summary>
        private int _selectedIndex = 0;
        /// <summary>
        /// Header select-all state for contacts. GetButtonEnbledStatus sets it true only when the
        /// contacts list is non-empty and every item is checked.
        /// </summary>
        private bool _checkContactStatus = false;
        /// <summary>
        /// Read by SelectAllData as the value to copy onto every call-history item.
        /// GetButtonEnbledStatus never rewrites it; the all-checked state for call history goes out
        /// through CallBack instead.
        /// </summary>
        private bool _checkCallHistoryStatus = true;
        private bool _exportEnabledStatus = false;
        private bool _deleteEnabledStatus = false;

        /// <summary>
        /// Both count labels are either empty or the count in full-width parentheses; for example,
        /// 12 contacts gives "（12）".
        /// </summary>
        private string _contactsCount;
        private string _callHistoryCount;
        #region 构造函数

        /// <summary>
        /// Commands and both event subscriptions are set up here, before any navigation. A
        /// ContactsEvent can therefore replace ContactsList even before OnNavigatedTo has run.
        /// </summary>
        public ContactPageViewModel(
            IEventAggregator eventAggregator
            , IRegionManager regionManager
            , IContactsService contactsService
            , IMessageBoxService messageBoxService
        )
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _contactsService = contactsService;
            _messageBoxService = messageBoxService;
            _addCommand = new DelegateCommand(AddData);
            _updateCommand = new DelegateCommand<Model.Client.Contacts>(UpdateData);
            _importCommand = new DelegateCommand(ImportData);
            _exportCommand = new DelegateCommand(ExportData);
            _deleteCommand = new DelegateCommand<string>(DeleteData);
            _batchDeleteCommand = new DelegateCommand(BatchDeleteData);
            this._selectAllCommand = new DelegateCommand(SelectAllData);
            this._selectItemCommand = new DelegateCommand<object>(SelectItem);
            // Search results arrive through this event and are applied by GetBack.
            _eventAggregator.GetEvent<ContactsEvent>().Subscribe(GetBack);
            _eventAggregator.GetEvent<PhoneConnectEvent>().Subscribe(MobileConnectStatusChanged);
        }
        #endregion

        #region 导航事件

        /// <summary>
        /// Assumes the navigation Uri is a NavigationUri; the cast throws for any other Uri type.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            NavigationUri uri = (NavigationUri)navigationContext.Uri;
            if (uri.ContainsParameter(ParameterKey.CONTACTSLIST))
            {
                // Marks the page as showing search results, so tab switching keeps this list
                // rather than reloading.
                _isSearchNavigated = true;
                List<Model.Client.Contacts> contactsList = uri.GetParamater<string, List<Model.Client.Contacts>>(ParameterKey.CONTACTSLIST);
                if (contactsList != null)
                {
                    SelectedIndex = 0;
                    // The header box is checked only when no item is unchecked. An empty list also
                    // gives true here, because FirstOrDefault returns null.
                    if (contactsList.Where(s=>s.IsChecked==false).FirstOrDefault() == null)
                    {
                        CheckContactStatus = true;
                    }
                    else
                    {
                        CheckContactStatus = false;
                    }
                    // Copies the passed items into a new collection, so the setter fires; the item
                    // objects themselves are shared with the caller's list.
                    ContactsList = new ObservableCollection<Model.Client.Contacts>(contactsList);
                    GetButtonEnbledStatus();
                }
            }
            else
            {
                _isSearchNavigated = false;
                // Loads again only when no list exists yet or its count differs from the
                // service's. A list with the same count is kept as it is, even if its items
                // differ.
                if (ContactsList == null || ContactsList.Count != _contactsService.GetContactsListGroupAsync().Count)
                {
                    GetContactsList();
                }
            }
        }
        #endregion

        #region 绑定属性

        /// <summary>
        /// 联系人列表
        /// </summary>
        public ObservableCollection<Model.Client.Contacts> ContactsList
        {
            get
            { return _contactsList; }
            // Raises the change only when a different collection instance is assigned. Adds and
            // removes inside the same collection are reported by ObservableCollection itself, not
            // here.
            set
            {
                if (_contactsList != value)
                {
                    _contactsList = value;
                    RaisePropertyChanged(() => ContactsList);
                }
            }
        }

        /// <summary>
        /// 通话记录列表
        /// </summary>
        public ObservableCollection<CallHistory> CallHistoryList
        {
            get { return _callHistoryList; }
            set
            {
                if (_callHistoryList != value)
                {
                    _callHistoryList = value;
                    RaisePropertyChanged(() => CallHistoryList);
                }
            }
        }

        /// <summary>
        /// 当前选项卡
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Setting the index only notifies the view; loading and button refresh happen in
                // SelectedIndexChanged.
                _selectedIndex = value;
                RaisePropertyChanged(() => SelectedIndex);
            }
        }

        /// <summary>
        /// 联系人选中状态
        /// </summary>
        public bool CheckContactStatus
        {
            get { return _checkContactStatus; }
            set
            {
                _checkContactStatus = value;
                RaisePropertyChanged(() => CheckContactStatus);
            }
        }

        /// <summary>
        /// 通话记录选中状态
        /// </summary>
        public bool CheckCallHistoryStatus
        {
            get { return _checkCallHistoryStatus; }
            set
            {
                _checkCallHistoryStatus = value;
                RaisePropertyChanged(() => CheckCallHistoryStatus);
            }
        }

        /// <summary>
        /// 批量导出状态
        /// </summary>
        public bool ExportEnbledStatus
        {
            get { return _exportEnabledStatus; }
            set
            {
                _exportEnabledStatus = value;
                RaisePropertyChanged(() => ExportEnbledStatus);
            }
        }

        /// <summary>
        /// 批量删除状态
        /// </summary>
        public bool DeleteEnbledStatus
        {
            get { return _deleteEnabledStatus; }
            set
            {
                _deleteEnabledStatus = value;
                RaisePropertyChanged(() => DeleteEnbledStatus);
            }
        }

        /// <summary>
        /// 联系人数
        /// </summary>
        public string ContactsCount
        {
            get { return _contactsCount; }
            set
            {
                _contactsCount = value;
                RaisePropertyChanged(() => ContactsCount);
            }
        }

        /// <summary>
        /// 通话记录数
        /// </summary>
        public string CallHistoryCount
        {
            get { return _callHistoryCount; }
            set
            {
                _callHistoryCount = value;
                RaisePropertyChanged(() => CallHistoryCount);
            }
        }
        #endregion

        #region 绑定命令

        private DelegateCommand _addCommand;

        public DelegateCommand AddCommand { get { return _addCommand; } }

        private DelegateCommand<Model.Client.Contacts> _updateCommand;

        public DelegateCommand<Model.Client.Contacts> UpdateCommand { get { return _updateCommand; } }

        private DelegateCommand _importCommand;

        public DelegateCommand ImportCommand { get { return _importCommand; } }

        private DelegateCommand _exportCommand;

        public DelegateCommand ExportCommand { get { return _exportCommand; } }

        private DelegateCommand<string> _deleteCommand;

        public DelegateCommand<string> DeleteCommand { get { return _deleteCommand; } }

        private DelegateCommand _batchDeleteCommand;

        public DelegateCommand BatchDeleteCommand { get { return _batchDeleteCommand; } }

        private DelegateCommand<object> _selectItemCommand;

        public DelegateCommand<object> SelectItemCommand { get { return _selectItemCommand; } }

        private DelegateCommand _selectAllCommand;

        public DelegateCommand SelectAllCommand { get { return _selectAllCommand; } }

        #endregion

        #region 绑定命令执行方法
        /// <summary>
        /// 获取联系人列表
        /// </summary>
        private void GetContactsList()
        {
            // Fetches on a thread-pool task so the UI stays responsive while the progress window
            // is shown. Every item is unchecked before the list is published, so a fresh load
            // never starts with stale selections.
            Task.Factory.StartNew(() =>
            {
                ServiceLocator.Current.GetInstance<IProgressService>().Show("正在加载联系人列表，请稍等...");
                ObservableCollection<Model.Client.Contacts> result = _contactsService.GetContactsListGroupAsync();
                foreach (Model.Client.Contacts item in result)
                {
                    item.IsChecked = false;
                }
                // Assignment, progress close and button refresh are posted to the dispatcher at
                // Background priority, because bound collections must be set on the UI thread. The
                // progress window stays open until the new list is in place.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    ContactsList = result;
                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                    GetButtonEnbledStatus();
                }));
            });
        }

        /// <summary>
        /// 获取通话记录列表
        /// </summary>
        private void GetCallHistoryList()
        {
            // Mirrors GetContactsList for call history: it unchecks every record on the worker,
            // then publishes the list, closes progress and refreshes buttons on the dispatcher.
            Task.Factory.StartNew(() =>
            {
                ServiceLocator.Current.GetInstance<IProgressService>().Show("正在加载通话记录列表，请稍等...");
                ObservableCollection<CallHistory> result = _contactsService.GetCallHistoryListCacheAsync();
                foreach (CallHistory item in result)
                {
                    item.IsChecked = false;
                }
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                {
                    CallHistoryList = result;
                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                    GetButtonEnbledStatus();
                }));
            });
        }
        /// <summary>
        /// 添加联系人
        /// </summary>
        private void AddData()
        {
            // Opens the contact editor in the dialog region with no parameter, which is the add
            // case.
            NavigationUri uri = new NavigationUri(ViewNames.AddContactsView, UriKind.RelativeOrAbsolute);
            _regionManager.RequestNavigate(RegionNames.DialogRegion, uri);
        }

        /// <summary>
        /// 修改联系人
        /// </summary>
        private void UpdateData(Model.Client.Contacts contacts)
        {
            // Opens the same editor view as AddData, but passes the chosen contact under
            // CONTACT_INFO.
            NavigationUri uri = new NavigationUri(ViewNames.AddContactsView, UriKind.RelativeOrAbsolute);
            uri.AddParameter(ParameterKey.CONTACT_INFO, contacts);
            _regionManager.RequestNavigate(RegionNames.DialogRegion, uri);
        }

        /// <summary>
        /// 导入数据
        /// </summary>
        private void ImportData()
        {
            // The result variable is declared here and then reassigned inside the task lambda that
            // captures it.
            ClientResult<string> result = new ClientResult<string>();
            OpenFileDialog saveFileDialog = new OpenFileDialog();
            saveFileDialog.Filter = "XML文件|*.xml";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = "选择文件";
            saveFileDialog.Multiselect = true;
            if (System.Windows.Forms.DialogResult.OK==saveFileDialog.ShowDialog())
            {
                string filePath = saveFileDialog.FileName;
                // The active tab decides whether the file is imported as contacts or as call
                // history.
                if (SelectedIndex == 0)
                {
                    //导入联系人
                    Task.Factory.StartNew(() =>
                    {
                        ServiceLocator.Current.GetInstance<IProgressService>().Show("正在导入联系人，请稍等...");
                        result = _contactsService.ImportContactsAsync(filePath);
                        // Only on success is the refreshed list fetched and assigned, on the
                        // dispatcher. Progress is closed and the service message is shown whatever
                        // the outcome, so a failed import leaves the list unchanged but still
                        // reports its message.
                        if (result.IsSuccess)
                        {
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                            {
                                ContactsList = _contactsService.RefreshContactsListAsync();
                                GetButtonEnbledStatus();
                            }));
                        }
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        _messageBoxService.Show(result.Msg, true);
                    });
                }
                else
                {
                    // Same flow as the contacts branch, but it imports call history and refreshes
                    // CallHistoryList.
                    Task.Factory.StartNew(() =>
                    {
                        ServiceLocator.Current.GetInstance<IProgressService>().Show("正在导入通话记录，请稍等...");
                        result = _contactsService.ImportCallHistoryAsync(filePath);
                        if (result.IsSuccess)
                        {
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                            {
                                CallHistoryList = _contactsService.RefreshCallHistoryListAsync();
                                GetButtonEnbledStatus();
                            }));
                        }
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        _messageBoxService.Show(result.Msg, true);
                    });
                }
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        private void ExportData()
        {
            // Runs synchronously on the UI thread with no progress window. The service message is
            // shown for either tab once a folder is chosen.
            ClientResult<string> result = new ClientResult<string>();
            FolderBrowserDialog saveFileDialog = new FolderBrowserDialog();
            saveFileDialog.Description = "选择导出路径";
            saveFileDialog.ShowNewFolderButton = true;
            if (System.Windows.Forms.DialogResult.OK == saveFileDialog.ShowDialog())
            {
                string filePath = saveFileDialog.SelectedPath;
                if (SelectedIndex == 0)
                {
                    result = _contactsService.ExportContactsAsync(filePath);
                }
                else
                {
                    result = _contactsService.ExportCallHistroyAsync(filePath);
                }
                _messageBoxService.Show(result.Msg, true);
            }
        }
        /// <summary>
        /// 删除联系人
        /// </summary>
        private void DeleteData(string id)
        {
            // Deletes a single contact by id after a confirmation; it always acts on contacts,
            // whatever the tab. A non-empty Msg in the service result is the signal to replace
            // ContactsList with result.Data; an empty Msg leaves the list as it was.
            _messageBoxService.ShowDialog("确定要删除吗？", "警告", (dialogResult) =>
            {
                if (dialogResult == Model.Client.DialogResult.OK)
                {
                    ClientResult<ObservableCollection<Model.Client.Contacts>> result = _contactsService.DeleteContactsAsync(id);
                    if (!string.IsNullOrEmpty(result.Msg))
                    {
                        ContactsList = result.Data;
                        _messageBoxService.Show(result.Msg, true);
                        GetButtonEnbledStatus();
                    }
                }

            });
        }

        /// <summary>
        /// 批量删除联系人
        /// </summary>
        private void BatchDeleteData()
        {
            // Confirms first, then hands the whole current list of the active tab to the service.
            // The service result's Data becomes the new list, but only when its Msg is non-empty.
            _messageBoxService.ShowDialog("确定要删除吗？", "警告", (dialogResult) =>
            {
                if (dialogResult == Model.Client.DialogResult.OK)
                {
                    if (SelectedIndex == 0)
                    {
                        Task.Factory.StartNew(() =>
                            {
                                ServiceLocator.Current.GetInstance<IProgressService>().Show("正在删除联系人，请稍等...");
                                ClientResult<ObservableCollection<Model.Client.Contacts>> result = new ClientResult<ObservableCollection<Model.Client.Contacts>>();
                                result = _contactsService.BatchDeleteContactsAsync(ContactsList);
                                // In the contacts branch, progress closes before the dispatcher
                                // update is posted. In the call-history branch below, it closes
                                // after.
                                ServiceLocator.Current.GetInstance<IProgressService>().Close();
                                if (!string.IsNullOrEmpty(result.Msg))
                                {
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                                    {
                                        ContactsList = result.Data;
                                        _messageBoxService.Show(result.Msg, true);
                                        GetButtonEnbledStatus();
                                    }));
                                }

                            });
                    }
                    else
                    {
                        Task.Factory.StartNew(() =>
                        {
                            ServiceLocator.Current.GetInstance<IProgressService>().Show("正在删除通话记录，请稍等...");
                            ClientResult<ObservableCollection<Model.Client.CallHistory>> result = new ClientResult<ObservableCollection<CallHistory>>();
                            result = _contactsService.BatchDeleteCallHistoryAsync(CallHistoryList);
                            if (!string.IsNullOrEmpty(result.Msg))
                            {
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
                                {
                                    CallHistoryList = result.Data;
                                    _messageBoxService.Show(result.Msg, true);
                                    GetButtonEnbledStatus();
                                }));
                            }
                            ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        });
                    }
                }

            });
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAllData()
        {
            // Copies the current header flag onto every item of the active list. The flag must
            // therefore already hold the wanted state when the command runs. Nothing is touched
            // when the active list is null.
            if (ContactsList != null && SelectedIndex == 0)
            {
                foreach (Model.Client.Contacts item in ContactsList)
                {
                    item.IsChecked = CheckContactStatus;
                }
            }
            else if (CallHistoryList != null && SelectedIndex == 1)
            {
                foreach (var item in CallHistoryList)
                {
                    item.IsChecked = CheckCallHistoryStatus;
                }
            }
            GetButtonEnbledStatus();
        }

        /// <summary>
        /// Accepts any object with a readable and writable bool IsChecked, which is resolved at run
        /// time through dynamic. After flipping that one item, it recomputes the header flag for
        /// the active tab. For example, with 3 contacts of which 2 are checked, checking the third
        /// leaves none unchecked, so CheckContactStatus becomes true.
        /// </summary>
        private void SelectItem(object obj)
        {
            dynamic o = obj;
            o.IsChecked = !o.IsChecked;
            if (SelectedIndex == 0)
            {
                Model.Client.Contacts contacts = ContactsList.Where(s => s.IsChecked == false).FirstOrDefault();
                if (contacts == null)
                {
                    CheckContactStatus = true;
                }
                else
                {
                    CheckContactStatus = false;
                }
            }
            else
            {
                Model.Client.CallHistory contacts = CallHistoryList.Where(s => s.IsChecked == false).FirstOrDefault();
                if (contacts == null)
                {
                    CheckCallHistoryStatus = true;
                }
                else
                {
                    CheckCallHistoryStatus = false;
                }
            }
            GetButtonEnbledStatus();
        }
        /// <summary>
        /// 查询回调
        /// </summary>
        /// <param name="obj"></param>
        void GetBack(ContactsEventArgs obj)
        {
            // Ignores null event args and a null result. As with deletes, only a non-empty Msg
            // causes result.Data to replace ContactsList and the message to be shown.
            if (obj != null && obj.ContactsList != null)
            {
                ClientResult<ObservableCollection<Model.Client.Contacts>> result = obj.ContactsList;
                if (!string.IsNullOrEmpty(result.Msg))
                {
                    ContactsList = result.Data;
                    _messageBoxService.Show(result.Msg, true);
                    GetButtonEnbledStatus();
                }
            }
        }
        #endregion

        #region 页面事件
        /// <summary>
        /// 选项卡切换
        /// </summary>
        public void SelectedIndexChanged()
        {
            // Tab 0 reloads only when it is not showing search results and the stored count
            // differs from the service's. The header flag is cleared before the reload, because
            // the loader unchecks every item. For example, search showed 3 contacts while the
            // service holds 40; after a visit to tab 1 clears the search mark, returning to tab 0
            // reloads all 40.
            if (SelectedIndex == 0)
            {
                if (!_isSearchNavigated)
                {
                    ObservableCollection<Model.Client.Contacts> contactsTempList = _contactsService.GetContactsListGroupAsync();
                    if (ContactsList == null || ContactsList.Count != contactsTempList.Count)
                    {
                        CheckContactStatus = false;
                        GetContactsList();
                    }
                    else
                    {
                        GetButtonEnbledStatus();
                    }
                }

            }
            else if (SelectedIndex == 1)
            {
                // Leaving the contacts tab ends search mode, so the next visit to tab 0 compares
                // counts with the service again.
                _isSearchNavigated = false;
                // Same count check as tab 0, without the search condition: a call-history list of
                // equal size is kept and only the buttons are refreshed.
                ObservableCollection<Model.Client.CallHistory> callTempList = _contactsService.GetCallHistoryListCacheAsync();
                if (CallHistoryList == null || CallHistoryList.Count != callTempList.Count)
                {
                    GetCallHistoryList();
                }
                else
                {
                    GetButtonEnbledStatus();
                }
            }
        }

        /// <summary>
        /// 更新按钮状态
        /// </summary>
        public void GetButtonEnbledStatus()
        {
            // Export is enabled when the active tab's list is non-empty; delete additionally needs
            // at least one checked item. For example, 5 contacts with none checked on tab 0 gives
            // export on and delete off.
            ExportEnbledStatus = false;
            DeleteEnbledStatus = false;
            if ((ContactsList != null && ContactsList.Count > 0 && SelectedIndex == 0) || (CallHistoryList != null && CallHistoryList.Count > 0 && SelectedIndex == 1))
            {
                ExportEnbledStatus = true;
                if ((SelectedIndex == 0 && ContactsList != null && ContactsList.Where(s=>s.IsChecked).FirstOrDefault()!=null) || (SelectedIndex == 1 && CallHistoryList != null && CallHistoryList.Where(s => s.IsChecked).FirstOrDefault() !=null ))
                {
                    DeleteEnbledStatus = true;
                }
            }
            //顶部联系人是否全选
            CheckContactStatus = false;
            // Recomputed whatever the active tab is: true only for a non-empty contacts list with
            // no unchecked item.
            if (ContactsList != null && ContactsList.Count > 0)
            {
                if (ContactsList.Where(s => s.IsChecked == false).FirstOrDefault() == null)
                {
                    CheckContactStatus = true;
                }
            }
            //联系人侧边栏是否全选
            if (CallBack != null)
            {
                // CallBack first receives false, then receives true when every call-history item
                // is checked. A subscriber may therefore see two calls during one refresh.
                CallBack(false);
                //如果是通话记录
                if (CallBack != null && CallHistoryList != null && CallHistoryList.Count > 0)
                {
                    if (CallHistoryList.Where(s => s.IsChecked == false).FirstOrDefault() == null)
                    {
                        CallBack(true);
                    }
                }
            }
            //更新页签数量
            ContactsCount = string.Empty;
            CallHistoryCount = string.Empty;
            if (ContactsList != null && ContactsList.Count > 0)
            {
                ContactsCount = string.Format("（{0}）", ContactsList.Count);
            }
            if (CallHistoryList != null && CallHistoryList.Count > 0)
            {
                CallHistoryCount = string.Format("（{0}）", CallHistoryList.Count);
            }
        }

        /// <summary>
        /// 回调
        /// </summary>
        public Action<bool> CallBack { get; set; }
        /// <summary>
        /// 移动设备连接状态改变
        /// <param name="args"></param>
        /// </summary>
        private void MobileConnectStatusChanged(PhoneConnectStatusEventArgs args)
        {
            // Acts only on disconnect; a connect event changes nothing here. The lists are cleared
            // in place, so the same instances stay bound and ObservableCollection reports the
            // reset. Their count of 0 then makes the next count comparison reload from the
            // service.
            if (!args.IsConnect)
            {
                //移动设备断开，则清空联系人信息
                if (ContactsList != null)
                {
                    ContactsList.Clear();
                    ContactsCount = string.Empty;
                }
                if (CallHistoryList != null)
                {
                    CallHistoryList.Clear();
                    CallHistoryCount = string.Empty;
                }
            }
        }
        #endregion 
    }
}
