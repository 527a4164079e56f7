/*
 * Runs the onboarding sequence: a start screen, then login or registration, box pairing,
 * remote-control discovery and postcode-based region choice, and finally the home screen. Each
 * fragment casts its host Activity to a flow-controller interface and calls it, and the activity
 * picks the next fragment and swaps it into one host container on the back stack. A minimum
 * back-stack count, saved across recreation, blocks back presses from returning past screens that
 * must not be revisited. The discovery screen turns discovery on and off with its resume and pause
 * and rebuilds its device buttons on each discovery message. The postcode screen looks the region
 * up through a loader and hands it as JSON to the confirmation screen, which stores it.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Data;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Home;
using Brirolin.Shared.Data;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;

using Com.Nostra13.Universalimageloader.Core;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Data.Http;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Net;
using Android.Support.Design.Widget;
using Android.Support.Transitions;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V7.Widget;

using Newtonsoft.Json;
using Plugin.Connectivity;


namespace Brirolin.Droid.Views.Onboarding
{
    [Activity(
        Label = "@string/ApplicationName",
        Theme = "@style/Theme.Brirolin.Onboarding",
        WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class OnboardingActivity : BaseActivity, ILoginFlowController, IDiscoveryFlowController, IPairFlowController, IRegionFlowController
    {
        private const int SmartLockSave = 666;
        /// <summary>
        /// Bundle key under which _minFragmentIndex is saved, so a recreated activity keeps the
        /// same back-navigation limit.
        /// </summary>
        private const string MinFragmentIndexKey = "MinFragmentIndexKey";

        /// <summary>
        /// Back presses are ignored while the back-stack entry count is at or below this value. It
        /// starts at 0, and the start fragment is added without a back-stack entry, so back on the
        /// start screen is swallowed as well.
        /// </summary>
        private int _minFragmentIndex;

        private IPairingManager _pairingManager;
        private IRemoteControlManager _remoteControlManager;
        private IRegionManager _regionManager;
        private ISyncManager _syncManager;
        
        /// <summary>
        /// The content view must be set before any fragment is added to LayoutOnboardingHost and
        /// before the Offline view is looked up.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Activity_Onboarding);

            _pairingManager = ServiceLocator.Container.Resolve<IPairingManager>();
            _remoteControlManager = ServiceLocator.Container.Resolve<IRemoteControlManager>();
            _regionManager = ServiceLocator.Container.Resolve<IRegionManager>();
            _syncManager = ServiceLocator.Container.Resolve<ISyncManager>();
            _offline = FindViewById<FrameLayout>(Resource.Id.Offline);

            // On recreation the fragment manager restores the shown fragment and its back stack,
            // so only the back-navigation limit has to be read back from the bundle.
            SetInitialFragment(savedInstanceState);

            if (savedInstanceState != null)
            {
                _minFragmentIndex = savedInstanceState.GetInt(MinFragmentIndexKey, 0);
            }
        }

        private void SetInitialFragment(Bundle savedInstanceState)
        {
            // A non-null bundle means the activity is being restored. Adding the start fragment
            // again would stack a second fragment in the host container.
            if (savedInstanceState != null) return;

            // Discovery is put into frontloaded mode only on a fresh start, so the manager can
            // search for devices while the user is still on the early screens.
            _remoteControlManager.DiscoveryMode = DeviceDiscoveryMode.Frontloaded;

            var fragment = new OnboardingStartFragment();

            var transaction = SupportFragmentManager.BeginTransaction();
            // Uses Add without AddToBackStack, so the start screen is the base of the stack and is
            // never popped.
            transaction.Add(Resource.Id.LayoutOnboardingHost, fragment);
            transaction.Commit();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Persists the back limit alongside the fragment state that the base call saves, so
            // the two stay consistent after recreation.
            outState.PutInt(MinFragmentIndexKey, _minFragmentIndex);
        }
        
        #region ILoginFlowController

        public void StartLogin()
        {
            var fragment = new LoginFragment();
            ReplaceFragment(fragment);
        }

        /// <summary>
        /// Locks the login screen out of back navigation, then branches on pairing state. An
        /// unpaired user goes to code entry and a paired user goes straight to discovery, and each
        /// branch logs its own analytics label.
        /// </summary>
        public void LoginSuccess()
        {
            PreventBackNavigationFromHere();

            if (!_pairingManager.IsPaired)
            {
                Analytics.SendEvent("Log In", "User Logs In", "Is Not Paired");
                Pair();
                return;
            }

            Analytics.SendEvent("Log In", "User Logs In", "Is Paired");
            StartDiscovery();
        }

        public void StartRegister()
        {
            var fragment = new RegisterFragment();
            ReplaceFragment(fragment);
        }

        /// <summary>
        /// The confirmation screen is committed right after the back limit is raised, so back
        /// cannot return to the registration form.
        /// </summary>
        public void RegisterSuccess()
        {
            Analytics.SendEvent("Registration", "User Completes Registration", "Startup");

            PreventBackNavigationFromHere();

            var fragment = new RegisterConfirmationFragment();
            ReplaceFragment(fragment);
        }

        #endregion

        #region ILoginRegisterFlowController

        public void RegisterConfirmed()
        {
            PreventBackNavigationFromHere();

            Pair();
        }

        /// <summary>
        /// Skipping login and registration bypasses pairing entirely and goes to discovery.
        /// </summary>
        public void LoginAndRegisterSkip()
        {
            StartDiscovery();
        }

        #endregion

        #region IPairFlowController

        public void Pair()
        {
            var fragment = new PairCodeEntryFragment();
            ReplaceFragment(fragment);
        }

        /// <summary>
        /// Raised before the replace: the entry count plus one equals the count after this
        /// confirmation fragment is pushed, so back stops on the confirmation screen.
        /// </summary>
        public void PairConfirmation()
        {
            PreventBackNavigationFromHere();

            var fragment = new PairCodeConfirmationFragment();
            ReplaceFragment(fragment);
        }

        public void PairSuccess()
        {
            PreventBackNavigationFromHere();

            Analytics.SendEvent("Log In", "User Logs In", "Is Paired");
            StartDiscovery();
        }

        /// <summary>
        /// Unlike PairSuccess, this does not raise the back limit, so back from discovery still
        /// returns to code entry.
        /// </summary>
        public void PairSkip()
        {
            Analytics.SendEvent("Log In", "User Logs In", "Is Not Paired");
            StartDiscovery();
        }

        #endregion
        
        #region IDiscoveryFlowController

        public void StartDiscovery()
        {
            var fragment = new RemoteControlDiscoveryFragment();
            ReplaceFragment(fragment);
        }

        /// <summary>
        /// A default region means none has been chosen yet, so the postcode steps run first.
        /// Otherwise onboarding ends right away.
        /// </summary>
        public void CompleteDiscovery()
        {
            var region = _regionManager.GetRegion();

            if (region.IsDefault())
            {
                PromptForRegion();
                return;
            }

            OnComplete();
        }
        #endregion

        #region IRegionFlowController

        public void PromptForRegion()
        {
            var fragment = new PostcodeEntryFragment();
            ReplaceFragment(fragment);
        }

        /// <summary>
        /// The chosen region travels in the new fragment's arguments rather than in a field of this
        /// activity.
        /// </summary>
        public void ConfirmRegion(Region region)
        {
            var fragment = PostcodeConfirmationFragment.NewInstance(region);
            ReplaceFragment(fragment);
        }

        /// <summary>
        /// A null region reaches the confirmation screen, which then displays the default region
        /// and stores null on continue.
        /// </summary>
        public void RegionSkip()
        {
            ConfirmRegion(null);
        }

        public void RegionConfirmed()
        {
            OnComplete();
        }

        #endregion

        /// <summary>
        /// Starts a sync, opens the home screen and finishes this activity, so back from home does
        /// not reopen onboarding.
        /// </summary>
        private void OnComplete()
        {
            _syncManager.Sync();

            this.StartActivity(typeof(HomeActivity));
            this.Finish();
        }

        /// <summary>
        /// Every call puts a back-stack entry in place, and PreventBackNavigationFromHere and
        /// OnBackPressed depend on that one-entry-per-screen count.
        /// </summary>
        private void ReplaceFragment(Android.Support.V4.App.Fragment fragment)
        {
            var transaction = SupportFragmentManager.BeginTransaction();

            // The slide animations are set only on API 17 and above. Older devices get the default
            // transition. The four resources are enter, exit, pop-enter and pop-exit in that
            // order.
            if ((int) Build.VERSION.SdkInt >= 17)
            {
                transaction.SetCustomAnimations(
                    Resource.Animation.slide_in_right,
                    Resource.Animation.slide_out_left,
                    Resource.Animation.slide_in_left,
                    Resource.Animation.slide_out_right);
            }

            transaction.Replace(Resource.Id.LayoutOnboardingHost, fragment);
            transaction.AddToBackStack(null);
            transaction.Commit();
        }

        public override void OnBackPressed()
        {
            // Example: with the limit at 3, a stack of 3 entries swallows the press. With 4
            // entries the base call pops one, leaving 3, where the next press is swallowed.
            if (SupportFragmentManager.BackStackEntryCount <= _minFragmentIndex) return;

            base.OnBackPressed();
        }

        /// <summary>
        /// Works on the current entry count, so it must be called before the ReplaceFragment of the
        /// screen that is to become the floor.
        /// </summary>
        private void PreventBackNavigationFromHere()
        {
            // This assumes that fragments are being committed to the back stack. We want to prevent back navigation
            // from this point on the back stack. We add one to the overall back stack, so that the back press handler
            // will know not to remove this fragment from the back stack.

            _minFragmentIndex = SupportFragmentManager.BackStackEntryCount + 1;
        }
    }

    /// <summary>
    /// The first screen: its three buttons hand control to the host's login, register or skip path.
    /// </summary>
    public class OnboardingStartFragment : BaseFullScreenFragment
    {
        #region Fragment Life Cycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Fragment_OnboardingStart, container, false);
            
            var loginButton = view.FindViewById<Button>(Resource.Id.ButtonLogin);
            loginButton.Click += LoginButton_Click;

            var createAccountButton = view.FindViewById<Button>(Resource.Id.ButtonCreateAccount);
            createAccountButton.Click += RegisterButton_Click;

            var skipButton = view.FindViewById<Button>(Resource.Id.ButtonSkip);
            skipButton.Click += SkipButton_Click;

            return view;
        }

        public override string GetScreenName()
        {
            return "FSID";
        }

        #endregion

        #region UI Events

        private void LoginButton_Click(object sender, EventArgs e)
        {
            // Assumes the host implements ILoginFlowController. The as-cast gives null for any
            // other host, and the call would then throw.
            var controller = Activity as ILoginFlowController;
            controller.StartLogin();
        }

        private void RegisterButton_Click(object sender, EventArgs e)
        {
            var controller = Activity as ILoginFlowController;
            controller.StartRegister();
        }

        private void SkipButton_Click(object sender, EventArgs e)
        {
            var controller = Activity as ILoginFlowController;
            controller.LoginAndRegisterSkip();
        }

        #endregion
    }

    /// <summary>
    /// Shows the result of remote-control box discovery: a searching animation, a no-WiFi notice,
    /// or one button per found device that makes that device the default.
    /// </summary>
    public class RemoteControlDiscoveryFragment : BaseFullScreenFragment
    {
        /// <summary>
        /// Duration of each animation frame. Four frames give a 700 ms cycle that repeats because
        /// OneShot is false.
        /// </summary>
        private const int AnimationDurationMs = 175;

        private AnimationDrawable _searchingAnimation;

        private ViewGroup _buttonContainer;
        private ImageView _noWifiImage;
        private TextView _noWifiLabel;
        private ImageView _searchingImage;
        private TextView _searchingLabel;
        private TextView _selectLabel;
        private Space _spaceNoItems;
        private Button _skipButton;

        private IMessenger _messenger;
        private IRemoteControlManager _remoteControlManager;
        private INetworkStatus _networkStatus;

        #region Fragment Life Cycle

        /// <summary>
        /// The animation is built here rather than in OnCreateView, so it survives view recreation.
        /// GetSearchingDrawable needs the attached Activity's theme, which is already available at
        /// this point.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _messenger = ServiceLocator.Container.Resolve<IMessenger>();
            _remoteControlManager = ServiceLocator.Container.Resolve<IRemoteControlManager>();
            _networkStatus = ServiceLocator.Container.Resolve<INetworkStatus>();

            _searchingAnimation = new AnimationDrawable();
            _searchingAnimation.AddFrame(GetSearchingDrawable(Resource.Drawable.Remote_1), AnimationDurationMs);
            _searchingAnimation.AddFrame(GetSearchingDrawable(Resource.Drawable.Remote_2), AnimationDurationMs);
            _searchingAnimation.AddFrame(GetSearchingDrawable(Resource.Drawable.Remote_3), AnimationDurationMs);
            _searchingAnimation.AddFrame(GetSearchingDrawable(Resource.Drawable.Remote_4), AnimationDurationMs);
            _searchingAnimation.OneShot = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Every result area starts hidden, and the first OnDevicesDiscovered call decides what
            // becomes visible.
            var view = inflater.Inflate(Resource.Layout.Fragment_BoxSetup, container, false);

            _buttonContainer = view.FindViewById<ViewGroup>(Resource.Id.ButtonContainer);
            _buttonContainer.Visibility = ViewStates.Gone;
            _noWifiImage = view.FindViewById<ImageView>(Resource.Id.NoWifiImage);
            _noWifiImage.Visibility = ViewStates.Gone;
            _noWifiLabel = view.FindViewById<TextView>(Resource.Id.NoWifiLabel);
            _noWifiLabel.Visibility = ViewStates.Gone;
            _searchingImage = view.FindViewById<ImageView>(Resource.Id.SearchingImage);
            _searchingImage.Background = _searchingAnimation;
            _searchingLabel = view.FindViewById<TextView>(Resource.Id.SearchingLabel);
            _selectLabel = view.FindViewById<TextView>(Resource.Id.SelectLabel);
            _selectLabel.Visibility = ViewStates.Gone;
            _spaceNoItems = view.FindViewById<Space>(Resource.Id.SpaceNoItems);
            _skipButton = view.FindViewById<Button>(Resource.Id.ButtonSkip);
            _skipButton.Click += SkipButton_Click;

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Fills the screen at once from devices the manager already knows, without waiting for
            // the next discovery message.
            OnDevicesDiscovered();
        }

        public override string GetScreenName()
        {
            return "RC Box Search";
        }

        #endregion

        #region Fragment Events

        public override void OnResume()
        {
            base.OnResume();

            // Discovery runs and the message subscription lives only while the fragment is
            // resumed. OnPause undoes both in the same pairing.
            _remoteControlManager.DiscoveryMode = DeviceDiscoveryMode.Frontloaded;
            _messenger.Subscribe(this, "DeviceDiscoveryFinished", () =>
            {
                // The messenger callback may arrive off the UI thread, so the view update is
                // marshalled onto it.
                Activity.RunOnUiThread(OnDevicesDiscovered);
            });

            _searchingAnimation?.Start();
        }

        public override void OnPause()
        {
            base.OnPause();
            
            _remoteControlManager.DiscoveryMode = DeviceDiscoveryMode.Disabled;
            _messenger.Unsubscribe(this, "DeviceDiscoveryFinished");
            
            _searchingAnimation?.Stop();
        }

        /// <summary>
        /// Resolves colorPrimary from the host's theme and tints each animation frame with it, so
        /// the frames follow the app theme.
        /// </summary>
        private Drawable GetSearchingDrawable(int resId)
        {
            var outValue = new TypedValue();
            Activity.Theme.ResolveAttribute(Resource.Attribute.colorPrimary, outValue, true);

            var color = outValue.Data;
            var drawable = AppCompatDrawableManager.Get().GetDrawable(Activity, resId);
            DrawableCompat.SetTint(drawable, color);

            return drawable;
        }

        #endregion

        #region UI Events

        private void SkipButton_Click(object sender, EventArgs e)
        {
            var controller = Activity as IDiscoveryFlowController;
            controller.CompleteDiscovery();
        }
        #endregion

        /// <summary>
        /// Picks one of three states. Without WiFi the no-WiFi image and label show. On WiFi with
        /// zero devices the searching image and label show. With devices, searching stays visible
        /// and the device buttons and select label appear. Buttons are reused by position across
        /// calls.
        /// </summary>
        private async void OnDevicesDiscovered()
        {
            var devices = await _remoteControlManager.GetActiveDevices();

            Console.WriteLine($"OnDevicesDiscovered: We can see {devices.Count} devices.");

            var isConnectedOverWiFi = _networkStatus.IsConnectedOverWiFi();

            // The early return skips the button loops, so buttons from an earlier result keep
            // their text and tags while their container is hidden.
            if (!isConnectedOverWiFi || devices.Count == 0)
            {
                _buttonContainer.Visibility = ViewStates.Gone;
                _selectLabel.Visibility = ViewStates.Gone;

                _spaceNoItems.Visibility = ViewStates.Visible;

                _searchingLabel.Visibility = isConnectedOverWiFi ? ViewStates.Visible : ViewStates.Gone;
                _searchingImage.Visibility = _searchingLabel.Visibility;
                _noWifiLabel.Visibility = isConnectedOverWiFi ? ViewStates.Gone : ViewStates.Visible;
                _noWifiImage.Visibility = _noWifiLabel.Visibility;

                return;
            }

            _searchingLabel.Visibility = ViewStates.Visible;
            _searchingImage.Visibility = ViewStates.Visible;
            _noWifiLabel.Visibility = ViewStates.Gone;
            _noWifiImage.Visibility = ViewStates.Gone;

            _spaceNoItems.Visibility = ViewStates.Gone;

            // Sorting by DeviceId keeps each device on the same button position between discovery
            // rounds.
            var sortedRemoteBoxes = devices.OrderBy(d => d.DeviceId).ToArray();

            for (var i = 0; i < sortedRemoteBoxes.Length; i++)
            {
                var remoteControlDeviceRow = sortedRemoteBoxes[i];

                Button button;

                // Existing child buttons are reused, and new ones are inflated only when more
                // devices than buttons exist. The click handler is attached once at inflation, so
                // reuse never adds it twice.
                if (i < _buttonContainer.ChildCount)
                {
                    button = (Button) _buttonContainer.GetChildAt(i);
                    button.Visibility = ViewStates.Visible;
                }
                else
                {
                    button = (Button) LayoutInflater.From(Activity).Inflate(Resource.Layout.Widget_Button_Push, _buttonContainer,
                        false);
                    button.Click += UpdateDefaultDeviceRemoteControlDevice;
                    
                    _buttonContainer.AddView(button);
                }

                button.Text = remoteControlDeviceRow.NameOrId();
                // The Tag carries the device id string that the click handler reads back to choose
                // the default device.
                button.Tag = remoteControlDeviceRow.DeviceId;
            }

            // Example: 3 buttons from before and 2 devices now, so buttons 0 and 1 are relabelled
            // and button 2 is hidden but kept for reuse.
            for (var i = sortedRemoteBoxes.Length; i < _buttonContainer.ChildCount; i++)
            {
                var button = (Button)_buttonContainer.GetChildAt(i);
                button.Visibility = ViewStates.Gone;
            }

            _buttonContainer.Visibility = ViewStates.Visible;
            _selectLabel.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Ignores senders that are not buttons and buttons without an id. It awaits storing the
        /// default device before moving on to the region check or the home screen.
        /// </summary>
        private async void UpdateDefaultDeviceRemoteControlDevice(object sender, EventArgs e)
        {
            var button = sender as Button;
            
            if (button == null) return;
            
            var deviceId = (string) button.Tag;

            if (string.IsNullOrEmpty(deviceId)) return;

            await _remoteControlManager.SetDefaultDevice(deviceId);
            
            var controller = Activity as IDiscoveryFlowController;
            controller.CompleteDiscovery();
        }
    }

    /// <summary>
    /// Takes a postcode, checks it locally, then looks up its region through a loader and passes
    /// the result to the confirmation step or shows an error dialog.
    /// </summary>
    public class PostcodeEntryFragment : BaseFullScreenFragment, Android.Support.V4.App.LoaderManager.ILoaderCallbacks
    {
        private const int LoaderId = 1;

        private IPostcodeValidator _postcodeValidator;

        private EditText _postcodeEdit;

        #region Fragment Life Cycle

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _postcodeValidator = ServiceLocator.Container.Resolve<IPostcodeValidator>();

            // With null args, Load returns null and OnLoadFinished ignores it. The call mainly
            // reconnects to an existing loader with this id after recreation.
            LoaderManager.InitLoader(LoaderId, null, this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Fragment_Postcode_Entry, container, false);

            _postcodeEdit = view.FindViewById<EditText>(Resource.Id.PostcodeEdit);
            // The keyboard's editor action runs the same handler as the Find button.
            _postcodeEdit.EditorAction += FindButton_Click;

            var findButton = view.FindViewById<Button>(Resource.Id.ButtonFind);
            findButton.Click += FindButton_Click;

            var skipButton = view.FindViewById<Button>(Resource.Id.ButtonSkip);
            skipButton.Click += SkipButton_Click;

            return view;
        }

        public override string GetScreenName()
        {
            return "Postcode";
        }

        #endregion

        #region UI Events

        private void FindButton_Click(object sender, EventArgs e)
        {
            Activity.CloseKeyboard();

            var postcode = _postcodeEdit.Text;
            // Blank or invalid postcodes never reach the loader, and the user gets the same dialog
            // as for a failed lookup.
            if (string.IsNullOrWhiteSpace(postcode) || !_postcodeValidator.IsValid(postcode))
            {
                RegionLookupError();
                return;
            }

            var bundle = RegionLoader.NewBundle(_postcodeEdit.Text);

            // The loader created in OnCreate usually exists, so RestartLoader is the common path.
            // It drops the old bundle and loads with the new postcode.
            var loader = LoaderManager.GetLoader(LoaderId);

            if (loader == null)
            {
                LoaderManager.InitLoader(LoaderId, bundle, this);
            }
            else
            {
                LoaderManager.RestartLoader(LoaderId, bundle, this);
            }
        }

        private void RegionLookupError()
        {
            // The loader is destroyed on both outcomes, so a later return to this screen does not
            // get the old result delivered again.
            LoaderManager.DestroyLoader(LoaderId);

            var title = Activity.GetString(Resource.String.RegionLookupProblemTitle);
            var message = Activity.GetString(Resource.String.RegionLookupProblemDescription);
            var options = new[] {Activity.GetString(Resource.String.Ok)};
            var fragment = OptionsDialogFragment.NewInstance(title, message, options);
            fragment.Show(FragmentManager, "dialog");
        }

        private void RegionLookupSuccess(Region region)
        {
            LoaderManager.DestroyLoader(LoaderId);

            var controller = Activity as IRegionFlowController;
            controller.ConfirmRegion(region);
        }

        private void SkipButton_Click(object sender, EventArgs e)
        {
            Activity.CloseKeyboard();

            var controller = Activity as IRegionFlowController;
            controller.RegionSkip();
        }

        #endregion

        #region LoaderManager.ILoaderCallbacks

        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            return new RegionLoader(Activity, args);
        }

        /// <summary>
        /// Non-wrapper data, including the null from a loader without args, is ignored. A wrapper
        /// holding null means the lookup found no region.
        /// </summary>
        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
        {
            if (!(data is JavaObjectWrapper<Region> wrapper))
            {
                return;
            }

            var region = wrapper.Obj;

            if (region == null)
            {
                // Posted to the view's queue because fragment transactions and dialogs cannot be
                // committed from inside the loader callback.
                _postcodeEdit.Post(RegionLookupError);
                return;
            }

            _postcodeEdit.Post(() => RegionLookupSuccess(region));
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {
            //  Not used.
        }

        #endregion

        /// <summary>
        /// Runs the postcode-to-region query inside the loader and wraps the result, which can be
        /// null, so it can travel as a Java object.
        /// </summary>
        public class RegionLoader : CachingAsyncLoader<Region>
        {
            private readonly Bundle _args;

            public static Bundle NewBundle(string postcode)
            {
                var bundle = new Bundle();
                // The key "postcode" must match the one Load reads.
                bundle.PutString("postcode", postcode);
                return bundle;
            }

            public RegionLoader(Context context, Bundle args) : base(context)
            {
                _args = args;
            }

            protected override JavaObjectWrapper<Region> Load()
            {
                if (_args == null) return null;

                // Whitespace around the postcode is trimmed before the query runs.
                var postcode = _args.GetString("postcode").Trim();

                var query = ServiceLocator.Container.Resolve<IGetRegionForPostcodeQuery>();
                var result = query.Execute(postcode);
                // Blocks the loader's thread until the query task finishes, then reads its result
                // synchronously.
                result.Wait();
                var region = result.Result;

                return new JavaObjectWrapper<Region> {Obj = region};
            }
        }
    }

    /// <summary>
    /// Shows the region found for the postcode, or the default region when it was skipped, and
    /// stores it on continue before onboarding ends.
    /// </summary>
    public class PostcodeConfirmationFragment : BaseFullScreenFragment
    {
        //  Manager Injection.
        private IRegionManager _regionManager;

        public static PostcodeConfirmationFragment NewInstance(Region region)
        {
            // The region is kept as a JSON string in the arguments, so it survives fragment
            // recreation. A null region is stored as a null string.
            var regionAsJson = region == null ? null : JsonConvert.SerializeObject(region);

            var fragment = new PostcodeConfirmationFragment();
            var args = new Bundle();
            args.PutString("region", regionAsJson);
            fragment.Arguments = args;
            return fragment;
        }

        #region Fragment Life Cycle

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _regionManager = ServiceLocator.Container.Resolve<IRegionManager>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var arguments = Arguments;
            var regionAsJson = arguments.GetString("region");
            // A missing region is displayed as Region.CreateDefault(), while ContinueButton_Click
            // deliberately reads it back as null.
            var region = regionAsJson == null ? Region.CreateDefault() : JsonConvert.DeserializeObject<Region>(regionAsJson);
            
            var view = inflater.Inflate(Resource.Layout.Fragment_Postcode_Confirm, container, false);
            
            var regionName = view.FindViewById<TextView>(Resource.Id.RegionName);
            // For region id "50", both the name and the postcode fields show the nationwide string
            // instead of the region's own values.
            regionName.Text = region.RegionId == "50" ? Activity.GetString(Resource.String.NationwideRegionName) : region.Name;

            var postcode = view.FindViewById<TextView>(Resource.Id.Postcode);
            postcode.Text = region.RegionId == "50" ? Activity.GetString(Resource.String.NationwideRegionName) : region.Postcode.ToUpper();

            var continueButton = view.FindViewById<Button>(Resource.Id.ButtonContinue);
            continueButton.Click += ContinueButton_Click;

            return view;
        }

        private void ContinueButton_Click(object sender, EventArgs e)
        {
            var arguments = Arguments;
            var regionAsJson = arguments.GetString("region");
            // The region is read back from the arguments rather than a field, so the value after
            // recreation is the same one that was shown.
            var region = regionAsJson == null ? null : JsonConvert.DeserializeObject<Region>(regionAsJson);

            // Stores the confirmed region, or null when it was skipped, before the host finishes
            // onboarding.
            _regionManager.SetManualPostcode(region);

            var controller = Activity as IRegionFlowController;
            // The null-conditional call does nothing if the host does not implement
            // IRegionFlowController.
            controller?.RegionConfirmed();
        }

        public override string GetScreenName()
        {
            return "Postcode Confirm";
        }

        #endregion
    }

}
