/*
 * Shows a stored user's name and sign-in state and offers log in, log out and account removal. The
 * email in the arguments selects the user from stored settings and is compared with the login
 * manager's signed-in user at each action. Logging out disables auto sign-in through a Google API
 * client, logs out, sends an analytics event and starts a sync. Removal does the same when that
 * user is signed in, then deletes the user from settings. The client is built only below Android O
 * when Play Services is available, and it connects between OnStart and OnStop.
 */
using System.Linq;

using Android.OS;
using Android.Gms.Common.Apis;
using Android.Gms.Auth.Api;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Text.Style;
using Android.Text;
using Brirolin.Shared.Utilities;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Droid.Data;
using System;
using Android.Gms.Common;

namespace Brirolin.Droid.Views.SettingsNs
{
    public class SettingsUserFragment : BaseFullScreenFragment, GoogleApiClient.IConnectionCallbacks
    {
        public const string BundleEmail = "email";

        /// <summary>
        /// Null on Android O and later, when Play Services is unavailable, or when building the
        /// client threw an exception. Every use checks for null first.
        /// </summary>
        private GoogleApiClient _client;
        private IJanRainClient _loginManager;
        private ISyncManager _syncManager;
        private IDatastore<Settings> _legacySettingsService;

        /// <summary>
        /// The email is stored in the fragment arguments, so it survives fragment recreation.
        /// </summary>
        public static SettingsUserFragment NewInstance(string email)
        {
            var frag = new SettingsUserFragment();
            var args = new Bundle();
            args.PutString(BundleEmail, email);
            frag.Arguments = args;
            return frag;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            CreateGoogleApiClient();

            _loginManager = ServiceLocator.Container.Resolve<IJanRainClient>();
            _legacySettingsService = ServiceLocator.Container.Resolve<IDatastore<Settings>>();
            _syncManager = ServiceLocator.Container.Resolve<ISyncManager>();
        }

        private void CreateGoogleApiClient()
        {
            // On Android O and later no client is built, so auto sign-in is never disabled there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                return;
            }

            try
            {
                int code = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Activity);
                // Any result other than Success, such as missing or outdated Play Services, skips
                // the client and logs a message.
                if (code != ConnectionResult.Success)
                {
                    Info("Google Play Services is not available... skipping Smart Lock");
                    return;
                }

                _client = new GoogleApiClient.Builder(Activity)
                    .AddConnectionCallbacks(this)
                    .AddApi(global::Android.Gms.Auth.Api.Auth.CREDENTIALS_API)
                    .Build();
            }
            catch (Exception ex)
            {
                Error("Error create Google API client:");
                Error(ex.ToString());
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var email = Arguments.GetString(BundleEmail);

            Settings settings = _legacySettingsService.RetrieveData();
            // Matches the email exactly, case-sensitively. Null entries in the list are passed
            // over by the `?.` access, and if no user matches, user is null.
            User user = settings.LocalUsers.FirstOrDefault(u => string.Equals(u?.EmailAddress, email, StringComparison.Ordinal));
            
            // The static string.Equals treats two nulls as equal. So when no user matches and
            // nobody is signed in, the screen counts as logged in.
            bool isLoggedIn = string.Equals(user?.EmailAddress, _loginManager.SignedInUser);

            View view = inflater.Inflate(Resource.Layout.setings_user, container, false);

            TextView userTextview = view.FindViewById<TextView>(Resource.Id.settingsUserName);
            // With no matching user, the label shows a single space, because null concatenates as
            // an empty string.
            userTextview.Text = user?.FirstName + " " + user?.LastName;

            TextView emailTextview = view.FindViewById<TextView>(Resource.Id.settingsUserEmail);
            int emailTextResourceId = isLoggedIn ? Resource.String.signed_in_with_email : Resource.String.not_signed_in_with_email;
            var emailText = GetString(emailTextResourceId);
            // The signed-in or not-signed-in phrase is inserted into the email format string.
            emailTextview.Text = string.Format(GetString(Resource.String.settings_user_email_text), emailText);

            Button logoutButton = view.FindViewById<Button>(Resource.Id.button);
            int logoutResourceId = isLoggedIn ? Resource.String.log_out : Resource.String.log_in;
            logoutButton.Text = GetString(logoutResourceId);
            logoutButton.Click += LoginLogout_Click;

            var remove = view.FindViewById<TextView>(Resource.Id.settingsUserRemove);
            var str = new SpannableString(GetString(Resource.String.remove_account));
            // Underlines the whole string, from 0 to its length.
            str.SetSpan(new UnderlineSpan(), 0, str.Length(), 0);
            remove.TextFormatted = str;
            remove.Click += Remove_Click;

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            _client?.Connect();
        }

        public override void OnStop()
        {
            base.OnStop();
            _client?.Disconnect();
        }

        public void OnConnected(Bundle connectionHint)
        {
            Info("GoogleApiClient connected");
        }

        public void OnConnectionSuspended(int cause)
        {
            Info($"GoogleApiClient connection suspended: {cause}");
        }

        private void DisableAutoSignIn()
        {
            // Does nothing unless the client exists and is connected, which can only be between
            // OnStart and OnStop.
            if (_client == null || !_client.IsConnected)
            {
                return;
            }

            try
            {
                Info("Disabling auto sign in");
                global::Android.Gms.Auth.Api.Auth.CredentialsApi.DisableAutoSignIn(_client);
            }
            catch (Exception ex)
            {
                Error("Error disabling auto sign in:");
                Error(ex.ToString());
            }
        }

        private void Remove_Click(object sender, EventArgs eventArgs)
        {
            // Sign-in state is checked again at click time from the arguments, not taken from what
            // the view shows.
            var email = Arguments.GetString(SettingsUserFragment.BundleEmail);
            var isLoggedIn = string.Equals(email, _loginManager.SignedInUser);
            if (isLoggedIn)
            {
                DisableAutoSignIn();
                _loginManager.Logout();
                Analytics.SendEvent("User Actions", "User Logged Out");
                _syncManager.Sync();
            }

            Settings settings = _legacySettingsService.RetrieveData();
            // The user is removed from stored settings whether or not they were signed in, and the
            // updated settings are saved back.
            settings.RemoveUser(email);
            _legacySettingsService.StoreData(settings);

            // The hosting activity must implement ISettingsUserFragmentController, or this cast
            // throws.
            var activity = (ISettingsUserFragmentController)Activity;
            activity.Logout();
        }

        private void LoginLogout_Click(object sender, EventArgs eventArgs)
        {
            var email = Arguments.GetString(SettingsUserFragment.BundleEmail);
            var isLoggedIn = string.Equals(email, _loginManager.SignedInUser);
            // If this user is signed in, the tap logs out and closes the screen. Otherwise the
            // host activity is asked to open login.
            if (isLoggedIn)
            {
                Logout();

                var activity = (ISettingsUserFragmentController)Activity;
                activity.Logout();
            }
            else
            {
                var activity = (ISettingsUserFragmentController)Activity;
                activity.Login();
            }
        }

        /// <summary>
        /// Same sequence as the signed-in branch of Remove_Click: auto sign-in is disabled before
        /// the login manager logs out.
        /// </summary>
        private void Logout()
        {
            DisableAutoSignIn();
            _loginManager.Logout();
            Analytics.SendEvent("User Actions", "User Logged Out");
            _syncManager.Sync();
        }

        private void Info(string message)
        {
            global::Android.Util.Log.Info("SettingsUserFragment", message);
        }

        private void Error(string message)
        {
            global::Android.Util.Log.Error("SettingsUserFragment", message);
        }
    }
}
