/*
 * Per-build settings: feature flags, fonts, a forced region, help and legal URLs, default settings
 * and the platform name. Every member is read-only apart from one query method.
 */
using Brirolin.Shared.Models;
using System;
using System.Collections.Generic;

namespace Brirolin.Shared.Interfaces
{
    public interface IBuildConfiguration
    {
        /// <summary>
        /// Five flags here are marked Obsolete in favour of IFeatureToggles2. Using them gives a
        /// compiler warning, not an error, so existing callers still build.
        /// </summary>
        [Obsolete("Use IFeatureToggles2 instead")]
        bool AllowGridGuide { get; }
        bool ForceLowercaseTitles { get; }
        [Obsolete("Use IFeatureToggles2 instead")]
        bool ShowcaseOnDemandEnabled { get; } // On Demand Showcase Feature toggle
        [Obsolete("Use IFeatureToggles2 instead")]
        bool TvGuideGenresEnabled { get; } // Tv Guide Genres Feature toggle -- Tv Guide -> Filters -> Genres
        [Obsolete("Use IFeatureToggles2 instead")]
        bool TvGuideOnDemandEnabled { get; } // On Demand Feature toggle
        [Obsolete("Use IFeatureToggles2 instead")]
        bool RecordingEnabled { get; } // Recordings Feature toggle
        bool AllowsAdultChannels { get; }
        bool AllowAppRating { get; }
        IFonts Fonts { get; }
        Region ForcedRegion { get; }
        string PrivacyUrl { get; }
        string TermsUrl { get; }
        string FaqsUrl { get; }
        string ProblemsLoginUrl { get; }
        string ContactUsUrl { get; }
        /// <summary>
        /// This is a list, so more than one remote control search URL can be configured.
        /// </summary>
        IList<string> RemoteControlSearchUrl { get; }
        Settings DefaultSettings { get; }
        string Platform { get; }

        /// <summary>
        /// Takes a search URL and answers whether the device supports WSS for it.
        /// </summary>
        bool DoesDeviceSupportsWss(string searchUrl);
    }
}
