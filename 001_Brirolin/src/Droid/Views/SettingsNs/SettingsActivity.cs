/*
 * Builds and keeps current the settings screen: the signed-in users, the region, paired devices,
 * remote-control devices, three preference switches, version text and links. OnCreate resolves
 * services from the ServiceLocator, finds the views and wires handlers. OnResume and each finished
 * flow call PopulateAll, which rebuilds every section from the services. Sub-flows such as login,
 * register, pairing, discovery and region entry open either as a separate activity or as a
 * fragment inside settingsFragmentHolder, depending on whether the layout contains that holder.
 * The fragments report back through the flow-controller interfaces this class implements, and
 * those callbacks clear the embedded fragment, show the next one, or refresh the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using Brirolin.Droid.Data;
using Brirolin.Droid.Views.Onboarding;
using Android.Support.CustomTabs;
using Android.Support.V4.App;

namespace Brirolin.Droid.Views.SettingsNs
{
    [Activity(Label = "@string/settings_title", Theme = "@style/Theme.Brirolin.Settings", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class SettingsActivity : BaseActivity, ILoginFlowController, IPairFlowController, IDiscoveryFlowController, IRegionFlowController, IOptionsDialogCallback, ISettingsUserFragmentController
    {
        private IRemoteControlManager _remoteControlManager;
        private IPairingManager _pairingManager;
        private IRegionManager _regionManager;
        private ISyncManager _syncManager;
        private IJanRainClient _loginManager;
        /// <summary>
        /// Source of the stored users and the current user's email that PopulateUsers reads; the
        /// switch values go through _settingsService instead.
        /// </summary>
        private IDatastore<Settings> _legacySettings;
        private ISettingsService _settingsService;
        private IMessenger _messenger;
        private IEnvironmentProvider _environmentProvider;
        private IBuildConfiguration _buildConfiguration;

        private TextView _versionTextView;

        private View _loginCallToAction;
        private LinearLayout _usersList;
        private TextView _addId;

        private LinearLayout _pairedDeviceList;
        private TextView _scanPaired;
        private RelativeLayout _pairingFooter;
        private TextView _pairedNoBoxes;
        private TextView _pairedNotLoggedIn;

        /// <summary>
        /// Filled by PopulateRemoteControlDevices, which reuses rows; it has no separate
        /// empty-state view.
        /// </summary>
        private LinearLayout _remoteControlDeviceList;

        private TextView _region;
        
        private Switch _adult;
        
        private Switch _lowData;
        
        private Switch _vibration;
        
        private ProgressBar _pairedBusy;
        /// <summary>
        /// Its presence decides the navigation mode. When it is null, sub-flows start their own
        /// activities; otherwise they are shown as fragments inside it.
        /// </summary>
        private FrameLayout _fragmentHolder;
        private GetPairedDevicesResponse _pairedResponse;
        /// <summary>
        /// Request code for the region-change confirmation dialog; OnDialogOption acts only on
        /// answers carrying this code.
        /// </summary>
        int ConfirmRegionChangeCode = 1;


        /// <summary>
        /// Returns the screen name, which BaseActivity presumably uses for analytics.
        /// </summary>
        public override string GetScreenName()
        {
            return "Settings";
        }

        /// <summary>
        /// Runs once per activity instance. All views and services are assigned here before
        /// OnResume calls PopulateAll, which reads every one of these fields.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _remoteControlManager = ServiceLocator.Container.Resolve<IRemoteControlManager>();
            _pairingManager = ServiceLocator.Container.Resolve<IPairingManager>();
            _regionManager = ServiceLocator.Container.Resolve<IRegionManager>();
            _syncManager = ServiceLocator.Container.Resolve<ISyncManager>();
            _loginManager = ServiceLocator.Container.Resolve<IJanRainClient>();
            _legacySettings = ServiceLocator.Container.Resolve<IDatastore<Settings>>();
            _settingsService = ServiceLocator.Container.Resolve<ISettingsService>();
            _messenger = ServiceLocator.Container.Resolve<IMessenger>();
            _environmentProvider = ServiceLocator.Container.Resolve<IEnvironmentProvider>();
            _buildConfiguration = ServiceLocator.Container.Resolve<IBuildConfiguration>();

            SetContentView(Resource.Layout.SettingsActivity);

            _versionTextView = FindViewById<TextView>(Resource.Id.versionText);

            _adult = FindViewById<Switch>(Resource.Id.adult);
            _region = FindViewById<TextView>(Resource.Id.region);
            
            _usersList = FindViewById<LinearLayout>(Resource.Id.users);
            _loginCallToAction = FindViewById(Resource.Id.loginCallToAction);
            _addId = FindViewById<TextView>(Resource.Id.addId);
            _pairedDeviceList = FindViewById<LinearLayout>(Resource.Id.pairedDevices);
            _pairedNoBoxes = FindViewById<TextView>(Resource.Id.pairedNoBoxes);
            _pairedNotLoggedIn = FindViewById<TextView>(Resource.Id.pairedNotLoggedIn);
            _scanPaired = FindViewById<TextView>(Resource.Id.scanPaired);
            _pairingFooter = FindViewById<RelativeLayout>(Resource.Id.pairingFooter);
            _fragmentHolder = FindViewById<FrameLayout>(Resource.Id.settingsFragmentHolder);
            _remoteControlDeviceList = FindViewById<LinearLayout>(Resource.Id.remoteControlDevices);
            _lowData = FindViewById<Switch>(Resource.Id.lowData);
            _vibration = FindViewById<Switch>(Resource.Id.vibration);
            _pairedBusy = FindViewById<ProgressBar>(Resource.Id.pairedBusy);
            _offline = FindViewById<FrameLayout>(Resource.Id.offline);

            // Each switch's Checked value is set before its CheckedChange handler is attached.
            // Otherwise setting the stored value would fire the handler, write the value back and
            // send a spurious analytics event. A missing stored value defaults to on for vibration
            // and low data, and off for adult channels.
            _vibration.Checked = _settingsService.ReadBool("VibrationAllowed") ?? true;
            _vibration.CheckedChange += Vibration_Checked;
            FontHelper.SetTypeFace(FontHelper.Body, _vibration);
            _vibration.SetSwitchTypeface(FontHelper.Body);

            // The adult switch is hidden when the build does not allow adult channels.
            bool allowsAdultChannels = _buildConfiguration.AllowsAdultChannels;
            if (!allowsAdultChannels)
            {
                _adult.Visibility = ViewStates.Gone;
            }
            // Even when the adult switch is hidden it is still loaded and wired, so the stored
            // value stays in sync with it.
            _adult.Checked = _settingsService.ReadBool("ShowAdultChannels") ?? false;
            _adult.CheckedChange += Adult_Checked;
            FontHelper.SetTypeFace(FontHelper.Body, _adult);
            _adult.SetSwitchTypeface(FontHelper.Body);

            _lowData.Checked = _settingsService.ReadBool("LowData") ?? true;
            _lowData.CheckedChange += LowData_Checked;
            FontHelper.SetTypeFace(FontHelper.Body, _lowData);
            _lowData.SetSwitchTypeface(FontHelper.Body);

            View regionOverride = FindViewById(Resource.Id.regionOverride);
            // A non-null ForcedRegion means the region is fixed by the build, so the override row
            // is hidden. Its click handler is still attached, but a hidden row cannot be tapped.
            bool fixedRegion = _buildConfiguration.ForcedRegion != null;
            if (fixedRegion){
                regionOverride.Visibility = ViewStates.Gone;
            }
            regionOverride.Click += Region_Click;

            // The early divider is hidden only when both the adult switch and the region row are
            // hidden. If either one is still shown, the divider stays.
            if (!allowsAdultChannels && fixedRegion)
            {
                TextView regionDividerEarly = FindViewById<TextView>(Resource.Id.regionDividerEarly);
                regionDividerEarly.Visibility = ViewStates.Gone;
            }

            TextView faqButton = FindViewById<TextView>(Resource.Id.faq);
            faqButton.Click += Faq_Click;

            TextView termsButton = FindViewById<TextView>(Resource.Id.terms);
            termsButton.Click += Terms_Click;

            TextView privacyButton = FindViewById<TextView>(Resource.Id.privacy);
            privacyButton.Click += Privacy_Click;

            Button loginButton = FindViewById<Button>(Resource.Id.login);
            loginButton.Click += Login_Click;

            // The "add ID" link and the main login button share the same handler, so both run
            // LaunchLogin.
            _addId.Click += Login_Click;

            Button registerButton = FindViewById<Button>(Resource.Id.register);
            registerButton.Click += Register_Click;

            _scanPaired.Click += ScanPaired_Click;

            TextView addPaired = FindViewById<TextView>(Resource.Id.addPaired);
            addPaired.Click += AddPaired_Click;

            TextView scanRemote = FindViewById<TextView>(Resource.Id.scanRemote);
            scanRemote.Click += ScanRemote_Click;

            // Must run after _fragmentHolder is looked up, because the decision to clear depends
            // on whether the current layout has the holder.
            ClearEmbeddedFragmentIfOrientationChange(savedInstanceState);
        }

        /// <summary>
        /// Repopulates on every resume, so changes made in separately launched activities show up
        /// when the user returns. The subscriptions are made here and removed in OnPause, so
        /// messages only trigger refreshes while the screen is in the foreground.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            PopulateAll();

            _messenger.Subscribe(this, "DeviceDiscoveryFinished", () =>
            {
                // PopulateAll changes views, so the messenger callback is sent to the UI thread.
                RunOnUiThread(PopulateAll);
            });
            _messenger.Subscribe(this, "PairingSyncComplete", () =>
            {
                RunOnUiThread(PopulateAll);
            });
        }

        /// <summary>
        /// PopulatePairedDevices and PopulateRemoteControlDevices are async and are started without
        /// being awaited. Their sections finish filling in after their service calls complete,
        /// which can be after this method has returned.
        /// </summary>
        private void PopulateAll()
        {
            PopulateVersion();
            PopulateUsers();
            PopulateRegion();
            PopulatePairedDevices();
            PopulateRemoteControlDevices();
        }

        /// <summary>
        /// Removes both topic subscriptions that OnResume added, so a paused activity gets no
        /// refresh callbacks.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            _messenger.Unsubscribe(this, "DeviceDiscoveryFinished");
            _messenger.Unsubscribe(this, "PairingSyncComplete");
        }

        /// <summary>
        /// Opens the build-configured terms URL in a Chrome Custom Tab; Privacy_Click and Faq_Click
        /// follow the same pattern with their own URLs and analytics labels.
        /// </summary>
        private void Terms_Click(object sender, EventArgs e)
        {
            Analytics.SendEvent("Navigation", "Settings", "Terms and Conditions");

            string url = _buildConfiguration.TermsUrl;
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            var builder = new CustomTabsIntent.Builder();
            var customTabsIntent = builder.Build();
            customTabsIntent.LaunchUrl(this, uri);
        }
        private void Privacy_Click(object sender, EventArgs e)
        {
            Analytics.SendEvent("Navigation", "Settings", "Privacy Policy");

            string url = _buildConfiguration.PrivacyUrl;
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            var builder = new CustomTabsIntent.Builder();
            var customTabsIntent = builder.Build();
            customTabsIntent.LaunchUrl(this, uri);
        }

        private void Faq_Click(object sender, EventArgs e)
        {
            Analytics.SendEvent("Navigation", "Settings", "FAQ");

            String url = _buildConfiguration.FaqsUrl;
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            var builder = new CustomTabsIntent.Builder();
            var customTabsIntent = builder.Build();
            customTabsIntent.LaunchUrl(this, uri);
        }

        /// <summary>
        /// Reads the switch's current state, not the event args, and sends it to analytics as 1 or
        /// 0.
        /// </summary>
        private void Vibration_Checked(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            _settingsService.WriteBool("VibrationAllowed", _vibration.Checked);
            Analytics.SendEvent("User Actions", "Settings", "Vibration", _vibration.Checked ? 1 : 0);
        }

        private void Adult_Checked(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            _settingsService.WriteBool("ShowAdultChannels", _adult.Checked);
            Analytics.SendEvent("User Actions", "Settings", "Adult", _adult.Checked ? 1 : 0);
        }

        private void LowData_Checked(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            _settingsService.WriteBool("LowData", _lowData.Checked);
            Analytics.SendEvent("User Actions", "Settings", "Low Data", _lowData.Checked ? 1 : 0);
        }

        /// <summary>
        /// Replace removes whatever fragment is in the holder, so only one embedded sub-flow is
        /// shown at a time.
        /// </summary>
        private void ReplaceEmbeddedFragment(Android.Support.V4.App.Fragment fragment)
        {
            Android.Support.V4.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.settingsFragmentHolder, fragment);
            transaction.Commit();
        }

        /// <summary>
        /// Returns without doing anything when the holder is empty, so flows can call it without
        /// checking first.
        /// </summary>
        private void ClearEmbeddedFragment()
        {
            var current = (Android.Support.V4.App.Fragment)SupportFragmentManager.FindFragmentById(Resource.Id.settingsFragmentHolder);
            if (current == null)
                return;

            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.Remove(current);
            transaction.Commit();
        }

        /// <summary>
        /// On a fresh start (null bundle) there is nothing to clear. On recreation with a layout
        /// that lacks the holder, a fragment the system restored for the previous layout is
        /// removed. When the new layout has a holder, the restored fragment is kept.
        /// </summary>
        private void ClearEmbeddedFragmentIfOrientationChange(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                return;
            }
            if (_fragmentHolder == null)
            {
                ClearEmbeddedFragment();
            }
        }

        private void PopulateVersion()
        {
            string version = GetVersionName();
            string text = string.Format(GetString(Resource.String.version_text), version);
            _versionTextView.Text = text;
        }

        /// <summary>
        /// Takes the package's VersionName and adds an environment suffix: " (sta)", " (int)" or "
        /// (dev)". Any other environment gets no suffix. If the package lookup fails, the result is
        /// the suffix alone, with its leading space, or an empty string.
        /// </summary>
        private string GetVersionName()
        {
            string version;
            try
            {
                PackageInfo info = PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.Activities);
                version = info.VersionName;
            }
            catch (PackageManager.NameNotFoundException)
            {
                version = "";
            }

            switch (_environmentProvider.Get())
            {
                case EnvironmentEnum.STA:
                    version += " (sta)";
                    break;
                case EnvironmentEnum.INT:
                    version += " (int)";
                    break;
                case EnvironmentEnum.DEV:
                    version += " (dev)";
                    break;
            }

            return version;
        }

        /// <summary>
        /// With no users, the list is emptied and the login call-to-action is shown. Otherwise
        /// existing rows are reused by position, and extra rows are inflated or hidden as needed.
        /// For example, with 3 existing rows and 2 users, rows 0 and 1 are refilled and row 2 is
        /// hidden. With 1 row and 3 users, row 0 is refilled and two rows are inflated.
        /// </summary>
        private void PopulateUsers()
        {
            Settings settings = _legacySettings.RetrieveData(null);
            List<User> users = settings.LocalUsers ?? new List<User>();

            if (users.Count == 0)
            {
                _addId.Visibility = ViewStates.Gone;
                _loginCallToAction.Visibility = ViewStates.Visible;
                _usersList.Visibility = ViewStates.Gone;

                _usersList.RemoveAllViews();
            }
            else
            {
                _addId.Visibility = ViewStates.Visible;
                _loginCallToAction.Visibility = ViewStates.Gone;
                _usersList.Visibility = ViewStates.Visible;

                for (int i = 0; i < users.Count; i++)
                {
                    User u = users[i];
                    View row;
                    if (i < _usersList.ChildCount)
                    {
                        row = _usersList.GetChildAt(i);
                        row.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        row = LayoutInflater.Inflate(Resource.Layout.SettingsActivityRow, _usersList, false);
                        // The click handler is attached only when a row is inflated. Reused rows
                        // keep it, and the handler reads the user from the row's Tag, so it always
                        // acts on the latest data.
                        row.Click += User_Click;
                        _usersList.AddView(row);
                    }

                    var nameTextView = row.FindViewById<TextView>(Resource.Id.deviceName);
                    nameTextView.Text = u?.FirstName + " " + u?.LastName;

                    var isDefaultTextView = row.FindViewById<TextView>(Resource.Id.deviceIsDefault);
                    // A row is marked current when the stored CurrentUser string equals the user's
                    // email address. When CurrentUser is null, every row shows the "not current"
                    // label.
                    var isCurrent = settings.CurrentUser != null && settings.CurrentUser.Equals(u.EmailAddress);
                    var isCurrentLabel = isCurrent ? Resource.String.Current : Resource.String.NotCurrent;
                    isDefaultTextView.SetText(isCurrentLabel);

                    // The Java wrapper lets the managed User object be stored as the view's Tag,
                    // which User_Click casts back to read the user.
                    row.Tag = new JavaObjectWrapper<User> { Obj = u };
                }

                // Rows beyond the user count are hidden rather than removed, so they can be reused
                // if the list grows again.
                for (int i = users.Count; i < _usersList.ChildCount; i++)
                {
                    View row = _usersList.GetChildAt(i);
                    row.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Ignores rows whose user or email address is missing. The email address is the only
        /// identifier passed on, either as the "email" extra or to
        /// SettingsUserFragment.NewInstance.
        /// </summary>
        private void User_Click(Object sender, EventArgs e)
        {
            View row = (View)sender;
            if (row == null)
            {
                return;
            }
            var wrapper = (JavaObjectWrapper<User>)row.Tag;
            User user = wrapper?.Obj;
            if (String.IsNullOrEmpty(user?.EmailAddress))
            {
                return;
            }

            if (_fragmentHolder == null)
            {
                var intent = new Intent(this, typeof(SettingsUserActivity));
                intent.PutExtra("email", user.EmailAddress);
                StartActivity(intent);
            }
            else
            {
                SettingsUserFragment fragment = SettingsUserFragment.NewInstance(user.EmailAddress);
                ReplaceEmbeddedFragment(fragment);
            }
        }

        /// <summary>
        /// Called by the user fragment after logout. It closes the fragment and refreshes every
        /// section, since the user and paired-device lists depend on who is logged in.
        /// </summary>
        void ISettingsUserFragmentController.Logout()
        {
            ClearEmbeddedFragment();
            PopulateAll();
        }

        void ISettingsUserFragmentController.Login()
        {
            LaunchLogin();
        }

        private void Login_Click(Object sender, EventArgs e)
        {
            LaunchLogin();
        }

        /// <summary>
        /// The same choice as every other sub-flow: a separate SettingsLoginRegisterActivity when
        /// there is no holder, otherwise an embedded LoginFragment.
        /// </summary>
        private void LaunchLogin()
        {
            if (_fragmentHolder == null)
            {
                StartActivity(typeof(SettingsLoginRegisterActivity));
            }
            else
            {
                LoginFragment fragment = new LoginFragment();
                ReplaceEmbeddedFragment(fragment);
            }
        }

        private void Register_Click(Object sender, EventArgs e)
        {
            if (_fragmentHolder == null)
            {
                var intent = new Intent(this, typeof(SettingsLoginRegisterActivity));
                // SettingsLoginRegisterActivity reads this flag to open in register mode; the
                // login path starts the same activity without it.
                intent.PutExtra("IsRegister", true);
                StartActivity(intent);
            }
            else
            {
                RegisterFragment fragment = new RegisterFragment();
                ReplaceEmbeddedFragment(fragment);
            }
        }

        /// <summary>
        /// Makes no change to this screen.
        /// </summary>
        void ILoginFlowController.StartLogin()
        {

        }

        void ILoginFlowController.LoginSuccess()
        {
            ClearEmbeddedFragment();
            PopulateAll();
        }

        void ILoginFlowController.StartRegister()
        {
            RegisterFragment fragment = new RegisterFragment();
            ReplaceEmbeddedFragment(fragment);
        }

        /// <summary>
        /// The confirmation fragment replaces the register form, and the screen refreshes straight
        /// away. The fragment stays open until RegisterConfirmed clears it.
        /// </summary>
        void ILoginFlowController.RegisterSuccess()
        {
            RegisterConfirmationFragment fragment = new RegisterConfirmationFragment();
            ReplaceEmbeddedFragment(fragment);
            PopulateAll();
        }

        void ILoginFlowController.RegisterConfirmed()
        {
            ClearEmbeddedFragment();
        }

        /// <summary>
        /// Makes no change to this screen.
        /// </summary>
        void ILoginFlowController.LoginAndRegisterSkip()
        {

        }

        /// <summary>
        /// When not logged in, it shows the not-logged-in note, hides the footer and removes all
        /// rows, so a later refill starts from freshly inflated rows. When logged in, the footer is
        /// shown before the await, and the paired devices are then listed with the same row-reuse
        /// scheme as PopulateUsers.
        /// </summary>
        private async Task PopulatePairedDevices()
        {
            if (!_loginManager.IsLoggedIn())
            {
                _pairedNotLoggedIn.Visibility = ViewStates.Visible;
                _pairedNoBoxes.Visibility = ViewStates.Gone;
                _pairingFooter.Visibility = ViewStates.Gone;
                _pairedDeviceList.Visibility = ViewStates.Gone;

                _pairedDeviceList.RemoveAllViews();
            }
            else
            {
                _pairedNotLoggedIn.Visibility = ViewStates.Gone;
                _pairingFooter.Visibility = ViewStates.Visible;
                List<PairedDeviceRow> devices = await _pairingManager.GetPairedDevices();
                var d = devices ?? new List<PairedDeviceRow>();

                if (d.Count == 0)
                {
                    _pairedNoBoxes.Visibility = ViewStates.Visible;
                    _pairedDeviceList.Visibility = ViewStates.Gone;

                    // Removing the rows, and not just hiding them, keeps ChildCount at zero.
                    // LaunchRegionScreen relies on that count to decide whether to ask for
                    // confirmation.
                    _pairedDeviceList.RemoveAllViews();
                }
                else
                {
                    _pairedNoBoxes.Visibility = ViewStates.Gone;
                    _pairedDeviceList.Visibility = ViewStates.Visible;

                    // OrderByDescending on a bool puts true first, so the default device comes
                    // first and the rest follow in ascending order of NameOrId. For example, rows
                    // B(default), A and C are shown in the order B, A, C.
                    d = d.OrderByDescending((PairedDeviceRow dd) => dd.IsDefault).ThenBy((PairedDeviceRow dd) => dd.NameOrId()).ToList();

                    // The label is looked up once and reused for every default row; non-default
                    // rows get an empty string.
                    string defaultText = GetString(Resource.String.device_default);
                    for (int i = 0; i < d.Count; i++)
                    {
                        PairedDeviceRow p = d[i];
                        View row;
                        if (i < _pairedDeviceList.ChildCount)
                        {
                            row = _pairedDeviceList.GetChildAt(i);
                            row.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            row = LayoutInflater.Inflate(Resource.Layout.SettingsActivityRow, _pairedDeviceList, false);
                            row.Click += PairedDevice_Click;
                            _pairedDeviceList.AddView(row);
                        }

                        var nameTextView = row.FindViewById<TextView>(Resource.Id.deviceName);
                        nameTextView.Text = p.NameOrId();

                        var isDefaultTextView = row.FindViewById<TextView>(Resource.Id.deviceIsDefault);
                        isDefaultTextView.Text = p.IsDefault ? defaultText : String.Empty;

                        row.Tag = new JavaObjectWrapper<PairedDeviceRow> { Obj = p };
                    }

                    for (int i = d.Count; i < _pairedDeviceList.ChildCount; i++)
                    {
                        View row = _pairedDeviceList.GetChildAt(i);
                        row.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        /// <summary>
        /// Tapping the current default, or a row without a device, does nothing. A sync starts only
        /// when SetDefaultPairedDevice reports success. The list itself is not repopulated here.
        /// </summary>
        private async void PairedDevice_Click(Object sender, EventArgs e)
        {
            View row = (View)sender;
            if (row == null)
            {
                return;
            }
            var wrapper = (JavaObjectWrapper<PairedDeviceRow>)row.Tag;
            PairedDeviceRow device = wrapper?.Obj;
            if (device == null || device.IsDefault)
            {
                return;
            }

            if (await _pairingManager.SetDefaultPairedDevice(device.DeviceId))
            {
                SyncNow();
            }
        }

        private void ScanPaired_Click(Object sender, EventArgs e)
        {
            SyncNow();
        }

        /// <summary>
        /// Disables the scan button and shows the spinner while the sync runs. The finally block
        /// restores both even when Sync throws.
        /// </summary>
        private async Task SyncNow()
        {
            PairIsBusyTrue();
            try
            {
                await _syncManager.Sync();
            }
            finally
            {
                PairIsBusyFalse();
            }
        }

        private void PairIsBusyTrue()
        {
            _pairedBusy.Visibility = ViewStates.Visible;
            _scanPaired.Enabled = false;
        }

        private void PairIsBusyFalse()
        {
            _pairedBusy.Visibility = ViewStates.Gone;
            _scanPaired.Enabled = true;
        }

        /// <summary>
        /// Opens pairing either as SettingsPairActivity or as an embedded PairCodeEntryFragment,
        /// depending on whether the layout has the fragment holder.
        /// </summary>
        private void AddPaired_Click(Object sender, EventArgs e)
        {
            if (_fragmentHolder == null)
            {
                StartActivity(typeof(SettingsPairActivity));
            }
            else
            {
                PairCodeEntryFragment fragment = new PairCodeEntryFragment();
                ReplaceEmbeddedFragment(fragment);
            }
        }

        /// <summary>
        /// Makes no change to this screen.
        /// </summary>
        void IPairFlowController.Pair()
        {

        }

        /// <summary>
        /// Replaces the code entry fragment with the confirmation fragment and refreshes all
        /// sections while it is shown.
        /// </summary>
        void IPairFlowController.PairConfirmation()
        {
            PairCodeConfirmationFragment fragment = new PairCodeConfirmationFragment();
            ReplaceEmbeddedFragment(fragment);
            PopulateAll();
        }

        /// <summary>
        /// Skipping and succeeding both just close the embedded pairing fragment; neither
        /// repopulates the screen here.
        /// </summary>
        void IPairFlowController.PairSkip()
        {
            ClearEmbeddedFragment();
        }

        void IPairFlowController.PairSuccess()
        {
            ClearEmbeddedFragment();
        }

        /// <summary>
        /// Unlike paired devices, there is no empty-state view and no login check. With zero
        /// devices every existing row is hidden and the section shows nothing. Ordering and row
        /// reuse follow PopulatePairedDevices.
        /// </summary>
        private async Task PopulateRemoteControlDevices()
        {
            List<RemoteControlDeviceRow> devices = await _remoteControlManager.GetActiveDevices();
            var d = devices;
            if (d == null)
            {
                d = new List<RemoteControlDeviceRow>();
            }

            d = d.OrderByDescending((RemoteControlDeviceRow dd) => dd.IsDefault).ThenBy((RemoteControlDeviceRow dd) => dd.NameOrId()).ToList();

            for (int i = 0; i < d.Count; i++)
            {
                RemoteControlDeviceRow p = d[i];
                View row;
                if (i < _remoteControlDeviceList.ChildCount)
                {
                    row = _remoteControlDeviceList.GetChildAt(i);
                    row.Visibility = ViewStates.Visible;
                }
                else
                {
                    row = LayoutInflater.Inflate(Resource.Layout.SettingsActivityRow, _remoteControlDeviceList, false);
                    row.Click += RemoteControlDevice_Click;
                    _remoteControlDeviceList.AddView(row);
                }

                var nameTextView = row.FindViewById<TextView>(Resource.Id.deviceName);
                nameTextView.Text = p.NameOrId();

                var isDefaultTextView = row.FindViewById<TextView>(Resource.Id.deviceIsDefault);
                isDefaultTextView.Text = p.IsDefault ? GetString(Resource.String.yourTv_isDefault) : String.Empty;

                row.Tag = new JavaObjectWrapper<RemoteControlDeviceRow> { Obj = p };
            }

            for (int i = d.Count; i < _remoteControlDeviceList.ChildCount; i++)
            {
                View row = _remoteControlDeviceList.GetChildAt(i);
                row.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Returns early for the current default device, a missing device, or a null DeviceId.
        /// Otherwise it awaits the default change and then refreshes every section so the "default"
        /// label moves to the tapped row.
        /// </summary>
        private async void RemoteControlDevice_Click(Object sender, EventArgs e)
        {
            View row = (View)sender;
            if (row == null)
            {
                return;
            }
            var wrapper = (JavaObjectWrapper<RemoteControlDeviceRow>)row.Tag;
            RemoteControlDeviceRow device = wrapper?.Obj;
            if (device == null || device.IsDefault)
            {
                return;
            }

            string id = device.DeviceId;
            if (id == null)
            {
                return;
            }

            await _remoteControlManager.SetDefaultDevice(id);
            PopulateAll();
        }

        /// <summary>
        /// The analytics event is sent before navigation, whichever mode is used to show discovery.
        /// </summary>
        private void ScanRemote_Click(Object sender, EventArgs e)
        {
            Analytics.SendEvent("User Actions", "Settings", "Scan Started", 1);
            if (_fragmentHolder == null)
            {
                StartActivity(typeof(SettingsDiscoveryActivity));
            }
            else
            {
                RemoteControlDiscoveryFragment fragment = new RemoteControlDiscoveryFragment();
                ReplaceEmbeddedFragment(fragment);
            }
        }

        /// <summary>
        /// Makes no change to this screen.
        /// </summary>
        void IDiscoveryFlowController.StartDiscovery()
        {

        }

        /// <summary>
        /// Discovery may have changed the device list, so the fragment is closed and all sections
        /// are refreshed.
        /// </summary>
        void IDiscoveryFlowController.CompleteDiscovery()
        {
            ClearEmbeddedFragment();
            PopulateAll();
        }

        /// <summary>
        /// A region for which IsDefault() is true is shown as the "no region" string instead of its
        /// name.
        /// </summary>
        private void PopulateRegion()
        {
            Region region = _regionManager.GetRegion();
            string text = region.IsDefault() ? GetString(Resource.String.region_none) : region.Name;
            _region.Text = text;
        }

        private void Region_Click(Object sender, EventArgs e)
        {
            LaunchRegionScreen();
        }

        /// <summary>
        /// When the paired list has any rows and this is not a confirmed call, a Continue/Back
        /// dialog is shown first and the method returns. The rows counted include hidden ones, but
        /// the list is emptied whenever no devices are shown, so a positive count means at least
        /// one paired device was listed. The dialog's answer comes back through OnDialogOption.
        /// </summary>
        private void LaunchRegionScreen(bool confirmed = false)
        {
            if (_pairedDeviceList.ChildCount > 0 && !confirmed)
            {
                OptionsDialogFragment frag = OptionsDialogFragment.NewInstance(ConfirmRegionChangeCode, GetString(Resource.String.region_override_prompt_title), GetString(Resource.String.region_override_prompt_message), new string[]{ GetString(Resource.String.continue_), GetString(Resource.String.back) });
                frag.Show(SupportFragmentManager, "OptionsDialogFragment");
                return;
            }

            Analytics.SendEvent("User Actions", "Settings", "Region Override", 1);
            if (_fragmentHolder == null)
            {
                StartActivity(typeof(SettingsPostcodeActivity));
            }
            else
            {
                PostcodeEntryFragment fragment = new PostcodeEntryFragment();
                ReplaceEmbeddedFragment(fragment);
            }
        }

        /// <summary>
        /// Makes no change to this screen.
        /// </summary>
        void IRegionFlowController.PromptForRegion()
        {

        }

        /// <summary>
        /// Moves from postcode entry to confirming the region that was found, still inside the same
        /// holder.
        /// </summary>
        void IRegionFlowController.ConfirmRegion(Region region)
        {
            PostcodeConfirmationFragment fragment = PostcodeConfirmationFragment.NewInstance(region);
            ReplaceEmbeddedFragment(fragment);
        }

        void IRegionFlowController.RegionConfirmed()
        {
            ClearEmbeddedFragment();
            PopulateAll();
        }

        void IRegionFlowController.RegionSkip()
        {
            ClearEmbeddedFragment();
        }

        /// <summary>
        /// Only the Continue answer to the region dialog re-enters LaunchRegionScreen, with
        /// confirmed set so no new prompt appears. The answer is matched by its localized text, so
        /// Back or any other option does nothing.
        /// </summary>
        public void OnDialogOption(int requestCode, string option)
        {
            if (requestCode == ConfirmRegionChangeCode && option == GetString(Resource.String.continue_))
            {
                LaunchRegionScreen(true);
            }
        }
    }
}
