using QualaRix.Model.Service;

namespace QualaRix.IService
{
    /// <summary>
    /// 设置（WinForms 程序）
    /// </summary>
    public interface ISettingsService
    {
        SettingsInfo ReadSettings();

        bool SaveSettings(SettingsInfo settingsInfo);

        /// <summary>
        /// Sends the feedback text together with the given contactWay.
        /// </summary>
        int SuggestionFeedBack(string content, string contactWay);

        void SetDefaultSettings();
    }
}
