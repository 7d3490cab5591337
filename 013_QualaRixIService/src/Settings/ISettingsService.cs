/*
 * Contract with one call that applies default settings, with no arguments and no result.
 */
namespace QualaRix.IService.Settings
{
    public interface ISettingsService
    {
        void SetDefaultSettings();
    }
}
