/*
 * Contract for phone SMS work: list, refresh, cache and per-address detail reads, contact lookup
 * by keyword, and send, delete, import, export and mark-read operations. Reads return an
 * ObservableCollection<SMS>, and write operations report through ClientResult<string>.
 */
using QualaRix.Model.Client;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
namespace QualaRix.IService
{
    public interface ISmsService
    {
        void NotifySmsAsync( );

        /// <summary>
        /// GetSmsListAsync is the only awaitable member, and it wraps its collection in a
        /// ClientResult. The refresh, cache and detail calls return the collection directly.
        /// </summary>
        Task<ClientResult<ObservableCollection<SMS>>> GetSmsListAsync();

        ObservableCollection<SMS> RefreshSmsListAsync();

        ObservableCollection<SMS> GetSmsListCacheAsync();

        ObservableCollection<SMS> GetSmsDetailListAsync(string address);

        ObservableCollection<Model.Client.Contacts> SelectContactsAsync(string contactWords);

        ClientResult<string> SendSmsAsync(SMS sms);

        ClientResult<string> DeleteSmsAsync(string id);

        ClientResult<string> DeleteSmsByPersonAsync(IList<string> person);

        ClientResult<string> ExportSmsAsync(string path);

        ClientResult<string> ImportSmsAsync(string path);

        ClientResult<string> ReadFinishAsync(string id);
    }
}
