using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.DataService.Contacts;
using QualaRix.IDataService.Contacts;
using QualaRix.IService.Contacts;
using QualaRix.Model.Client;
using QualaRix.Model.Server;

namespace QualaRix.Service.Contacts
{
    /// <summary>
    /// Contacts and call history of the phone, kept in AppContext as SmsService keeps the
    /// messages. The cached contact list has one entry per phone number; the grouped list one
    /// entry per contact.
    /// </summary>
    public class ContactsService : IContactsService
    {
        private readonly IContactsDataService contactsDataService = new ContactsDataService();

        private static AppContext Context
        {
            // Each access resolves AppContext from the container, so these methods need the WPF
            // program's container set up.
            get { return ServiceLocator.Current.GetInstance<AppContext>(); }
        }

        /// <summary>
        /// 获取联系人列表
        /// </summary>
        public ClientResult<ObservableCollection<Model.Client.Contacts>> GetContactsListAsync()
        {
            var cr = new ClientResult<ObservableCollection<Model.Client.Contacts>>();
            ServerResult<IList<ServerContacts>> sr = contactsDataService.GetContactsListAsync();
            cr.Result = sr.result;
            cr.Msg = sr.msg;
            // Data stays null unless the server returned data with result 0.
            if (sr.data != null && sr.result == 0)
            {
                cr.Data = new ObservableCollection<Model.Client.Contacts>();
                foreach (ServerContacts s in sr.data)
                {
                    // A contact without numbers still gets one row from an empty Phone; one with
                    // three numbers gives three rows sharing its Id. OldType and OldNumber keep
                    // the values as read, and EditContactsAsync sends them back.
                    var phones = s.phone != null && s.phone.Count > 0 ? s.phone : new List<Phone> { new Phone() };
                    foreach (Phone phone in phones)
                    {
                        cr.Data.Add(new Model.Client.Contacts
                        {
                            Id = s.id,
                            FamilyName = s.familyName,
                            GivenName = s.givenName,
                            PhoneType = phone.type,
                            PhoneNumber = phone.number,
                            OldType = phone.type,
                            OldNumber = phone.number
                        });
                    }
                }
            }
            return cr;
        }

        public ObservableCollection<Model.Client.Contacts> RefreshContactsListAsync()
        {
            // A failed load leaves an empty list, not null, so the cache is not reloaded until the
            // next Refresh.
            Context.ContastsList = GetContactsListAsync().Data ?? new ObservableCollection<Model.Client.Contacts>();
            return GetContactsListGroupAsync();
        }

        public ObservableCollection<Model.Client.Contacts> GetContactsListCacheAsync()
        {
            // null only before the first load; an empty list counts as loaded.
            if (Context.ContastsList == null)
            {
                RefreshContactsListAsync();
            }
            return Context.ContastsList;
        }

        /// <summary>
        /// 每个联系人一项（取其第一个号码），按姓名排序
        /// </summary>
        public ObservableCollection<Model.Client.Contacts> GetContactsListGroupAsync()
        {
            // Keeps the first row per Id, so the first number as the server listed it: a contact
            // with two numbers shows once.
            var list = GetContactsListCacheAsync().GroupBy(c => c.Id).Select(g => g.First()).OrderBy(c => c.FullName);
            return new ObservableCollection<Model.Client.Contacts>(list);
        }

        public ObservableCollection<Model.Client.Contacts> GetContactsListByAddressAsync(IList<string> numberList)
        {
            var contacts = GetContactsListCacheAsync();
            var result = new ObservableCollection<Model.Client.Contacts>();
            foreach (string number in numberList)
            {
                // Numbers must match exactly; each input number yields one entry in input order,
                // duplicates included.
                var contact = contacts.FirstOrDefault(c => c.PhoneNumber == number);
                result.Add(contact ?? new Model.Client.Contacts { PhoneNumber = number });
            }
            return result;
        }

