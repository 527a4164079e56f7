/*
 * A home-screen carousel of recordings, which shows recorded or planned items depending on
 * isPlanned. OnCreate resolves the messenger and adapter, and OnCreateView wires the RecyclerView
 * with the container hidden. The subclasses start the loader. MyTvLoader fetches recordings and
 * channels together, groups them, maps each group to a HomeMyTvModel and sorts the result.
 * OnLoadFinished posts the models to Bind, which shows the container only for a non-empty list.
 * While the fragment is resumed, a "SyncComplete" message calls RestartLoader, which does nothing
 * here and which the subclasses override to rerun their own loader.
 */
using Android.Content;
using Android.OS;
using Android.Support.Constraints;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Controls;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Zoom;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Brirolin.Droid.Views.MyTv
{
    public class HomeMyTvFragment : Fragment, LoaderManager.ILoaderCallbacks
    {
        /// <summary>
        /// Bundle key under which _isCollapsedSmallScreen survives recreation.
        /// </summary>
        const string IsCollapsedSmallScreen = "IsCollapsedSmallScreen";

        /// <summary>
        /// Loader ids: the recorded subclass uses 94 and the planned one uses 95, so each keeps its
        /// own loader in the LoaderManager.
        /// </summary>
        internal const int LoaderRecorded = 94;

        internal int LoaderPlanned = 95;

        /// <summary>
        /// Set by HomePlannedMyTvFragment right after base.OnCreate, which is before OnCreateView
        /// reads it for the title and before OnCreateLoader reads it.
        /// </summary>
        internal bool isPlanned;

        LinearLayoutManager _layoutManager;
        HomeMyTvAdapter _adapter;

        ConstraintLayout _container;
        RecyclerView _recycler;

        IMessenger _messenger;

        /// <summary>
        /// When true, Bind hides the carousel whatever data arrives; here it is only restored from
        /// and written to saved state.
        /// </summary>
        bool _isCollapsedSmallScreen;

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            if (savedInstanceState != null)
            {
                _isCollapsedSmallScreen = savedInstanceState.GetBoolean(IsCollapsedSmallScreen);
            }

            _messenger = ServiceLocator.Container.Resolve<IMessenger>();

            // HasStableIds pairs with the adapter's GetItemId, so rows are tracked by event
            // identity across reloads.
            _adapter = ServiceLocator.Container.Resolve<HomeMyTvAdapter>();
            _adapter.PlaceholderName = Resources.GetResourceName(Resource.Drawable.placeholder_11x7);
            _adapter.HasStableIds = true;

            _adapter.ItemClick += Adapter_ItemClick;

            _layoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false);
        }

        public override View OnCreateView(
            Android.Views.LayoutInflater inflater,
            Android.Views.ViewGroup container,
            Android.OS.Bundle savedInstanceState
        ) {
            var view = inflater.Inflate(Resource.Layout.fragment_home_my_tv, container, false);

            _container = view.FindViewById<ConstraintLayout>(Resource.Id.my_tv_container);
            _recycler = view.FindViewById<RecyclerView>(Resource.Id.my_tv_recycler);

            _recycler.HasFixedSize = true;
            _recycler.SetLayoutManager(_layoutManager);
            _recycler.AddItemDecoration(HoriztontalSpaceDecoration.InDimen(Activity, Resource.Dimension.home_carousel_tile_space));
            _recycler.SetAdapter(_adapter);

            var title = view.FindViewById<Android.Widget.TextView>(Resource.Id.carousel_header_text);
            // The header text is chosen once, from isPlanned, when the view is built.
            title.Text = isPlanned ? "Scheduled recordings" : "Your recordings";

            // Stays hidden until Bind receives a non-empty list, so an empty carousel never
            // flashes on screen.
            _container.Visibility = ViewStates.Gone;

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);

            outState.PutBoolean(IsCollapsedSmallScreen, _isCollapsedSmallScreen);
        }

        public override void OnResume() {
            base.OnResume();

            // Subscribing in OnResume and unsubscribing in OnPause limits sync-driven reloads to
            // while the fragment is resumed.
            _messenger.Subscribe(
                this,
                "SyncComplete",
                RestartLoader);
        }

        public override void OnPause() {
            base.OnPause();

            _messenger.Unsubscribe(this, "SyncComplete");
        }

        /// <summary>
        /// Empty hook; each subclass overrides it to restart its own loader id.
        /// </summary>
        public virtual void RestartLoader() {
        }

        private void Bind(List<HomeMyTvModel> models) {
            // On the hidden path the adapter keeps whatever models it had before.
            if (_isCollapsedSmallScreen || models == null || models.Count == 0) {
                _container.Visibility = ViewStates.Gone;

                return;
            }

            _container.Visibility = ViewStates.Visible;

            _adapter.UpdateEvents(models);
        }

        /// <summary>
        /// Finds the channel first by the event's service id. If that fails, it takes the first
        /// channel whose lcn equals the recording's ChannelNumber. For example, svcId 12 with no
        /// entry, but a channel with lcn 101 and a ChannelNumber of 101, still gets that channel's
        /// logo.
        /// </summary>
        private HomeMyTvModel GetModelForEvent(
            GroupedSavedItem groupedItem,
            Dictionary<int, Channel> channels
        ) {
            var vm = new HomeMyTvModel();

            var rpdata = groupedItem.First;
            var evt = rpdata.metaData;

            var previewImageUrl = evt.image;
            var svcId = evt.svcId;

            Channel channel = null;

            channels.TryGetValue(svcId, out channel);

            if (channel == null && channels != null)
            {
                var channelByLcn = channels.Values.FirstOrDefault(x => x.lcn == rpdata.ChannelNumber);

                if (channelByLcn != null)
                {
                    channel = channelByLcn;
                }
            }

            vm = new HomeMyTvModel
            {
                Item = groupedItem,
                PreviewImageUrl = previewImageUrl,
                ChannelImageUrl = channel?.logourl,
            };

            return vm;
        }

        /// <summary>
        /// Removes from savedItems, in place, every item that matches a pending local delete: an
        /// unsynced action with ActionDelete and Result 0. Items match by EventID plus SVCID, or by
        /// EventID plus ChannelNumber. An item caught by both matches sits in both lists; its
        /// second Remove finds nothing and returns false.
        /// </summary>
        private void ApplyPendingDeletions(
            List<RpData> savedItems,
            List<RpData> unsynchedRecordings
        ) {
            // We may have optimistic deletions which are not yet synced with the PVR.
            // We want to remove these items which have already been deleted locally.
            var pendingDeletes = unsynchedRecordings
                .Where(u => RpData.ActionDelete == u.Action && u.Result == 0)
                .ToList();

            var pendingItems = savedItems
                .Where(
                    s => pendingDeletes.Any(
                        p => s.EventID == p.EventID &&
                            s.SVCID == p.SVCID
                    ))
                .ToList();

            var pendingSeries = savedItems
                .Where(
                    s => pendingDeletes.Any(
                        p => s.EventID == p.EventID &&
                            s.ChannelNumber == p.ChannelNumber
                    ))
                .ToList();

            foreach (var item in pendingItems)
            {
                savedItems.Remove(item);
            }

            foreach (var item in pendingSeries)
            {
                savedItems.Remove(item);
            }
        }

        /// <summary>
        /// Reloads only when the adapter holds no tiles, so a carousel that already has data is
        /// left untouched.
        /// </summary>
        internal void CheckLoaders() {
            if (_adapter.ItemCount == 0) {
                RestartLoader();
            }
        }

        void Adapter_ItemClick(object sender, HomeMyTvModel model) {
            var groupedItem = model?.Item;

            if (groupedItem == null)
            {
                return;
            }

            // Series open their episode list keyed by the first item's SCRID; single recordings
            // fall through to the zoom screen.
            if (groupedItem.IsSeries)
            {
                var intent = MyTvEpisodeListActivity.CreateStartIntent(Activity, groupedItem.First.SCRID);

                StartActivity(intent);

                return;
            }

            var rpdata = groupedItem.First;

            // The zoom screen gets the saved-items theme and title plus the event, service and
            // local ids of the group's first recording.
            var zoomIntent = new Intent(Activity, typeof(ZoomActivity));
            zoomIntent.PutExtra("themeId", Enums.ThemeFlags.SavedItems);
            zoomIntent.PutExtra("titleId", Resource.String.saved_items_title);
            zoomIntent.PutExtra("eventId", rpdata.metaData.evtId);
            zoomIntent.PutExtra("serviceId", rpdata.metaData.svcId);
            zoomIntent.PutExtra("localId", rpdata.metaData.localId);

            StartActivity(zoomIntent);
        }

        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args) {
            // The loader id is ignored; isPlanned alone decides which recordings are fetched.
            return new MyTvLoader(Activity, isPlanned);
        }

        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data) {
            // Load returns null when the home screen is switched off, so nothing is bound and the
            // container keeps its current state.
            if (!(data is JavaObjectWrapper<List<HomeMyTvModel>> wrapper))
            {
                return;
            }

            var models = wrapper.Obj;

            if (models == null)
            {
                return;
            }

            // Posting to the recycler defers Bind to the UI thread's queue, after any pending
            // layout work on that view.
            _recycler.Post(() => {
                Bind(wrapper?.Obj);
            });
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader) {
        }

        public class MyTvLoader : BaseAsyncLoader<List<HomeMyTvModel>>
        {
            bool _isPlanned;

            public MyTvLoader(
                Context context,
                bool isPlanned
            ) : base(context) {
                _isPlanned = isPlanned;
            }

            /// <summary>
            /// A setting that is absent counts as visible; only an explicit false skips loading.
            /// The recordings and channels requests are started together, then this call blocks
            /// until both finish. A null recordings result is treated as an empty list, and groups
            /// whose first item lacks metadata are dropped.
            /// </summary>
            protected override JavaObjectWrapper<List<HomeMyTvModel>> Load() {
                var settingsService = ServiceLocator.Container.Resolve<ISettingsService>();

                var isHomeVisible = settingsService.ReadBool("isHomeVisible");

                if (isHomeVisible.HasValue && !isHomeVisible.Value)
                {
                    return null;
                }

                var recordingManager = ServiceLocator.Container.Resolve<IRecordingManager>();
                var channelRepository = ServiceLocator.Container.Resolve<IChannelRepository>();
                var imageManager = ServiceLocator.Container.Resolve<IImageManager>();
                var stringFormatService = ServiceLocator.Container.Resolve<IStringFormatService>();

                var fetchRpTask = _isPlanned
                    ? recordingManager.GetPlanned()
                    : recordingManager.GetRecorded();

                var fetchChannelsTask = channelRepository.GetAllAsDictionary();

                // Task.WaitAll rethrows any failure of either task wrapped in an
                // AggregateException.
                Task.WaitAll(fetchRpTask, fetchChannelsTask);

                var channels = fetchChannelsTask.Result;
                var savedItems = fetchRpTask.Result;

                var highlights = new GroupedSavedItems(savedItems ?? new List<RpData>());

                var models = highlights
                    .Result
                    .Select(i => GetModelForEvent(i, channels, stringFormatService))
                    .Where(m => m != null)
                    .ToList();

                // Planned items run soonest first; recorded items run newest first.
                models = _isPlanned
                    ? models.OrderBy(x => x.EventStart).ToList()
                    : models.OrderByDescending(x => x.EventStart).ToList();

                var wrapper = new JavaObjectWrapper<List<HomeMyTvModel>>
                {
                    Obj = models
                };

                return wrapper;
            }

            /// <summary>
            /// Uses the same service-id-then-lcn channel lookup as the fragment's version, and also
            /// fills the fields the adapter displays.
            /// </summary>
            HomeMyTvModel GetModelForEvent(
                GroupedSavedItem groupedItem,
                Dictionary<int, ChannelRow> channels,
                IStringFormatService stringFormatService
            ) {
                var vm = new HomeMyTvModel();

                var rpdata = groupedItem.First;
                var evt = rpdata.metaData;

                // A null model is filtered out by Load, so a group without metadata never becomes
                // a tile.
                if (evt == null)
                {
                    return null;
                }

                var previewImageUrl = evt.image;
                var svcId = evt.svcId;

                ChannelRow channel = null;

                channels.TryGetValue(svcId, out channel);

                if (channel == null && channels != null)
                {
                    var channelByLcn = channels.Values.FirstOrDefault(x => x.Lcn == rpdata.ChannelNumber);

                    if (channelByLcn != null)
                    {
                        channel = channelByLcn;
                    }
                }

                vm = new HomeMyTvModel
                {
                    ItemIdForAdapter = GetItemId(evt),
                    Item = groupedItem,
                    PreviewImageUrl = previewImageUrl,
                    ChannelImageUrl = channel?.LogoUrl,
                    SvcId = channel?.Id,
                    EventName = groupedItem.First.metaData.name,
                    Event = evt,
                    IsFilm = evt.genre == "film",
                    EventStart = evt.Start,
                    EventTime = GetEventTime(groupedItem, stringFormatService),
                };

                return vm;
            }

            /// <summary>
            /// Planned items show their broadcast day with a short day name. A recorded single
            /// shows a friendlier day string. A recorded group of more than one is formatted with
            /// the label_episodes resource and its count, for example 3.
            /// </summary>
            string GetEventTime(GroupedSavedItem item, IStringFormatService stringFormatService) {
                if (_isPlanned) {
                    return stringFormatService.GetFriendlyBroadcastDayWithShortDayString(
                        item.First.metaData.Start,
                        item.First.metaData.End);
                }

                if (item.Count <= 1) {
                    return stringFormatService.GetFriendlierBroadcastDay(
                        item.First.metaData.Start,
                        item.First.metaData.End);
                }

                return string.Format(Context.GetString(Resource.String.label_episodes), item.Count);
            }

            /// <summary>
            /// Puts svcId in the high 32 bits and evtId in the low 32 bits. For example, svcId 5
            /// and evtId 7 give 5 × 4294967296 + 7 = 21474836487. The uint cast keeps a negative
            /// evtId from sign-extending over the service bits.
            /// </summary>
            long GetItemId(Event evt) {
                return ((long)evt.svcId << 32) | (uint)evt.evtId;
            }
        }
    }
}
