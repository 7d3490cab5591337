/*
 * Reads and changes contacts and call history on the phone by sending commands through
 * SocketProxy. Single objects and whole lists are serialized with JsonHelper and wrapped as
 * {"data":...} before being sent as TYPE_SIMPLE_JSON. List queries send no argument, and deletes
 * send one id as plain text. Batch deletes issue one request per id and fold the outcomes into a
 * single ServerResult whose data holds the ids that were deleted and whose result is 0 only when
 * none failed. Successful add, update and single delete replies get a fixed success text in msg.
 */
using System.Collections.Generic;
using QualaRix.Common.Tools;
using QualaRix.Model.Client;
using QualaRix.Model.Server;

namespace QualaRix.Communicate
{
    /// <summary>
    /// 联系人
    /// </summary>
    public class Contacts
    {
        /// <summary>
        /// 获取联系人列表
        /// </summary>
        /// <returns></returns>
        public static ServerResult<IList<ServerContacts>> GetContactsListAsync()
        {
            string cmd = "contacts/export";
            SocketProxy<IList<ServerContacts>> proxy = new SocketProxy<IList<ServerContacts>>();
            // The list query sends a null argument with TYPE_SIMPLE_EMPTY and returns the reply as
            // received.
            ServerResult<IList<ServerContacts>> res = proxy.SocketSend(cmd, null, CodeTpye.TYPE_SIMPLE_EMPTY);
            return res;
        }

        /// <summary>
        /// 添加联系人
        /// </summary>
        /// <param name="serverContact"></param>
        /// <returns></returns>
        public static ServerResult<string> AddContact(ServerContacts serverContact)
        {
            // 请求内容Json格式转化
            string contactJson = JsonHelper.Serialize(serverContact);

            string cmd = "contacts/add";
            // Serialized JSON {"x":1} goes out as {"data":{"x":1}}. Update, contact import and
            // call history import use the same wrapping.
            string args = "{\"data\":" + contactJson + "}";
            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);

            // On success the server's msg is replaced by a fixed add message. On failure the
            // reply, msg included, is returned untouched.
            if (res.IsSuccess)
            {
                res.msg = "新增联系人成功";
            }

            return res;
        }

        /// <summary>
        /// 更新联系人
        /// </summary>
        /// <returns></returns>
        public static ServerResult<string> UpdateContact(ServerContacts serverContact)
        {
            string contactJson = JsonHelper.Serialize(serverContact);

            string cmd = "contacts/update";
            string args = "{\"data\":" + contactJson + "}";
            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);

            if (res.IsSuccess)
            {
                res.msg = "修改联系人成功";
            }

            return res;
        }

        /// <summary>
        /// 删除联系人
        /// </summary>
        /// <returns></returns>
        public static ServerResult<string> DeleteConstact(string args)
        {
            string cmd = "contacts/delete";
            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT);

            if (res.IsSuccess)
            {
                // On success data is overwritten with the id that was sent, so the caller gets
                // back which contact was removed. Failures keep the server's data and msg.
                res.data = args;
                res.msg = "联系人删除成功";
            }

            return res;
        }

        /// <summary>
        /// 批量删除联系人
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static ServerResult<IList<string>> BatchDeleteContacts(IList<string> ids)
        {
            ServerResult<IList<string>> ret = new ServerResult<IList<string>>();
            ret.data = new List<string>();
            int failedCount = 0;

            // Each id costs one request through DeleteConstact, one after another. A null ids list
            // throws here, while an empty one sends nothing and reports success with no ids.
            foreach (string id in ids)
            {
                ServerResult<string> r = DeleteConstact(id);

                if (r.IsSuccess)
                {
                    ret.data.Add(id);
                }
                else
                {
                    ++failedCount;
                }
            }

            // Example: five ids with two failures give result 1, data holding the three deleted
            // ids, and a message counting 3 deleted and 2 failed. Only zero failures gives result
            // 0.
            if (failedCount == 0)
            {
                ret.result = 0;
                ret.msg = "联系人删除成功";
            }
            else
            {
                ret.result = 1;
                ret.msg = string.Format("成功删除联系人{0}条，删除失败联系人{1}条", ret.data.Count, failedCount);
            }

            return ret;
        }

        /// <summary>
        /// 导入联系人
        /// </summary>
        /// <param name="contactsList"></param>
        /// <returns></returns>
        public static ServerResult<string> ImportContacts(IList<ServerContacts> contactsList)
        {
            // The whole list is serialized at once and sent as one import request, so there is a
            // single ServerResult for all contacts rather than one per contact.
            string contactJson = JsonHelper.Serialize(contactsList);

            string cmd = "contacts/import";
            string args = "{\"data\":" + contactJson + "}";
            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);
            return res;
        }

        /// <summary>
        /// 获取通话记录列表
        /// </summary>
        /// <returns></returns>
        public static ServerResult<IList<ServerCallHistory>> GetCallHistoryListAsync()
        {
            string cmd = "callHistory/list";
            SocketProxy<IList<ServerCallHistory>> proxy = new SocketProxy<IList<ServerCallHistory>>();
            ServerResult<IList<ServerCallHistory>> res = proxy.SocketSend(cmd, null, CodeTpye.TYPE_SIMPLE_EMPTY);
            return res;
        }

        /// <summary>
        /// 批量删除通话记录
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static ServerResult<IList<string>> DeleteCallHistroy(IList<string> ids)
        {
            ServerResult<IList<string>> ret = new ServerResult<IList<string>>();
            ret.data = new List<string>();

            string cmd = "callHistory/delete";
            int failedCount = 0;
            // One proxy instance serves every delete in the loop, unlike BatchDeleteContacts,
            // which builds a new one per id through DeleteConstact.
            SocketProxy<string> proxy = new SocketProxy<string>();

            foreach (string id in ids)
            {
                // Call history ids go out as plain text one at a time, and the counting and
                // message rules match BatchDeleteContacts.
                var res = proxy.SocketSend(cmd, id, CodeTpye.TYPE_SIMPLE_TEXT);

                if (res.IsSuccess)
                {
                    ret.data.Add(id);
                }
                else
                {
                    ++failedCount;
                }
            }

            if (failedCount == 0)
            {
                ret.result = 0;
                ret.msg = "删除成功";
            }
            else
            {
                ret.result = 1;
                ret.msg = string.Format("成功删除通话记录{0}条，删除失败通话记录{1}条", ret.data.Count, failedCount);
            }

            return ret;
        }

        /// <summary>
        /// 导入通话记录
        /// </summary>
        /// <param name="serverCallHistoryList"></param>
        /// <returns></returns>
        public static ServerResult<string> ImportCallHistory(IList<ServerCallHistory> serverCallHistoryList)
        {
            ServerResult<string> res = new ServerResult<string>();

            // 请求内容Json格式封装
            string contactJson = JsonHelper.Serialize(serverCallHistoryList);
            string cmd = "callHistory/import";
            string args = "{\"data\":" + contactJson + "}";
            // Every "isNew": key in the serialized text is renamed to "new": before sending, so
            // the phone receives the key name new for each record.
            args = args.Replace("\"isNew\":", "\"new\":");

            SocketProxy<string> proxy = new SocketProxy<string>();
            res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);

            return res;
        }
    }
}
