/*
 * Declares feature-toggle names and two ways to read toggles. The obsolete IFeatureToggles has
 * four fixed bool properties, while IFeatureToggles2 looks a toggle up by name string;
 * FeatureToggleKeys holds five such names, each with text equal to its member name.
 */
using System;

namespace Brirolin.Shared
{
    public static class FeatureToggleKeys
    {
        public const string TvGuideGrid = "TvGuideGrid";
        public const string WatchOnDevice = "WatchOnDevice";
        public const string ShowcaseOnDemandEnabled = "ShowcaseOnDemandEnabled";
        public const string SearchEPG = "SearchEPG";
        public const string JumpChannelEPG = "JumpChannelEPG";
    }

    /// <summary>
    /// Obsolete is given only a message, so code using this interface still compiles, with a
    /// warning rather than an error.
    /// </summary>
    [Obsolete("Use IFeatureToggles2 instead")]
    public interface IFeatureToggles
    {
        bool RemoteRecordEnabled { get; }
        bool TvGuideGenresEnabled { get; }
        bool TvGuideOnDemandEnabled { get; }
        bool WatchOnTvEnabled { get; }
    }


    public interface IFeatureToggles2
    {
        bool IsEnabled(string featureName);
    }
}
