/*
 * Shows one on-demand player picked by the MoveToIndex extra and offers two ways to start it. It
 * can run on the default box through a remote-control command, after which the remote screen
 * opens, or on this phone through the player's URI scheme, falling back to its store page.
 * OnCreate stores the chosen player in _player. Both click handlers do nothing while it is still
 * null, which covers taps made before the awaited lookup finishes.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Views.RemoteControl;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using Com.Nostra13.Universalimageloader.Core;

namespace Brirolin.Droid.Views.OnDemand
{
    /// <summary>
    /// One on-demand player of the home strip ("MoveToIndex" in the same order): its name, synopsis
    /// and logo, launched on the default box or opened as the app on this device (store otherwise).
    /// </summary>
    [Activity(Label = "@string/ApplicationName", Theme = "@style/Theme.Brirolin")]
    public class OnDemandDetailActivity : BaseActivity
    {
        /// <summary>
        /// Filled with the player's LocalStore value to form a Play Store link.
        /// </summary>
        private const string StoreLink = "market://details?id={0}";

        private DeepLinkPlayerRow _player;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_on_demand_detail);

            var watchOnTv = FindViewById<Button>(Resource.Id.on_demand_watch_tv);
            var openApp = FindViewById<Button>(Resource.Id.on_demand_open_app);
            watchOnTv.Click += WatchOnTv_Click;
            openApp.Click += OpenApp_Click;
            // The TV button appears only when a default box is active at the moment the screen is
            // created.
            watchOnTv.Visibility = ServiceLocator.Container.Resolve<IRemoteControlManager>().IsDefaultDeviceActive ? ViewStates.Visible : ViewStates.Gone;

            // Same order and length as the home strip, so the index picks the tapped player.
            var players = await ServiceLocator.Container.Resolve<IDeepLinkRepository>().GetPlayers();
            var index = Intent.GetIntExtra("MoveToIndex", 0);
            // Sorting by SortIndex and taking 15 rebuilds the strip's list. An index past the end,
            // or a null list, gives null and the screen closes.
            _player = players?.OrderBy(p => p.SortIndex).Take(15).ElementAtOrDefault(index);
            if (_player == null)
            {
                Finish();
                return;
            }

            FindViewById<TextView>(Resource.Id.on_demand_player_name).Text = _player.Name;
            FindViewById<TextView>(Resource.Id.on_demand_player_synopsis).Text = _player.Synopsis;
            var url = ServiceLocator.Container.Resolve<IImageManager>().GetUrlForCache(_player.Image, ImageType.OnDemand, false);
            ImageLoader.Instance.DisplayImage(url, FindViewById<ImageView>(Resource.Id.on_demand_thumbnail));
        }

        private async void WatchOnTv_Click(object sender, EventArgs e)
        {
            if (_player == null)
            {
                return;
            }
            await ServiceLocator.Container.Resolve<IRcLaunchOnDemandPlayerCommand>().ExecuteAsync(_player);
            Analytics.SendEvent("Deep Link", "Launch On TV", _player.AppId);
            StartActivity(typeof(RemoteControlActivity));
        }

        private void OpenApp_Click(object sender, EventArgs e)
        {
            if (_player == null)
            {
                return;
            }

            var intent = new Intent(Intent.ActionView);
            if (!string.IsNullOrEmpty(_player.LocalScheme))
            {
                intent.SetData(Android.Net.Uri.Parse(_player.LocalScheme));
            }
            if (string.IsNullOrEmpty(_player.LocalScheme) || PackageManager.ResolveActivity(intent, 0) == null)
            {
                if (_player.LocalStore == null)
                {
                    return;
                }
                intent.SetData(Android.Net.Uri.Parse(string.Format(StoreLink, _player.LocalStore)));
            }
            Analytics.SendEvent("Deep Link", "Launch On Device", _player.AppId);
            StartActivity(intent);
        }
    }
}
