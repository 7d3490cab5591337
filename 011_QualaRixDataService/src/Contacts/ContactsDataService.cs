/*
 * Forwards each contacts and call-history request to the matching static method on
 * Communicate.Contacts and returns its ServerResult unchanged. No method adds checks or error
 * handling, so exceptions and failure codes from Communicate.Contacts reach the caller as they
 * are. Despite the Async suffixes, every method returns a plain ServerResult rather than a task,
 * so each call blocks until Communicate.Contacts returns.
 */
using System.Collections.Generic;
using QualaRix.Communicate;
using QualaRix.Model.Server;
using QualaRix.IDataService.Contacts;

namespace QualaRix.DataService.Contacts
{
    public class ContactsDataService : IContactsDataService
    {
        public ServerResult<IList<ServerContacts>> GetContactsListAsync()
        {
            var result = Communicate.Contacts.GetContactsListAsync();
            return result;
        }

        public ServerResult<string> AddContactsAsync(ServerContacts serverContact)
        {
            var result = Communicate.Contacts.AddContact(serverContact);
            return result;
        }

        public ServerResult<string> UpdateContactsAsync(ServerContacts serverContact)
        {
            var result = Communicate.Contacts.UpdateContact(serverContact);
            return result;
        }

        public ServerResult<string> DeleteContactsAsync(string id)
        {

            var result = Communicate.Contacts.DeleteConstact(id);
            return result;
        }

        /// <summary>
        /// The whole id list goes to Communicate.Contacts in one call, and per-id success is
        /// whatever its result reports.
        /// </summary>
        public ServerResult<IList<string>> BatchDeleteContactsAsync(IList<string> ids)
        {
            var result = Communicate.Contacts.BatchDeleteContacts(ids);
            return result;
        }

        public ServerResult<string> ImportContactsAsync(IList<ServerContacts> contactsList)
        {
            var result = Communicate.Contacts.ImportContacts(contactsList);
            return result;
        }

        public ServerResult<IList<ServerCallHistory>> GetCallHistoryListAsync()
        {
            var result = Communicate.Contacts.GetCallHistoryListAsync();
            return result;
        }

        /// <summary>
        /// Call-history entries are deleted only as a list of ids; there is no single-id variant
        /// here.
        /// </summary>
        public ServerResult<IList<string>> BatchDeleteCallHistoryAsync(IList<string> ids)
        {
            var result = Communicate.Contacts.DeleteCallHistroy(ids);
            return result;
        }

        /// <summary>
        /// The import passes the whole list in one call, and its string result comes straight from
        /// Communicate.Contacts.
        /// </summary>
        public ServerResult<string> ImportCallHistorAsync(IList<ServerCallHistory> serverCallHistoryList)
        {
            var result = Communicate.Contacts.ImportCallHistory(serverCallHistoryList);
            return result;
        }
    }
}
