/*
 * Holds shared constant strings, mostly fragment names and setting keys, plus a click debounce
 * interval in milliseconds.
 */
namespace Brirolin.Shared.Constants
{
    public static class Constants
    {
        public const long ClickTimeDebounceMs = 1000;
        public const string HomeFragment = "home";
        public const string TVGuideFragment = "tvguide";
        public const string TVGridGuideFragment = "tvgridguide";
        public const string ShowcaseFragment = "showcase";
        public const string RecordingsFragment = "recordings";
        public const string OndemandFragment = "ondemand";
        public const string IsHomeVisible = "isHomeVisible";
        public const string RotateReload = "reload";

        public const string DefaultToNowNextKey = "nowNextKey";
        /// <summary>
        /// Unlike its neighbours, NowNextFilter is a static field rather than a const, so its value
        /// is read at run time instead of being compiled into callers.
        /// </summary>
        public static string NowNextFilter = "nowNextFilter";
        
        public const string IsFirstReminder = "isFirstReminder";
    }
}
