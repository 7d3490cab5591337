/*
 * Turns the SMS records returned by the data service into client-side SMS items and keeps a shared
 * message cache, AppContext.SmsList, in step with server-side operations. AppContext comes from
 * the service locator. RefreshSmsListAsync loads the list through GetSmsListAsync and stores it in
 * that cache. The view, detail, send, delete, read, export and import methods then work from the
 * cache or change it. Server calls come first, and the cache is changed only when the server
 * reports success. Despite their names, the methods run synchronously on the caller's thread.
 * Detail, delete and export read SmsList directly, so it must already be populated, for example by
 * RefreshSmsListAsync.
 */
#region
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IDataService;
using QualaRix.DataService;
using QualaRix.IService;
using QualaRix.Model.Client;
using QualaRix.Model.Server;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
#endregion

namespace QualaRix.Service
{
    /// <summary>
    /// 短信服务实现
    /// </summary>
    public class SmsService : ISmsService
    {

        /// <summary>
        /// 短信数据操作相关
        /// </summary>
        private readonly ISmsDataService smsDataService = new SmsDataService();
        /// <summary>
        /// 异步获取短信列表
        /// </summary>
        /// <returns></returns>
        public Task<ClientResult<ObservableCollection<SMS>>> GetSmsListAsync()
        {
            ClientResult<ObservableCollection<SMS>> cr = new ClientResult<ObservableCollection<SMS>>();
            ObservableCollection<SMS> smslist = new ObservableCollection<SMS>();

            // The call blocks and returns a ServerResult. Items are built only when data is
            // present and result is 0; otherwise cr is returned with Data left null, which
            // RefreshSmsListAsync replaces with an empty list.
            ServerResult<IList<ServerSMS>> sr = smsDataService.GetSmsListAsync();
            if (sr.data != null && sr.result == 0)
            {
                cr.Msg = sr.msg;
                cr.Result = sr.result;
                cr.Data = new ObservableCollection<SMS>();
                // Sorts by numeric id, highest first, so the first item added for an address is
                // the one with the largest id. An id that is not an integer makes int.Parse throw.
                sr.data = sr.data.OrderByDescending(s => int.Parse(s.id)).ToList();
                foreach (ServerSMS s in sr.data)
                {
                    SMS sms = new SMS();
                    // IsLast marks the first item of each address, which heads its conversation;
                    // later items for the same address get false.
                    sms.IsLast = true;
                    //首先在当前列表中查找是否有相同的地址短信，如果存在则显示聊天室形式，不存在则显示短信列表形式
                    var s1 = cr.Data.Where(x => x.address == s.address).FirstOrDefault();

                    // Example: ids 9, 5 and 2 from one address. Id 9 is added with SmsCount 1. For
                    // id 5, item 9 goes to 2 and shows "(2)". For id 2, item 9 goes to 3 and shows
                    // "(3)". So the head item carries the total.
                    if (s1 != null)
                    {
                        s1.SmsCount = s1.SmsCount + 1;

                        s1.ShowCount = string.Format("({0})", s1.SmsCount);

                        sms.SmsCount = s1.SmsCount;
                        sms.ShowCount = s1.ShowCount;
                        sms.IsLast = false;
                    }
                    sms.address = s.address;
                    sms.body = s.body;
                    // The date is stored as the string form of the converted server value.
                    // GetSmsListCacheAsync later reads it back with DateTime.Parse, so this string
                    // has to parse.
                    sms.date = ConvertDateTime.GetTime(s.date).ToString();
                    sms.id = s.id;
                    sms.person = s.person;
                    sms.read = s.read;
                    sms.status = s.status;
                    sms.type = s.type;

                    // This runs after the branch above, so every newly added item ends with
                    // SmsCount 1; only the head item's count grows.
                    sms.SmsCount = 1;
                    cr.Data.Add(sms);
                }
            }
            // All the work above has already finished; the task only hands back the finished
            // result.
            return Task.Factory.StartNew(() => cr);
        }

