/*
 * Controller contract for login and registration: it starts each step, reports success or
 * confirmation, or skips both.
 */
namespace Brirolin.Droid.Views.Onboarding
{
    public interface ILoginFlowController
    {
        void StartLogin();

        void LoginSuccess();

        void StartRegister();

        void RegisterSuccess();

        void RegisterConfirmed();

        void LoginAndRegisterSkip();
    }
}
