/*
 * Contract with one Upload call taking a bool flag and a start-time string, returning bool.
 */
namespace QualaRix.IService.Analysis
{
    public interface IStatisticalAnalysisService
    {
        bool Upload(bool openOrClose, string startTime);
    }
}
