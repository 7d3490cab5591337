/*
 * Answers search requests for the app store, contacts, mobile apps and SMS. Only the app-store
 * keyword search does real work: it sends an encoded query to AppConfig.SearchKeyWordUrl and
 * parses the reply as a JSON list of strings. The contact, app and SMS searches ignore the keyword
 * and return five default-constructed items with result 0. Every method finishes its work
 * synchronously and wraps the result with Task.Factory.StartNew.
 */
using System.Collections.Generic;
using System.Web;
using QualaRix.Common;
using QualaRix.Common.HttpClientService;
using QualaRix.Common.Tools;
using QualaRix.IDataService.Search;
using QualaRix.Model.Server;
using AppDetailServerResult = QualaRix.Model.Server.ServerResult<System.Collections.Generic.List<QualaRix.Model.Server.ServerAppDetail>>;
using KeyWordsResult = QualaRix.Model.Server.ServerResult<System.Collections.Generic.List<string>>;
using ContactsServerResult = QualaRix.Model.Server.ServerResult<System.Collections.Generic.List<QualaRix.Model.Server.ServerContacts>>;
using SMSServerResult = QualaRix.Model.Server.ServerResult<System.Collections.Generic.List<QualaRix.Model.Server.ServerSMS>>;
using System;
using System.Threading.Tasks;
namespace QualaRix.DataService.Search
{
    public class SearchDataService : ISearchDataService
    {
        /// <summary>
        /// 关键词搜索
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public Task<KeyWordsResult> SearchAppStoreAsync(string keywords)
        {
            LoggingHelper.Debug("SearchAppStoreAsync In↓↓↓↓↓↓↓↓");
            var result = new KeyWordsResult();
            // The keyword is URL-encoded so & or = cannot split the query; "a&b" gives
            // "action=getlist&keyword=a%26b&limit=3". A null keyword encodes to null and is
            // formatted as an empty value.
            var data = string.Format("action={0}&keyword={1}&limit={2}", "getlist", HttpUtility.UrlEncode(keywords), 3);
            string url = AppConfig.SearchKeyWordUrl;

            try
            {
                // Request and deserialization errors both land in the catch, giving result 1, null
                // data and the exception message.
                var getStr = HttpClient.RequestData(url, data);
                var newresult = JsonHelper.Deserialize<List<string>>(getStr);
                result.result = 0;
                result.data = newresult;
            }
            catch (Exception ex)
            {
                result.result = 1;
                result.data = null;
                result.msg = ex.Message;
            }

            LoggingHelper.Debug("SearchAppStoreAsync Out↑↑↑↑↑↑↑↑");
            // The logging and request above have already finished; StartNew only hands back the
            // filled result.
            return Task.Factory.StartNew(() => result);
        }


        /// <summary>
        /// 联系人搜索
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public Task<ContactsServerResult> SearchContactsAsync(string keywords)
        {
            var result = new ContactsServerResult();
            var data = new List<ServerContacts>();

            // The keyword is not read; every call returns five new ServerContacts objects with
            // result 0.
            for (int i = 0; i < 5; i++)
            {
                var contacts = new ServerContacts();
                data.Add(contacts);
            }
            result.result = 0;
            result.data = data;

            return Task.Factory.StartNew(() => result);
        }

        /// <summary>
        /// 首页Mobile Apps
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public Task<AppDetailServerResult> SearchMobileAppsAsync(string keywords)
        {
            var result = new AppDetailServerResult();
            var data = new List<ServerAppDetail>();

            // Same shape as SearchContactsAsync: five new ServerAppDetail objects, keyword
            // ignored.
            for (int i = 0; i < 5; i++)
            {
                var app = new ServerAppDetail();
                data.Add(app);
            }
            result.result = 0;
            result.data = data;

            return Task.Factory.StartNew(() => result);
        }

        /// <summary>
        /// 短信搜索
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public Task<SMSServerResult> SearchSMSAsync(string keywords)
        {
            var result = new SMSServerResult();
            var data = new List<ServerSMS>();

            // Five new ServerSMS objects with result 0, regardless of the keyword.
            for (int i = 0; i < 5; i++)
            {
                var app = new ServerSMS();
                data.Add(app);
            }
            result.result = 0;
            result.data = data;

            return Task.Factory.StartNew(() => result);
        }
    }
}
