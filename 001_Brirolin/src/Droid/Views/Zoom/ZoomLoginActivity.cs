/*
 * Drives a login-then-pair sequence in a single fragment container for a caller waiting on its
 * result. The login, register and pair fragments report through the ILoginFlowController and
 * IPairFlowController methods. Most of these swap in the next fragment on the back stack, while
 * the success paths reach Done, which returns Ok. Skips and back presses finish with the Canceled
 * result set in OnCreate.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Brirolin.Droid.Views.Onboarding;
using Brirolin.Shared.Data;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Views.Zoom
{
    /// <summary>
    /// Log in (or register) and then pair a box before a remote record; with pairOnly the login
    /// is skipped. Ends with Result.Ok once logged in and paired, Canceled when skipped or left.
    /// </summary>
    [Activity(Label = "@string/settings_title", Theme = "@style/Theme.Brirolin.Settings", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class ZoomLoginActivity : BaseActivity, ILoginFlowController, IPairFlowController
    {
        private const string ThemeIdKey = "themeId";
        private const string TitleIdKey = "titleId";
        private const string PairOnlyKey = "pairOnly";

        public static Intent CreateStartIntent(Context context, int themeId, int titleId, bool pairOnly = false)
        {
            var intent = new Intent(context, typeof(ZoomLoginActivity));
            intent.PutExtra(ThemeIdKey, themeId);
            intent.PutExtra(TitleIdKey, titleId);
            intent.PutExtra(PairOnlyKey, pairOnly);
            return intent;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is applied before base.OnCreate so the views created afterwards use it; a
            // value of 0 keeps the manifest theme.
            var themeId = Intent.GetIntExtra(ThemeIdKey, 0);
            if (themeId != 0)
            {
                SetTheme(themeId);
            }

            base.OnCreate(savedInstanceState);

            var titleId = Intent.GetIntExtra(TitleIdKey, 0);
            if (titleId != 0)
            {
                SetTitle(titleId);
            }

            SetContentView(Resource.Layout.settings);
            // Set up front so every exit except Done reports Canceled to the caller.
            SetResult(Result.Canceled);

            // On recreation the fragment manager restores the current fragment, so the first
            // fragment is added only on first creation.
            if (savedInstanceState == null)
            {
                Android.Support.V4.App.Fragment fragment = Intent.GetBooleanExtra(PairOnlyKey, false)
                    ? new PairCodeEntryFragment()
                    : (Android.Support.V4.App.Fragment) new LoginFragment();
                var trans = SupportFragmentManager.BeginTransaction();
                trans.Add(Resource.Id.mainFragment, fragment);
                trans.Commit();
            }
        }

        private void ReplaceFragment(Android.Support.V4.App.Fragment fragment)
        {
            var trans = SupportFragmentManager.BeginTransaction();
            trans.Replace(Resource.Id.mainFragment, fragment);
            // Placed on the back stack, so Back returns to the previous step instead of leaving
            // the screen.
            trans.AddToBackStack(null);
            trans.Commit();
        }

        private void Done()
        {
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Logged in: pairs next unless a box is paired already.
        /// </summary>
        private void LoggedIn()
        {
            // An existing pairing ends the flow straight away. For example, after registration is
            // confirmed with a box already paired, the caller gets Ok without seeing the pair
            // screen.
            if (ServiceLocator.Container.Resolve<IPairingManager>().IsPaired)
            {
                Done();
                return;
            }
            ReplaceFragment(new PairCodeEntryFragment());
        }

        public void StartLogin()
        {
        }

        public void LoginSuccess() => LoggedIn();

        public void StartRegister() => ReplaceFragment(new RegisterFragment());

        public void RegisterSuccess() => ReplaceFragment(new RegisterConfirmationFragment());

        public void RegisterConfirmed() => LoggedIn();

        public void LoginAndRegisterSkip() => Finish();

        public void Pair()
        {
        }

        /// <summary>
        /// Code entry moves on to its confirmation step here, and PairSuccess then closes with Ok.
        /// </summary>
        public void PairConfirmation() => ReplaceFragment(new PairCodeConfirmationFragment());

        public void PairSkip() => Finish();

        public void PairSuccess() => Done();
    }
}
