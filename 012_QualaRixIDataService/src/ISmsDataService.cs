using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Model.Server;

namespace QualaRix.IDataService
{
    public interface ISmsDataService
    {
        /// <summary>
        /// Returns nothing, so callers get no result or completion signal from this call.
        /// </summary>
        void NotifySmsAsync();
    }
}
