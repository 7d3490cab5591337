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

namespace QualaRix.Service.Search
{
    public class SearchService : ISearchService
    {
        private readonly ISearchDataService searchService = new SearchDataService();

        private readonly IContactsService contactsService = new ContactsService();

        private readonly ISmsService smsService = new SmsService();

        /// <summary>
        /// Works synchronously on the calling thread and returns a task that only wraps the
        /// finished result. On success Result is 0 and Data is set; after an exception the failure
        /// is only logged and the result keeps its defaults.
        /// </summary>
        public Task<ClientResult<ResultSearch>> SearchAsync(string keyword)
        {
            var result = new ClientResult<ResultSearch>();

            var t = new ResultSearch();
            try
            {
                LoggingHelper.Debug("SearchAsync In↓↓↓↓↓↓↓↓");
                //search appstore
                var searchAppStoreAppResult = this.searchService.SearchAppStoreAsync(keyword).Result;
                if (searchAppStoreAppResult.result == 0)
                {
                    t.AppStoreAppList = searchAppStoreAppResult.data;
                }
                LoggingHelper.Debug("Ready for GetContactsListGroupAsync");
                //search contacts
                if (ServiceLocator.Current.GetInstance<AppContext>().IsConnect == Model.Client.DefineEventArgs.ConnectStatus.登录成功)
                {
                    var contactsList = this.contactsService.GetContactsListGroupAsync();
                    // A null or empty source leaves the matching list unset rather than empty.
                    if (contactsList != null && contactsList.Count != 0)
                    {
                        // Case-insensitive substring match through ToUpper, and null fields never
                        // match. An empty keyword matches every entry that has a non-null name or
                        // number.
                        var tempContactsList = contactsList.Where(i => (i.FullName != null && i.FullName.ToUpper().Contains(keyword.ToUpper())) || (i.PhoneNumber != null && i.PhoneNumber.ToUpper().Contains(keyword.ToUpper()))).ToList();
                        t.ContactsList = tempContactsList;
                    }
                    LoggingHelper.Debug("End GetContactsListGroupAsync");
                    LoggingHelper.Debug("Ready for GetSmsListCacheAsync");
                    var smsList = this.smsService.GetSmsListCacheAsync();
                    if (smsList != null && smsList.Count != 0)
                    {
                        var msgSmsList = smsList.Where(i => i.body != null && i.body.ToUpper().Contains(keyword.ToUpper())).ToList();
                        t.SMSList = msgSmsList;
                    }
                    LoggingHelper.Debug("End GetSmsListCacheAsync");
                    LoggingHelper.Debug("Ready for GetMyAppList");
                    var myAppList = ServiceLocator.Current.GetInstance<AppContext>().MyAppList;
                    if (myAppList != null && myAppList.Count != 0)
                    {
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
            return Task.Factory.StartNew(() => result);

        }
    }
}
