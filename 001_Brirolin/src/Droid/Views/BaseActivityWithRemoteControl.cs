/*
 * Base for activities whose layout may hold a remote control image button. The button is hidden
 * when no default device is set, and otherwise shown with an active or plain icon. A click opens
 * either the remote control screen or the discovery settings screen. The remote control manager
 * and messenger are resolved in OnCreate, so OnResume and the click handler depend on that having
 * run first. While resumed, the activity listens for the "DefaultRemoteControlStateChanged"
 * message and refreshes the button; OnPause removes that subscription.
 */
using Brirolin.Droid.Views.RemoteControl;
using Brirolin.Droid.Views.SettingsNs;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using System;

namespace Brirolin.Droid.Views
{
    public abstract class BaseActivityWithRemoteControl : BaseActivity
    {
        private IRemoteControlManager _remoteControlManager;
        private IMessenger _messenger;
        /// <summary>
        /// Time of the last accepted click in milliseconds since the epoch. Starting at 0 lets the
        /// first click through.
        /// </summary>
        long _lastClickTime = 0;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _remoteControlManager = ServiceLocator.Container.Resolve<IRemoteControlManager>();
            _messenger = ServiceLocator.Container.Resolve<IMessenger>();
        }

        protected override void OnResume()
        {
            base.OnResume();

            InitializeRemoteControlMenuOption();

            // Subscribed with the activity as key, so the Unsubscribe in OnPause with the same key
            // and message name removes it. The refresh touches views, which is why it is
            // marshalled with RunOnUiThread.
            _messenger.Subscribe(this, "DefaultRemoteControlStateChanged", () =>
            {
                RunOnUiThread(InitializeRemoteControlMenuOption);
            });
        }

        protected override void OnPause()
        {
            base.OnPause();
            _messenger.Unsubscribe(this, "DefaultRemoteControlStateChanged");
        }

        private void InitializeRemoteControlMenuOption()
        {
            // Layouts without an rcButton get no remote control handling at all.
            var remoteControlButton = FindViewById<Android.Widget.ImageButton>(Resource.Id.rcButton);
            if (remoteControlButton == null)
            {
                return;
            }

            // Removing before adding keeps one handler attached, even though this runs on every
            // resume and on every state message.
            remoteControlButton.Click -= RemoteControl_Click;
            remoteControlButton.Click += RemoteControl_Click;

            if (_remoteControlManager.DefaultDeviceId == null)
            {
                remoteControlButton.Visibility = Android.Views.ViewStates.Gone;
                return;
            }

            remoteControlButton.Visibility = Android.Views.ViewStates.Visible;
            if (_remoteControlManager.IsDefaultDeviceActive)
            {
                remoteControlButton.SetImageResource(Resource.Drawable.ic_remote_control_active);
            }
            else
            {
                remoteControlButton.SetImageResource(Resource.Drawable.ic_remote_control);
            }
        }

        private void RemoteControl_Click(object sender, EventArgs e)
        {
            //Prevent multiple rapid clicks:
            //https://stackoverflow.com/a/24667089
            long clickTime = Java.Lang.JavaSystem.CurrentTimeMillis();
            long timeSinceLast = clickTime - _lastClickTime;
            // A click within 1000 ms of the last accepted one is ignored; for example, clicks at
            // 5000 and 5600 open one screen. A rejected click does not move _lastClickTime, so the
            // window counts from the accepted click.
            if (timeSinceLast < 1000) // time in milliseconds
            {
                return;
            }
            _lastClickTime = clickTime;

            if (_remoteControlManager.IsDefaultDeviceActive)
            {
                StartActivity(typeof(RemoteControlActivity));
            }
            else
            {
                var intent = new Android.Content.Intent(this, typeof(SettingsDiscoveryActivity));
                // Marks the intent so SettingsDiscoveryActivity can tell this launch apart from
                // other launches.
                intent.PutExtra("LaunchedFromRemoteControlButton", true);
                StartActivity(intent);
            }
        }
    }
}
