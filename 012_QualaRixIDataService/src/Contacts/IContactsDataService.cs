/*
 * Contract for contact and call-history operations. Each method returns its ServerResult directly
 * rather than a Task, so callers block until the answer arrives. Single changes answer with a
 * string; batch deletes answer with a list of strings.
 */
using System.Collections.Generic;
using QualaRix.Model.Server;

namespace QualaRix.IDataService.Contacts
{
    public interface IContactsDataService
    {
        ServerResult<IList<ServerContacts>> GetContactsListAsync();

        ServerResult<string> AddContactsAsync(ServerContacts serverContact);

        ServerResult<string> UpdateContactsAsync(ServerContacts serverContact);

        ServerResult<string> DeleteContactsAsync(string id);

        /// <summary>
        /// Takes the IDs of the contacts to delete and answers with a list of strings, not one
        /// result.
        /// </summary>
        ServerResult<IList<string>> BatchDeleteContactsAsync(IList<string> ids);

        ServerResult<string> ImportContactsAsync(IList<ServerContacts> contactsList);

        ServerResult<IList<ServerCallHistory>> GetCallHistoryListAsync();

        ServerResult<IList<string>> BatchDeleteCallHistoryAsync(IList<string> ids);

        ServerResult<string> ImportCallHistorAsync(IList<ServerCallHistory> serverCallHistoryList);
    }
}
