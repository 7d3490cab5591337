/*
 * Reports one client session to the statistics data service, along with the machine's MAC address,
 * screen size, OS version, IP address and brand. When openOrClose is true, the start time is sent
 * with a null end time. When it is false, the current time, converted by ConvertDateTimeInt, is
 * sent as the end time. The data service's boolean is returned unchanged.
 */
using QualaRix.Common.Tools;
using QualaRix.DataService.Analysis;
using QualaRix.IDataService.Analysis;
using QualaRix.IService.Analysis;
using System;

namespace QualaRix.Service.Analysis
{
    public class StatisticalAnalysisService : IStatisticalAnalysisService
    {
        IStatisticalAnalysisDataService iStatisticalAnalysisDataService;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StatisticalAnalysisService()
        {

            iStatisticalAnalysisDataService = new StatisticalAnalysisDataService();
        }

        public bool Upload(bool openOrClose, string startTime)
        {
            bool result = true;
            string mac = ComputerInfoHelper.GetMacAddress();
            string screenvalue = ComputerInfoHelper.GetScreenSize();
            string os = QualaRix.Common.SystemVersion.OSVersion();
            string ip = ComputerInfoHelper.GetIPAddress();
            string pcbrand = ComputerInfoHelper.GetComputerBrand();
            if (openOrClose)
            {
                result=iStatisticalAnalysisDataService.Upload(mac, os, screenvalue, ip, pcbrand, startTime, null);
            }
            else
            {
                // End time is taken at the moment of the call, so this branch should run when the
                // session ends.
                string endTime= ConvertDateTime.ConvertDateTimeInt(DateTime.Now);
                result = iStatisticalAnalysisDataService.Upload(mac, os, screenvalue, ip, pcbrand, startTime, endTime);
            }
            return result;
        }
    }
}