        /// <summary>
        /// 异步刷新短信列表
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<SMS> RefreshSmsListAsync()
        {
            Task<ClientResult<ObservableCollection<SMS>>> task = GetSmsListAsync();
            // Reading Result blocks until the task completes, which makes this method synchronous.
            ClientResult<ObservableCollection<SMS>> cr = task.Result;
            // This caches Data even when the load failed, in which case the cached list is empty.
            ServiceLocator.Current.GetInstance<AppContext>().SmsList = cr.Data ?? new ObservableCollection<SMS>();
            // Returns a regrouped copy built from the cache rather than the loaded objects
            // themselves.
            return GetSmsListCacheAsync();
        }

        /// <summary>
        /// 获取短信缓存列表
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<SMS> GetSmsListCacheAsync()
        {
            LoggingHelper.Debug("GetSmsListCacheAsync In↓↓↓↓↓↓↓↓");
            var appContext = ServiceLocator.Current.GetInstance<AppContext>();
            //wait for SmsList
            do
            {
            } while (appContext.SmsList == null);
            // Clears the counters on the cached objects themselves. The grouped items below are
            // new objects whose counters are computed again.
            foreach (SMS sms in appContext.SmsList)
            {
                sms.SmsCount = 0;
                sms.ShowCount = "";
            }
            ObservableCollection<SMS> smslist = new ObservableCollection<SMS>();
            if (appContext.SmsList != null)
            {
                // Orders the cache, newest key first, by a value ConvertDateTimeInt derives from
                // each parsed date string; a date that DateTime.Parse rejects throws here.
                List<SMS> list = appContext.SmsList.OrderByDescending(s => ConvertDateTime.ConvertDateTimeInt(DateTime.Parse(s.date))).ToList();
                foreach (var sms in list)
                {
                    SMS s = new SMS();
                    s.IsLast = true;
                    //首先在当前列表中查找是否有相同的地址短信，如果存在则显示聊天室形式，不存在则显示短信列表形式
                    var s1 = smslist.Where(x => x.address == sms.address).FirstOrDefault();

                    // Same grouping as in GetSmsListAsync: the first item per address collects the
                    // count and the "(n)" label, and later ones get IsLast false.
                    if (s1 != null)
                    {
                        s1.SmsCount = s1.SmsCount + 1;

                        s1.ShowCount = string.Format("({0})", s1.SmsCount);

                        s.SmsCount = s1.SmsCount;
                        s.ShowCount = s1.ShowCount;
                        s.IsLast = false;
                    };
                    s.address = sms.address;
                    s.body = sms.body;
                    s.date = sms.date;
                    s.id = sms.id;
                    s.person = sms.person;
                    s.read = sms.read;
                    s.status = sms.status;
                    s.type = sms.type;

                    s.SmsCount = 1;
                    smslist.Add(s);
                }
            }



            // Copies into a further collection, so callers never hold smslist itself.
            ObservableCollection<SMS> result = new ObservableCollection<SMS>(smslist);
            LoggingHelper.Debug("GetSmsListCacheAsync Out↑");
            return result;
        }

        /// <summary>
        /// 异步获取短信详情列表
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public ObservableCollection<SMS> GetSmsDetailListAsync(string address)
        {
            AppContext appContext = ServiceLocator.Current.GetInstance<AppContext>();
            ObservableCollection<SMS> smslist = new ObservableCollection<SMS>();
            // Returns one conversation, oldest id first. SmsList must not be null here, and every
            // id must parse as an int.
            List<SMS> list = appContext.SmsList.Where(s => s.address == address).OrderBy(s => int.Parse(s.id)).ToList();
            foreach (SMS sms in list)
            {
                SMS s = new SMS();
                s.address = sms.address;
                s.body = sms.body;
                s.date = sms.date;
                s.id = sms.id;
                s.person = sms.person;
                s.status = sms.status;
                s.type = sms.type;
                s.read = sms.read;
                s.SmsCount = 1;
                // A type of 1 places the bubble on the left and any other type on the right.
                // IsLast and ShowCount are not set for detail items.
                if (s.type == 1)
                {
                    s.HorizontalAlignment = "Left";
                }
                else
                {
                    s.HorizontalAlignment = "Right";
                }
                smslist.Add(s);
            }
            return smslist;
        }

