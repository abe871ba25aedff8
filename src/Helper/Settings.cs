using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Nortabex.Helper
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// CrossSettings.Current is read again on every access.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// GeneralSettings returns "yes" until something is written.
        /// </summary>
        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = "yes";

        #endregion

        #region Settings


        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }

        /// <summary>
        /// The stored key is "id_day_key". Changing the string would lose saved values. The default
        /// true makes a fresh install start in day mode.
        /// </summary>
        private const string IsDayKey = "id_day_key";
        public static bool IsDay
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsDayKey, true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsDayKey, value);
            }
        }

        /// <summary>
        /// Holds comma-separated integer tip ids. TipsSingleton parses it with int.Parse, so only
        /// integers may be written.
        /// </summary>
        private const string SeenTipsKey = "seen_tips_key";
        private static readonly string SeenTipsDefault = "";
        public static string SeenTips
        {
            get
            {
                return AppSettings.GetValueOrDefault(SeenTipsKey, SeenTipsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SeenTipsKey, value);
            }
        }



        #endregion
    }
}
