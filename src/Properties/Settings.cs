namespace MonitorBright.Properties
{
    internal sealed partial class Settings
    {
        public Settings()
        {
            SettingsSaving += new System.Configuration.SettingsSavingEventHandler(Settings_SettingsSaving);
        }

        /// <summary />
        private void Settings_SettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Mono writes a Color that was read but never set as a blank, which reads back as
            // Color.Empty; setting it makes it serialize.
            Color = Color;
        }
    }
}