        public ClientResult<ObservableCollection<Model.Client.Contacts>> DeleteContactsAsync(string id)
        {
            var cr = new ClientResult<ObservableCollection<Model.Client.Contacts>>();
            ServerResult<string> sr = contactsDataService.DeleteContactsAsync(id);
            cr.Result = sr.result;
            // The cache is reloaded whatever the outcome.
            cr.Msg = sr.result == 0 ? "联系人删除成功" : "联系人删除失败";
            cr.Data = RefreshContactsListAsync();
            return cr;
        }

        public ClientResult<ObservableCollection<Model.Client.Contacts>> BatchDeleteContactsAsync(ObservableCollection<Model.Client.Contacts> contactsList)
        {
            var cr = new ClientResult<ObservableCollection<Model.Client.Contacts>>();
            // Distinct because the flat list has one row per number: two checked numbers of one
            // contact send its id once.
            IList<string> ids = contactsList.Where(c => c.IsChecked).Select(c => c.Id).Distinct().ToList();
            ServerResult<IList<string>> sr = contactsDataService.BatchDeleteContactsAsync(ids);
            cr.Result = sr.result;
            cr.Msg = sr.msg;
            cr.Data = RefreshContactsListAsync();
            return cr;
        }

        /// <summary>
        /// 新增（Id 为空）或修改联系人
        /// </summary>
        public ClientResult<ObservableCollection<Model.Client.Contacts>> EditContactsAsync(Model.Client.Contacts contact)
        {
            var cr = new ClientResult<ObservableCollection<Model.Client.Contacts>>();
            // Only this row's number is sent, with OldType and OldNumber naming the number it
            // replaces.
            var serverContact = new ServerContacts
            {
                id = contact.Id,
                familyName = contact.FamilyName,
                givenName = contact.GivenName,
                phone = new List<Phone> { new Phone { type = contact.PhoneType, number = contact.PhoneNumber, oldType = contact.OldType, oldNumber = contact.OldNumber } }
            };
            // A null or empty Id means a new contact.
            bool isNew = string.IsNullOrEmpty(contact.Id);
            ServerResult<string> sr = isNew ? contactsDataService.AddContactsAsync(serverContact) : contactsDataService.UpdateContactsAsync(serverContact);
            cr.Result = sr.result;
            cr.Msg = sr.result == 0 ? (isNew ? "联系人添加成功" : "联系人修改成功") : (isNew ? "联系人添加失败" : "联系人修改失败");
            cr.Data = RefreshContactsListAsync();
            return cr;
        }

        public ClientResult<string> ExportContactsAsync(string path)
        {
            var cr = new ClientResult<string>();
            // Ticks in the name keep repeated exports from overwriting one another.
            string filename = "联系人" + "_" + DateTime.Now.Ticks.ToString() + ".xml";
            // Exports the flat cache, one record per number with the Id repeated, which import
            // regroups.
            IList<ExportContacts> list = GetContactsListCacheAsync().Select(c => new ExportContacts
            {
                Id = c.Id,
                FamilyName = c.FamilyName,
                GivenName = c.GivenName,
                PhoneType = c.PhoneType,
                PhoneNumber = c.PhoneNumber
            }).ToList();
            bool result = ExportXml.SaveList<ExportContacts>(path, filename, list);
            // 0 means success, as in the server results.
            cr.Result = result ? 0 : 1;
            cr.Msg = result ? "联系人导出完成" : "联系人导出失败";
            return cr;
        }

        public ClientResult<string> ImportContactsAsync(string path)
        {
            var cr = new ClientResult<string>();
            IList<ExportContacts> list = ExportXml.GetList<ExportContacts>(path);
            // A file yielding no records is reported as a format error.
            if (list.Count == 0)
            {
                cr.Result = 1;
                cr.Msg = "文件格式错误，请检查文件";
                return cr;
            }
            // Rows sharing an Id become one contact with all its numbers; the Id itself is not
            // sent, and the old values equal the new ones.
            IList<ServerContacts> contacts = list.GroupBy(c => c.Id).Select(g => new ServerContacts
            {
                familyName = g.First().FamilyName,
                givenName = g.First().GivenName,
                phone = g.Select(c => new Phone { type = c.PhoneType, number = c.PhoneNumber, oldType = c.PhoneType, oldNumber = c.PhoneNumber }).ToList()
            }).ToList();
            ServerResult<string> sr = contactsDataService.ImportContactsAsync(contacts);
            cr.Result = sr.result;
            cr.Msg = sr.result == 0 ? "联系人导入完成" : "联系人导入失败";
            return cr;
        }

