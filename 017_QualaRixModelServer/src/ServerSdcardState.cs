/*
 * Holds storage-location text with sizes kept as strings. It inherits BaseModel but raises no
 * change notification.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace QualaRix.Model.Server
{
    /// <summary>
    /// SDCarInfo
    /// </summary>
    public class ServerSdcardState : BaseModel
    {
        public string path { get; set; }
        public string availableSize { get; set; }
        public string size { get; set; }

        public string root { get; set; }
    }
}
