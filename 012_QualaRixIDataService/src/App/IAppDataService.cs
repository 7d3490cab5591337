using System.Windows.Media.Imaging;

namespace QualaRix.IDataService.App
{
    public interface IAppDataService
    {
        /// <summary>
        /// Returns the image directly; this contract does not fix what str must hold.
        /// </summary>
        BitmapImage GetAppIconAsync(string str);
    }
}
