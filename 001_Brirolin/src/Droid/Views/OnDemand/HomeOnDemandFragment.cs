/*
 * Shows up to fifteen on-demand players in a horizontal strip on the home screen. OnCreate sets up
 * the adapter and starts a loader. The loader checks the home-visibility setting and reads players
 * from the repository; OnLoadFinished then posts the result to the recycler, and Bind passes it to
 * the adapter unless the collapsed flag is set. While the fragment is resumed, a "SyncComplete"
 * message restarts the loader so fresh data is loaded. Tapping a thumbnail opens the detail
 * activity positioned at that index.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;

using Brirolin.Shared.Data;
using Brirolin.Shared.Utilities;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Droid.Controls;
using Brirolin.Droid.Utilities;
using Android.Support.V4.Content;

namespace Brirolin.Droid.Views.OnDemand
{
    public class HomeOnDemandFragment : Android.Support.V4.App.Fragment, Android.Support.V4.App.LoaderManager.ILoaderCallbacks
    {
        /// <summary>
        /// Bundle key that carries the collapsed flag across fragment recreation.
        /// </summary>
        private const string IsCollapsedSmallScreen = "IsCollapsedSmallScreen";
        private const int LoaderId = 1;

        private Android.Support.V7.Widget.LinearLayoutManager _layoutManager;
        private HomeOnDemandAdapter _adapter;
        private Android.Support.V7.Widget.RecyclerView _recycler;

        private IMessenger _messenger;

        /// <summary>
        /// When true, Bind ignores loaded data, so the strip keeps whatever it already shows. The
        /// value is restored in OnCreate and saved in OnSaveInstanceState.
        /// </summary>
        private bool _isCollapsedSmallScreen;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            if (savedInstanceState != null)
            {
                _isCollapsedSmallScreen = savedInstanceState.GetBoolean(IsCollapsedSmallScreen);
            }

            _messenger = ServiceLocator.Container.Resolve<IMessenger>();
            _adapter = ServiceLocator.Container.Resolve<HomeOnDemandAdapter>();
            // Stable ids come from GetItemId, which returns each player's SortIndex.
            _adapter.HasStableIds = true;
            _adapter.ItemClick += Adapter_ItemClick;
            _adapter.PlaceholderName = Resources.GetResourceName(Resource.Drawable.lines);
            _layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(Activity, Android.Support.V7.Widget.LinearLayoutManager.Horizontal, false);
            // InitLoader reuses an existing loader with this id if there is one; otherwise it
            // calls OnCreateLoader to create it.
            LoaderManager.InitLoader(LoaderId, null, this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.home_on_demand_fragment, container, false);
            var title = view.FindViewById<TextView>(Resource.Id.homeOnDemandTitle);
            title.Text = "On demand players";

            _recycler = view.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.onDemandRecyclerView);
            // Tells the RecyclerView that changes to the adapter's contents do not change the
            // RecyclerView's own size.
            _recycler.HasFixedSize = true;
            _recycler.SetLayoutManager(_layoutManager);
            var spaceItemDeocration = HoriztontalSpaceDecoration.InDimen(Activity, Resource.Dimension.weather_cards_item_divider_width);
            _recycler.AddItemDecoration(spaceItemDeocration);
            _recycler.SetAdapter(_adapter);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // The subscription exists only while the fragment is resumed, because OnPause removes
            // it. A sync that completes while paused therefore does not reload the strip.
            _messenger.Subscribe(this, "SyncComplete", RestartLoader);
        }

        public override void OnPause()
        {
            base.OnPause();

            _messenger.Unsubscribe(this, "SyncComplete");
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutBoolean(IsCollapsedSmallScreen, _isCollapsedSmallScreen);
        }

        private void RestartLoader()
        {
            // RestartLoader is called from the messenger callback and from CheckLoaders, so the
            // restart is pushed onto the UI thread. If the fragment is detached, Activity is null
            // and nothing happens.
            Activity?.RunOnUiThread(() =>
            {
                LoaderManager.RestartLoader(LoaderId, null, this);
            });
        }

        private void Bind(List<DeepLinkPlayerRow> players)
        {
            if (_isCollapsedSmallScreen)
            {
                return;
            }

            _adapter.UpdatePlayers(players);
        }

        private void Adapter_ItemClick(object sender, int index)
        {
            var intent = new Intent(Activity, typeof(OnDemandDetailActivity));
            // The tapped adapter position travels to the detail activity as the "MoveToIndex"
            // extra.
            intent.PutExtra("MoveToIndex", index);
            StartActivity(intent);
        }

        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            return new OnDemandLoader(Activity);
        }

        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
        {
            // When the home screen is hidden, Load returns null. A null result fails this pattern
            // match, so the method returns and the strip is left unchanged.
            if (!(data is JavaObjectWrapper<List<DeepLinkPlayerRow>> wrapper))
            {
                return;
            }

            var players = wrapper.Obj;

            // The repository may return null, and Load wraps that null unchanged, so this check
            // catches it.
            if (players == null)
            {
                return;
            }

            // Binding is posted to the recycler's message queue instead of running directly inside
            // the loader callback.
            _recycler.Post(() => 
            {
                Bind(players);
            });
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {
        }

        public class OnDemandLoader : BaseAsyncLoader<List<DeepLinkPlayerRow>>
        {
            public OnDemandLoader(Context context) : base(context)
            {
            }

            /// <summary>
            /// Blocks on the repository task with Wait, then keeps the 15 players with the lowest
            /// SortIndex. For example, 40 players with indexes 0–39 are cut down to indexes 0–14,
            /// in ascending order.
            /// </summary>
            protected override JavaObjectWrapper<List<DeepLinkPlayerRow>> Load()
            {
                var settingsService = ServiceLocator.Container.Resolve<ISettingsService>();

                var isHomeVisible = settingsService.ReadBool("isHomeVisible");
                // Only an explicit false stops the load. If the setting has never been stored (no
                // value), loading goes ahead.
                if (isHomeVisible.HasValue && !isHomeVisible.Value)
                {
                    // Early out - no point in loading
                    return null;
                }

                var repo = ServiceLocator.Container.Resolve<IDeepLinkRepository>();
                var allPlayersTask = repo.GetPlayers();
                allPlayersTask.Wait();
                var allPlayers = allPlayersTask.Result;

                if (allPlayers != null)
                {
                    allPlayers = allPlayers.OrderBy(p => p.SortIndex).Take(15).ToList();
                }

                return new JavaObjectWrapper<List<DeepLinkPlayerRow>>()
                {
                    Obj = allPlayers
                };
            }
        }

        /// <summary>
        /// Restarts the loader only when the adapter holds no players, for example after a load
        /// that produced nothing.
        /// </summary>
        internal void CheckLoaders()
        {
            var count = _adapter.ItemCount;
            if(count == 0)
            {
                System.Console.WriteLine("Forced to Reload HomeOnDemand Loaders");

                RestartLoader();
            }
        }
    }
}
