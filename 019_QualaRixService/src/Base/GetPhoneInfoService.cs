/*
 * Collects phone data from the base data, app, SMS and contacts services and stores each result on
 * the shared AppContext. About info, memory and the SMS list are also published as a
 * PhoneCommunicateEvent through the Prism event aggregator, tagged with a PhoneMessageType so
 * subscribers can tell them apart. GetNecessaryPhoneInfo loads memory on the caller's thread,
 * retrying until the phone answers. GetUnNecessaryPhoneInfo starts the remaining loads as
 * independent background tasks and returns without waiting for them, so they finish in no fixed
 * order.
 */
using System;
using QualaRix.IService.Base;
using QualaRix.Model.Client;
using CommonServiceLocator;
using QualaRix.IDataService.Base;
using QualaRix.DataService.Base;
using QualaRix.Common;
using QualaRix.IService.App;
using QualaRix.Service.App;
using System.Collections.ObjectModel;
using System.Reflection;
using QualaRix.IService.Contacts;
using Microsoft.Practices.Prism.Events;
using QualaRix.Common.Tools;
using System.Threading;
using System.Threading.Tasks;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.Service.Base
{
    public class GetPhoneInfoService : IGetPhoneInfoService
    {

        /// <summary>
        /// Both services are resolved once, when the instance is created, so the service locator
        /// must already be configured before this class is constructed.
        /// </summary>
        readonly IBaseDataService  ibaseDataService = ServiceLocator.Current.GetInstance<BaseDataService>();
        readonly IAppService iAppService = ServiceLocator.Current.GetInstance<AppService>();
        /// <summary>
        /// 获取手机必须信息服务（进去连接界面）
        /// </summary>
        public void GetNecessaryPhoneInfo() 
        {
            GetPhoneMemoryInfo();
        }
        /// <summary>
        /// 获取手机非必须信息服务（进去UI界面）
        /// </summary>
        public void GetUnNecessaryPhoneInfo() 
        {
            try
            {
                // Exceptions thrown inside these tasks stay on the returned Task objects, which
                // are not awaited. The catch below only sees failures that happen while the tasks
                // are being scheduled.
                var aboutInfoTask = Task.Factory.StartNew(GetPhoneAboutInfo);
                var appTask = Task.Factory.StartNew(GetAppList);
                var smsTask = Task.Factory.StartNew(GetSMSList);
                var notifySms = Task.Factory.StartNew(GetNotiySMS);
                var contactTask = Task.Factory.StartNew(GetContactsList);
                var callLogTask = Task.Factory.StartNew(GetCallHistoryList);
            }
            catch (System.Exception ex)
            {
                LoggingHelper.Error("获取手机信息服务异常", ex, true);
            }
        }

        //加载app实体（慢加载实体app列表）
        private void GetAppList()
        {
            // Each flag value is loaded on its own task, so the two lists can arrive in either
            // order.
            Task.Factory.StartNew(() =>iAppService.GetAppList(false));
            Task.Factory.StartNew(() => iAppService.GetAppList(true));
        }
        public void GetPhoneAppInfo()
        {
        }
        /// <summary>
        /// 获取手机关于信息
        /// </summary>
        public void GetPhoneAboutInfo()
        {
            AboutPhone responseData = new AboutPhone();           
                responseData = ibaseDataService.GetAboutPhoneInfo();
                // The value is stored on AppContext before the event is published, so subscribers
                // that read AppContext see the new data.
                ServiceLocator.Current.GetInstance<Common.AppContext>().AboutPhoneInfo = responseData;
                var phoneCommunicateEventArgs = new PhoneCommunicateEventArgs<object>();
                phoneCommunicateEventArgs.phoneMessageType = PhoneMessageType.PhoneAboutInfo;
                phoneCommunicateEventArgs.Data = responseData;
                //这边为了兼容外部实体传递方式，用obejct
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<QualaRix.IService.DefineEvents.PhoneCommunicateEvent>().Publish(phoneCommunicateEventArgs);
           
        }   
        /// <summary>
        /// 获取手机内存信息
        /// </summary>
        public void GetPhoneMemoryInfo()
        {
            int haveNumber = 0;
            PhoneMemory responseData = new PhoneMemory();
            // A non-empty totalROM counts as a valid reply. Attempts run while haveNumber is 0
            // through 10, which makes 11 calls with a 500 ms pause after each failure, about 5.5 s
            // in all. When haveNumber reaches 11 the method throws.
            while (true)
            {
                if (haveNumber > 10)
                {
                    throw new Exception("手机通信异常");
                }
                responseData = ibaseDataService.GetPhoneMemoryInfo();
                if (!string.IsNullOrEmpty(responseData.totalROM))
                {
                    break;
                }
                Thread.Sleep(500);
                haveNumber++;
            }
            ServiceLocator.Current.GetInstance<Common.AppContext>().PhoneMemoryInfo = responseData;
            var phoneCommunicateEventArgs = new PhoneCommunicateEventArgs<object>();
            phoneCommunicateEventArgs.phoneMessageType = PhoneMessageType.PhoneMemory;
            //这边为了兼容外部实体传递方式，用obejct
            phoneCommunicateEventArgs.Data = responseData;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<QualaRix.IService.DefineEvents.PhoneCommunicateEvent>().Publish(phoneCommunicateEventArgs);
        }

        public void GetSMSList()
        {
            var smsService = ServiceLocator.Current.GetInstance<QualaRix.IService.ISmsService>();
            var responseTask = smsService.GetSmsListAsync();
            // Result blocks this background task until the SMS list arrives. Any failure surfaces
            // here wrapped in an AggregateException.
            ClientResult<ObservableCollection<SMS>> responseData = responseTask.Result;

                // Only the Data payload is kept and published. The rest of the ClientResult is
                // discarded.
                ServiceLocator.Current.GetInstance<Common.AppContext>().SmsList = responseData.Data;

                var phoneCommunicateEventArgs = new PhoneCommunicateEventArgs<object>();
                phoneCommunicateEventArgs.phoneMessageType = PhoneMessageType.SMSList;
                phoneCommunicateEventArgs.Data = responseData.Data;
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<QualaRix.IService.DefineEvents.PhoneCommunicateEvent>().Publish(phoneCommunicateEventArgs);
        }

        public void GetNotiySMS()
        {
            var smsService = ServiceLocator.Current.GetInstance<QualaRix.IService.ISmsService>();
            // Nothing from this call is kept, and no event is published here.
            smsService.NotifySmsAsync();
        }

        public void GetContactsList()
        {
            var contactsService = ServiceLocator.Current.GetInstance<IContactsService>();
            // Contacts and call history are only stored on AppContext. Unlike the SMS list, no
            // event is published for them.
            var list = contactsService.GetContactsListAsync().Data;
            ServiceLocator.Current.GetInstance<Common.AppContext>().ContastsList = list;
   
        }

        public void GetCallHistoryList()
        {
            var contactsService = ServiceLocator.Current.GetInstance<IContactsService>();
            var list = contactsService.GetCallHistoryListAsync().Data;
            ServiceLocator.Current.GetInstance<Common.AppContext>().CallHistoryList = list;
        }

        public int GetSNAppVersion()
        {
            int versionCode = 1;
            // The version comes from the versionCode of the SN suite info returned by the base
            // data service.
            versionCode = ibaseDataService.GetSNSuiteVersion().versionCode;
            return versionCode;

        }
    }

}
