/*
 * Declares one call that uploads machine details with a start and an optional end time, returning
 * a bool.
 */
namespace QualaRix.IDataService.Analysis
{
    public interface IStatisticalAnalysisDataService
    {
        bool Upload(string macAddress, string systemType, string screenSize, string ipAddress, string pcName, string startTime, string endTime = null);
    }
}
