using System.Threading.Tasks;
using QualaRix.Model.Server;

namespace QualaRix.IDataService.Update
{
    public interface IUpdateDataService
    {
        /// <summary>
        /// Returns a task that yields the program's update information.
        /// </summary>
        Task<WebUpdateInfo> CheckUpdateProAsync();
    }
}
