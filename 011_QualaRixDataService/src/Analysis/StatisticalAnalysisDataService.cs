/*
 * Sends one usage record to the configured statistics URL and returns whether the reply contains
 * "true". The data string joins the MAC address, PC name, system type, screen size, IP address and
 * start time, and adds the end time only when one is given. It ends with a verification code made
 * by hashing twice with EncryptMD5String.HashString. A request that throws, or a reply without
 * "true", gives false.
 */
using System;
using System.Text;
using QualaRix.Common;
using QualaRix.Common.HttpClientService;
using QualaRix.IDataService.Analysis;

namespace QualaRix.DataService.Analysis
{
    public class StatisticalAnalysisDataService : IStatisticalAnalysisDataService
    {
        public bool Upload(string macAddress, string systemType, string screenSize,
            string ipAddress, string pcName, string startTime, string endTime = null)
        {
            //返回值
            var isSucceed = true;
            var subUrl = AppConfig.StatisticalAnalysisUrl;
            StringBuilder postData = new StringBuilder();
            postData.Append("mac=" + macAddress);
            postData.Append("&model=" + pcName);
            postData.Append("&sys_version=" + systemType);
            postData.Append("&resolution=" + screenSize);
            postData.Append("&ip=" + ipAddress);
            postData.Append("&opentime=" + startTime);
            // offtime is added only for a non-null, non-empty endTime, so a call made at start-up
            // sends only opentime.
            if (!string.IsNullOrEmpty(endTime))
            {
                postData.Append("&offtime=" + endTime);
            }
            // vcode is the uppercased hash of (hash of the MAC address plus
            // AppConfig.ConnectedDeviceFeedBackkCode).
            postData.Append("&vcode=" + EncryptMD5String.HashString(EncryptMD5String.HashString(macAddress)+AppConfig.ConnectedDeviceFeedBackkCode).ToUpper());
           var data = postData.ToString();
            try
            {
                var result = HttpClient.RequestData(subUrl, data);
                // Success is an ordinal, case-sensitive search for "true" anywhere in the reply.
                var index = result.IndexOf("true", StringComparison.Ordinal);
                if (index == -1)
                {
                    isSucceed = false;
                }
            }
            catch (Exception)
            {
                isSucceed = false;
            }
            return isSucceed;
        }
    }
}
