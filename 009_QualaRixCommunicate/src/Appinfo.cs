/*
 * Requests app data from the phone-side service through SocketProxy: the app list (system or
 * non-system), one app's icon bytes, and an APK written to a local path. The first three methods
 * hand the ServerResult, or a BitmapImage decoded from the icon bytes, back to the caller. The
 * Socket-prefixed methods send the same commands but keep the outcome themselves and return
 * nothing. The list goes into DataCache under a key picked by isSystemApp, and the icon is saved
 * as a PNG file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using QualaRix.Model.Server;

namespace QualaRix.Communicate
{
    /// <summary>
    /// App信息处理
    /// </summary>
    public class Appinfo
    {
        /// <summary>
        /// App详情查询
        /// </summary>
        /// <param name="isSystemApp">是否系统应用</param>
        /// <returns></returns>
        public static ServerResult<IList<ServerAppDetail>> AppInfoAction(bool isSystemApp)
        {
            string cmd = "appinfo/get";
            string args = string.Empty;

            // The flag is sent as the text "true" or "false", the same strings SocketGetAppList
            // sends for this command.
            if (isSystemApp)
            {
                args = "true";
            }
            else
            {
                args = "false";
            }

            SocketProxy<IList<ServerAppDetail>> proxy = new SocketProxy<IList<ServerAppDetail>>();
            ServerResult<IList<ServerAppDetail>> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT);
            return res;
        }

        /// <summary>
        /// 获取App图标
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static BitmapImage AppIconAction(string args)
        {
            string cmd = "app/fetch/icon";
            SocketProxy<byte[]> proxy = new SocketProxy<byte[]>();
            ServerResult<byte[]> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT);
            BitmapImage bmp = null;

            try
            {
                // A null response or null data makes this line throw, and the outer catch then
                // returns null.
                using (MemoryStream ms = new MemoryStream(res.data))
                {
                    try
                    {
                        bmp = new BitmapImage();
                        bmp.BeginInit();
                        // The bitmap gets its own MemoryStream over the same bytes rather than ms,
                        // so disposing ms at the end of the using block does not close the image
                        // source. Bytes that fail to decode leave bmp null.
                        bmp.StreamSource = new MemoryStream(res.data);
                        bmp.EndInit();
                    }
                    catch
                    {
                        bmp = null;
                    }

                    return bmp;
                }
            }
            catch (Exception)
            {
            }

            return bmp;
        }

        /// <summary>
        /// 根据包名获取APK文件
        /// </summary>
        /// <param name="args"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static ServerResult<string> GetApkByPageName(string args, string filePath)
        {
            string cmd = "app/fetch/apk";
            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT, filePath);
            return res;
        }

        /// <summary>
        /// The app list for the WinForms generation, kept in its cache (SystemAppList or
        /// OtherAppList) with its 015 models.
        /// </summary>
        public static void SocketGetAppList(bool isSystemApp)
        {
            var proxy = new SocketProxy<IList<QualaRix.Model.Service.ServerAppDetail>>();
            var res = proxy.SocketSend("appinfo/get", isSystemApp ? "true" : "false", CodeTpye.TYPE_SIMPLE_TEXT);
            // ToCacheResult converts the reply for the cache. The key is SystemAppList when
            // isSystemApp is true and OtherAppList otherwise, so the two lists are cached
            // separately.
            QualaRix.Model.DataCache<QualaRix.Model.Service.ServerResult<IList<QualaRix.Model.Service.ServerAppDetail>>>.AddCache(
                isSystemApp ? QualaRix.Model.DataCacheKey.SystemAppList : QualaRix.Model.DataCacheKey.OtherAppList,
                SocketProxy<IList<QualaRix.Model.Service.ServerAppDetail>>.ToCacheResult(res));
        }

        /// <summary>
        /// Saves the app's icon where QualaRix.Model.AppDetail.IconImageLocation looks for it.
        /// </summary>
        public static void SocketAppIcon(string packageName)
        {
            var res = new SocketProxy<byte[]>().SocketSend("app/fetch/icon", packageName, CodeTpye.TYPE_SIMPLE_TEXT);
            // A null or empty reply writes nothing, so an icon file saved by an earlier call stays
            // as it was.
            if (res.data != null && res.data.Length > 0)
            {
                string folder = QualaRix.Model.AppConfig.BaseProgramDataDirectory + @"\QualaRix\AppIcons\";
                Directory.CreateDirectory(folder);
                // For package a.b the file is
                // <BaseProgramDataDirectory>\QualaRix\AppIcons\a.b.png. CreateDirectory does
                // nothing for an existing folder, and WriteAllBytes overwrites an existing file.
                File.WriteAllBytes(folder + packageName + ".png", res.data);
            }
        }

        /// <summary>
        /// Fetches the app's APK from the phone into filePath.
        /// </summary>
        public static void SocketGetApkByPageName(string packageName, string filePath)
        {
            // The ServerResult from GetApkByPageName is dropped, so a failed fetch is not reported
            // to the caller.
            GetApkByPageName(packageName, filePath);
        }
    }
}
