/*
 * Defines the SMS operations for listing, sending, deleting, importing and marking messages read,
 * each wrapped in a ServerResult, plus a notify call that returns nothing.
 */
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Model.Server;
using System.Collections.Generic;

namespace QualaRix.IDataService
{
    public interface ISmsDataService
    {
        void NotifySmsAsync();

        ServerResult<IList<ServerSMS>> GetSmsListAsync();

        ServerResult<ServerSMS> SendSmsAsync(ServerSMS sms);

        ServerResult<string> DeleteSmsAsync(string id);

        ServerResult<string> ImportSmsAsync(IList<ServerSMS> serverList);

        ServerResult<string> ReadFinishAsync(string id);
    }
}
