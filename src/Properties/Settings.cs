using System.Configuration;

namespace IxbeZo.Properties
{
    /// <summary>
    /// The user's settings: CurrentConfig is the config file saved on close and opened at the
    /// next start (empty at first).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CurrentConfig
        {
            get { return (string)this["CurrentConfig"]; }
            set { this["CurrentConfig"] = value; }
        }
    }
}
