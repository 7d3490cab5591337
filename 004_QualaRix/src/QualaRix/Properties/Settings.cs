using System.Configuration;

namespace QualaRix.Properties
{
    /// <summary>
    /// The program's user settings: w is the main window's handle, which a second start reads to
    /// hand an .apk over to the running program.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int w
        {
            get { return (int)this["w"]; }
            set { this["w"] = value; }
        }
    }
}
