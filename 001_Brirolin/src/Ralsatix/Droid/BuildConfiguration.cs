/*
 * Supplies the fixed settings the Ralsatix Android build reports through IBuildConfiguration, with
 * the grid guide, genre filter, app rating and adult channels turned off. A region is always
 * forced, a single remote-control service type is searched, and no remote is reported as
 * WSS-capable. DefaultSettings, ForcedRegion and RemoteControlSearchUrl each build a new object on
 * every read.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Models.Janrain;
using System.Collections.Generic;

namespace Ralsatix.Droid
{
    internal class BuildConfiguration : IBuildConfiguration
    {
        public bool AllowGridGuide => false;
        public bool ForceLowercaseTitles => false;
        public bool ShowcaseOnDemandEnabled => true;
        public bool TvGuideGenresEnabled => false;
        public bool TvGuideOnDemandEnabled => true;
        public bool RecordingEnabled => true;
        public bool AllowAppRating => false;

        /// <summary>
        /// BatId and RegionId are the two region values EpgService places into its now/next and
        /// event-detail URLs.
        /// </summary>
        public Region ForcedRegion => new Region
        {
            BatId = "280",
            RegionId = "1",
            Name = "Ralsatix",
            Postcode = ""
        };
        public bool AllowsAdultChannels => false;

        public string PrivacyUrl => "https://www.ralsatix.example/en/legal/privacy-policy";
        public string TermsUrl => "https://www.ralsatix.example/en/legal/terms-conditions";
        public string FaqsUrl => "http://www.ralsatix.example/help";
        public string ProblemsLoginUrl => "http://www.ralsatix.example/help";
        public string ContactUsUrl => "https://www.ralsatix.example/en/about#contacts";
        public string CaptureFlowName => "ralsatixMobile";
        public IList<string> RemoteControlSearchUrl => new List<string> { "urn:rc-ralsatix-ie:service:ralsatixrc:2" };

        public Settings DefaultSettings => new Settings
        {
            FirstRun = true,
            FirstReminderUse = true,
            LowData = false,
            Vibration = true
        };

        /// <summary>
        /// Ignores the argument and returns false for every service type, including the one listed
        /// in RemoteControlSearchUrl.
        /// </summary>
        public bool DoesDeviceSupportsWss(string searchUrl)
        {
            return false;
        }

        // Hardcoded fallback configuration
        public static readonly JrConfiguration FallbackJrConfiguration = new JrConfiguration()
        {
            RegistrationFormValue = "registrationForm",
            RegistrationFlowValue = "signInRalsatix",
            RegistrationFlowVersionValue = "20170829214507917518",
            LoginFormValue = "userInformationForm",
            LoginFlowValue = "signIn",
            ForgotPasswordFormValue = "forgotPasswordForm",
            ForgotPasswordFlowValue = "signIn",
            ClientIdValue = "YOUR_CLIENT_ID"
        };

        /// <summary>
        /// Fonts is created once per configuration instance and returned on every read.
        /// </summary>
        public string Platform { get; } = "android";
        public IFonts Fonts { get; } = new Fonts();
    }
}
