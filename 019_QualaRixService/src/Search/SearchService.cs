/*
 * Runs keyword searches over several sources. SearchAsync does all its work synchronously on the
 * calling thread. It blocks on the app store search and then, only when the shared AppContext
 * reports a logged-in connection, filters cached contacts, SMS and the phone's app list by
 * case-insensitive substring. The finished result is wrapped in a task only at the end. Search
 * queries the app store over HTTP with the URL-encoded keyword and a limit of 3, then matches
 * cached app names and maps each match through the app manager. GetAppStoreUri builds a store link
 * from either a keyword or a package name.
 */
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IDataService.Search;
using QualaRix.IService;
using QualaRix.IService.Contacts;
using QualaRix.IService.Search;
using QualaRix.Model.Client;
using QualaRix.Model.Server;
using System.Linq;
using System.Threading.Tasks;
using System;
using QualaRix.DataService.Search;
using QualaRix.Service.Contacts;
using CommonServiceLocator;
using System.Collections.Generic;
using System.Web;
using QualaRix.Model.Extension;

namespace QualaRix.Service.Search
{
    public class SearchService : ISearchService
    {
        /// <summary>
        /// These data services are created with each SearchService instance rather than resolved
        /// from the container.
        /// </summary>
        private readonly ISearchDataService searchService = new SearchDataService();

        private readonly IContactsService contactsService = new ContactsService();

        private readonly ISmsService smsService = new SmsService();

        public Task<ClientResult<ResultSearch>> SearchAsync(string keyword)
        {
            // Data, Msg and Result are set only after every step succeeds. After an exception,
            // this object is returned without them having been assigned here.
            var result = new ClientResult<ResultSearch>();

            var t = new ResultSearch();
            try
            {
                LoggingHelper.Debug("SearchAsync In↓↓↓↓↓↓↓↓");
                //search appstore
                var searchAppStoreAppResult = this.searchService.SearchAppStoreAsync(keyword).Result;
                // Only when the result code is 0 is the store data taken; otherwise
                // AppStoreAppList stays unset.
                if (searchAppStoreAppResult.result == 0)
                {
                    t.AppStoreAppList = searchAppStoreAppResult.data;
                }
                LoggingHelper.Debug("Ready for GetContactsListGroupAsync");
                //search contacts
                if (ServiceLocator.Current.GetInstance<AppContext>().IsConnect == Model.Client.DefineEventArgs.ConnectStatus.登录成功)
                {
                    var contactsList = this.contactsService.GetContactsListGroupAsync();
                    if (contactsList != null && contactsList.Count != 0)
                    {
                        // Case-insensitive because both sides are upper-cased: "ann" matches
                        // "Anna". A contact matches on either name or phone number, and null
                        // fields are skipped.
                        var tempContactsList = contactsList.Where(i => (i.FullName != null && i.FullName.ToUpper().Contains(keyword.ToUpper())) || (i.PhoneNumber != null && i.PhoneNumber.ToUpper().Contains(keyword.ToUpper()))).ToList();
                        t.ContactsList = tempContactsList;
                    }
                    LoggingHelper.Debug("End GetContactsListGroupAsync");
                    LoggingHelper.Debug("Ready for GetSmsListCacheAsync");
                    var smsList = this.smsService.GetSmsListCacheAsync();
                    if (smsList != null && smsList.Count != 0)
                    {
                        // SMS messages match on their body text only.
                        var msgSmsList = smsList.Where(i => i.body != null && i.body.ToUpper().Contains(keyword.ToUpper())).ToList();
                        t.SMSList = msgSmsList;
                    }
                    LoggingHelper.Debug("End GetSmsListCacheAsync");
                    LoggingHelper.Debug("Ready for GetMyAppList");
                    var myAppList = ServiceLocator.Current.GetInstance<AppContext>().MyAppList;
                    if (myAppList != null && myAppList.Count != 0)
                    {
                        // The phone app list comes from the shared AppContext, not from a service
                        // call.
                        var mobileAppList = myAppList.Where(i => i.appName != null && i.appName.ToUpper().Contains(keyword.ToUpper())).ToList();
                        t.MobileAppList = mobileAppList;
                    }
                    LoggingHelper.Debug("End GetMyAppList");
                }
                

                result.Data = t;
                result.Msg = null;
                result.Result = 0;
                LoggingHelper.Debug("SearchAsync Out↑↑↑↑↑↑↑↑");
            }
            catch (Exception ex)
            {
                LoggingHelper.Debug("SearchAsync Exception:" + ex.Message);
            }
            // The task is created after all the work is done, so awaiting it never waits on the
            // search itself.
            return Task.Factory.StartNew(() => result);

        }

        /// <summary>
        /// 搜索（WinForms 程序）：应用商店中的应用，以及手机上名称含关键字的应用
        /// </summary>
        public Model.Service.ResultSearch Search(string keyword)
        {
            var result = new Model.Service.ResultSearch();
            try
            {
                // The keyword is URL-encoded and sent with limit=3 as form data.
                string data = "action=search&keyword=" + HttpUtility.UrlEncode(keyword) + "&limit=3";
                string json = new HttpWebClient().RequestData(AppConfig.SearchKeyWordUrl, data);
                // On an HTTP or JSON failure the error is logged, AppStoreAppList stays unset, and
                // the local app search below still runs.
                result.AppStoreAppList = JsonHelper.Deserialize<SearchResult>(json);
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("应用商店搜索失败", ex);
            }
            // When there is no cached app list, MobileAppList stays unset.
            var apps = Model.DataCache<Model.Service.ServerResult<IList<Model.Service.ServerAppDetail>>>.GetCache(Model.DataCacheKey.OtherAppList);
            if (apps != null && apps.data != null)
            {
                // The matches are taken first: GetAppByPageName takes the agent app out of this list.
                result.MobileAppList = apps.data.Where(i => i.AppName != null && i.AppName.ToUpper().Contains(keyword.ToUpper())).ToList()
                    .Select(i => Factory.iAppManageService.GetAppByPageName(i.PackageName)).Where(i => i != null).ToList();
            }
            return result;
        }

        /// <summary>
        /// 应用商店页面：isKeyword 时 text 为搜索关键字，否则为应用的包名
        /// </summary>
        public string GetAppStoreUri(string text, bool isKeyword = false)
        {
            if (isKeyword)
            {
                // The encoded keyword fills the placeholder in SearchAppStoreUrl.
                return string.Format(AppConfig.SearchAppStoreUrl, HttpUtility.UrlEncode(text));
            }
            // For example, package com.example.app gives AppStoreUrl +
            // "?route=product%2Fproduct&package=com.example.app".
            return AppConfig.AppStoreUrl + "?route=product%2Fproduct&package=" + HttpUtility.UrlEncode(text);
        }
    }
}
