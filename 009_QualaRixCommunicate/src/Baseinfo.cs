/*
 * Sends three argument-free queries to the phone-side service, each through a new SocketProxy with
 * a fixed command, and returns the ServerResult unchanged: phone details, memory figures and the
 * suite APK version.
 */
using QualaRix.Model.Server;

namespace QualaRix.Communicate
{
    /// <summary>
    /// 基本信息处理
    /// </summary>
    public class Baseinfo
    {
        /// <summary>
        /// 关于手机信息
        /// </summary>
        /// <returns></returns>
        public static ServerResult<ServerAboutPhone> AboutPhoneAction()
        {
            string cmd = "aboutphone/get";
            // An empty string, not null, is sent as the argument, under the plain text type.
            string args = "";

            SocketProxy<ServerAboutPhone> proxy = new SocketProxy<ServerAboutPhone>();
            ServerResult<ServerAboutPhone> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT);
            return res;
        }

        /// <summary>
        /// 基本信息
        /// </summary>
        /// <returns></returns>
        public static ServerResult<ServerPhoneMemory> BaseinfoAction()
        {
            string cmd = "baseinfo/get";
            string args = "";

            SocketProxy<ServerPhoneMemory> proxy = new SocketProxy<ServerPhoneMemory>();
            ServerResult<ServerPhoneMemory> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT);
            return res;
        }

        public static ServerResult<ServerSuiteApkInfo> AppVersionAction()
        {
            string cmd = "app/fetch/version/code";
            string args = "";

            SocketProxy<ServerSuiteApkInfo> proxy = new SocketProxy<ServerSuiteApkInfo>();
            // Unlike the two queries above, this one is typed TYPE_SIMPLE_JSON even though its
            // argument is an empty string.
            ServerResult<ServerSuiteApkInfo> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);
            return res;
        }
    }
}
