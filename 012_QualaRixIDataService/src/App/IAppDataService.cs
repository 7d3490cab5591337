/*
 * Defines the app operations: fetching icons and app lists, installing, uninstalling, moving, and
 * batch deleting by package name. Install and uninstall return awaitable tasks, while the other
 * calls return their results directly.
 */
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Threading.Tasks;
using QualaRix.Model.Client;
using QualaRix.Model.Server;

namespace QualaRix.IDataService.App
{
    public interface IAppDataService
    {
        BitmapImage GetAppIconAsync(string str);

        ServerResult<IList<ServerAppDetail>> GetAppListAsync(bool isSysApp);

        Task<ServerResult<bool>> InstallApp(string str);

        Task<ServerResult<bool>> UninstallApp(string str);

        string MoveApp(AppDetail appDetail);

        ServerResult<IList<string>> BatchDeleteAppAsync(IList<string> packageNames);
    }
}
