/*
 * Base fragment that resolves analytics on create and, while resumed, watches network connectivity
 * to show an offline or online banner inside the _offline frame. Subclasses must assign _offline
 * for the banner to appear; without it, the connectivity handling only syncs. When the connection
 * returns, a sync runs on a background task and then ReloadData, which subclasses override, is
 * called. The connectivity handler is attached in OnResume and detached in OnPause, so a paused
 * fragment receives no connectivity events.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System.Threading.Tasks;
using Brirolin.Shared.Utilities;
using Brirolin.Shared.Interfaces;
using Brirolin.Droid.Data;

namespace Brirolin.Droid.Views
{
    public class BaseFragment : Android.Support.V4.App.Fragment
    {
        protected IAnalytics Analytics { get; private set; }
        /// <summary>
        /// Banner container. While it is null, HandleConnectivityChange returns at once.
        /// </summary>
        internal FrameLayout _offline;

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics = ServiceLocator.Container.Resolve<IAnalytics>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        protected async void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            await HandleConnectivityChange(e.IsConnected);
            if (e.IsConnected == true)
            {
                // The sync and the ReloadData call run inside Task.Run with no UI context, so
                // ReloadData is called off the UI thread. Overrides that touch views must marshal
                // back themselves.
                await Task.Run(async () =>
                {
                    var syncManager = ServiceLocator.Container.Resolve<ISyncManager>();
                    await syncManager.Sync();
                    ReloadData();
                });
            }
        }

        public virtual void ReloadData()
        {
        }

        protected async Task HandleConnectivityChange(bool isConnected, bool shouldShowSuccess = true)
        {
            if (_offline == null)
            {
                return;
            }

            if (!isConnected)
            {
                // Inflated without attaching and then swapped in after RemoveAllViews, so the
                // frame only ever holds one banner.
                var offlineMessageView = LayoutInflater.Inflate(Resource.Layout.view_offline, _offline, false);
                _offline.RemoveAllViews();
                _offline.AddView(offlineMessageView);
                _offline.Visibility = ViewStates.Visible;
            }
            else
            {
                // After a reconnect the online banner stays for 2000 ms before the frame is
                // hidden. With shouldShowSuccess false, the frame is hidden at once.
                if (shouldShowSuccess)
                {
                    var onlineMessageView = LayoutInflater.Inflate(Resource.Layout.view_online, _offline, false);
                    _offline.RemoveAllViews();
                    _offline.AddView(onlineMessageView);
                    await Task.Delay(2000);
                }
                _offline.Visibility = ViewStates.Gone;
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }

        public async override void OnResume()
        {
            base.OnResume();
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
            // Passing false means that resuming while online just hides the frame without flashing
            // the online banner; resuming while offline shows the offline banner.
            await HandleConnectivityChange(CrossConnectivity.Current.IsConnected, false);
        }
    }
}
