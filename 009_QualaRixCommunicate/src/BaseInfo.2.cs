/*
 * Builds three parameterless device requests and passes each to a SocketProxy along with a cache
 * key. Each request is plain text in the form service#101#length#body. The proxy's generic type
 * and the key match the model for that request's reply, and each call creates its own proxy.
 */
using System.Text;
using QualaRix.Model.Service;
using QualaRix.Model;
namespace QualaRix.Communicate
{
    /// <summary>
    /// 功能描述: 基本信息服务
    /// </summary>
    public class BaseInfo
    {
        /// <summary>
        /// 向设备请求关于手机App信息。
        /// 多发即覆盖。
        /// </summary>
        public void AboutPhone()
        {
            string service = "aboutphone/get";
            object bodydata = "";
            // The length is counted in UTF-8 bytes, not characters, so a non-ASCII body would
            // still give a correct frame size. The empty body gives 0.
            int bodydatalength = Encoding.UTF8.GetByteCount(bodydata.ToString());
            // With the empty body this yields "aboutphone/get#101#0#", ending in the delimiter.
            string senddata = string.Format("{0}#{1}#{2}#{3}", service, 101, bodydatalength, bodydata);
            SocketProxy<ServerAboutPhone> sp = new SocketProxy<ServerAboutPhone>(); //建立通讯
            sp.SendData(senddata, DataCacheKey.ServerAboutPhone);
        }

        /// <summary>
        /// 请求设备内存等信息
        /// 多发即覆盖。
        /// </summary>
        public void Baseinfo()
        {
            string service = "baseinfo/get";
            object bodydata = "";
            int bodydatalength = Encoding.UTF8.GetByteCount(bodydata.ToString());
            string senddata = string.Format("{0}#{1}#{2}#{3}", service, 101, bodydatalength, bodydata);
            // The generic type and the cache key must name the same model for the reply to be
            // handled as memory info.
            SocketProxy<ServerPhoneMemory> sp = new SocketProxy<ServerPhoneMemory>(); //建立通讯
            sp.SendData(senddata, DataCacheKey.ServerPhoneMemory);
        }

        /// <summary>
        /// 请求设备上App的版本信息
        /// 多发即覆盖。
        /// </summary>
        public void AppVersionAction()
        {
            string service = "app/fetch/version/code";
            object bodydata = "";
            int bodydatalength = Encoding.UTF8.GetByteCount(bodydata.ToString());
            // Produces "app/fetch/version/code#101#0#", with the same code 101 as the other
            // requests.
            string senddata = string.Format("{0}#{1}#{2}#{3}", service, 101, bodydatalength, bodydata);
            SocketProxy<ServerSuiteApkInfo> sp = new SocketProxy<ServerSuiteApkInfo>(); //建立通讯
            sp.SendData(senddata, DataCacheKey.ServerSuiteApkInfo);
        }
}
}
