/*
 * Shows a horizontal home-screen strip with one event per channel, either the one airing now or
 * the one airing next, chosen by _isNow. OnCreate resolves the adapter and messenger, and
 * OnCreateView attaches them to the recycler. While the fragment is resumed, messenger
 * notifications restart the Android loader. TvGuideLoader.Load fetches events and filtered
 * channels together, groups the events by service id, orders them by channel Lcn and builds one
 * model per channel. OnLoadFinished posts that list to the adapter. Tapping an item loads the
 * channel's full event list and opens ZoomActivity at the tapped event.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Brirolin.Droid.Views.Zoom;

namespace Brirolin.Droid.Views.TvGuide
{
    public class HomeTvGuideFragment : Fragment, LoaderManager.ILoaderCallbacks
    {
        /// <summary>
        /// RestartLoader picks between these two ids by _isNow, while OnCreateLoader ignores the id
        /// and builds the loader from _isNow.
        /// </summary>
        internal const int LoaderIdNow = 99;
        internal const int LoaderIdNext = 98;
        /// <summary>
        /// Set from outside this class; it must be set before OnCreateView reads it for the title,
        /// and it also picks the loader id and which events the loader queries.
        /// </summary>
        internal bool _isNow = false;

        private LinearLayoutManager _layoutManager;
        private HomeTvGuideAdapter _adapter;
        private RecyclerView _recycler;
        private IMessenger _messenger;
        private long _lastClickTime = 0;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _messenger = ServiceLocator.Container.Resolve<IMessenger>();

            _adapter = ServiceLocator.Container.Resolve<HomeTvGuideAdapter>();
            _adapter.PlaceholderName = Resources.GetResourceName(Resource.Drawable.event_placeholder);
            // Set here in OnCreate, before OnCreateView attaches the adapter, because RecyclerView
            // rejects a stable-id change once the adapter has observers.
            _adapter.HasStableIds = true;
            _adapter.ItemClick += Adapter_ItemClick;

            _layoutManager = new LinearLayoutManager(this.Activity, LinearLayoutManager.Horizontal, false);
        }

        private async void Adapter_ItemClick(object sender, HomeTvGuideModel model)
        {
            var evt = model?.Event;
            // A service id of 0 is treated as having no channel, so no event list is loaded.
            if (evt == null || evt.svcId == 0) { return; }

            var eventRepository = ServiceLocator.Container.Resolve<IEventRepository>();
            // Loads every event on the clicked channel so the zoom screen can page through them,
            // then finds the tapped one by its localId.
            var events = await eventRepository.GetEventsByChannelId(model.Event.svcId);
            var eventsList = events.ToList();

            var selectedEvent = events.FirstOrDefault(x => x.localId == evt.localId);
            if (selectedEvent == null) { return; }

            // The zoom screen opens at this index within the serialized list.
            var selectedIndex = eventsList.IndexOf(selectedEvent);
            if (selectedIndex == -1) { return; }

            var intent = new Intent(this.Context, typeof(Zoom.ZoomActivity));
            intent.PutExtra("themeId", Enums.ThemeFlags.TvGuide);
            intent.PutExtra("titleId", Resource.String.menu_tv_guide);

            // The whole channel list and the starting index travel as one extra.
            var serializedEvents = ZoomActivity.MarshallEvents(eventsList, selectedIndex);
            intent.PutExtra("eventList", serializedEvents);

            this.StartActivity(intent);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_home_tvguide, container, false);
            
            var textView = view.FindViewById<TextView>(Resource.Id.fragment_home_tvguide_title);
            textView.Text = (_isNow) ? "On now" : "On next";

            _recycler = view.FindViewById<RecyclerView>(Resource.Id.fragment_home_tvguide_recycler);
            _recycler.HasFixedSize = true;
            _recycler.SetLayoutManager(_layoutManager);
            _recycler.SetAdapter(_adapter);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing in OnResume and unsubscribing in OnPause limits reloads to while the
            // fragment is visible. The timer message only reloads when the adapter asks for it,
            // and SyncComplete always reloads.
            this._messenger.Subscribe(this, "ShortMaintenanceTimerElapsed", RestartLoaderIfRequiredNewTask);
            this._messenger.Subscribe(this, "SyncComplete", RestartLoader);
        }

        public override void OnPause()
        {
            base.OnPause();
            this._messenger.Unsubscribe(this, "ShortMaintenanceTimerElapsed");
            this._messenger.Unsubscribe(this, "SyncComplete");
        }

        private void RestartLoaderIfRequiredNewTask()
        {
            // Runs the adapter's reload check on a thread-pool thread instead of the messenger's
            // calling thread.
            Task.Run(() =>
            {
                RestartLoaderIfRequired();
            });
        }

        private void RestartLoaderIfRequired()
        {
            // A null adapter counts as needing no reload.
            var requiresReload = _adapter?.IsReloadRequired() ?? false;
            if (requiresReload == true)
            {
                RestartLoader();
            }
        }

        private void RestartLoader()
        {
            // LoaderManager calls must run on the UI thread. When the fragment is detached,
            // Activity is null and the restart is skipped.
            Activity?.RunOnUiThread(() =>
            {
                LoaderManager.RestartLoader((_isNow) ? LoaderIdNow : LoaderIdNext, null, this);
            });
        }

        private void Bind(List<HomeTvGuideModel> models)
        {
            _adapter.UpdateEvents(models);
        }

        #region LoaderCallbacks

        /// <summary>
        /// Called when a new Loader needs to be created
        /// </summary>
        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            // The id and args are ignored; the mode comes from _isNow.
            return new TvGuideLoader(this.Activity, _isNow);
        }

        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
        {
            // Load returns null when the home screen is disabled, so a missing wrapper or list
            // leaves the adapter showing its previous items.
            var wrapper = data as JavaObjectWrapper<List<HomeTvGuideModel>>;
            if (wrapper == null) { return; }

            var result = wrapper.Obj;
            if (result == null) { return; }

            // Posting to the recycler runs Bind on the UI thread after any layout pass already
            // queued.
            _recycler.Post(() =>
            {
                Bind(result);
            });
        }

        /// <summary>
        /// Forces a reload when the adapter holds nothing, for example after an earlier load
        /// returned no list.
        /// </summary>
        internal void CheckLoaders()
        {
            if (_adapter.ItemCount == 0)
            {
                Console.WriteLine("Forced to Reload HomeTvGuide Loaders");
                RestartLoader();
            }
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader) { }

        #endregion

        public class TvGuideLoader : BaseAsyncLoader<List<HomeTvGuideModel>>
        {
            private bool _isNow;
            public TvGuideLoader(Context context, bool isNow) : base(context)
            {
                _isNow = isNow;
            }

            protected override JavaObjectWrapper<List<HomeTvGuideModel>> Load()
            {
                var settings = ServiceLocator.Container.Resolve<ISettingsService>();

                // ReadBool gives a nullable value, and only an explicit false hides the strip; a
                // missing setting counts as enabled.
                var isEnabled = settings.ReadBool("isHomeVisible");
                if (isEnabled != null && isEnabled == false) return null;

                var channelRepository = ServiceLocator.Container.Resolve<IChannelRepository>();
                var eventRepository = ServiceLocator.Container.Resolve<IEventManager>();

                // Both queries are started before Task.WaitAll, so they run concurrently. WaitAll
                // blocks until both finish and rethrows a failure in either as an
                // AggregateException.
                var eventResults = (_isNow) ? eventRepository.GetNowEvents() : eventRepository.GetNextEvents();
                var imageRepository = ServiceLocator.Container.Resolve<IImageManager>();
                
                var channelResult = channelRepository.GetFiltered();
                Task.WaitAll(eventResults, channelResult);

                var events = eventResults.Result;
                var channels = channelResult.Result;

                // With no events, a wrapper with no list assigned is returned, and OnLoadFinished
                // ignores it.
                if (events == null) { return new JavaObjectWrapper<List<HomeTvGuideModel>>(); }
                // Groups events by channel. For example, events A and B on svc 5 and C on svc 7
                // give {5: [A, B], 7: [C]}.
                var eventsByChannels = events.ToLookup(x => x.svcId).ToDictionary(grp => grp.Key, grp => grp.ToArray());

                // Sorts by Lcn, so channels with Lcn 2 and 101 appear in that order. Groups with
                // no matching channel sort first with -1 but become null models and are dropped by
                // the Where.
                var hydrated = eventsByChannels
                    .OrderBy(c => OrderChannel(c, channels))
                    .Select(c => GetModelForChannel(GetChannel(c, channels), eventsByChannels))
                    .Where(c => c != null)
                    .ToList();

                return new JavaObjectWrapper<List<HomeTvGuideModel>> { Obj = hydrated };
            }

            private ChannelRow GetChannel(KeyValuePair<int, Event[]> grouping, List<ChannelRow> channels)
            {
               return channels.FirstOrDefault(x => x.Id == grouping.Key);
            }

            private int OrderChannel(KeyValuePair<int, Event[]> grouping, List<ChannelRow> channels)
            {
                var channel = channels.FirstOrDefault(x => x.Id == grouping.Key);
                if (channel == null) return -1;
                return channel.Lcn;
            }

            private HomeTvGuideModel GetModelForChannel(ChannelRow channel, Dictionary<int, Event[]> eventsByChannels)
            {
                if (channel == null) { return null; }

                eventsByChannels.TryGetValue(channel.Id, out Event[] events);

                if (events == null) { return null; }

                // Takes the group's first event in the order the event manager returned it; an
                // empty group yields no model.
                var evt = (events.Length == 0) ? null : events[0];
                if (evt == null) { return null; }

                return new HomeTvGuideModel
                {
                    SvcId = channel.Id,
                    PreviewImageUrl = evt.image,
                    EventName = evt.name,
                    EventTime = evt.FriendlyBroadcastTime,
                    EventStartUtc = evt.Start,
                    EventEndUtc = evt.End,
                    Event = evt,
                    ChannelImageUrl = channel.LogoUrl,
                    IsFilm = evt?.genre == "film"
                };
            }
        }

        /// <summary>
        /// A vertical list whose own vertical scrolling is turned off.
        /// </summary>
        public class HomeTvGuideLayoutManager : LinearLayoutManager
        {
            public HomeTvGuideLayoutManager(Context context) : base(context, LinearLayoutManager.Vertical, false)
            { }

            public override bool CanScrollVertically()
            {
                return false;
            }
        }
    }

    /// <summary>
    /// One strip item, with display fields copied from the channel's first event. The full Event is
    /// kept so a click can find it by localId and svcId.
    /// </summary>
    public class HomeTvGuideModel
    {
        public int SvcId { get; set; }
        public string EventName { get; set; }
        public string EventTime { get; set; }
        public DateTime? EventStartUtc { get; set; }
        public DateTime? EventEndUtc { get; set; }
        public string ChannelImageUrl { get; set; }
        public string PreviewImageUrl { get; set; }
        public bool IsFilm { get; set; }
        public Event Event { get; set; }
    }
}
