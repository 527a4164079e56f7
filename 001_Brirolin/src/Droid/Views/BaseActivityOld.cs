/*
 * Base activity that hosts every screen's content inside a root frame of a shared main layout and
 * keeps the options menu in step with the remote control and loading state. OnCreate must set the
 * main layout and find the root before either SetContentView override runs, because both write
 * into that root. Each resume subscribes to remote-state messages and each pause unsubscribes, and
 * every message invalidates the menu on the UI thread. A flag saved with the instance state makes
 * later resumes invalidate the menu as well. Remote-control taps within one second of the last
 * accepted tap are ignored.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using System;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Support.Design.Widget;
using Java.Lang;
using Brirolin.Droid.Utilities;
using Brirolin.Shared;
using JavaSystem = Java.Lang.JavaSystem;
using Object = Java.Lang.Object;

namespace Brirolin.Droid.Views
{
    [System.Obsolete("Use BaseActivity or BaseActivityWithMenu instead.")]
    public abstract class BaseActivityOld : BaseActivity
    {
        /// <summary>
        /// Bundle key under which the resumed flag survives activity recreation.
        /// </summary>
        private const string HasAlreadyResumed = "HasAlreadyResumed";

        #region Class Variables
        protected int ThemeId; 

        private bool _loading;
        private FrameLayout _root;
        private IRemoteControlManager _remoteControlManager;
        private IMessenger _messenger;
        private bool _hasAlreadyResumed;
        private long _lastClickTime;
        #endregion

        public const string ThemeIdKey = "themeId";

        protected virtual string ActivityName
        {
            get { return null; }
        }

        protected string ScreenName
        {
            // With no ActivityName override, every "Activity" in the type name is removed, so
            // RemindersListActivity becomes RemindersList.
            get { return ActivityName ?? GetType().Name.Replace("Activity", ""); }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Tablets are locked to portrait here, while other devices keep their default
            // orientation.
            var isTablet = Resources.GetBoolean(Resource.Boolean.IsTablet);
            if (isTablet == true)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            // The base call is needed because this class's own SetContentView writes into _root,
            // which is still null at this point.
            base.SetContentView(Resource.Layout.activity_main);
            _root = FindViewById<FrameLayout>(Resource.Id.root);

            _remoteControlManager = ServiceLocator.Container.Resolve<IRemoteControlManager>();
            _messenger = ServiceLocator.Container.Resolve<IMessenger>();
        }

        protected override void OnStart()
        {
            base.OnStart();

            Analytics.SetScreenName(ScreenName);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The first resume skips this call; later resumes rebuild the menu, since the remote
            // state may have changed while paused.
            if (_hasAlreadyResumed)
            {
                InvalidateOptionsMenu();
            }

            // The message name must match the one removed in OnPause so that each resume adds only
            // one subscription.
            _messenger.Subscribe(this, "DefaultRemoteControlStateChanged", () => RunOnUiThread(InvalidateOptionsMenu));
            _hasAlreadyResumed = true;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutBoolean(HasAlreadyResumed, _hasAlreadyResumed);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);

            // Restores the flag so a recreated activity also treats its first resume as a repeat.
            _hasAlreadyResumed = savedInstanceState.GetBoolean(HasAlreadyResumed);
        }

        protected override void OnPause()
        {
            base.OnPause();

            _messenger.Unsubscribe(this, "DefaultRemoteControlStateChanged");
        }

        public bool IsConnectionAvailable()
        {
            var connectivity = (ConnectivityManager) GetSystemService("connectivity");
            // Reports only whether an active network exists; it does not test whether that network
            // is connected.
            return connectivity.ActiveNetworkInfo != null;
        }

        public override void SetContentView(View view)
        {
            // Replaces everything in the root with the given view.
            _root.RemoveAllViews();
            _root.AddView(view);
        }

        public override void SetContentView(int layoutResID)
        {
            // Inflates into the root without clearing it, so existing children stay and the new
            // layout is appended.
            LayoutInflater.Inflate(layoutResID, _root);
        }

        private View GetRootView()
        {
            return FindViewById(Resource.Id.root);
        }

        public void ShowSnackBar(int resId)
        {
            var root = GetRootView();
            // Without the root frame, for example before OnCreate has set the main layout, no
            // snackbar is shown.
            if (root == null)
                return;

            var snack = Snackbar.Make(root, resId, Snackbar.LengthShort);
            snack.Show();
        }

        public void ShowSnackBar(string msg)
        {
            var root = GetRootView();
            if (root == null)
                return;

            var snack = Snackbar.Make(root, msg, Snackbar.LengthShort);
            snack.Show();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_search)
            {
                StartActivity(typeof(Search.SearchActivity));
                return true;
            }
            if (item.ItemId == Resource.Id.menu_settings)
            {
                StartActivity(typeof(SettingsNs.SettingsActivity));
                return true;
            }
            // The filter menu id stands for the remote-control button.
            if (item.ItemId == Resource.Id.menu_filter)
            {
                OnRemoteControlButton();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void InitializeRemoteControlMenuOption(IMenu menu)
        {
            var item = menu.FindItem(Resource.Id.menu_filter);
            if (item == null) return;

            // With no default device the item is hidden; otherwise its icon shows whether that
            // device is active.
            if (_remoteControlManager.DefaultDeviceId == null)
            {
                item.SetVisible(false);
                return;
            }

            item.SetVisible(true);

            if (_remoteControlManager.IsDefaultDeviceActive)
            {
                item.SetIcon(Resource.Drawable.ic_action_remote_control_connected);
            }
            else
            {
                item.SetIcon(Resource.Drawable.ic_action_remote_control);
            }
        }

        private void InitializeUglyLoadingMenuSpinner(IMenu menu)
        {
            var item = menu.FindItem(Resource.Id.menu_loading);
            if (item == null) return;

            // While loading, the item's action view becomes a spinner layout; otherwise the item
            // is hidden.
            if (_loading)
            {
                var layout = LayoutInflater.Inflate(Resource.Layout.ugly_loading_menu_spinner, null);
                item.SetActionView(layout);
            }
            else
            {
                item.SetVisible(false);
            }
        }

        private void OnRemoteControlButton()
        {
            var now = JavaSystem.CurrentTimeMillis();
            var timePassed = now - _lastClickTime;
            // Debounce: taps at 5000 ms and 5600 ms are only 600 ms apart, so the second is
            // dropped. A dropped tap does not reset the timer, so the next tap is accepted from
            // 6000 ms.
            if (timePassed < 1000)
            {
                return;
            }

            _lastClickTime = now;

            // An active default device opens the remote control; otherwise discovery opens, with a
            // flag saying where it was launched from.
            if (_remoteControlManager.IsDefaultDeviceActive)
            {
                StartActivity(typeof(RemoteControl.RemoteControlActivity));
            }
            else
            {
                var intent2 = new Intent(this, typeof(SettingsNs.SettingsDiscoveryActivity));
                intent2.PutExtra("LaunchedFromRemoteControlButton", true);
                StartActivity(intent2);
            }
        }

        protected void ShowLoading()
        {
            // The guard skips a menu rebuild when the state is unchanged; the rebuild is what
            // shows or hides the spinner.
            if (_loading) return;

            _loading = true;

            SupportInvalidateOptionsMenu();
        }

        protected void HideLoading()
        {
            if (!_loading) return;

            _loading = false;

            SupportInvalidateOptionsMenu();
        }
    }
}