        /// <summary>
        /// 异步筛选联系人
        /// </summary>
        /// <param name="contactWords"></param>
        /// <returns></returns>
        public ObservableCollection<Model.Client.Contacts> SelectContactsAsync(string contactWords)
        {
            List<Model.Client.Contacts> contactsList = null;
            AppContext appContext = ServiceLocator.Current.GetInstance<AppContext>();
            if (appContext.ContastsList != null)
            {
                // The match is a case-sensitive substring test on name or number. An empty search
                // string matches every contact, because IndexOf("") returns 0.
                contactsList = appContext.ContastsList.Where(s => s.FullName.IndexOf(contactWords) != -1 || s.PhoneNumber.IndexOf(contactWords) != -1).ToList();
            }
            // Covers a contacts cache that is not loaded yet, so callers always get a collection,
            // possibly empty.
            if (contactsList == null)
            {
                contactsList = new List<Model.Client.Contacts>();
            }
            ObservableCollection<Model.Client.Contacts> result = new ObservableCollection<Model.Client.Contacts>(contactsList);
            return result;
        }

        /// <summary>
        /// 异步发送短信
        /// </summary>
        /// <param name="sms"></param>
        /// <returns></returns>
        public ClientResult<string> SendSmsAsync(SMS sms)
        {
            var newsms = new SMS();
            newsms.id = sms.id;
            newsms.address = sms.address;
            newsms.body = sms.body;
            newsms.date = sms.date;
            newsms.person = sms.person;
            newsms.read = sms.read;

            ClientResult<string> cr = new ClientResult<string>();
            IList<string> address = new List<string>();
            // Several recipients may be given, separated by commas; each one is sent as a separate
            // server call.
            address = newsms.address.Split(',');

            string phoneNumber = string.Empty;

            foreach (string a in address)
            {
                ServerSMS temp = newsms;

                phoneNumber = a;
                // Extracts the number from a form like "Name <123>". The '<' is at index 5, so s1
                // = 6; the '>' is at 9, so s2 = 3, and Substring(6, 3) gives "123". If s2 is not
                // positive, the text is sent unchanged.
                if (phoneNumber.IndexOf("<") != -1 && phoneNumber.IndexOf(">") != -1)
                {
                    var s1 = phoneNumber.IndexOf('<') + 1;
                    var s2 = phoneNumber.LastIndexOf('>') - s1;
                    if (s2 > 0)
                    {
                        phoneNumber = phoneNumber.Substring(s1, s2);
                    }                   
                }

                temp.address = phoneNumber;
                ServerResult<ServerSMS> sr = smsDataService.SendSmsAsync(temp);

                // Stops at the first failed recipient. Recipients before it have already been sent
                // and added to the cache, and the message names only the failing number.
                if (!sr.IsSuccess || sr.data == null)
                {
                    cr.Result = sr.result;
                    cr.Msg = phoneNumber + "发送失败";
                    return cr;
                }
                var appContext = ServiceLocator.Current.GetInstance<AppContext>();
                if (appContext.SmsList == null)
                {
                    appContext.SmsList = new ObservableCollection<SMS>();
                }
                // Matches the original, unsplit address string. Its unread messages are marked
                // read on the server and in the cache.
                List<SMS> list = appContext.SmsList.Where(s => s.address == sms.address && s.read == 0).ToList();
                foreach (SMS a1 in list)
                {
                    ReadFinishAsync(a1.id);
                    a1.read = 1;
                }
                SMS smsloadMore = new SMS();
                smsloadMore.id = sr.data.id;
                smsloadMore.body = newsms.body;
                // The current time is stored as a string so that GetSmsListCacheAsync can parse it
                // back with DateTime.Parse for ordering.
                smsloadMore.date = DateTime.Now.ToString();
                smsloadMore.address = phoneNumber;
                smsloadMore.read = 1;
                // The sender name is filled in only when the contacts cache is loaded. It uses the
                // first contact whose number contains the recipient and otherwise falls back to
                // the number.
                if (appContext.ContastsList != null)
                {
                    var con = appContext.ContastsList.Where(s => s.PhoneNumber.IndexOf(phoneNumber) != -1).FirstOrDefault();
                    if (con != null)
                    {
                        smsloadMore.person = con.FullName;
                    }
                    else
                    {
                        smsloadMore.person = phoneNumber;
                    }
                }
                ServiceLocator.Current.GetInstance<AppContext>().SmsList.Add(smsloadMore);
            }
            // On full success Result keeps the value it was constructed with; only Msg is set.
            cr.Msg = "发送成功";
            return cr;
        }

