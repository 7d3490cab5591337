using System.Windows.Media.Imaging;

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
    }
}
