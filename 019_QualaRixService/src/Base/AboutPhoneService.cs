/*
 * Both public methods queue the same background job on the thread pool. That job builds a BaseInfo
 * and calls its three gathering methods in a fixed order, and the callers get nothing back.
 */
using QualaRix.Common.ADB;
using QualaRix.Communicate;
using QualaRix.IService;
using System.Threading;

namespace QualaRix.Service.Base
{
    public class AboutPhoneService : IAboutPhoneService
    {
        public void GetPhoneAboutInfo()
        {
            // Returns at once; the gathering, and any exception from it, happen on a pool thread.
            ThreadPool.QueueUserWorkItem(ThreadProcGetBaseInfo);
        }

        public void GetPhoneMemoryInfo()
        {
            ThreadPool.QueueUserWorkItem(ThreadProcGetBaseInfo);
        }

        private void ThreadProcGetBaseInfo(object state)
        {
            BaseInfo baseInfo = new BaseInfo();
            baseInfo.AboutPhone();
            baseInfo.Baseinfo();
            baseInfo.AppVersionAction();
        }
    }
}
