/*
 * Backs the dialog for adding or editing a contact. The constructor fills every field with a hint
 * string and shows the add layout. When the dialog is navigated to with a contact parameter,
 * OnNavigatedTo switches to the edit layout and copies the contact in, splitting its comma-joined
 * numbers. The text-changed command enables the confirm button once either number holds real
 * input. The save command clears leftover hints, joins both numbers with a comma, passes the
 * contact to the contacts service, publishes the result as a ContactsEvent and closes the dialog,
 * or shows a message if no number remains.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.IService;
using QualaRix.IService.Contacts;
using QualaRix.IService.DefineEvents;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using System;
using System.Windows;
using QualaRix.Infrastructure;
using System.Collections.Generic;

namespace QualaRix.Contacts.ViewModels
{
    public class AddContactsViewModel : DialogRegionViewModel
    {
       
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IContactsService _contactsService;
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// Hint texts shown in empty fields; a field still equal to its hint is treated as blank on
        /// save and when deciding whether confirm is enabled.
        /// </summary>
        private const string _familyName = "请输入姓...";
        private const string _givenName = "请输入名...";
        private const string _phoneNumber = "请输入手机号码1...";
        private const string _phoneSecondNumber = "请输入手机号码2...";

        private Model.Client.Contacts _contactInfo;
        private bool _confirmEnabledStatus;

        private DelegateCommand _addContactsCommand;
        private DelegateCommand _addContactsTextChangedCommand;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // The cast assumes the navigation Uri is a NavigationUri that can carry parameters.
            NavigationUri uri = (NavigationUri)navigationContext.Uri;

            if (uri.ContainsParameter(ParameterKey.CONTACT_INFO))
            {
                Model.Client.Contacts Info = (Model.Client.Contacts)uri.GetParamater<string, Model.Client.Contacts>(ParameterKey.CONTACT_INFO);
                ContactInfo.Id           = Info.Id;
                // Empty names fall back to the hint text, so the edit fields look the same as
                // blank fields in add mode.
                ContactInfo.FamilyName   = Info.FamilyName == "" ? _familyName : Info.FamilyName;
                ContactInfo.GivenName    = Info.GivenName == "" ? _givenName : Info.GivenName;
                // When Info.GivenName is 未命名 the hint is shown instead; otherwise the value set on
                // the previous line is kept.
                ContactInfo.GivenName    = Info.GivenName == "未命名" ? _givenName : ContactInfo.GivenName;
                ///联系人电话号码
                ContactInfo.OldNumber      = Info.PhoneNumber == "" ? _phoneNumber : Info.PhoneNumber;
                ContactInfo.OldType        = Info.PhoneType;
                // Only the first two comma-separated parts are used: "123,456,789" gives
                // PhoneNumber "123" and SecondNumber "456". An empty number leaves the
                // constructor's hint in PhoneNumber.
                if (!string.IsNullOrEmpty(Info.PhoneNumber))
                {
                    //以逗号分隔判断电话号码的个数
                    IList<string> phones = Info.PhoneNumber.Split(',');
                    if (phones.Count == 1)
                    {
                        ContactInfo.PhoneNumber = phones[0];
                    }
                    if (phones.Count >= 2)
                    {
                        ContactInfo.PhoneNumber  = phones[0];
                        SecondNumber             = phones[1];
                    }
                }
                
                // Reverses the constructor's add layout, so the view shows its edit parts instead.
                ContactInfo.IsAdd        = Visibility.Collapsed;
                ContactInfo.IsEdit       = Visibility.Visible;
            } 
        }

        public AddContactsViewModel(IEventAggregator eventAggregator,
            IRegionManager regionManager,IContactsService contactsService,IMessageBoxService messageBoxService)
        {
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._contactsService = contactsService;
            this._messageBoxService = messageBoxService;

            // Starts in add mode with every field showing its hint; confirm stays disabled until
            // AddContactsTextChanged sees a real number.
            ContactInfo              = new Model.Client.Contacts();
            ContactInfo.IsAdd        = Visibility.Visible;
            ContactInfo.IsEdit       = Visibility.Collapsed;
            ContactInfo.FamilyName   = _familyName;
            ContactInfo.GivenName    = _givenName;
            ContactInfo.PhoneNumber  = _phoneNumber;
           
            SecondNumber             = _phoneSecondNumber;
            ConfirmEnabledStatus     = false;
             
            _addContactsCommand           = new DelegateCommand(EditContacts);
            _addContactsTextChangedCommand = new DelegateCommand(AddContactsTextChanged);


        }

        public Model.Client.Contacts ContactInfo
        {
            get 
            { 
                return _contactInfo; 
            }
            set 
            {
                if (_contactInfo != value)
                {
                    _contactInfo = value;
                    this.RaisePropertyChanged(() => ContactInfo);
                }
            }
        }

        /// <summary>
        /// 联系人第二号码
        /// </summary>
        private string _secondNumber = "";
        public string SecondNumber
        {
            get { return _secondNumber; }
            set
            {
                // PropertyChanged is raised only when the text actually changes.
                if (_secondNumber != value)
                {
                    _secondNumber = value;
                    this.RaisePropertyChanged(() => SecondNumber);
                }
            }
        }

        /// <summary>
        /// 确认按钮是否可用（编辑状态下，执行编辑操作时）
        /// </summary>
        public bool ConfirmEnabledStatus
        {
            get { return _confirmEnabledStatus; }
            set
            {
                // Unlike the other setters, this raises PropertyChanged on every assignment,
                // including when the value is unchanged.
                _confirmEnabledStatus = value;
                this.RaisePropertyChanged(() => ConfirmEnabledStatus);
            }
        }

        /// <summary>
        /// 编辑/保存
        /// </summary>
        public DelegateCommand AddContactsCommand
        {
            get { return _addContactsCommand; }
        }

        /// <summary>
        /// 联系人内容改变事件（编辑状态下）
        /// </summary>
        public DelegateCommand AddContactsTextChangedCommand
        {
            get { return _addContactsTextChangedCommand; }
        }

        #region 事件方法

        /// <summary>
        /// Fields still holding their hint are cleared first, so hint text is never sent to the
        /// service.
        /// </summary>
        private void EditContacts()
        {
            //判断是否输入号码、如果有输入则保存

            if (ContactInfo.FamilyName == _familyName)
            {
                ContactInfo.FamilyName = "";
            }
            if (ContactInfo.GivenName == _givenName)
            {
                ContactInfo.GivenName = "";
            }
            if (ContactInfo.PhoneNumber == _phoneNumber)
            {
                ContactInfo.PhoneNumber = "";
            }
            // The second number is folded into PhoneNumber as a comma-joined pair, the same form
            // OnNavigatedTo splits: "123" and "456" give "123,456". If the first number was a hint
            // and was cleared, PhoneNumber becomes just "456".
            if (SecondNumber == _phoneSecondNumber)
            {
                SecondNumber = "";
            }
            else if (!string.IsNullOrEmpty(SecondNumber))
            {
                if (string.IsNullOrEmpty(ContactInfo.PhoneNumber))
                {
                    ContactInfo.PhoneNumber = SecondNumber;
                }
                else
                {
                    ContactInfo.PhoneNumber += "," + SecondNumber;
                }
            }

            // Saving happens only when some number remains after the hints are cleared; otherwise
            // the dialog stays open and a prompt is shown.
            if (!string.IsNullOrEmpty(ContactInfo.PhoneNumber))
            {
                ContactsEventArgs contactsEventArgs = new ContactsEventArgs();
                // Whatever the service returns for the edited contact is handed on as the contact
                // list in the event args.
                contactsEventArgs.ContactsList = _contactsService.EditContactsAsync(ContactInfo);
                
                // Resolves the event aggregator through ServiceLocator and publishes ContactsEvent
                // before CloseCommand, from the base class, closes the dialog.
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ContactsEvent>().Publish(contactsEventArgs);
                this.CloseCommand.Execute(null);
            }
            else
            {
                _messageBoxService.Show("请输入号码", true);
            }
        }

        /// <summary>
        /// 编辑联系人文本框改变事件
        /// </summary>
        private void AddContactsTextChanged()
        {
            // Resets to false first, then enables confirm only if either number is non-empty and
            // differs from its hint; the name fields do not affect it.
            ConfirmEnabledStatus = false;
            if ((!string.IsNullOrEmpty(ContactInfo.PhoneNumber) && ContactInfo.PhoneNumber != _phoneNumber) 
                || (!string.IsNullOrEmpty(SecondNumber) && SecondNumber != _phoneSecondNumber))
            {
                ConfirmEnabledStatus = true;
            }
        }

        #endregion
    }

   
}