        /// <summary>
        /// 异步删除短信
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ClientResult<string> DeleteSmsAsync(string id)
        {
            ClientResult<string> cr = new ClientResult<string>();
            AppContext appContext = ServiceLocator.Current.GetInstance<AppContext>();
            // The cached item is looked up before the server call. If it is not cached, smsModel
            // is null and the Remove below finds nothing to remove.
            SMS smsModel = appContext.SmsList.Where(s => s.id == id).FirstOrDefault();
            ServerResult<string> sr = smsDataService.DeleteSmsAsync(id);
            if (sr.IsSuccess)
            {
                appContext.SmsList.Remove(smsModel);
                cr.Msg = "短信删除成功";
            }
            else
            {
                cr.Msg = "短信删除失败";
            }
            return cr;
        }

        /// <summary>
        /// 根据账户异步删除短信
        /// </summary>
        /// <param name="person"></param>
        /// <returns></returns>
        public ClientResult<string> DeleteSmsByPersonAsync(IList<string> person)
        {
            ClientResult<string> cr = new ClientResult<string>();

            // An empty selection returns at once with a prompt message. A null list throws here.
            if (person.Count <= 0)
            {
                cr.Msg = "请选择需删除的短信";
                return cr;
            }
            AppContext appContext = ServiceLocator.Current.GetInstance<AppContext>();
            IList<SMS> list = new List<SMS>();
            foreach (string p in person)
            {
                 // ToList takes a snapshot, which lets items be removed from SmsList inside the
                 // loop below without changing the sequence being walked.
                 list = appContext.SmsList.Where(s => s.address == p).ToList();
                 // The counters restart for each address, and cr.Msg is overwritten on every pass,
                 // so the returned message reflects only the last address.
                 int sucesscount = 0;
                 int faildCount = 0;
                 foreach (SMS item in list)
                {
                    ServerResult<string> sr = smsDataService.DeleteSmsAsync(item.id);
                    if (sr.IsSuccess)
                    {
                        appContext.SmsList.Remove(item);
                        sucesscount++;
                    }
                    else
                    {
                        faildCount++;
                    }
                }
                if (faildCount == 0)
                {
                    cr.Msg = "短信删除成功";
                }
                else
                {
                    cr.Msg = string.Format("短信删除成功{0}条，短信删除失败{1}条", sucesscount, faildCount);
                }
            }
            

            

            
            return cr;
        }

