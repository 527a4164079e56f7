/*
 * Holds the fixed analytics strings for the shared code. Top-level constants name events and the
 * entries attached to them, and three nested classes group guide views, login-flow steps and
 * duration labels. Nothing here has behaviour. Because these are const fields, C# copies each
 * value into every assembly that reads it at compile time, so a changed value reaches another
 * assembly only after that assembly is rebuilt.
 */
namespace Brirolin.Shared.Analytics
{
    public sealed class Tags
    {
        // event names
        public const string RemoteRecord = "Remote Record";
        public const string RemoteControl = "Remote Control";
        public const string RemoteManagement = "Remote Management";
        public const string Reminders = "Reminders";
        public const string Startup = "Startup";
        /// <summary>
        /// This is spelled "Log In", while LoginFlow.Login below is "Login", so the two never
        /// compare equal.
        /// </summary>
        public const string Login = "Log In";
        public const string Registration = "Registration";
        public const string UserActions = "User Actions";
        public const string GridGuide = "Grid Guide";
        /// <summary>
        /// The text is "Review Call to Action", longer than the member name suggests.
        /// </summary>
        public const string Review = "Review Call to Action";
        public const string Navigation = "Navigation";
        public const string Monitoring = "Monitoring";
        public const string ScreenView = "Screen View Times";
        public const string DeepLink = "Deep Link";
        public const string Experiments = "Experiments";

        // event property entries
        public const string RecordEpisode = "Record Episode";
        public const string RecordSeries = "Record Series";
        /// <summary>
        /// The text is just "Connection", without the "Record" prefix that the member name carries.
        /// </summary>
        public const string RecordConnection = "Connection";

        public const string WatchOnTvLive = "Watch On TV - Live";
        public const string WatchOnTvOnDemand = "Watch On TV - On Demand";
        public const string WatchOnTvRecorded = "Watch On TV - Recorded";
        public const string LaunchOnTv = "Launch On TV";
        public const string LaunchOnDevice = "Launch On Device";
        public const string InstallOnDevice = "Install On Device";

        /// <summary>
        /// The delete and cancel entries put an action prefix before the same three connection
        /// suffixes that RecordWifiRc, RecordWifiNoRc and RecordMobile carry on their own further
        /// down, so these strings are built from separate literals.
        /// </summary>
        public const string DeleteWifiRc = "Delete: Wifi - RC";
        public const string DeleteWifiNoRc = "Delete: Wifi - No RC";
        public const string DeleteMobile = "Delete: Mobile";

        public const string CancelWifiRc = "Cancel: Wifi - RC";
        public const string CancelWifiNoRc = "Cancel: Wifi - No RC";
        public const string CancelMobile = "Cancel: Mobile";

        public const string SetReminder = "Set Reminder";
        public const string CancelReminder = "Cancel Reminder";

        public const string UserLoggedIn = "User Logged In";
        public const string UserNotLoggedIn = "Not Logged In";
        public const string UserLogsIn = "User Logs In";
        public const string UserSkipsLogIn = "User Skips Login";
        public const string UserLoggedOut = "User Logged Out";

        public const string UserCompletesRegistration = "User Completes Registration";
        public const string SearchPerformed = "Search Performed";

        public const string FilterShowcase = "Filter Showcase";
        public const string FilterTvGuide = "Filter TV Guide";
        public const string FilterMyTv = "Filter My TV";
        public const string Channel = "Channel";

        public const string ReviewHappy = "Happy";
        public const string ReviewSad = "Sad";
        public const string ReviewDismiss = "Dismiss";
        public const string ReviewPlayStore = "Go to Play Store";
        public const string ReviewEmail = "Send Email";

        /// <summary>
        /// Searched has exactly the same text as SearchPerformed above, "Search Performed", so
        /// anything that compares values cannot tell which constant produced it.
        /// </summary>
        public const string Searched = "Search Performed";
        /// <summary>
        /// Guide.Now below also has the text "Now", so equal strings can come from different
        /// constants.
        /// </summary>
        public const string GridGuideNow = "Now";
        public const string GridGuideTonight = "Tonight";

        public const string TvGuideNavDayOffset = "Nav Day Offset";
        public const string FurthestViewedChannel = "Furthest Viewed Channel";
        public const string ZoomNavigation = "Zoom Navigation";

        public const string ScreenChange = "Screen Change";
        public const string ShowcaseEventViewed = "Showcase Event Viewed";
        public const string EventViewed = "Event Viewed";

