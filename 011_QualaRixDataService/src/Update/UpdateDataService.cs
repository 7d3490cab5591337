/*
 * Posts the current version code to the configured check-update URL and turns the URL-decoded JSON
 * reply into a WebUpdateInfo.
 */
using Microsoft.Win32;
using QualaRix.Common;
using QualaRix.IDataService.Update;
using QualaRix.Model.Server;
using System.Web;
using System.Threading.Tasks;
using QualaRix.Common.Tools;
using System.Security.Cryptography;

namespace QualaRix.DataService.Update
{
    public class UpdateDataService : IUpdateDataService
    {
        /// <summary>
        /// 实现接口方法：专业版检测是否有新版
        /// </summary>
        /// <returns></returns>
        public Task<WebUpdateInfo> CheckUpdateProAsync()
        {
            string versionCode = VersionConfigHelper.GetVersionCode();
            string url = AppConfig.CheckUpdatePCSuite;
            string postData = "currentVersion=" + HttpUtility.UrlEncode(versionCode);
            HttpWebClient webClient = new HttpWebClient();
            // RequestData returns the reply string directly, so this method waits on the calling
            // thread until the reply arrives.
            string jsonStr = webClient.RequestData(url, postData);

            //进行URL解码
            string result = HttpUtility.UrlDecode(jsonStr);

            WebUpdateInfo webUpdateInfo = null;
            // An empty reply means no update, and any non-empty reply is taken as an available
            // update.
            if (string.IsNullOrEmpty(result))
            {
                webUpdateInfo = new WebUpdateInfo();
                webUpdateInfo.CanUpdate = false;
            }
            else
            {
                webUpdateInfo = JsonHelper.Deserialize<WebUpdateInfo>(result);
                webUpdateInfo.CanUpdate = true;
            }

            // The result is already computed, and the task only wraps it.
            return Task.Factory.StartNew<WebUpdateInfo>(() => { return webUpdateInfo; });
        }
    }
}
