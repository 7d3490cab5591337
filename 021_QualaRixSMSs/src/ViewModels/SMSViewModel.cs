/*
 * Drives an SMS screen with three panes that are switched together: a default pane, a conversation
 * detail pane and a compose pane, plus a popup of contact suggestions. Conversation rows come from
 * the ISmsService cache, filtered to entries flagged IsLast. Opening a row loads that address's
 * messages, marks unread ones read, and snapshots the draft into TempSms so that cancel and a sent
 * reply can restore it. Sending, importing, deleting by person and loading the list run in a Task
 * behind a progress overlay, and most of them go back to the WPF dispatcher to replace the bound
 * collections. Event aggregator subscriptions bring in picked contacts, pushed incoming messages
 * and phone disconnects.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.Infrastructure;
using QualaRix.IService;
using QualaRix.IService.DefineEvents;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace QualaRix.SMSs.ViewModels
{
    public class SMSViewModel : BaseViewModel
    {

        #region 全局变量

        /// <summary>
        /// Services are injected through the constructor; _regionManager is used only to open the
        /// contact picker dialog.
        /// </summary>
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISmsService _smsService;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// One row per conversation (IsLast entries). Callers usually replace it with a new
        /// collection instead of editing it, so the bound list receives a whole new source.
        /// </summary>
        private ObservableCollection<SMS> _smsList = null;
        /// <summary>
        /// Messages of the open conversation, as returned by GetSmsDetailListAsync for the current
        /// address.
        /// </summary>
        private ObservableCollection<SMS> _smsDetailList = null;
        /// <summary>
        /// Suggestions for the contact popup, filled by ContactsTextChanged from the last
        /// comma-separated segment of the address.
        /// </summary>
        private ObservableCollection<Contacts> _selectContactsList = null;
        /// <summary>
        /// The working draft. In the detail pane it carries the open conversation's id, address and
        /// person plus the reply body. In the compose pane it holds the typed address and body.
        /// InitSms writes placeholder texts into it, and the send checks compare against those
        /// texts.
        /// </summary>
        private SMS _sms = null;
        private BitmapSource _defaultImageSource = null;
        /// <summary>
        /// IsDefault, IsSmsDetail and IsSmsCreate are set together so that one pane shows;
        /// IsContactBox is the contact suggestion popup.
        /// </summary>
        private Visibility _isDefault;
        private Visibility _isSmsDetail;
        private Visibility _isSmsCreate;
        private Visibility _isContactBox;
        /// <summary>
        /// Character count of Sms.body and the number of 70-character segments, both computed in
        /// SmsTextChanged.
        /// </summary>
        private int _smsBodyLength;
        private int _smsBodyCount;
        /// <summary>
        /// Pane that compose and cancel return to: 0 means the default pane, 1 the detail pane.
        /// SelectedChanged sets it to 1. Deleting, disconnecting, unchecking the last row and
        /// navigating with a list set it back to 0.
        /// </summary>
        private int _isLastView;
        /// <summary>
        /// Button states, recomputed by GetButtonEnbledStatus and by the text-changed handlers.
        /// </summary>
        private bool _exportEnabledStatus = false;
        private bool _deleteEEnabledStatus = false;
        private bool _sendEnabledStatus = false;
        /// <summary>
        /// Header text of the detail pane: the person, followed by the address when the two differ.
        /// </summary>
        private string _personOrAddress;
        /// <summary>
        /// Set by SelectItemChanged when a row checkbox is clicked, and cleared at the end of
        /// SelectedChanged. While it is set, SelectedChanged keeps the existing checkbox states
        /// instead of checking only the clicked row.
        /// </summary>
        private bool _isClickCheckBoxStatus = false;
        /// <summary>
        /// Commands are created in the constructor and exposed through read-only properties for
        /// binding.
        /// </summary>
        private DelegateCommand<SMS> _selectCommand;
        private DelegateCommand _sendCommand;
        private DelegateCommand _createCommand;
        private DelegateCommand _selectContactsCommand;
        private DelegateCommand<string> _clipboardCommand = null;
        public DelegateCommand<string> _forwardCommand = null;
        private DelegateCommand<string> _deleteCommand = null;
        private DelegateCommand _deleteByPersonCommand = null;
        private DelegateCommand _smsTextChangedCommand;
        private DelegateCommand _contactsTextChangedCommand;
        private DelegateCommand<Contacts> _contactsTextLostFocusCommand;
        private DelegateCommand<Contacts> _selectedContactsCommand;
        private DelegateCommand _exportCommand;
        private DelegateCommand _importCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand<string> _selectItemCommand;

        //没有数据时显示的界面
        private Visibility _noDataVisibility = Visibility.Collapsed;

        /// <summary>
        /// -1 means no row is selected in the conversation list.
        /// </summary>
        private int _rightListSelectedIndex = -1;
        /// <summary>
        /// Foreground of the address box. ContactsTextChanged switches between this value and
        /// "#ff0000" depending on whether the address passes the phone number check, and the red
        /// value blocks sending.
        /// </summary>
        private string _normalForegroundColor = "#272b35";

        /// <summary>
        /// Assigned from outside this class; ItemChangedCallBack passes it the last message of the
        /// open conversation whenever detail messages load.
        /// </summary>
        public Action<SMS> SelectedItemChangedCallBack { set; get; }

        /// <summary>
        /// Assigned from outside this class; SelectItemChanged calls it with the id of a checked
        /// row, or with an empty string when no row remains checked.
        /// </summary>
        public Action<string> CheckBoxChangedCallBack
        { set; get; }
        #endregion

        #region 属性声明

        /// <summary>
        /// The setter raises a change only for a different instance, so reassigning the same
        /// collection notifies nothing.
        /// </summary>
        public ObservableCollection<SMS> SmsList
        {
            get { return _smsList; }
            set
            {
                if (_smsList != value)
                {
                    _smsList = value;
                    RaisePropertyChanged(() => SmsList);
                }
            }
        }

        public ObservableCollection<SMS> SmsDetailList
        {
            get { return _smsDetailList; }
            set
            {
                if (_smsDetailList != value)
                {
                    _smsDetailList = value;
                    RaisePropertyChanged(() => SmsDetailList);
                }
            }
        }

        public ObservableCollection<Contacts> SelectContactsList
        {
            get { return _selectContactsList; }
            set
            {
                if (_selectContactsList != value)
                {
                    _selectContactsList = value;
                    RaisePropertyChanged(() => SelectContactsList);
                }
            }
        }

        /// <summary>
        /// Edits to fields of the SMS object, such as address or body, do not pass through this
        /// setter; only replacing the object raises Sms.
        /// </summary>
        public SMS Sms
        {
            get { return _sms; }
            set
            {
                _sms = value;
                RaisePropertyChanged(() => Sms);
            }
        }

        /// <summary>
        /// Snapshot of Sms taken by SetSmsInfo when a conversation opens. GetSmsInfo copies it back
        /// after a cancel or a successful reply.
        /// </summary>
        public SMS TempSms { set; get; }

        public BitmapSource DefaultImageSource
        {
            get { return _defaultImageSource; }
            set
            {
                _defaultImageSource = value;
                RaisePropertyChanged(() => DefaultImageSource);
            }
        }

        public Visibility IsDefault
        {
            get { return _isDefault; }
            set
            {
                _isDefault = value;
                RaisePropertyChanged(() => IsDefault);
            }
        }

        public Visibility IsSmsDetail
        {
            get { return _isSmsDetail; }
            set
            {
                _isSmsDetail = value;
                RaisePropertyChanged(() => IsSmsDetail);
            }
        }

        public Visibility IsSmsCreate
        {
            get { return _isSmsCreate; }
            set
            {
                _isSmsCreate = value;
                RaisePropertyChanged(() => IsSmsCreate);
            }
        }

        public Visibility IsContactBox
        {
            get { return _isContactBox; }
            set
            {
                _isContactBox = value;
                RaisePropertyChanged(() => IsContactBox);
            }
        }

        /// <summary>
        /// Length of the draft body; SmsTextChanged derives SmsBodyCount from it.
        /// </summary>
        public int SmsBodyLength
        {
            get { return _smsBodyLength; }
            set
            {
                _smsBodyLength = value;
                RaisePropertyChanged(() => SmsBodyLength);

            }
        }

        public int SmsBodyCount
        {
            get { return _smsBodyCount; }
            set
            {
                _smsBodyCount = value;
                RaisePropertyChanged(() => SmsBodyCount);
            }
        }

        /// <summary>
        /// Export needs at least one conversation row, and delete needs a checked row; both are set
        /// in GetButtonEnbledStatus.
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

        public bool DeleteEnbledStatus
        {
            get { return _deleteEEnabledStatus; }
            set
            {
                _deleteEEnabledStatus = value;
                RaisePropertyChanged(() => DeleteEnbledStatus);
            }
        }

        /// <summary>
        /// Recomputed on each address or body edit; it stays false while placeholder text remains.
        /// </summary>
        public bool SendEnabledStatus
        {
            get { return _sendEnabledStatus; }
            set
            {
                _sendEnabledStatus = value;
                RaisePropertyChanged(() => SendEnabledStatus);
            }
        }

        public int RightListSelectedIndex
        {
            get { return _rightListSelectedIndex; }
            set
            {
                _rightListSelectedIndex = value;
                RaisePropertyChanged(() => RightListSelectedIndex);
            }
        }

        public string PersonOrAddress
        {
            get { return _personOrAddress; }
            set
            {
                _personOrAddress = value;
                RaisePropertyChanged(() => PersonOrAddress);
            }
        }

        public string NormalForegroundColor
        {
            get { return _normalForegroundColor; }
            set
            {
                _normalForegroundColor = value;
                RaisePropertyChanged(() => NormalForegroundColor);
            }
        }

        public DelegateCommand<SMS> SelectCommand
        {
            get { return _selectCommand; }
        }

        public DelegateCommand SendCommand
        {
            get { return _sendCommand; }
        }

        public DelegateCommand CreateCommand
        {
            get { return _createCommand; }
        }

        public DelegateCommand SelectContactsCommand
        {
            get { return _selectContactsCommand; }
        }

        public DelegateCommand<string> ClipboardCommand
        {
            get { return _clipboardCommand; }
        }

        public DelegateCommand<string> ForwardCommand
        {
            get { return _forwardCommand; }
        }

        public DelegateCommand<string> DeleteCommand
        {
            get { return _deleteCommand; }
        }

        public DelegateCommand DeleteByPersonCommand
        {
            get { return _deleteByPersonCommand; }
        }

        public DelegateCommand SmsTextChangedCommand
        {
            get { return _smsTextChangedCommand; }
        }

        public DelegateCommand ContactsTextChangedCommand
        {
            get { return _contactsTextChangedCommand; }
        }

        public DelegateCommand<Contacts> ContactsTextLostFocusCommand
        {
            get { return _contactsTextLostFocusCommand; }
        }

        public DelegateCommand<Contacts> SelectedContactsCommand
        {
            get { return _selectedContactsCommand; }
        }

        public DelegateCommand ExportCommand
        {
            get { return _exportCommand; }
        }

        public DelegateCommand ImportCommand
        {
            get { return _importCommand; }
        }

        public DelegateCommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public DelegateCommand<string> SelectItemCommand
        {
            get { return _selectItemCommand; }
        }

        public Visibility NoDataVisibility
        {
            get { return _noDataVisibility; }
            set
            {
                _noDataVisibility = value;
                RaisePropertyChanged(() => NoDataVisibility);
            }
        }

        #endregion

        #region  构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public SMSViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, ISmsService smsService, IMessageBoxService messageBoxService)
        {
            // Starts in the default pane with _isLastView at 0.
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _smsService = smsService;
            _messageBoxService = messageBoxService;
            IsDefault = Visibility.Visible;
            IsSmsDetail = Visibility.Collapsed;
            IsSmsCreate = Visibility.Collapsed;
            IsContactBox = Visibility.Collapsed;
            _isLastView = 0;

            #region Command相关

            // Each command forwards to a private handler below.
            _selectCommand = new DelegateCommand<SMS>(SelectedChanged);
            _sendCommand = new DelegateCommand(SendSms);
            _createCommand = new DelegateCommand(CreateSms);
            _selectContactsCommand = new DelegateCommand(SelectContacts);
            _clipboardCommand = new DelegateCommand<string>(SmsClipboard);
            _forwardCommand = new DelegateCommand<string>(SmsForward);
            _deleteCommand = new DelegateCommand<string>(SmsDelete);
            _deleteByPersonCommand = new DelegateCommand(SmsDeleteByPerson);
            _smsTextChangedCommand = new DelegateCommand(SmsTextChanged);
            _contactsTextChangedCommand = new DelegateCommand(ContactsTextChanged);
            _exportCommand = new DelegateCommand(ExportSms);
            _importCommand = new DelegateCommand(ImportSms);
            _cancelCommand = new DelegateCommand(CancelSendSms);
            _selectedContactsCommand = new DelegateCommand<Contacts>(SelectedContacts);
            _contactsTextLostFocusCommand = new DelegateCommand<Contacts>(ContactsTextLostFocus);
            _selectItemCommand = new DelegateCommand<string>(SelectItemChanged);
            #endregion

            // Runs after the pane flags are collapsed, so InitSms creates an empty Sms with no
            // placeholder text.
            InitSms();
            DefaultImageSource = new BitmapImage(new Uri("/QualaRix.Resources;component/Images/SMS/default.png", UriKind.RelativeOrAbsolute));
            // ContactsEvent carries the contact picker's result, SmsServiceEvent pushes incoming
            // messages as JSON, and PhoneConnectEvent reports connection changes. They are handled
            // by GetBack, GetNotifySMS and MobileConnectStatusChanged.
            _eventAggregator.GetEvent<ContactsEvent>().Subscribe(GetBack);
            _eventAggregator.GetEvent<SmsServiceEvent>().Subscribe(GetNotifySMS);
            _eventAggregator.GetEvent<PhoneConnectEvent>().Subscribe(MobileConnectStatusChanged);
        }
        #endregion

        #region 方法

        #region 公共方法

        /// <summary>
        /// With an SMSLIST parameter, the passed list decides which rows are shown. Without one,
        /// the list reloads from the cache only when its size no longer matches.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            NavigationUri currentUri = (NavigationUri)navigationContext.Uri;
            if (currentUri.ContainsParameter(ParameterKey.SMSLIST))
            {
                // The parameter is read on a worker task, and the collection work is queued back
                // to the dispatcher.
                Task.Factory.StartNew(() =>
                {
                    List<SMS> newSmsList = currentUri.GetParamater<string, List<SMS>>(ParameterKey.SMSLIST);
                    if (newSmsList != null)
                    {
                        ObservableCollection<SMS> smsCollection = new ObservableCollection<SMS>();
                        // Reset the draft and return to the default pane before showing the new
                        // list.
                        InitSms();
                        IsDefault = Visibility.Visible;
                        IsSmsDetail = Visibility.Collapsed;
                        _isLastView = 0;
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                        {
                            // When no passed entry is checked, each entry is mapped to the cached
                            // conversation row (IsLast) of the same person. Contains skips a row
                            // that is already added, and entries without a cached row are dropped.
                            // For example, two passed messages from one person give one row.
                            if (newSmsList.Where(s => s.IsSelect).FirstOrDefault() == null)
                            {
                                var lsList = _smsService.GetSmsListCacheAsync();
                                foreach (var item in newSmsList)
                                {
                                    var oldSms = lsList.Where(s => s.IsLast && s.person == item.person).FirstOrDefault();
                                    if (oldSms != null && !smsCollection.Contains(oldSms))
                                    {
                                        smsCollection.Add(oldSms);
                                    }
                                }
                                SmsList = smsCollection;
                                RightListSelectedIndex = -1;
                            }
                            else
                            {
                                // At least one entry is checked, so the list is shown as given and
                                // the first row is selected.
                                newSmsList.ForEach(s => { smsCollection.Add(s); });
                                SmsList = smsCollection;
                                // Writing -1 before 0 clears the bound selection first, so 0
                                // arrives as a new selection even when the index was already 0.
                                RightListSelectedIndex = -1;
                                RightListSelectedIndex = 0;
                            }
                            GetButtonEnbledStatus();

                        }));

                    }
                });
            }
            else
            {
                // Only the count of IsLast cache rows is compared. The list is rebuilt when it was
                // never loaded or when conversations were added or removed; a change that keeps
                // the same size leaves the current rows in place.
                IList<SMS> smslist = _smsService.GetSmsListCacheAsync().Where(s => s.IsLast).ToList();
                if (SmsList == null || SmsList.Count != smslist.Count)
                {
                    GetSmsList();
                }
            }
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 初始化Sms
        /// </summary>
        private void InitSms()
        {
            // Always creates a new SMS instance. The pane flags must be set before this call.
            // Compose gets the address and body placeholders, detail gets the reply placeholder,
            // and any other state leaves both empty.
            Sms = new SMS();
            if (IsSmsCreate == Visibility.Visible)
            {
                Sms.address = "请输入联系人号码";
                Sms.body = "请输入短信内容";
            }
            else if (IsSmsDetail == Visibility.Visible)
            {
                Sms.body = "回复短信给好友";
            }
        }

        /// <summary>
        /// 获取短信列表
        /// </summary>
        private void GetSmsList()
        {
            // The cache is read on the task. The bound collection is replaced on the dispatcher,
            // which also closes the progress overlay that the task opened.
            Task.Factory.StartNew(() =>
            {
                ServiceLocator.Current.GetInstance<IProgressService>().Show("正在加载短信列表，请稍等...", null);
                var cacheSMS = _smsService.GetSmsListCacheAsync().Where(s => s.IsLast).ToList();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                {
                    SmsList = new ObservableCollection<SMS>(cacheSMS);
                    if (SmsList != null)
                    {
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        GetButtonEnbledStatus();
                    }
                }));
            });
        }

        /// <summary>
        /// 获取短信详情
        /// </summary>
        private void GetSmsDetail(string address)
        {

            // Runs synchronously. It refreshes the conversation list and the given address's
            // messages, then notifies the callback and recomputes the buttons.
            var list = _smsService.GetSmsListCacheAsync().Where(s => s.IsLast).ToList();
            SmsList = new ObservableCollection<SMS>(list);
            SmsDetailList = _smsService.GetSmsDetailListAsync(address);
            ItemChangedCallBack();
            GetButtonEnbledStatus();
        }

        /// <summary>
        /// SelectedChanged处理函数
        /// </summary>
        private void SelectedChanged(SMS sms)
        {
            // A null sms does nothing except clear _isClickCheckBoxStatus at the end.
            if (sms != null)
            {
                IList<string> readSmsList = new List<string>();
                // If a conversation was already open, its unread messages (read 0 with a non-empty
                // id) are reported read before switching away, and their ids are collected.
                if (Sms != null && !string.IsNullOrEmpty(Sms.address) && IsSmsDetail == Visibility.Visible)
                {
                    ObservableCollection<SMS> readSms = _smsService.GetSmsDetailListAsync(Sms.address);
                    foreach (var item in readSms)
                    {
                        if (item.read == 0 && !string.IsNullOrEmpty(item.id))
                        {
                            _smsService.ReadFinishAsync(item.id);
                            readSmsList.Add(item.id);
                        }
                    }
                }
                IsDefault = Visibility.Collapsed;
                IsSmsDetail = Visibility.Visible;
                IsSmsCreate = Visibility.Collapsed;
                _isLastView = 1;
                // Load the chosen conversation and report its unread messages read in the same
                // way.
                SmsDetailList = _smsService.GetSmsDetailListAsync(sms.address);
                foreach (var item in SmsDetailList)
                {
                    if (item.read == 0 && !string.IsNullOrEmpty(item.id))
                    {
                        _smsService.ReadFinishAsync(item.id);
                        readSmsList.Add(item.id);
                    }
                }
                // Mirror the read state onto conversation rows whose id is among the reported ids;
                // other rows keep their flag.
                foreach (var item in readSmsList)
                {
                    var s = SmsList.Where(ss => ss.id == item).FirstOrDefault();
                    if (s != null)
                    {
                        s.read = 1;
                    }
                }
                // Copy the identity fields into the existing Sms instead of replacing it, and put
                // the reply placeholder in the body.
                Sms.id = sms.id;
                Sms.address = sms.address;
                Sms.person = sms.person;
                Sms.read = sms.read;
                Sms.body = "回复短信给好友";
                // Example: person "Tom" and address "555" give "Tom   555"; when the person equals
                // the address, it appears only once.
                PersonOrAddress = Sms.person;
                if (Sms.person != Sms.address)
                {
                    PersonOrAddress = PersonOrAddress + "   " + Sms.address;
                }
                // Snapshot the fresh draft into TempSms so that cancel or a sent reply can restore
                // it.
                SetSmsInfo();
                // On a plain row click, rebuild SmsList so that only the clicked row is checked;
                // the new collection instance makes the setter raise a change. After a checkbox
                // click, the existing checks are kept.
                if (!_isClickCheckBoxStatus)
                {
                    ObservableCollection<SMS> tempList = new ObservableCollection<SMS>();
                    foreach (var item in SmsList)
                    {
                        item.IsSelect = false;
                        if (item.id == sms.id)
                        {
                            item.IsSelect = true;
                        }
                        tempList.Add(item);
                    }
                    SmsList = tempList;
                }
                ItemChangedCallBack();
            }
            // Cleared on every call, including a null sms, so the flag affects only the first
            // selection after a checkbox click.
            _isClickCheckBoxStatus = false;
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        private void SendSms()
        {
            // Hide the suggestion popup before sending.
            IsContactBox = Visibility.Collapsed;
            SendSmsDetail();
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        private void SendSmsDetail()
        {
            // Validation shows a message box and stops before any service call. The address
            // placeholder counts as no contact chosen.
            if (string.IsNullOrEmpty(Sms.address) || Sms.address == "请输入联系人号码")
            {
                _messageBoxService.Show("请选择联系人", true);
            }
            else if (string.IsNullOrEmpty(Sms.body))
            {
                _messageBoxService.Show("短信内容不能为空！", true);
            }
            else
            {
                // The send runs on a task, and result handling is queued to the dispatcher because
                // it replaces bound collections.
                Task.Factory.StartNew(() =>
                {
                    ServiceLocator.Current.GetInstance<IProgressService>().Show("正在发送短信，请稍等...", null);
                    ClientResult<string> result = _smsService.SendSmsAsync(Sms);
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        // On success the list and the current conversation are reloaded. Compose
                        // is reset to its placeholders, while detail restores the TempSms snapshot
                        // and puts the reply placeholder back.
                        if (result.IsSuccess)
                        {
                            var cacheSMS = _smsService.GetSmsListCacheAsync().Where(s => s.IsLast).ToList();
                            SmsList = new ObservableCollection<SMS>(cacheSMS);
                            if (Sms != null)
                            {
                                SmsDetailList = _smsService.GetSmsDetailListAsync(Sms.address);
                                GetButtonEnbledStatus();
                            }
                            if (IsSmsCreate == Visibility.Visible)
                            {
                                InitSms();
                            }
                            else if (IsSmsDetail == Visibility.Visible)
                            {
                                GetSmsInfo();
                                Sms.body = "回复短信给好友";
                            }
                            GetButtonEnbledStatus();
                        }
                        // Progress closes and result.Msg is shown whether or not the send
                        // succeeded.
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        _messageBoxService.Show(result.Msg, true);
                    }));
                });
            }
        }

        /// <summary>
        /// 新建短信
        /// </summary>
        private void CreateSms()
        {
            // Flags first, then InitSms, so the draft gets the compose placeholders. Send starts
            // disabled until a text-changed handler sees real input.
            IsDefault = Visibility.Collapsed;
            IsSmsDetail = Visibility.Collapsed;
            IsSmsCreate = Visibility.Visible;
            InitSms();
            SendEnabledStatus = false;
        }

        /// <summary>
        /// 选择联系人
        /// </summary>
        private void SelectContacts()
        {
            // Opens the contact picker in the dialog region and passes the current address; the
            // choice comes back to GetBack through ContactsEvent.
            var uri = new NavigationUri(ViewNames.SelectContactsView, UriKind.Relative);
            uri.AddParameter(ParameterKey.CONTACT_INFO, Sms.address);
            _regionManager.RequestNavigate(RegionNames.DialogRegion, uri);
        }

        /// <summary>
        /// 处理联系人返回
        /// </summary>
        private void GetBack(ContactsEventArgs obj)
        {
            // This is the picker's result. The chosen number replaces the whole address. When
            // IsLastView is set, the pane recorded in _isLastView is shown again and the compose
            // pane is collapsed.
            if (obj != null && Sms != null)
            {
                this.Sms.address = obj.ContactsNumber;
                if (obj.IsLastView)
                {
                    if (this._isLastView == 0)
                    {
                        IsDefault = Visibility.Visible;
                    }
                    else
                    {
                        IsSmsDetail = Visibility.Visible;
                    }
                    IsSmsCreate = Visibility.Collapsed;
                }
                IsContactBox = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 复制功能
        /// </summary>
        private void SmsClipboard(string body)
        {
            // CRLF pairs are replaced before lone LF, so "a" CRLF "b" becomes "a b" with one space
            // instead of two.
            Clipboard.SetText(body.Replace("\r\n", " ").Replace("\n", " "));
            _messageBoxService.Show("复制成功", true);
        }

        /// <summary>
        /// 转发信息
        /// </summary>
        private void SmsForward(string body)
        {
            // Reuses the current Sms object and opens compose with the body prefilled. InitSms is
            // not called, so the body survives. _isLastView is unchanged, so cancel returns to the
            // pane the user came from.
            Sms.address = "请输入联系人号码";
            Sms.body = body;
            IsSmsCreate = Visibility.Visible;
            IsDefault = Visibility.Collapsed;
            IsSmsDetail = Visibility.Collapsed;
        }

        /// <summary>
        /// 删除短信
        /// </summary>
        private void SmsDelete(string id)
        {
            // The delete runs only after OK, and only when the id belongs to the open
            // conversation.
            _messageBoxService.ShowDialog("确定要删除吗？", "警告", dialogResult =>
            {
                if (dialogResult == DialogResult.OK)
                {
                    var s = SmsDetailList.Where(ss => ss.id == id).FirstOrDefault();
                    if (s != null)
                    {
                        var result = _smsService.DeleteSmsAsync(id);
                        // Reload both lists for that address. When the conversation is now empty,
                        // fall back to the default pane.
                        GetSmsDetail(s.address);
                        if (SmsDetailList.Count <= 0)
                        {
                            IsDefault = Visibility.Visible;
                            IsSmsDetail = Visibility.Collapsed;
                            IsSmsCreate = Visibility.Collapsed;
                            _isLastView = 0;
                        }
                        _messageBoxService.Show(result.Msg, true);
                    }
                }
            }, default(DialogType));
        }

        /// <summary>
        /// 删除某人所有短信
        /// </summary>
        private void SmsDeleteByPerson()
        {
            // Deletes each conversation whose row checkbox is set, passing the addresses in one
            // service call.
            _messageBoxService.ShowDialog("确定要删除吗？", "警告", dialogResult =>
            {
                if (dialogResult == DialogResult.OK)
                {
                    Task.Factory.StartNew(() =>
                    {
                        ServiceLocator.Current.GetInstance<IProgressService>().Show("正在删除短信，请稍等...", null);
                        IList<string> addressList = new List<string>();
                        foreach (SMS sms in SmsList)
                        {
                            if (sms.IsSelect)
                            {
                                addressList.Add(sms.address);
                            }
                        }
                        ClientResult<string> result = _smsService.DeleteSmsByPersonAsync(addressList);
                        // Then reloads the open conversation. An empty result returns to the
                        // default pane, and the draft is reset in either case.
                        if (Sms != null)
                        {
                            GetSmsDetail(Sms.address);
                        }
                        if (SmsDetailList.Count <= 0)
                        {
                            IsDefault = Visibility.Visible;
                            IsSmsDetail = Visibility.Collapsed;
                            IsSmsCreate = Visibility.Collapsed;
                            _isLastView = 0;
                        }
                        InitSms();
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        _messageBoxService.Show(result.Msg, true);
                    });
                }
            }, default(DialogType));
        }

        /// <summary>
        /// 导出短信
        /// </summary>
        private void ExportSms()
        {
            // The folder picker and the export both run on the calling thread, with no progress
            // overlay. The service writes to the chosen folder and its message is shown.
            System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "选择导出路径",
                ShowNewFolderButton = true
            };
            System.Windows.Forms.DialogResult dialogResult = folderBrowser.ShowDialog();
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                string filePath = folderBrowser.SelectedPath;
                ClientResult<string> result = _smsService.ExportSmsAsync(filePath);
                _messageBoxService.Show(result.Msg, true);
            }
        }

        /// <summary>
        /// 导入短信
        /// </summary>
        private void ImportSms()
        {
            // Only XML files are offered. After a successful import, the list is rebuilt from
            // RefreshSmsListAsync instead of the cache, and the open conversation is reloaded when
            // an address is set.
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog()
            {
                Filter = "XML文件|*.xml",
                RestoreDirectory = true,
                Title = "选择文件",
                Multiselect = true
            };
            System.Windows.Forms.DialogResult dialogResult = openFileDialog.ShowDialog();
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                Task.Factory.StartNew(() =>
                {
                    ServiceLocator.Current.GetInstance<IProgressService>().Show("正在导入短信，请稍等...", null);
                    string filePath = openFileDialog.FileName;
                    ClientResult<string> result = _smsService.ImportSmsAsync(filePath);
                    if (result.IsSuccess)
                    {
                        List<SMS> sms = _smsService.RefreshSmsListAsync().Where(s => s.IsLast).ToList();
                        SmsList = new ObservableCollection<SMS>(sms);
                        if (Sms != null && !string.IsNullOrEmpty(Sms.address))
                        {
                            SmsDetailList = _smsService.GetSmsDetailListAsync(Sms.address);
                        }
                        GetButtonEnbledStatus();
                    }
                    ServiceLocator.Current.GetInstance<IProgressService>().Close();
                    _messageBoxService.Show(result.Msg, true);
                });
            }
        }

        /// <summary>
        /// 取消发送短信
        /// </summary>
        private void CancelSendSms()
        {
            // Return to the pane recorded in _isLastView and restore the draft from TempSms.
            // Without a snapshot, the draft is left as it is.
            if (_isLastView == 0)
            {
                IsDefault = Visibility.Visible;
            }
            else
            {
                IsSmsDetail = Visibility.Visible;
            }
            IsSmsCreate = Visibility.Collapsed;
            GetSmsInfo();
        }
        /// <summary>
        /// Handles a pushed message. The JSON keys are renamed to the capitalized names Data,
        /// Result and Msg before the text is deserialized into ClientResult&lt;SMS&gt;.
        /// </summary>
        private void GetNotifySMS(SmsServiceEventArgs obj)
        {
            obj.jsonSMS = obj.jsonSMS.Replace("\"data\"", "\"Data\"");
            obj.jsonSMS=obj.jsonSMS.Replace("\"result\"", "\"Result\"");
            obj.jsonSMS=obj.jsonSMS.Replace("\"msg\"", "\"Msg\"");
            var notifySms = JsonHelper.Deserialize<ClientResult<SMS>>(obj.jsonSMS);
            // Acts only when the shared AppContext list exists, the payload has data, and no
            // cached message has the same id, so a repeated push is ignored.
            AppContext context = ServiceLocator.Current.GetInstance<AppContext>();
            if (context.SmsList != null && notifySms.Data != null)
            {
                if (context.SmsList.Where(s => s.id == notifySms.Data.id).FirstOrDefault() == null)
                {
                    if (context.SmsList == null)
                    {
                        context.SmsList = new ObservableCollection<SMS>();
                    }
                    // Builds an unread conversation row with type 1. SmsCount is the number of
                    // cached messages at that address plus this one, so 3 existing messages give
                    // 4. The date goes through ConvertDateTime.GetTime.
                    SMS newSms = new SMS();
                    var notifyList = context.SmsList.Where(s => s.address == notifySms.Data.address).ToList();
                    newSms.id = notifySms.Data.id;
                    newSms.person = notifySms.Data.person;
                    newSms.body = notifySms.Data.body;
                    newSms.address = notifySms.Data.address;
                    newSms.type = 1;
                    newSms.IsLast = true;
                    newSms.read = 0;
                    newSms.SmsCount = notifyList.Count + 1;
                    newSms.date = ConvertDateTime.GetTime(notifySms.Data.date).ToString();
                    ServiceLocator.Current.GetInstance<AppContext>().SmsList.Add(newSms);
                    // Rebuild the list from the cache, and reload the open conversation only if
                    // the push is for its address.
                    var list = _smsService.GetSmsListCacheAsync().Where(s => s.IsLast).ToList();
                    SmsList = new ObservableCollection<SMS>(list);
                    if (Sms != null && Sms.address == notifySms.Data.address)
                    {
                        SmsDetailList = _smsService.GetSmsDetailListAsync(newSms.address);
                    }
                    GetButtonEnbledStatus();
                }
                
            }
           
        }

        /// <summary>
        /// 选择联系人
        /// </summary>
        private void SelectedContacts(Contacts contact)
        {
            // Null contacts are ignored. Each entry is written as Name<number>.
            if (contact != null)
            {
                if (Sms == null)
                {
                    InitSms();
                }
                if (string.IsNullOrEmpty(Sms.address))
                {
                    Sms.address = contact.FullName + "<" + contact.PhoneNumber + ">";
                }
                else
                {
                    // Full-width commas are normalized, the last segment (the partly typed text)
                    // is replaced by the chosen contact, and duplicates are dropped with a notice.
                    // Example: "Tom<555>,Ja" with Jane<777> gives "Tom<555>,Jane<777>"; picking
                    // Tom instead gives "Tom<555>".
                    IList<string> sendList = Sms.address.Replace("，", ",").Split(',');
                    sendList[sendList.Count - 1] = contact.FullName + "<" + contact.PhoneNumber + ">";
                    string sendString = string.Empty;
                    IList<string> newSendList = new List<string>();
                    foreach (var item in sendList)
                    {
                        if (!newSendList.Contains(item))
                        {
                            newSendList.Add(item);
                            sendString = sendString + item + ",";
                        }
                        else
                        {
                            _messageBoxService.Show("联系人已选择", true);
                        }
                    }
                    // The trailing comma is trimmed and the suggestions are cleared.
                    Sms.address = sendString.Trim(',');
                    SelectContactsList = new ObservableCollection<Contacts>();
                }
                IsContactBox = Visibility.Collapsed;

            }
        }

        /// <summary>
        /// 地址文本域改变
        /// </summary>
        private void ContactsTextChanged()
        {
            // An empty or placeholder address hides the suggestions. Otherwise PhoneNumberHelper
            // checks the whole address text, and the text turns red when the check fails.
            if (Sms != null && !string.IsNullOrEmpty(Sms.address) && Sms.address != "请输入联系人号码")
            {
                bool isPhoneNumber = PhoneNumberHelper.IsPhoneNumber(Sms.address);
                if (!isPhoneNumber)
                {
                    NormalForegroundColor = "#ff0000";
                }
                else
                {
                    NormalForegroundColor = "#272b35";
                }
                // The address is non-empty here, so its last character exists. Suggestions run
                // only while it does not end in a comma of either width, and the lookup uses the
                // last segment: "Tom<555>,Ja" searches "Ja". The popup opens only when something
                // matches.
                if (Sms.address.Substring(Sms.address.Length - 1, 1) != "，" && Sms.address.Substring(Sms.address.Length - 1, 1) != ",")
                {
                    IList<string> strList = Sms.address.Replace("，", ",").Split(',');
                    SelectContactsList = _smsService.SelectContactsAsync(strList[strList.Count - 1]);
                    if (SelectContactsList.Count > 0)
                    {
                        IsContactBox = Visibility.Visible;
                    }
                }
                else
                {
                    IsContactBox = Visibility.Collapsed;
                }
            }
            else
            {
                IsContactBox = Visibility.Collapsed;
            }
            // A red address disables send and skips the checks below.
            if (NormalForegroundColor == "#ff0000")
            {
                SendEnabledStatus = false;
                return;
            }
            // Send needs a real address and a body that differs from the placeholder of the
            // visible pane; compose and detail each compare against their own placeholder text.
            if (IsSmsCreate == Visibility.Visible && Sms != null && !string.IsNullOrEmpty(Sms.address) && Sms.address != "请输入联系人号码" && !string.IsNullOrEmpty(Sms.body) && Sms.body != "请输入短信内容")
            {
                SendEnabledStatus = true;
            }
            else if (IsSmsDetail == Visibility.Visible && Sms != null && !string.IsNullOrEmpty(Sms.address) && Sms.address != "请输入联系人号码" && !string.IsNullOrEmpty(Sms.body) && Sms.body != "回复短信给好友")
            {
                SendEnabledStatus = true;
            }
            else
            {
                SendEnabledStatus = false;
            }
        }

        /// <summary>
        /// 不再选择联系人
        /// </summary>
        private void ContactsTextLostFocus(Contacts contact)
        {
            // Hides the suggestion popup whatever contact is passed.
            IsContactBox = Visibility.Collapsed;
        }

        /// <summary>
        /// 更改ListBoxItem状态
        /// </summary>
        private void SelectItemChanged(string id)
        {
            // Runs on a row checkbox change; the buttons are recomputed first so that delete
            // follows the checks.
            GetButtonEnbledStatus();
            if (CheckBoxChangedCallBack != null)
            {
                // If the clicked row is not checked, the first other checked row is reported
                // instead. With none left, the default pane shows and an empty id is reported.
                SMS selectedSms = SmsList.Where(s => s.id == id).FirstOrDefault();
                if (selectedSms == null || !selectedSms.IsSelect)
                {
                    SMS sms = SmsList.Where(s => s.IsSelect).FirstOrDefault();
                    if (sms != null)
                    {
                        id = sms.id;
                    }
                    else
                    {
                        IsDefault = Visibility.Visible;
                        IsSmsDetail = Visibility.Collapsed;
                        IsSmsCreate = Visibility.Collapsed;
                        _isLastView = 0;
                        id = string.Empty;
                    }
                }
                CheckBoxChangedCallBack(id);
            }
            // Marks the click so that the next SelectedChanged keeps the checkbox states.
            _isClickCheckBoxStatus = true;
        }

        /// <summary>
        /// 短信内容文本域改变
        /// </summary>
        private void SmsTextChanged()
        {
            if (Sms != null && Sms.body != null)
            {
                SmsBodyLength = Sms.body.Length;
            }
            else
            {
                SmsBodyLength = 0;
            }
            // Segments of 70 characters, rounded up: 0 gives 0, 70 gives 1, 71 gives 2, 140 gives
            // 2 and 141 gives 3.
            SmsBodyCount = SmsBodyLength / 70;
            if (SmsBodyLength > 0 && SmsBodyLength != 70 && SmsBodyLength % 70 != 0)
            {
                SmsBodyCount = SmsBodyCount + 1;
            }
            // Send starts disabled and is enabled only when the conditions of the visible pane
            // hold.
            SendEnabledStatus = false;
            if (IsSmsCreate == Visibility.Visible && Sms != null && !string.IsNullOrEmpty(Sms.address) && Sms.address != "请输入联系人号码" && !string.IsNullOrEmpty(Sms.body) && Sms.body != "请输入短信内容")
            {
                SendEnabledStatus = true;
            }
            else if (IsSmsDetail == Visibility.Visible && Sms != null && !string.IsNullOrEmpty(Sms.address) && Sms.address != "请输入联系人号码" && !string.IsNullOrEmpty(Sms.body) && Sms.body != "回复短信给好友")
            {
                SendEnabledStatus = true;
            }
        }

        /// <summary>
        /// 获取按钮状态
        /// </summary>
        private void GetButtonEnbledStatus()
        {
            // Both buttons are cleared first. Any row enables export, a checked row also enables
            // delete, and a null or empty list shows the no-data view.
            ExportEnbledStatus = false;
            DeleteEnbledStatus = false;
            if (SmsList != null && SmsList.Count > 0)
            {
                ExportEnbledStatus = true;
                if(SmsList.Where(s=>s.IsSelect).FirstOrDefault() != null)
                {
                    DeleteEnbledStatus = true;
                }
                NoDataVisibility = Visibility.Collapsed;
            }
            else
            {
                NoDataVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 获取短信信息
        /// </summary>
        private void GetSmsInfo()
        {
            // Copies seven fields back from the snapshot into the existing Sms. Before the first
            // snapshot, nothing happens.
            if (TempSms != null)
            {
                Sms.id = TempSms.id;
                Sms.address = TempSms.address;
                Sms.body = TempSms.body;
                Sms.date = TempSms.date;
                Sms.person = TempSms.person;
                Sms.read = TempSms.read;
                Sms.status = TempSms.status;
            }
        }

        /// <summary>
        /// 设置短信信息
        /// </summary>
        private void SetSmsInfo()
        {
            // Creates the snapshot on first use; after that it overwrites the same instance field
            // by field.
            if (TempSms == null)
            {
                TempSms = new SMS();
            }
            TempSms.id = Sms.id;
            TempSms.address = Sms.address;
            TempSms.body = Sms.body;
            TempSms.date = Sms.date;
            TempSms.person = Sms.person;
            TempSms.read = Sms.read;
            TempSms.status = Sms.status;
        }

        /// <summary>
        /// ItemChanged回调方法
        /// </summary>
        private void ItemChangedCallBack()
        {
            // Skipped when no callback is assigned or the conversation has no messages; otherwise
            // it passes the last item of SmsDetailList.
            if (SelectedItemChangedCallBack != null && SmsDetailList.Count > 0)
            {
                SelectedItemChangedCallBack(SmsDetailList.Last());
            }
        }

        /// <summary>
        /// 手机断开时清除数据
        /// </summary>
        /// <param name="args"></param>
        private void MobileConnectStatusChanged(PhoneConnectStatusEventArgs args)
        {
            // On disconnect the bound collections are cleared in place, keeping the same
            // instances, and the default pane is shown. A connect event changes nothing.
            if (!args.IsConnect)
            {
                if (SmsList != null)
                {
                    SmsList.Clear();
                }
                if (SmsDetailList != null)
                {
                    SmsDetailList.Clear();
                }
                IsDefault = Visibility.Visible;
                IsSmsCreate = Visibility.Collapsed;
                IsSmsDetail = Visibility.Collapsed;
                _isLastView = 0;
            }
        }
        #endregion
        #endregion

    }
}