        /// <summary>
        /// 异步导出短信
        /// </summary>
        /// <param name="path"></param>
        public ClientResult<string> ExportSmsAsync(string path)
        {
            ClientResult<string> cr = new ClientResult<string>();
            // The tick count in the file name makes each export produce a new file name.
            string filename = "短信" + "_" + DateTime.Now.Ticks.ToString() + ".xml";
            var appContext = ServiceLocator.Current.GetInstance<AppContext>();

            IList<ExportSms> smslist = new List<ExportSms>();
            foreach (SMS contact in appContext.SmsList)
            {
                ExportSms sms = new ExportSms();
                sms.id = contact.id;
                sms.body = contact.body;
                sms.person = contact.person;
                sms.address = contact.address;
                sms.status = contact.status;
                sms.read = contact.read;
                sms.type = contact.type;
                // Exports the cached display date string, which ImportSmsAsync later parses back
                // with DateTime.Parse.
                sms.date = contact.date;
                smslist.Add(sms);
            }

            // ExportXml.SaveList reports success as a bool, which picks the message below.
            bool result = ExportXml.SaveList<ExportSms>(path, filename, smslist);
            if (result)
            {
                cr.Msg = "短信导出完成";
            }
            else
            {
                cr.Msg = "短信导出失败";
            }
            return cr;
        }

        /// <summary>
        /// 异步导入短信
        /// </summary>
        /// <param name="path"></param>
        public ClientResult<string> ImportSmsAsync(string path)
        {
            ClientResult<string> cr = new ClientResult<string>();

            IList<ExportSms> smslist = ExportXml.GetList<ExportSms>(path);
            // An empty result from ExportXml.GetList is reported as a file format error, with
            // Result set to 1.
            if (smslist.Count == 0)
            {
                cr.Result = 1;
                cr.Msg = "文件格式错误，请检查文件";
                return cr;
            }
            IList<ServerSMS> list = new List<ServerSMS>();
            foreach (ExportSms contact in smslist)
            {
                //短信内容，或日期格式为null导致错误程序异常终止
                if (contact.id == null || contact.date == null || contact.body == null || contact.address == null)
                {
                    cr.Result = 1;
                    cr.Msg = "文件格式错误，请检查文件";
                    return cr;
                }
                try
                {
                    DateTime s = DateTime.Parse(contact.date);
                    // Overwrites the record's date with the ConvertDateTimeInt form, and this
                    // value is what goes to the server.
                    contact.date = ConvertDateTime.ConvertDateTimeInt(s);
                }
                catch
                {
                    cr.Result = 1;
                    cr.Msg = "文件格式错误，请检查文件";
                    return cr;
                }

                ServerSMS sms = new ServerSMS();
                sms.id = contact.id;
                sms.body = contact.body;
                // A record without a person falls back to its address.
                sms.person = contact.person == null ? contact.address : contact.person;
                sms.address = contact.address;
                sms.status = contact.status;
                sms.read = contact.read;
                sms.type = contact.type;
                sms.date = contact.date;
                list.Add(sms);
            }
            ServerResult<string> sr = smsDataService.ImportSmsAsync(list);
            // A null server result is treated as success.
            if (sr == null || sr.IsSuccess)
            {
                cr.Result = 0;
                cr.Msg = "短信导入完成";
            }
            else
            {
                LoggingHelper.Debug(DateTime.Now + " 导入短信失败:" + cr.Msg);
                cr.Result = 1;
                cr.Msg = "短信导入失败，请查看文件格式是否正确";
            }
            return cr;
        }

        /// <summary>
        /// 短信已读
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ClientResult<string> ReadFinishAsync(string id)
        {
            ClientResult<string> cr = new ClientResult<string>();
            // The cache is marked read only when the server call succeeds; an id that is not
            // cached is skipped.
            ServerResult<string> sr = smsDataService.ReadFinishAsync(id);
            if (sr.IsSuccess)
            {
                AppContext appContext = ServiceLocator.Current.GetInstance<AppContext>();

                var sms = appContext.SmsList.Where(s => s.id == id).FirstOrDefault();
                if (sms != null)
                {
                    sms.read = 1;
                }
            }
            // The server's result code is passed through whether or not the call succeeded.
            cr.Result = sr.result;
            return cr;
        }

        /// <summary>
        /// 同步上次获取的短信数量
        /// </summary>
        public void NotifySmsAsync()
        {
            // Passes straight through to the data service and returns nothing to the caller.
            smsDataService.NotifySmsAsync();
        }
    }
}
