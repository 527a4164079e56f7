/*
 * Setting key names as string constants, each equal to its member name. A misspelt key then fails
 * at compile time rather than reading an unrelated setting.
 */
namespace Brirolin.Shared.Interfaces
{
    public static class SettingsKeys
    {
        public const string HasAppLaunchedBefore = "HasAppLaunchedBefore";
        public const string HasEverSetReminder = "HasEverSetReminder";
        /// <summary>
        /// Unlike the others, this value ends in Key, matching its member name.
        /// </summary>
        public const string HasShownGridCalloutKey = "HasShownGridCalloutKey";
        public const string ShowAdultChannels = "ShowAdultChannels";
        public const string VibrationAllowed = "VibrationAllowed";
        public const string LowData = "LowData";
    }
}
