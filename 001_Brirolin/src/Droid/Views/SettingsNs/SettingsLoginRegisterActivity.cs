/*
 * Runs the login and registration screens inside the settings layout. An intent extra decides
 * whether the first fragment is login or register. StartRegister and RegisterSuccess swap in the
 * next fragment with slide animations and push that change on the back stack, while LoginSuccess
 * and RegisterConfirmed close the activity. Pressing Back on the registration confirmation screen
 * closes the activity instead of returning to the form.
 */
using Android.App;
using Android.OS;
using Brirolin.Droid.Views.Onboarding;

namespace Brirolin.Droid.Views.SettingsNs
{
    [Activity(Label = "@string/settings_title", Theme = "@style/Theme.Brirolin.Settings", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class SettingsLoginRegisterActivity : BaseActivity, ILoginFlowController
    {
        /// <summary>
        /// Intent extra that selects the register fragment. If it is absent or false, the login
        /// fragment is shown.
        /// </summary>
        public const string IsRegister = "IsRegister";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.settings);
            var background = FindViewById<Android.Widget.RelativeLayout>(Resource.Id.settingsLayout);
            background.SetBackgroundResource(Resource.Drawable.gradient);

            SetInitialFragment(savedInstanceState);
        }

        void SetInitialFragment(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                return;
            }
            // Add a new fragment to the Activity
            bool isRegister = Intent != null && Intent.GetBooleanExtra(IsRegister, false);
            Android.Support.V4.App.Fragment fragment;
            if (!isRegister)
            {
                fragment = new LoginFragment();
            }
            else
            {
                fragment = new RegisterFragment();
            }
            var trans = SupportFragmentManager.BeginTransaction();
            trans.Add(Resource.Id.mainFragment, fragment);
            trans.Commit();
        }

        private void ReplaceFragment(Android.Support.V4.App.Fragment fragment)
        {
            
            var trans = SupportFragmentManager.BeginTransaction();
            // Custom animations are applied only on API 17 and later; older devices get the
            // default transition.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                trans.SetCustomAnimations(Resource.Animation.enter_right, Resource.Animation.exit_left, Resource.Animation.enter_left, Resource.Animation.exit_right);
            }
            trans.Replace(Resource.Id.mainFragment, fragment);
            // Putting the replacement on the back stack lets Back return to the previous fragment,
            // except where OnBackPressed intercepts it.
            trans.AddToBackStack(null);
            trans.Commit();
        }

        public void StartLogin()
        {
        }

        public void LoginSuccess()
        {
            Finish();
        }

        public void StartRegister()
        {
            var fragment = new RegisterFragment();
            ReplaceFragment(fragment);
        }

        public void RegisterSuccess()
        {
            var fragment = new RegisterConfirmationFragment();
            ReplaceFragment(fragment);
        }

        public void RegisterConfirmed()
        {
            Finish();
        }

        public void LoginAndRegisterSkip()
        {
        }

        public override void OnBackPressed()
        {
            // Checks which fragment is currently in mainFragment. On the confirmation screen, Back
            // finishes the activity rather than popping back to the register form.
            var fragment = SupportFragmentManager.FindFragmentById(Resource.Id.mainFragment);
            if (fragment is RegisterConfirmationFragment)
            {
                Finish();
                return;
            }

            base.OnBackPressed();
        }
    }
}
