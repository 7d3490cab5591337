/*
 * Wraps the SMS commands of the phone-side service: query, send, delete, import, mark as read and
 * the notify message, each sent through a new SocketProxy. Addresses and bodies are placed into
 * hand-built JSON through EscapeJson, which Media also uses for media titles, while imports
 * serialize the whole list with JsonHelper. SnSocket also calls NotifySmsAsync when a receive
 * fails and the application context reports a disconnect.
 */
using System.Collections.Generic;
using System.Text;
using QualaRix.Common.Tools;
using QualaRix.Model.Server;

namespace QualaRix.Communicate
{
    /// <summary>
    /// 短信
    /// </summary>
    public static class SMS
    {
        /// <summary>
        /// 获取短信列表4.0
        /// </summary>
        /// <returns></returns>
        public static ServerResult<IList<ServerSMS>> GetSmsListAsync()
        {
            string cmd = "sms/query";
            // The query names both boxes in one text argument separated by '|', and the reply
            // comes back as a single list.
            string args = "inbox|sent";
            SocketProxy<IList<ServerSMS>> proxy = new SocketProxy<IList<ServerSMS>>();
            ServerResult<IList<ServerSMS>> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT);
            return res;
        }

        /// <summary>
        /// 发送短信服务4.0
        /// </summary>
        /// <param name="sms">短信内容实体</param>
        /// <returns></returns>
        public static ServerResult<ServerSMS> SendSmsAsync(ServerSMS sms)
        {
            string cmd = "sms/send/simple";
            // Address and body are escaped, so a body such as He said "hi" is placed as He said
            // \"hi\" inside the JSON string.
            string args = "{\"data\":{\"address\":\"" + EscapeJson(sms.address) + "\",\"body\":\"" + EscapeJson(sms.body) + "\"}}";
            SocketProxy<ServerSMS> proxy = new SocketProxy<ServerSMS>();
            ServerResult<ServerSMS> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);
            return res;
        }

        /// <summary>
        /// 删除短信服务4.0
        /// 在服务端删除有权限，在客户直接删除针对4.4及以上版本没有权限
        /// </summary>
        /// <param name="id">删除id'|'分隔</param>
        /// <returns></returns>
        public static ServerResult<string> DeleteSmsAsync(string id)
        {
            string cmd = "sms/delete";
            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> res = proxy.SocketSend(cmd, id, CodeTpye.TYPE_SIMPLE_TEXT);
            return res;
        }

        /// <summary>
        /// 导入短信
        /// </summary>
        /// <param name="serverList"></param>
        /// <returns></returns>
        public static ServerResult<string> ImportSmsAsync(IList<ServerSMS> serverList)
        {
            ServerResult<string> res = new ServerResult<string>();
            string contactJson = JsonHelper.Serialize(serverList);
            string cmd = "sms/import";
            string args = "{\"data\":" + contactJson + "}";
            SocketProxy<string> proxy = new SocketProxy<string>();
            // Besides the {"data":[...]} argument, the list count goes to a SocketSend overload
            // that takes an extra integer.
            res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON, serverList.Count);
            return res;
        }

        /// <summary>
        /// 服务端新短信通知客户端4.0只通知短信连接主动关闭
        /// </summary>
        public static void NotifySmsAsync()
        {
            string cmd = "sms/notify";
            string args = "sms";
            SocketProxy<NotifySms> proxy = new SocketProxy<NotifySms>();
            // The reply is not kept and nothing is returned, so the caller cannot tell whether the
            // notify went through.
            proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT);
        }

        /// <summary>
        /// 短消息读取完成4.0
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static ServerResult<string> ReadFinishAsync(string args)
        {
            string cmd = "sms/set/read";
            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT);
            return res;
        }

        /// <summary>
        /// Json字符串转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static string EscapeJson(string value)
        {
            // Null and empty input come back unchanged. A caller concatenating a null result gets
            // an empty JSON string value, since C# concatenation treats null as empty.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder sb = new StringBuilder(value.Length);

            foreach (char c in value)
            {
                switch (c)
                {
                    // A backslash is doubled, and double quote, newline, carriage return and tab
                    // get their two-character escapes, as JSON strings require.
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }

            return sb.ToString();
        }
    }
}