        public ClientResult<ObservableCollection<CallHistory>> GetCallHistoryListAsync()
        {
            var cr = new ClientResult<ObservableCollection<CallHistory>>();
            ServerResult<IList<ServerCallHistory>> sr = contactsDataService.GetCallHistoryListAsync();
            cr.Result = sr.result;
            cr.Msg = sr.msg;
            if (sr.data != null && sr.result == 0)
            {
                cr.Data = new ObservableCollection<CallHistory>(sr.data.Select(s => new CallHistory
                {
                    _id = s._id,
                    duration = s.duration,
                    isNew = s.isNew,
                    name = s.name,
                    numbertype = s.numbertype,
                    number = s.number,
                    date = s.date,
                    type = s.type
                }).OrderByDescending(c => c.date));
            }
            return cr;
        }

        public ObservableCollection<CallHistory> RefreshCallHistoryListAsync()
        {
            // As with contacts, a failed load leaves an empty list that stays until the next
            // Refresh.
            Context.CallHistoryList = GetCallHistoryListAsync().Data ?? new ObservableCollection<CallHistory>();
            return Context.CallHistoryList;
        }

        public ObservableCollection<CallHistory> GetCallHistoryListCacheAsync()
        {
            if (Context.CallHistoryList == null)
            {
                RefreshCallHistoryListAsync();
            }
            return Context.CallHistoryList;
        }

        public ClientResult<ObservableCollection<CallHistory>> BatchDeleteCallHistoryAsync(ObservableCollection<CallHistory> callHistoryList)
        {
            var cr = new ClientResult<ObservableCollection<CallHistory>>();
            // Only checked rows are sent; the list is reloaded afterwards whatever the result.
            IList<string> ids = callHistoryList.Where(c => c.IsChecked).Select(c => c._id).ToList();
            ServerResult<IList<string>> sr = contactsDataService.BatchDeleteCallHistoryAsync(ids);
            cr.Result = sr.result;
            cr.Msg = sr.msg;
            cr.Data = RefreshCallHistoryListAsync();
            return cr;
        }

        public ClientResult<string> ExportCallHistroyAsync(string path)
        {
            var cr = new ClientResult<string>();
            // Ticks keep repeated exports from overwriting one another.
            string filename = "通话记录" + "_" + DateTime.Now.Ticks.ToString() + ".xml";
            IList<ExportCallHistory> list = GetCallHistoryListCacheAsync().Select(c => new ExportCallHistory
            {
                _id = c._id,
                duration = c.duration,
                isNew = c.isNew,
                name = c.name,
                numbertype = c.numbertype,
                number = c.number,
                date = c.date,
                type = c.type
            }).ToList();
            bool result = ExportXml.SaveList<ExportCallHistory>(path, filename, list);
            cr.Result = result ? 0 : 1;
            cr.Msg = result ? "通话记录导出完成" : "通话记录导出失败";
            return cr;
        }

        public ClientResult<string> ImportCallHistoryAsync(string path)
        {
            var cr = new ClientResult<string>();
            IList<ExportCallHistory> list = ExportXml.GetList<ExportCallHistory>(path);
            if (list.Count == 0)
            {
                cr.Result = 1;
                cr.Msg = "文件格式错误，请检查文件";
                return cr;
            }
            // Cast converts nothing: every record must already be a ServerCallHistory, or the cast
            // throws InvalidCastException.
            ServerResult<string> sr = contactsDataService.ImportCallHistorAsync(list.Cast<ServerCallHistory>().ToList());
            cr.Result = sr.result;
            cr.Msg = sr.result == 0 ? "通话记录导入完成" : "通话记录导入失败";
            return cr;
        }
    }
}
