namespace MonitorBright.Properties
{
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0.5")]
        public double Opacity
        {
            get
            {
                return (double)this["Opacity"];
            }
            set
            {
                this["Opacity"] = value;
            }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("Black")]
        public System.Drawing.Color Color
        {
            get
            {
                return (System.Drawing.Color)this["Color"];
            }
            set
            {
                this["Color"] = value;
            }
        }
    }
}
