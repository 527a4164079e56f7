/*
 * Shows the account screen for one user. The user's email arrives as an intent extra and is passed
 * into the fragment's arguments. Logging out finishes this activity; logging in opens the
 * login/register activity and then finishes this one.
 */
using Android.App;
using Android.OS;
using Brirolin.Droid.Views.Onboarding;

namespace Brirolin.Droid.Views.SettingsNs
{
    [Activity(Label = "@string/settings_title", Theme = "@style/Theme.Brirolin.Settings", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class SettingsUserActivity : BaseActivity, ISettingsUserFragmentController
    {
        /// <summary>
        /// Intent extra key for the email of the user to show.
        /// </summary>
        public const string BundleEmail = "email";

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

            // If the Intent is null, email is null and the fragment is created with a null email.
            var email = Intent?.GetStringExtra(BundleEmail);
            var fragment = SettingsUserFragment.NewInstance(email);
            var trans = SupportFragmentManager.BeginTransaction();
            trans.Add(Resource.Id.mainFragment, fragment);
            trans.Commit();
        }

        /// <summary>
        /// Implemented explicitly, so it can only be called through the controller interface, which
        /// is how the fragment reaches it.
        /// </summary>
        void ISettingsUserFragmentController.Logout()
        {
            Finish();
        }

        /// <summary>
        /// Starts the login screen before finishing, so closing this activity leaves the login
        /// screen in front.
        /// </summary>
        void ISettingsUserFragmentController.Login()
        {
            StartActivity(typeof(SettingsLoginRegisterActivity));
            Finish();
        }
    }
}
