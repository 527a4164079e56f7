/*
 * Shows the registration confirmation with the current user's email read from the stored settings.
 * Continue calls RegisterConfirmed on the hosting login flow activity.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Views.Onboarding
{
    public class RegisterConfirmationFragment : BaseFullScreenFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_register_confirmation, container, false);
            var settingsRepository = ServiceLocator.Container.Resolve<IDatastore<Settings>>();
            var settings = settingsRepository.RetrieveData();
            var email = settings?.CurrentUser;

            var emailText = view.FindViewById<TextView>(Resource.Id.email_text);
            // The text is the sent message, a space, the email, a blank line and then the check
            // message. With no stored settings the email is null, and string.Format writes it as
            // empty.
            emailText.Text = string.Format("{0} {1}{2}{2}{3}", GetString(Resource.String.registration_sent), email, System.Environment.NewLine, GetString(Resource.String.registration_check));

            var continueButton = view.FindViewById<Button>(Resource.Id.continue_button);
            continueButton.Click += ContinueButton_Click;

            return view;
        }

        private void ContinueButton_Click(object sender, System.EventArgs e)
        {
            var controller = Activity as ILoginFlowController;
            controller.RegisterConfirmed();
        }
    }
}
