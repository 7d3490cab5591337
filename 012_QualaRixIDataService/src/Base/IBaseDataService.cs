/*
 * Defines queries for phone details, memory and suite version, plus a fetch-all call that returns
 * nothing.
 */
using QualaRix.Model.Client;

namespace QualaRix.IDataService.Base
{
    public interface IBaseDataService
    {
        void GetAllPhoneInfo();

        AboutPhone GetAboutPhoneInfo();

        PhoneMemory GetPhoneMemoryInfo();

        SuiteApkInfo GetSNSuiteVersion();
    }
}
