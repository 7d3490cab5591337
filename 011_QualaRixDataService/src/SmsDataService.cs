using System.Collections.Generic;
using QualaRix.Communicate;
using QualaRix.IDataService;
using QualaRix.Model.Server;

namespace QualaRix.DataService
{
    /// <summary>
    /// Pass-through to the SMS calls in QualaRix.Communicate. Each method returns only when that
    /// call returns. Nothing here catches exceptions or alters the result.
    /// </summary>
    public class SmsDataService : ISmsDataService
    {

        /// <summary>
        /// 获取短信列表
        /// </summary>
        /// <returns></returns>
        public ServerResult<IList<Model.Server.ServerSMS>> GetSmsListAsync()
        {
            return SMS.GetSmsListAsync();
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="sms">短信对象</param>
        /// <returns></returns>
        public ServerResult<ServerSMS> SendSmsAsync(ServerSMS sms)
        {
            return SMS.SendSmsAsync(sms);
        }

        /// <summary>
        /// 删除短信
        /// </summary>
        /// <param name="id">Id字符串 例如“1.3.5”表示Id为1.3.5的3条信息</param>
        /// <returns></returns>
        public ServerResult<string> DeleteSmsAsync(string id)
        {
            // The id string is forwarded unchanged; no splitting or validation happens here.
            return SMS.DeleteSmsAsync(id);
        }

        /// <summary>
        /// 导入短信
        /// </summary>
        /// <param name="serverList">短信列表</param>
        /// <returns></returns>
        public ServerResult<string> ImportSmsAsync(IList<ServerSMS> serverList)
        {
            return SMS.ImportSmsAsync(serverList);
        }

        /// <summary>
        /// 是否收到短信
        /// </summary>
        public void NotifySmsAsync()
        {
            SMS.NotifySmsAsync();
        }

        /// <summary>
        /// 设置指定短信已读
        /// </summary>
        /// <param name="id">Id字符串 例如“1.3.5”表示Id为1.3.5的3条信息已读</param>
        /// <returns></returns>
        public ServerResult<string> ReadFinishAsync(string id)
        {
            return SMS.ReadFinishAsync(id);
        }
    }
}