        /// <summary>
        /// These values are bare words ("Tab", "Swipe", "Calendar") and do not repeat the
        /// ScreenChange text that their member names start with.
        /// </summary>
        public const string ScreenChangeTab = "Tab";
        public const string ScreenChangeSwipe = "Swipe";
        public const string ScreenChangeCalendar = "Calendar";

        public const string TVGridGuideQuickView = "TV Grid Guide Quick View";

        //Quick delete from My TV
        public const string QuickMyTvDeleteDismiss = "My TV Quick Delete Dismiss";
        public const string QuickMyTvDeleteOpen = "My TV Quick Delete Open";
        public const string QuickMyTvDeleteEpisode = "My TV Quick Delete Episode";
        public const string QuickMyTvDeleteSeries = "My TV Quick Delete Series";

        public const string JanRain = "JanRain";

        public const string RecordWifiRc = "Wifi - RC";
        public const string RecordWifiNoRc = "Wifi - No RC";
        public const string RecordMobile = "Mobile";
        public const string RecordNoConnection = "No Connection";
        public const string RecordFailed = "Record Failed";

        public const string IsPaired = "Is Paired";
        public const string IsNotPaired = "Is Not Paired";

        public const string RecordAttempt = "Record Attempt";

        /// <summary>
        /// Unlike the other entries, these two values have no spaces, so any match against them
        /// must use the text exactly as written.
        /// </summary>
        public const string TokenRefreshFailure = "TokenRefreshFailure";
        public const string MultipleLoginAttemptFailure = "MultipleLoginAttemptFailure";

        /// <summary>
        /// From here down the constants are screen titles. BoxScan's text is "RC Box Search" and
        /// Fsid's is the upper-case "FSID", so the member names are not a reliable guide to the
        /// strings.
        /// </summary>
        public const string Settings = "Settings";
        public const string Showcase = "Showcase";
        public const string TvGuide = "TV Guide";
        public const string Search = "Search";
        public const string SearchResults = "Search Results";
        public const string MyTv = "My TV";
        public const string MyTvEpisodeList = "My TV Episode List";
        public const string Home = "Home";
        public const string WhatsNew = "What's New";
        public const string Fsid = "FSID";
        public const string Zoom = "Zoom";
        public const string BoxScan = "RC Box Search";
        public const string Splash = "Splash";
        public const string OnTv = "On TV";
        public const string OnDemand = "On Demand";
        public const string OnDemandDetail = "On Demand Detail";
        public const string Planned = "Planned";
        public const string Recordings = "Recordings";

        /// <summary>
        /// The nested classes are reached as Tags.Guide, Tags.LoginFlow and Tags.TimeIntervals.
        /// Guide.Now shares its text with GridGuideNow above.
        /// </summary>
        public sealed class Guide
        {
            public const string Now = "Now";
            public const string Next = "Next";
            public const string Later = "Later";
            public const string Earlier = "Earlier";
            public const string NowNext = "Now/Next";
            public const string Grid = "Grid";
        }

        public sealed class LoginFlow
        {
            public const string Login = "Login";
            public const string Register = "Register";
            public const string Pairing = "Pairing";
            /// <summary>
            /// PairingConfirm and PostcodeConfirm are the Pairing and Postcode texts with "
            /// Confirm" appended.
            /// </summary>
            public const string PairingConfirm = "Pairing Confirm";
            public const string Postcode = "Postcode";
            public const string PostcodeConfirm = "Postcode Confirm";
        }

        /// <summary>
        /// Tags.TimeIntervals holds the same eleven labels as the top-level TimeIntervals class,
        /// but it has no thresholds and no IntervalForTime. The two sets are separate constants, so
        /// a label changed in one stays unchanged in the other.
        /// </summary>
        public sealed class TimeIntervals
        {
            /// <summary>
            /// Each label covers a 2-second span, with "&lt;2s" and "&gt;20s" as the open-ended
            /// ends.
            /// </summary>
            public const string LessThanTwo = "<2s";
            public const string TwoToFour = "2s-4s";
            public const string FourToSix = "4s-6s";
            public const string SixToEight = "6s-8s";
            public const string EightToTen = "8s-10s";
            public const string TenToTwelve = "10s-12s";
            public const string TwelveToFourteen = "12s-14s";
            public const string FourteenToSixteen = "14s-16s";
            public const string SixteenToEighteen = "16s-18s";
            public const string EighteenToTwenty = "18s-20s";
            public const string GreaterThanTwenty = ">20s";
        }
    }
}
