/*
 * Exposes user name, email, mode, access token and client session id as static string properties
 * stored in the platform settings store. Each getter returns an empty string when its key is
 * absent. Each setter writes the value straight through to the store.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace BelbeVo.Repository
{
    public static class Settings
    {
        /// <summary>
        /// Resolved from the plugin on every access rather than cached here.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;
        const string SettingsKey = "settings_key";
        static readonly string SettingsDefault = string.Empty;

        public static string Username
        {
            // The key strings identify stored values, so renaming one makes previously saved
            // values unreadable.
            get => AppSettings.GetValueOrDefault("username", SettingsDefault);
            set => AppSettings.AddOrUpdateValue("username", value);
        }
        public static string Email
        {
            get => AppSettings.GetValueOrDefault("email", SettingsDefault);
            set => AppSettings.AddOrUpdateValue("email", value);
        }
        public static string Mode
        {
            get => AppSettings.GetValueOrDefault("mode", SettingsDefault);
            set => AppSettings.AddOrUpdateValue("mode", value);
        }        

        public static string AccessToken
        {
            get => AppSettings.GetValueOrDefault("accesstoken", SettingsDefault);
            set => AppSettings.AddOrUpdateValue("accesstoken", value);
        }

        public static string clientSessionId
        {
            // The key uses different casing from the property name. Reads and writes must keep
            // using exactly "ClientSessionID".
            get => AppSettings.GetValueOrDefault("ClientSessionID", SettingsDefault);
            set => AppSettings.AddOrUpdateValue("ClientSessionID", value);
        }

    }
}
