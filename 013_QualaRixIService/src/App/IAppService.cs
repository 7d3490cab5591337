/*
 * Contract for app operations: load an icon into a WPF BitmapImage, fetch the app list, update or
 * move an AppDetail, and uninstall by string. UninstallApp is the only awaitable call, yielding a
 * ClientResult<bool>; MoveApp returns a string.
 */
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using QualaRix.Model.Client;

namespace QualaRix.IService.App
{
    public interface IAppService
    {
        /// <summary>
        /// 通过snsuite服务获取图标并加载进内存
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        BitmapImage GetAppIconAsync(string str);

        void GetAppList(bool boolValue);

        void UpdateApp(AppDetail appDetail);

        Task<ClientResult<bool>> UninstallApp(string str);

        string MoveApp(AppDetail appDetail);
    }
}
