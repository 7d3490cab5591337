/*
 * Contract for gathering phone details, memory, apps, contacts and call history. GetSNAppVersion
 * is the only member that returns a value, an int.
 */
namespace QualaRix.IService.Base
{
    public interface IGetPhoneInfoService
    {
        void GetNecessaryPhoneInfo();
        void GetUnNecessaryPhoneInfo();
        void GetPhoneAboutInfo();
        void GetPhoneMemoryInfo();
        void GetPhoneAppInfo();
        int GetSNAppVersion();
        void GetContactsList();
        void GetCallHistoryList();
        
    }
}
