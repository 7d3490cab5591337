/*
 * Reuses ServerSuiteApkInfo unchanged, adding nothing to its VersionCode.
 */
namespace QualaRix.Model.Service
{
    public class SuiteApkInfo:ServerSuiteApkInfo
    {
    }
}
