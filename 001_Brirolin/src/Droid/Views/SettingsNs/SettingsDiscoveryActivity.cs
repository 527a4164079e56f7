/*
 * Hosts the remote-control discovery fragment inside the shared settings layout and acts as its
 * flow controller. An intent extra marks a launch from the remote control button. In that case the
 * title is replaced, and when discovery completes with the default device active, the remote
 * control screen opens before this activity finishes.
 */
using System;
using Android.App;
using Android.OS;
using Brirolin.Droid.Views.Onboarding;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Views.SettingsNs
{
    [Activity(Label = "@string/settings_title", Theme = "@style/Theme.Brirolin.Settings", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class SettingsDiscoveryActivity : BaseActivity, IDiscoveryFlowController
    {
        /// <summary>
        /// Intent extra key. If the extra is absent, the launch counts as not coming from the
        /// button.
        /// </summary>
        public const string LaunchedFromRemoteControlButton = "LaunchedFromRemoteControlButton";

        IRemoteControlManager _remoteControlManager;

        bool _launchedFromRemoteControlButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A null Intent is also treated as not launched from the button.
            _launchedFromRemoteControlButton = Intent != null && Intent.GetBooleanExtra(LaunchedFromRemoteControlButton, false);
            if (_launchedFromRemoteControlButton)
            {
                Title = GetString(Resource.String.deep_link_required_title);
            }            

            SetContentView(Resource.Layout.settings);

            var background = FindViewById<Android.Widget.RelativeLayout>(Resource.Id.settingsLayout);
            background.SetBackgroundResource(Resource.Drawable.gradient);

            SetInitialFragment(savedInstanceState);            

            _remoteControlManager = ServiceLocator.Container.Resolve<IRemoteControlManager>();
        }

        private void SetInitialFragment(Bundle savedInstanceState)
        {
            // Adds the fragment only on a fresh start. After recreation, the fragment manager
            // restores the existing fragment, and adding another would put two fragments into
            // mainFragment.
            if (savedInstanceState != null)
            {
                return;
            }
            // Add a new fragment to the Activity
            var fragment = new RemoteControlDiscoveryFragment();
            var trans = SupportFragmentManager.BeginTransaction();
            trans.Add(Resource.Id.mainFragment, fragment);
            trans.Commit();
        }

        public void StartDiscovery()
        {
        }

        public void CompleteDiscovery()
        {
            // Both conditions must hold to open the remote control screen. Otherwise the activity
            // just finishes and the previous screen returns.
            if (_launchedFromRemoteControlButton && _remoteControlManager.IsDefaultDeviceActive)
            {
                StartActivity(typeof(global::Brirolin.Droid.Views.RemoteControl.RemoteControlActivity));
            }

            Finish();
        }
    }
}
