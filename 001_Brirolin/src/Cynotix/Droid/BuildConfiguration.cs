/*
 * Supplies the fixed settings the Cynotix Android build reports through IBuildConfiguration:
 * feature switches, help and legal links, default user settings, the service types searched for
 * remote controls, and a static fallback sign-in configuration. The only state kept between calls
 * is the Fonts instance and the static fallback. DefaultSettings and RemoteControlSearchUrl build
 * a new object on every read, so a caller that changes one does not affect the next.
 */
using System;
using System.Collections.Generic;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Models.Janrain;

namespace Cynotix.Droid
{
    internal class BuildConfiguration : IBuildConfiguration
    {
        /// <summary>
        /// Shared by RemoteControlSearchUrl and DoesDeviceSupportsWss, so the listed service type
        /// and the one reported as WSS-capable stay the same string.
        /// </summary>
        private const string CynotixUrn = "urn:rc-cynotix-tv:service:cynotixrc:3";
        private const string IxririoUrn = "urn:rc-ixririo-tv:service:ixririorc:1";
        public bool AllowGridGuide => true;
        public bool ForceLowercaseTitles => true;
        public bool ShowcaseOnDemandEnabled => true;
        public bool TvGuideGenresEnabled => true;
        public bool TvGuideOnDemandEnabled => true;
        public bool RecordingEnabled => true;

        /// <summary>
        /// Returns null, unlike the Ralsatix build, which returns a fixed region.
        /// </summary>
        public Region ForcedRegion => null;
        public bool AllowsAdultChannels => true;
        
        public bool AllowAppRating => true;

        public string PrivacyUrl => "https://www.cynotix.example/privacy-policy";
        public string TermsUrl => "https://www.cynotix.example/app-terms";
        public string FaqsUrl => "https://www.cynotix.example/help/what-do-i-need";
        public string ProblemsLoginUrl => "https://www.cynotix.example/help/forgotten-password/";
        public string ContactUsUrl => "";
        public string CaptureFlowName => "standard";

        public Settings DefaultSettings => new Settings
        {
            FirstRun = true,
            FirstReminderUse = true,
            LowData = false,
            Vibration = true
        };

        /// <summary>
        /// Both URN types are searched, but only the Cynotix URN reports WSS support.
        /// </summary>
        public IList<string> RemoteControlSearchUrl => new List<string>(
            new[]
            {

                IxririoUrn,
                CynotixUrn
            });

        public bool DoesDeviceSupportsWss(string searchUrl)
        {
            // Null, empty or whitespace input returns false before anything is logged.
            if (string.IsNullOrWhiteSpace(searchUrl)) return false;
            Console.WriteLine("DoesDeviceSupportsWss - searchUrl '" + searchUrl + "' and CynotixUrn is " + CynotixUrn);
            // Matches case-insensitively under the current culture, so an upper-case copy of
            // CynotixUrn still returns true, while IxririoUrn and any other string return false.
            return searchUrl.Equals(CynotixUrn, StringComparison.CurrentCultureIgnoreCase);
        }

        public string Platform { get; } = "android";

        public IFonts Fonts { get; } = new Fonts();

        // Hardcoded fallback configuration
        public static readonly JrConfiguration FallbackJrConfiguration = new JrConfiguration()
        {
            RegistrationFormValue = "registrationForm",
            RegistrationFlowValue = "signIn",
            RegistrationFlowVersionValue = "20161028014532191630",
            LoginFormValue = "userInformationForm",
            LoginFlowValue = "signIn",
            ForgotPasswordFormValue = "forgotPasswordForm",
            ForgotPasswordFlowValue = "signIn",

            ClientIdValue = "YOUR_CLIENT_ID"
        };
    }
}
