/*
 * Answers feature switches by exact name: TvGuideGrid, WatchOnDevice and ShowcaseOnDemandEnabled
 * are on, and every other name, including JumpChannelEPG and SearchEPG, is off.
 */
using Brirolin.Shared;

namespace Brirolin.Droid
{
	public class FeatureToggles : IFeatureToggles2
	{
		public bool IsEnabled(string featureName)
        {
            switch (featureName)
            {
                case "TvGuideGrid":
                    return true;
                case "WatchOnDevice":
                    return true;
                case "ShowcaseOnDemandEnabled":
                    return true;

                case "JumpChannelEPG":
                    return false;
                case "SearchEPG":
                    return false;
            }

            return false;
        }
    }
}
