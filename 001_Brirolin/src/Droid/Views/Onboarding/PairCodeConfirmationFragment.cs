/*
 * Shows the pairing confirmation screen. Tapping continue calls PairSuccess on the hosting
 * activity when it implements IPairFlowController.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Brirolin.Droid.Views.Onboarding
{
    public class PairCodeConfirmationFragment : BaseFullScreenFragment
    {
        public override string GetScreenName() => "Pairing Confirm";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_pair_code_confirmation, container, false);

            var continueButton = view.FindViewById<Button>(Resource.Id.continue_button);
            continueButton.Click += ContinueButton_Click;

            return view;
        }

        private void ContinueButton_Click(object sender, EventArgs e)
        {
            // The pattern match means a host activity without IPairFlowController gets no call and
            // no cast exception.
            if (Activity is IPairFlowController controller)
                controller.PairSuccess();
        }
    }
}
