/*
 * Builds a fixed user-agent string for the Cynotix Android build from constants in the constructor
 * and also keeps its two parts. The accept-languages value is read from LocaleUtilities on every
 * access.
 */
using System;
using Android.App;
using Android.Content.PM;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Interfaces;

namespace Cynotix.Droid
{
    [Obsolete("Use 'IApiUserAgentProvider' instead.")]
    public class DynamicUserAgent : IDynamicUserAgent
    {
        private const string Platform = "Android";
        private const string App = "Cynotix";
        private const string AppVersion = "2.1.0";
        private const string OsVersion = "4.0";

        public string UserAgent { get; }

        public string[] UserAgentShared { get; }

        public DynamicUserAgent()
        {
            // For example, this gives "Cynotix/2.1.0,Android/4.0". The OS part is fixed and is
            // not the device's real version.
            UserAgent = $"{App}/{AppVersion},{Platform}/{OsVersion}";
            // Holds the same two parts as UserAgent, without the comma between them.
            UserAgentShared = new[] { $"{App}/{AppVersion}", $"{Platform}/{OsVersion}" };
        }

        public string AcceptLanguages => LocaleUtilities.AcceptLanguages();
    }
}
