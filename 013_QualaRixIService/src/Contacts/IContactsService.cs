using System.Collections.Generic;
using System.Collections.ObjectModel;
using QualaRix.Model.Client;

namespace QualaRix.IService.Contacts
{
    /// <summary>
    /// 联系人与通话记录
    /// </summary>
    public interface IContactsService
    {
        /// <summary>
        /// In ContactsService every call runs synchronously despite the Async names; the Cache
        /// methods load from the phone only on first use, the Refresh methods always reload.
        /// </summary>
        ClientResult<ObservableCollection<QualaRix.Model.Client.Contacts>> GetContactsListAsync();

        ObservableCollection<QualaRix.Model.Client.Contacts> GetContactsListGroupAsync();

        ObservableCollection<QualaRix.Model.Client.Contacts> GetContactsListCacheAsync();

        ObservableCollection<QualaRix.Model.Client.Contacts> RefreshContactsListAsync();

        /// <summary>
        /// One result per number, in the given order; an unmatched number comes back as a contact
        /// holding only that number.
        /// </summary>
        ObservableCollection<QualaRix.Model.Client.Contacts> GetContactsListByAddressAsync(IList<string> numberList);

        ClientResult<ObservableCollection<QualaRix.Model.Client.Contacts>> DeleteContactsAsync(string id);

        ClientResult<ObservableCollection<QualaRix.Model.Client.Contacts>> BatchDeleteContactsAsync(ObservableCollection<QualaRix.Model.Client.Contacts> contactsList);

        ClientResult<ObservableCollection<QualaRix.Model.Client.Contacts>> EditContactsAsync(QualaRix.Model.Client.Contacts contact);

        ClientResult<string> ImportContactsAsync(string path);

        /// <summary>
        /// path is the folder that receives a new file.
        /// </summary>
        ClientResult<string> ExportContactsAsync(string path);

        ClientResult<ObservableCollection<CallHistory>> GetCallHistoryListAsync();

        ObservableCollection<CallHistory> GetCallHistoryListCacheAsync();

        ObservableCollection<CallHistory> RefreshCallHistoryListAsync();

        ClientResult<ObservableCollection<CallHistory>> BatchDeleteCallHistoryAsync(ObservableCollection<CallHistory> callHistoryList);

        ClientResult<string> ImportCallHistoryAsync(string path);

        ClientResult<string> ExportCallHistroyAsync(string path);
    }
}
