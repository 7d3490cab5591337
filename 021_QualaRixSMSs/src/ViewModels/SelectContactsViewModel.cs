/*
 * Backs a dialog where the user picks SMS recipients from a full contact list that can be filtered
 * by keyword, building a selected list by adding, removing or selecting all. The constructor wires
 * each command to a private handler and starts Init in the background to load the cached contacts.
 * OnNavigatedTo can preload the selection from a comma-separated CONTACT_INFO parameter. The add,
 * remove and item handlers toggle the add, delete and confirm button states and invoke the two
 * callbacks so the view can react in the other list. Confirm publishes the selection as a
 * ContactsEvent and closes the dialog.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Infrastructure;
using QualaRix.IService.Contacts;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace QualaRix.SMSs.ViewModels
{
  public class SelectContactsViewModel : DialogRegionViewModel
  {
    private readonly IRegionManager _regionManager;
    private readonly IEventAggregator _eventAggregator;
    private readonly IContactsService _contactsService;

    /// <summary>
    /// 所有联系人列表
    /// </summary>
    private ObservableCollection<Contacts> _contactsList;
    /// <summary>
    /// 已选择联系人列表
    /// </summary>
    private ObservableCollection<Contacts> _selectContactsList;
    /// <summary>
    /// 已选择联系人个数
    /// </summary>
    private string _selectCount;
    /// <summary>
    /// 短信内容
    /// </summary>
    public string _smsBody;
    /// <summary>
    /// 关键字
    /// </summary>
    public string _keyWords;
    /// <summary>
    /// 确定按钮Enabled状态
    /// </summary>
    bool _confirmEnabledStatus;
    /// <summary>
    /// 添加按钮Enabled状态
    /// </summary>
    bool _addSelectEnabledStatus;
    /// <summary>
    /// 删除按钮Enabled状态
    /// </summary>
    bool _delSelectEnabledStatus;
    /// <summary>
    /// 选择联系人发送短信
    /// </summary>
    private DelegateCommand<System.Collections.IList> _selectCommand;
    /// <summary>
    /// 删除已选择联系人
    /// </summary>
    private DelegateCommand<System.Collections.IList> _removeCommand;
    /// <summary>
    /// 确定选择联系人
    /// </summary>
    private DelegateCommand _comfirmCommand;
    /// <summary>
    /// 输入联系人关键字改变
    /// </summary>
    private DelegateCommand _contactsTextChangedCommand;
    /// <summary>
    /// 全选所有联系人
    /// </summary>
    private DelegateCommand _selectAllCommand;
    /// <summary>
    /// 选中未选择联系人
    /// </summary>
    private DelegateCommand<Contacts> _noSelectedCommand;
    /// <summary>
    /// 选中已选择联系人
    /// </summary>
    private DelegateCommand<Contacts> _selectedCommand;

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
      base.OnNavigatedTo(navigationContext);

      // The cast expects navigation to have been made with a NavigationUri, whose helpers are then
      // used to read CONTACT_INFO.
      var naUri = (NavigationUri)navigationContext.Uri;

      //点赋值链接过来的，取出发送者的联系方式
      if (naUri.ContainsParameter(ParameterKey.CONTACT_INFO))
      {
        string contactsNumber = naUri.GetParamater<string, string>(ParameterKey.CONTACT_INFO);
        if (!string.IsNullOrEmpty(contactsNumber))
        {
          //全角逗号替换为半角逗号
          contactsNumber = contactsNumber.Replace('，', ',');
          // Split keeps empty entries, so "a,,b" yields three items including an empty string;
          // "100，200" becomes "100,200" after the replace and then the list ["100","200"].
          IList<string> numberList = contactsNumber.Split(',').ToList();
          // The whole selection is replaced with the service's matches for those numbers, and the
          // count label is rebuilt from the new list.
          SelectContactsList = _contactsService.GetContactsListByAddressAsync(numberList);
          SelectCount = string.Format("已选收件人({0}):", SelectContactsList.Count);
        }
      }
    }

    /// <summary>
    /// 选择联系人回调
    /// </summary>
    public System.Action SelectedNoItemChangedCallBack { get; set; }

    /// <summary>
    /// 已选择联系人回调
    /// </summary>
    public System.Action SelectedItemChangedCallBack { get; set; }
    /// <summary>
    /// 所有联系人列表
    /// </summary>
    public ObservableCollection<Contacts> ContactsList
    {
      get
      {
        return _contactsList;
      }
      set
      {
        // Only a new collection reference raises the change notification, while the other setters
        // below raise it on every assignment.
        if (_contactsList != value)
        {
          _contactsList = value;
          this.RaisePropertyChanged(() => this.ContactsList);
        }
      }
    }

    /// <summary>
    /// 已选择联系人列表
    /// </summary>
    public ObservableCollection<Contacts> SelectContactsList
    {
      get
      {
        return _selectContactsList;
      }
      set
      {
        _selectContactsList = value;
        this.RaisePropertyChanged(() => this.SelectContactsList);
      }
    }

    /// <summary>
    /// 已选择联系人个数
    /// </summary>
    public string SelectCount
    {
      get
      {
        return _selectCount;
      }
      set
      {
        _selectCount = value;
        this.RaisePropertyChanged(() => this.SelectCount);
      }
    }

    /// <summary>
    /// 短信内容
    /// </summary>
    public string SmsBody
    {
      get
      {
        return _smsBody;
      }
      set
      {
        _smsBody = value;
        this.RaisePropertyChanged(() => this.SmsBody);
      }
    }

    /// <summary>
    /// 关键字
    /// </summary>
    public string KeyWords
    {
      get
      {
        return _keyWords;
      }
      set
      {
        _keyWords = value;
        this.RaisePropertyChanged(() => this.KeyWords);
      }
    }

    /// <summary>
    /// 确定按钮Enabled状态
    /// </summary>
    public bool ConfirmdEnabledStatus
    {
      get
      {
        return _confirmEnabledStatus;
      }
      set
      {
        _confirmEnabledStatus = value;
        this.RaisePropertyChanged(() => this.ConfirmdEnabledStatus);
      }
    }

    /// <summary>
    /// 添加按钮Enabled状态
    /// </summary>
    public bool AddSelectEnabledStatus
    {
      get
      {
        return _addSelectEnabledStatus;
      }
      set
      {
        _addSelectEnabledStatus = value;
        this.RaisePropertyChanged(() => this.AddSelectEnabledStatus);
      }
    }

    /// <summary>
    /// 删除按钮Enabled状态
    /// </summary>
    public bool DelSelectEnabledStatus
    {
      get
      {
        return _delSelectEnabledStatus;
      }
      set
      {
        _delSelectEnabledStatus = value;
        this.RaisePropertyChanged(() => this.DelSelectEnabledStatus);
      }
    }

    /// <summary>
    /// 选择联系人发送短信
    /// </summary>
    public DelegateCommand<System.Collections.IList> SelectCommand
    {
      get
      {
        return _selectCommand;
      }
    }

    /// <summary>
    /// 删除已选择联系人
    /// </summary>
    public DelegateCommand<System.Collections.IList> RemoveCommand
    {
      get
      {
        return _removeCommand;
      }
    }

    /// <summary>
    /// 确定选择联系人
    /// </summary>
    public DelegateCommand ComfirmCommand
    {
      get
      {
        return _comfirmCommand;
      }
    }

    /// <summary>
    /// 输入联系人关键字改变
    /// </summary>
    public DelegateCommand ContactsTextChangedCommand
    {
      get
      {
        return _contactsTextChangedCommand;
      }
    }

    /// <summary>
    /// 全选未选择联系人
    /// </summary>
    public DelegateCommand SelectAllCommand
    {
      get
      {
        return _selectAllCommand;
      }
    }

    /// <summary>
    /// 选中未选择联系人
    /// </summary>
    public DelegateCommand<Contacts> NoSelectedCommand
    {
      get
      {
        return _noSelectedCommand;
      }
    }

    /// <summary>
    /// 选中已选择联系人
    /// </summary>
    public DelegateCommand<Contacts> SelectedCommand
    {
      get
      {
        return _selectedCommand;
      }
    }

    public SelectContactsViewModel(IEventAggregator eventAggregator,
                                   IRegionManager regionManager,
                                   IContactsService contactsService)
    {
      _regionManager = regionManager;
      _eventAggregator = eventAggregator;
      _contactsService = contactsService;

      _selectCommand = new DelegateCommand<System.Collections.IList>(this.SelectContacts);
      _removeCommand = new DelegateCommand<System.Collections.IList>(this.RemoveContacts);
      _comfirmCommand = new DelegateCommand(this.ComfirmContacts);
      _contactsTextChangedCommand = new DelegateCommand(this.TextChangedContacts);
      _selectAllCommand = new DelegateCommand(this.SelectAllContacts);
      _selectedCommand = new DelegateCommand<Contacts>(this.SelectedContactsItem);
      _noSelectedCommand = new DelegateCommand<Contacts>(this.SelectedNoContactsItem);

      // This is set before Init so the label has text while the background load is still running.
      this.SelectCount = "已选收件人(0)：";

      // Init returns before its task finishes, so ContactsList can still be null right after
      // construction.
      this.Init();
    }

    /// <summary>
    /// 初始化赋值
    /// </summary>
    private void Init()
    {
      // The body runs on a thread-pool task, so these setters and their change notifications fire
      // off the calling thread.
      Task.Factory.StartNew(() =>
      {
        //联系人列表
        ContactsList = _contactsService.GetContactsListCacheAsync();
        //选择联系人列表
        System.Threading.Interlocked.CompareExchange(ref _selectContactsList, new ObservableCollection<Contacts>(), null);
        //选择联系人个数
        SelectCount = string.Format("已选收件人({0}):", SelectContactsList.Count);
        //输入关键字
        this.KeyWords = "输入联系人姓名、号码";
      });
    }

    /// <summary>
    /// 选择联系人
    /// </summary>
    private void SelectContacts(System.Collections.IList contacts)
    {
      // An empty selection is replaced by a fresh collection, which raises the SelectContactsList
      // change so the view rebinds to it.
      if (SelectContactsList.Count == 0)
      {
        SelectContactsList = new ObservableCollection<Contacts>();
      }
      foreach (Contacts v in contacts)
      {
        // Contains uses the Contacts equality, so contacts already selected are skipped and the
        // count only grows for new ones.
        if (!SelectContactsList.Contains(v))
        {
          SelectContactsList.Add(v);
          SelectCount = string.Format("已选收件人({0}):", SelectContactsList.Count);
        }
      }
      // After adding, the add button stays off until another unselected item is picked, and the
      // confirm state then follows whether anything is selected.
      AddSelectEnabledStatus = false;

      if (SelectedNoItemChangedCallBack != null)
      {
        SelectedNoItemChangedCallBack();
      }
      GetEnabledStatus();
    }

    /// <summary>
    /// 删除已选择联系人
    /// </summary>
    /// <param name="contacts"></param>
    private void RemoveContacts(System.Collections.IList contacts)
    {
      if (contacts.Count > 0)
      {
        // The count is captured before the loop and index 0 is read on each pass, so exactly count
        // removal calls are made however contacts changes as SelectContactsList shrinks.
        for (int count = contacts.Count, i = 0; i < count; i++)
        {
          Contacts _conatct = contacts[0] as Contacts;
          SelectContactsList.Remove(_conatct);
        }
        // The label is rebuilt once, after all removals.
        SelectCount = string.Format("已选收件人({0}):", SelectContactsList.Count);
      }
      DelSelectEnabledStatus = false;
      if (SelectedItemChangedCallBack != null)
      {
        SelectedItemChangedCallBack();
      }
      GetEnabledStatus();
    }

    /// <summary>
    /// 确定选择联系人
    /// </summary>
    private void ComfirmContacts()
    {
      ContactsEventArgs model = new ContactsEventArgs();

      // For example, A with 100 and B with 200 build "A<100>,B<200>," and the Trim drops the
      // trailing comma to give "A<100>,B<200>".
      if (_selectContactsList != null && _selectContactsList.Count > 0)
      {
        foreach (var _selectContact in _selectContactsList)
        {
          model.ContactsNumber += _selectContact.FullName + "<" + _selectContact.PhoneNumber + ">,";
        }
        model.ContactsNumber = model.ContactsNumber.Trim(',');
      }
      else
      {
        // An empty string is still published when nothing is selected, so listeners receive the
        // event either way.
        model.ContactsNumber = "";
      }
      // The aggregator is resolved through ServiceLocator here, then the dialog is closed through
      // the base CloseCommand.
      ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<QualaRix.IService.DefineEvents.ContactsEvent>().Publish(model);
      //关闭短信画面
      CloseCommand.Execute(null);
    }

    /// <summary>
    /// 输入联系人关键字改变
    /// </summary>
    private void TextChangedContacts()
    {
      // The placeholder text is treated as no keyword, so the list is not filtered down to nothing
      // before the user types. On an empty or placeholder keyword the full list is shown again.
      if (!string.IsNullOrEmpty(KeyWords) && KeyWords != "输入联系人姓名、号码")
      {
        ObservableCollection<Contacts> _tempList;
        _tempList = _contactsService.GetContactsListCacheAsync();
        // This is a case-sensitive substring match on family name followed by given name, or on
        // the phone number, so the keyword "100" keeps any contact whose number contains 100, and
        // a name keyword can match across the family and given boundary.
        IList<Contacts> _searchList = _tempList.Where(s => (s.FamilyName + s.GivenName).IndexOf(KeyWords) != -1 || s.PhoneNumber.IndexOf(KeyWords) != -1).ToList();
        ContactsList = new ObservableCollection<Contacts>(_searchList);
      }
      else
      {
        // The list is always reloaded from the service cache instead of reusing a previous list.
        ContactsList = _contactsService.GetContactsListCacheAsync();
      }
      //添加按钮状态
      this.AddSelectEnabledStatus = false;
      //删除按钮状态
      this.DelSelectEnabledStatus = false;
      // Both buttons are reset and both callbacks run after every keyword change, whether or not
      // the list was filtered.
      if (SelectedItemChangedCallBack != null)
      {
        SelectedItemChangedCallBack();
      }
      if (SelectedNoItemChangedCallBack != null)
      {
        SelectedNoItemChangedCallBack();
      }
    }

    /// <summary>
    /// 选择所有联系人
    /// </summary>
    private void SelectAllContacts()
    {
      // The previous selection is discarded and replaced by everything currently shown, so with a
      // keyword filter active only the filtered contacts end up selected.
      SelectContactsList = new ObservableCollection<Contacts>();
      foreach (var v in ContactsList)
      {
        SelectContactsList.Add(v);
      }
      SelectCount = string.Format("已选收件人({0}):", SelectContactsList.Count);
      // Only the confirm state is updated here; the add and delete states and the callbacks are
      // left as they were.
      GetEnabledStatus();
    }

    /// <summary>
    /// 选中未选择联系人
    /// </summary>
    private void SelectedNoContactsItem(Contacts contacts)
    {
      // Picking an item in the unselected list enables add, disables delete and invokes the
      // selected list's callback, while a null item changes nothing.
      if (contacts != null)
      {
        AddSelectEnabledStatus = true;

        DelSelectEnabledStatus = false;

        if (SelectedItemChangedCallBack != null)
        {
          SelectedItemChangedCallBack();
        }
      }
    }

    /// <summary>
    /// 选中已选择联系人
    /// </summary>
    private void SelectedContactsItem(Contacts contacts)
    {
      // This mirrors SelectedNoContactsItem: picking in the selected list enables delete, disables
      // add and invokes the unselected list's callback.
      if (contacts != null)
      {
        AddSelectEnabledStatus = false;
        DelSelectEnabledStatus = true;

        if (SelectedNoItemChangedCallBack != null)
        {
          SelectedNoItemChangedCallBack();
        }
      }
    }

    /// <summary>
    /// 获取已选择联系人状态
    /// </summary>
    private void GetEnabledStatus()
    {
      // Confirm is enabled only when at least one contact is selected, and a null list counts as
      // empty.
      if (SelectContactsList != null && SelectContactsList.Count > 0)
      {
        ConfirmdEnabledStatus = true;
      }
      else
      {
        ConfirmdEnabledStatus = false;
      }
    }
  }
}
