using Brirolin.Shared.Models;

namespace Brirolin.Droid.Views.Onboarding
{
    /// <summary>
    /// Controller contract that prompts for a region, confirms a given Region, and reports either
    /// confirmation or a skip.
    /// </summary>
    public interface IRegionFlowController
    {
        void PromptForRegion();

        void ConfirmRegion(Region region);

        void RegionConfirmed();

        void RegionSkip();
    }
}
