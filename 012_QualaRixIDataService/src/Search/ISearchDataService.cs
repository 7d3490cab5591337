/*
 * Keyword searches over the app store, contacts, mobile apps and messages; each returns a Task of
 * ServerResult for callers to await.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QualaRix.Model.Server;

namespace QualaRix.IDataService.Search
{
    public interface ISearchDataService
    {
        Task<ServerResult<List<string>>> SearchAppStoreAsync(string keywords);

        Task<ServerResult<List<ServerContacts>>> SearchContactsAsync(string keywords);

        Task<ServerResult<List<ServerAppDetail>>> SearchMobileAppsAsync(string keywords);

        Task<ServerResult<List<ServerSMS>>> SearchSMSAsync(string keywords);
    }
}
