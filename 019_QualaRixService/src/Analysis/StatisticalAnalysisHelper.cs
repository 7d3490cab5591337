using System;
using System.Diagnostics;
using QualaRix.Common.Tools;
using QualaRix.Service.Analysis;

namespace QualaRix.StatisticalAnalysis
{
    /// <summary>
    /// 程序打开、关闭统计上报：打开时间取本进程的启动时间
    /// </summary>
    public class StatisticalAnalysisHelper
    {
        public static readonly StatisticalAnalysisHelper Instance = new StatisticalAnalysisHelper();

        public bool Upload(bool openOrClose)
        {
            // Open and close reports alike send this process's start time, not the time of the
            // call.
            string startTime = ConvertDateTime.ConvertDateTimeInt(Process.GetCurrentProcess().StartTime);
            return new StatisticalAnalysisService().Upload(openOrClose, startTime);
        }
    }
}
