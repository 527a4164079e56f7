/*
 * Drives the login screen: it checks the typed email and password, runs the sign-in on a
 * background loader, and, on older Android versions with Play Services, uses Smart Lock to
 * prefill, save or delete stored credentials. A login starts in DoLogin, which starts or restarts
 * LoginLoader. Its Load switches the back-end environment when the email ends in a marker suffix,
 * logs in through the JanRain client, then syncs. OnLoadFinished posts the outcome to the UI
 * thread, where LoginSuccess saves credentials before handing off to the hosting activity, and
 * LoginFail deletes them and shows an error. Smart Lock replies that need the user's input come
 * back through OnActivityResult under the two request codes.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.Credentials;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Brirolin.Droid.Data;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models.Janrain;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using Object = Java.Lang.Object;
using Android.Gms.Common;
using Android.Support.CustomTabs;
using Android.Support.V4.Media.Session;

namespace Brirolin.Droid.Views.Onboarding
{
    public class LoginFragment : BaseFullScreenFragment, LoaderManager.ILoaderCallbacks, GoogleApiClient.IConnectionCallbacks
    {
        private const int LoaderId = 1;
        /// <summary>
        /// Request codes passed to StartIntentSenderForResult; OnActivityResult uses them to tell a
        /// save resolution from a retrieval resolution, and hands any other code to the base class.
        /// </summary>
        private const int SmartLockSave = 666;
        private const int SmartLockRequest = 667;

        private EditText _emailEdit;
        private EditText _passwordEdit;

        public string Email => _emailEdit.Text?.TrimEnd('*').TrimEnd('#').TrimEnd('!').Trim();
        public string EmailWithEnv => _emailEdit.Text?.Trim();
        public string Password => _passwordEdit.Text;

        /// <summary>
        /// Stays null on API 26 and later, when Play Services is unavailable, or when building
        /// throws; every Smart Lock method checks for null and does nothing, and SaveCredentials
        /// then returns false.
        /// </summary>
        private GoogleApiClient _client;
        /// <summary>
        /// Set only on a fresh create, so credentials are requested on the first connection and not
        /// again after the fragment is recreated from saved state.
        /// </summary>
        private bool _requestOnConnection;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Registers the loader with no arguments; Load returns null for a null bundle and
            // OnLoadFinished ignores anything that is not a wrapper, so nothing happens until
            // DoLogin supplies credentials.
            LoaderManager.InitLoader(LoginFragment.LoaderId, null, this);

            if (savedInstanceState == null)
            {
                _requestOnConnection = true;
            }

            CreateGoogleApiClient();
        }

        public override void OnStart()
        {
            base.OnStart();
            // The connection follows the started state; OnConnected fires once it is up and may
            // trigger the credential request.
            _client?.Connect();
        }

        public override void OnStop()
        {
            base.OnStop();
            _client?.Disconnect();
        }

        private void CreateGoogleApiClient()
        {
            // From API 26 the platform's Autofill is used instead, so no client is built.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                Info("Skipping Smart Lock, using Autofill instead.");
                return;
            }

            try
            {
                var playServicesStatus = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Activity);
                if (playServicesStatus != ConnectionResult.Success)
                {
                    Info("Google Play Services is not available... skipping Smart Lock");
                    return;
                }

                _client = new GoogleApiClient
                    .Builder(Activity)
                    .AddConnectionCallbacks(this)
                    .AddApi(Auth.CREDENTIALS_API)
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
            var v = inflater.Inflate(Resource.Layout.fragment_login, container, false);

            _emailEdit = v.FindViewById<EditText>(Resource.Id.email);
            _passwordEdit = v.FindViewById<EditText>(Resource.Id.password);
            // Pressing the keyboard's action key in the password field also logs in.
            _passwordEdit.EditorAction += LoginButton_Click;

            var loginButton = v.FindViewById<Button>(Resource.Id.login);
            loginButton.Click += LoginButton_Click;

            var registerButton = v.FindViewById<Button>(Resource.Id.register);
            registerButton.Click += RegisterButton_Click;

            var forgotYourPasswordButton = v.FindViewById<Button>(Resource.Id.forgot_your_password);
            var ss = new SpannableString(GetString(Resource.String.forgot_your_password));
            // Underlines the whole label by spanning from 0 to its length.
            ss.SetSpan(new UnderlineSpan(), 0, ss.Length(), 0);
            forgotYourPasswordButton.TextFormatted = ss;
            forgotYourPasswordButton.Click += HelpButton_Click;

            return v;
        }

        public void OnConnected(Bundle connectionHint)
        {
            Info("GoogleApiClient connected");

            if (_requestOnConnection)
            {
                // Cleared before the request so a later reconnect from OnStart does not prompt
                // again.
                _requestOnConnection = false;
                RequestCredentials();
            }
        }

		public void OnConnectionSuspended (int cause)
		{
            Info($"GoogleApiClient connection suspended: {cause}");
		}

        private void RequestCredentials()
        {
            if (_client == null || !_client.IsConnected)
            {
                return;
            }

            try
            {
                var request = new CredentialRequest.Builder()
                    .SetPasswordLoginSupported(true)
                    .Build();
                
                Info("Requested credentials from Smart Lock");
                // The result is posted through the email field so the views are updated on the UI
                // thread.
                Auth.CredentialsApi.Request(_client, request).SetResultCallback<IResult>(
                    r =>
                        {
                            _emailEdit.Post(() => RequestCredentialsCallback(r));
                        });
            }
            catch (Exception ex)
            {
                Error("Error requesting credentials from Smart Lock:");
                Error(ex.ToString());
            }
        }

        private void RequestCredentialsCallback(IResult r)
        {
            // JavaCast exposes the credential-specific result; with no result or no status, the
            // user simply types credentials.
            var result = r.JavaCast<ICredentialRequestResult>();
            if (result == null || result.Status == null)
            {
                Info("Smart Lock sign in required");
                return;
            }

            if (result.Status.IsSuccess)
            {
                Info("Credentials successfully retrieved from Smart Lock");
                // A retrieved credential fills both fields and logs in at once, with no button
                // press.
                var credential = result.Credential;
                if (_emailEdit != null)
                {
                    _emailEdit.Text = credential?.Id;
                }
                if (_passwordEdit != null)
                {
                    _passwordEdit.Text = credential?.Password;
                }
                DoLogin();
            }
            else if(result.Status.HasResolution)
            {
                Info("Starting Smart Lock resolution");
                // Needs the user's input, such as picking an account; the outcome comes back
                // through OnActivityResult with SmartLockRequest.
                StartIntentSenderForResult(result.Status.Resolution.IntentSender, SmartLockRequest, null, 0, 0, 0, null);
            }
            else
            {
                Info("Smart Lock sign in required");
            }
        }

        /// <summary>
        /// Returns true only when a save was dispatched; the caller then leaves SendLoginSuccess to
        /// SaveCredentialsCallback or, after a resolution, to OnActivityResult, so the hand-off
        /// happens whether or not saving works.
        /// </summary>
        private bool SaveCredentials()
        {
            if (_client == null || !_client.IsConnected)
            {
                return false;
            }

            try
            {
                var credential = new Credential.Builder(Email)
                    .SetPassword(Password)
                    .Build();
                
                Auth.CredentialsApi.Save(_client, credential).SetResultCallback<IResult>(
                    r =>
                        {
                            _emailEdit.Post(() => SaveCredentialsCallback(r));
                        });
                return true;
            }
            catch (Exception ex)
            {
                Error("Error saving credentials to Smart Lock:");
                Error(ex.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// Every branch except the resolution one finishes the login, so a failed save does not
        /// block moving on; the resolution branch defers that to OnActivityResult.
        /// </summary>
        private void SaveCredentialsCallback (IResult result)
        {
            var saveResult = result;
            if (saveResult == null || saveResult.Status == null)
            {
                Info("Unable to save credentials to Smart Lock");
                SendLoginSuccess();
                return;
            }

            if (saveResult.Status.IsSuccess)
            {
                Info("Credentials successfully saved to Smart Lock");
                SendLoginSuccess();
            }
            else if (saveResult.Status.HasResolution)
            {
                Info("Starting Smart Lock resolution");
                StartIntentSenderForResult(saveResult.Status.Resolution.IntentSender, SmartLockSave, null, 0, 0, 0, null);
            }
            else
            {
                Info("Unable to save credentials to Smart Lock - " + saveResult.Status.StatusMessage);
                SendLoginSuccess();
            }
        }
        
        /// <summary>
        /// Called after a failed login to delete the stored credential matching what was typed, so
        /// a rejected credential is not offered again; the Delete result is not awaited.
        /// </summary>
        private void ClearCredentials()
        {
            if (_client == null || !_client.IsConnected)
            {
                return;
            }
            try
            {
                var credential = new Credential.Builder(Email)
                    .SetPassword(Password)
                    .Build();
                
                Auth.CredentialsApi.Delete(_client, credential);
            }
            catch (Exception ex)
            {
                Error("Error clearing credentials from Smart Lock:");
                Error(ex.ToString());
            }
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // A save resolution ends the login whatever the user chose.
            if (requestCode == SmartLockSave)
            {
                if (resultCode == (int)Android.App.Result.Ok)
                {
                    Info("Credentials successfully saved to Smart Lock");
                }
                else
                {
                    Info("Unable to save credentials to Smart lock");
                }
                SendLoginSuccess();
            }
            else if (requestCode == SmartLockRequest)
            {
                if (resultCode == (int)Android.App.Result.Ok)
                {
                    Info("Credentials successfully retrieved from Smart Lock");
                    // The chosen credential arrives as a parcelable extra under this key; as on
                    // the direct path, it fills the fields and logs in.
                    var credential = (Credential)data.GetParcelableExtra("com.google.android.gms.credentials.Credential");
                    if (_emailEdit != null)
                    {
                        _emailEdit.Text = credential?.Id;
                    }
                    if (_passwordEdit != null)
                    {
                        _passwordEdit.Text = credential?.Password;
                    }
                    DoLogin();
                }
                else
                {
                    Info("Unable to retrieve credentials to Smart lock");
                }
            }
            else
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }

        private void LoginButton_Click(object sender, System.EventArgs e)
        {
            DoLogin();
        }

        /// <summary>
        /// Shared by the login button, the password field's editor action and both Smart Lock
        /// retrieval paths.
        /// </summary>
        private void DoLogin()
        {
            Activity.CloseKeyboard();
            // Validation uses the stripped email, so an entry of only "***" counts as empty;
            // either empty field shows an error dialog and stops before any loader runs.
            if (string.IsNullOrWhiteSpace(Email))
            {
                var dialog = OptionsDialogFragment.NewInstance(Activity.GetString(Resource.String.alert_error_title), Activity.GetString(Resource.String.alert_error_enter_email), Activity.GetString(Resource.String.ok));
                dialog.Show(FragmentManager, "OptionsDialogFragment");
                return;
            }

            if(string.IsNullOrWhiteSpace(Password))
            {
                var dialog = OptionsDialogFragment.NewInstance(Activity.GetString(Resource.String.alert_error_title), Activity.GetString(Resource.String.alert_error_enter_password), Activity.GetString(Resource.String.ok));
                dialog.Show(FragmentManager, "OptionsDialogFragment");
                return;
            }

            var loadingMessage = GetString(Resource.String.loader_login);
            var loader = LoadingDialogFragment.NewInstance(loadingMessage);
            // The tag lets LoginSuccess and LoginFail find and dismiss this dialog later.
            loader.Show(FragmentManager, "LoadingDialogFragment");

            // EmailWithEnv keeps any marker suffix so the loader can choose the environment.
            var loginArgs = LoginLoader.NewBundle(EmailWithEnv, Password);
			var loginLoader = LoaderManager.GetLoader (LoginFragment.LoaderId);
            // The loader from OnCreate usually exists already, and InitLoader would reuse it with
            // its old null arguments; RestartLoader starts a new load with these ones.
            if (loginLoader == null)
            {
                LoaderManager.InitLoader(LoginFragment.LoaderId, loginArgs, this);
            }
            else
            {
                LoaderManager.RestartLoader(LoginFragment.LoaderId, loginArgs, this);
            }
        }

        private void LoginFail()
        {
            // Destroying the loader keeps its finished result from being delivered again, and the
            // next DoLogin starts a fresh one.
            LoaderManager.DestroyLoader(LoginFragment.LoaderId);
            var dialog = (DialogFragment)FragmentManager.FindFragmentByTag("LoadingDialogFragment");
            if (dialog != null)
            {
                dialog.Dismiss();
            }
            
            ClearCredentials();
            var optionsDialog = OptionsDialogFragment.NewInstance(Activity.GetString(Resource.String.alert_error_title), Activity.GetString(Resource.String.alert_error_incorrect_credentials), Activity.GetString(Resource.String.ok));
            optionsDialog.Show(FragmentManager, "OptionsDialogFragment");
        }

        private void LoginSuccess()
        {
            LoaderManager.DestroyLoader(LoginFragment.LoaderId);
            var dialog = (DialogFragment)FragmentManager.FindFragmentByTag("LoadingDialogFragment");
            if (dialog != null)
            {
                dialog.Dismiss();
            }

            // When a save is under way, the hand-off to the activity waits for its callback.
            var didSave = SaveCredentials();
            if (didSave)
            {
                return;
            }
            SendLoginSuccess();
        }
        
        private void SendLoginSuccess()
        {
            // The hosting activity must implement ILoginFlowController; otherwise the cast yields
            // null and the call throws.
            var flowController = Activity as ILoginFlowController;
            flowController.LoginSuccess();
        }

        private void RegisterButton_Click(object sender, EventArgs e)
        {
            Activity.CloseKeyboard();
            
            var flowController = Activity as ILoginFlowController;
            flowController.StartRegister();
        }

        private void HelpButton_Click(object sender, EventArgs e)
        {
            Activity.CloseKeyboard();
            
            // Opens the help address from the build configuration in a Custom Tab.
            var buildConfig = Shared.Utilities.ServiceLocator.Container.Resolve<IBuildConfiguration>();
            var uri = Android.Net.Uri.Parse(buildConfig.ProblemsLoginUrl);
            var builder = new CustomTabsIntent.Builder();
            var intent = builder.Build();
			intent.LaunchUrl(Activity, uri);
        }

        public override string GetScreenName()
        {
            return "Login";
        }

        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            return new LoginLoader(Activity, args);
        }

        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Object data)
        {
			// Results travel as Java objects, so the managed LoaderResult is unwrapped here;
			// anything else, including the null from a load with no arguments, is ignored.
			var wrapper = data as JavaObjectWrapper<LoginFragment.LoaderResult>;
			if (wrapper == null)
			{
				return;
			}

			var result = wrapper.Obj;
            if (result != null && result.IsLoggedIn)
            {
                // Posting runs the outcome after this callback returns, since it shows and
                // dismisses dialogs, and LoaderManager callbacks are not a place for fragment
                // transactions.
                _emailEdit.Post(LoginSuccess);
            }
            else
            {
                _emailEdit.Post(LoginFail);    
            }
        }
        
        private void Info(string message)
        {
            Log.Info("LoginFragment", message);
        }
        
        private void Error(string message)
        {
            Log.Error("LoginFragment", message);
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {
        }
        
        /// <summary>
        /// Runs the sign-in off the UI thread, blocking on each task in turn, and returns a wrapped
        /// LoaderResult.
        /// </summary>
        public class LoginLoader : CachingAsyncLoader<LoginFragment.LoaderResult>
		{
            #region Properties
            
            private Bundle _args;
            
            #endregion
            
            #region Construction
            
			/// <summary>
			/// These keys must match the ones read in Load.
			/// </summary>
			public static Bundle NewBundle(string email, string password)
			{
				var args = new Bundle();
                args.PutString("email", email);
                args.PutString("password", password);
				return args;
			}
            
            public LoginLoader(Context context, Bundle args) : base(context)
            {
                _args = args;
            }

			protected override JavaObjectWrapper<LoginFragment.LoaderResult> Load ()
			{
				if (_args == null)
				{
					return null;
				}

                // Both values are trimmed, so spaces around the password are not sent to the
                // login.
                var email = _args.GetString("email").Trim();
                var password = _args.GetString("password").Trim();

                // The environment is settled before the markers are stripped, because
                // GetTargetEnvironment needs the suffix; the login then runs against the chosen
                // environment.
                var checkTargetEnv = CheckTargetEnvironment(email);
                checkTargetEnv.Wait();
                
                email = email.TrimEnd('*').TrimEnd('#').TrimEnd('!').Trim();

                var janRain = ServiceLocator.Container.Resolve<IJanRainClient>();
                var getLogin = janRain.Login(email, password);
                getLogin.Wait();

                var response = getLogin.Result;
                // A null response or any nonzero code counts as failure, and no sync runs.
                if (response == null || response.Code != 0)
                {
                    return new JavaObjectWrapper<LoginFragment.LoaderResult>
                    {
                        Obj = new LoginFragment.LoaderResult { IsLoggedIn = false }
                    };
                }

                // The sync finishes before success is reported, so the activity sees the logged-in
                // state only after it.
                var syncer = ServiceLocator.Container.Resolve<ISyncManager>();
                var syncTask = syncer.Sync();
                syncTask.Wait();

                return new JavaObjectWrapper<LoginFragment.LoaderResult>
                {
                    Obj = new LoginFragment.LoaderResult { IsLoggedIn = true }
                };
			}
            
            private async Task CheckTargetEnvironment(string email)
            {
                var envProvider = ServiceLocator.Container.Resolve<IEnvironmentProvider>();
                var currentEnv = envProvider.Get();
                var targetEnv = GetTargetEnvironment(email);

                if (targetEnv == currentEnv)
                {
                    return;
                }

                envProvider.Set(targetEnv);
                var authService = ServiceLocator.Container.Resolve<IAuthService>();
                await authService.Execute();
            }

			private EnvironmentEnum GetTargetEnvironment(string email)
			{
				var cleanEmail = email.Trim();
				if (cleanEmail.EndsWith ("!!!", StringComparison.Ordinal))
				{
					return EnvironmentEnum.Local;
				}
				else if (cleanEmail.EndsWith ("***", StringComparison.Ordinal))
				{
					return EnvironmentEnum.Test;
				}
				else if (cleanEmail.EndsWith ("###", StringComparison.Ordinal))
				{
					return	EnvironmentEnum.Curt;
				}
                
				return EnvironmentEnum.Production;
			}
            
            #endregion
		}

        /// <summary>
        /// Carries only the success flag; OnLoadFinished treats a null result like a failed login.
        /// </summary>
        public class LoaderResult 
		{
			public bool IsLoggedIn { get; set; }

		}

    }
}
