/*
 * Hosts the pairing flow inside the settings layout. It starts at code entry, PairConfirmation
 * moves to a confirmation screen with a slide animation and a back-stack entry, and skipping or
 * succeeding finishes the activity. Pressing Back on the confirmation screen closes the activity
 * instead of returning to code entry.
 */
using Android.App;
using Android.OS;
using Brirolin.Droid.Views.Onboarding;

namespace Brirolin.Droid.Views.SettingsNs
{
    [Activity(Label = "@string/settings_title", Theme = "@style/Theme.Brirolin.Settings", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class SettingsPairActivity : BaseActivity, IPairFlowController
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.settings);
            var background = FindViewById<Android.Widget.RelativeLayout>(Resource.Id.settingsLayout);
            background.SetBackgroundResource(Resource.Drawable.gradient);

            SetInitialFragment(savedInstanceState);
        }

        private void SetInitialFragment(Bundle savedInstanceState)
        {
            // On recreation the fragment manager restores the current fragment, so the entry
            // fragment is added only on a fresh start.
            if (savedInstanceState != null)
            {
                return;
            }
            // Add a new fragment to the Activity
            var fragment = new PairCodeEntryFragment();
            var trans = SupportFragmentManager.BeginTransaction();
            trans.Add(Resource.Id.mainFragment, fragment);
            trans.Commit();
        }

        public void Pair()
        {
        }

        public void PairConfirmation()
        {
            var fragment = new PairCodeConfirmationFragment();
            var trans = SupportFragmentManager.BeginTransaction();
            // Slide animations are used only on API 17 and later.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                trans.SetCustomAnimations(Resource.Animation.enter_right, Resource.Animation.exit_left, Resource.Animation.enter_left, Resource.Animation.exit_right);
            }
            trans.Replace(Resource.Id.mainFragment, fragment);
            trans.AddToBackStack(null);
            trans.Commit();
        }

        public void PairSkip()
        {
            Finish();
        }

        public void PairSuccess()
        {
            Finish();
        }

        public override void OnBackPressed()
        {
            // On the confirmation screen, Back finishes the activity. On any other fragment,
            // normal back handling applies, which pops the back stack or closes the activity.
            var fragment = SupportFragmentManager.FindFragmentById(Resource.Id.mainFragment);
            if (fragment is PairCodeConfirmationFragment)
            {
                Finish();
                return;
            }

            base.OnBackPressed();
        }
    }
}
