/*
 * Controller contract with one call that starts the discovery step and one that completes it.
 */
namespace Brirolin.Droid.Views.Onboarding
{
    public interface IDiscoveryFlowController
    {
        void StartDiscovery();

        void CompleteDiscovery();
    }
}
