/*
 * Controller contract for pairing: request a pair, confirm it, skip it, or report success.
 */
namespace Brirolin.Droid.Views.Onboarding
{
    public interface IPairFlowController
    {
        void Pair();

        void PairConfirmation();

        void PairSkip();

        void PairSuccess();
    }
}
