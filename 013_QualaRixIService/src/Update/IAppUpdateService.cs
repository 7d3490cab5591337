using System.Threading.Tasks;
using QualaRix.Model.Server;

namespace QualaRix.IService.Update
{
    /// <summary>
    /// Update service contract: check for a program update, and start it.
    /// </summary>
    public interface IAppUpdateService
    {
        Task<WebUpdateInfo> CheckUpdatePro(bool IsStartExcutive = false);

        void UpdateStart();
    }
}
