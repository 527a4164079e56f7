/*
 * Shows on-TV showcase events in a grid, using a ShowcaseOnTvGridLayoutManager. OnCreate restores
 * the filter, configures a ShowcaseAdapter with cell-size hints, and starts a loader. The loader
 * builds ShowcaseModel items sorted by start time, each with its broadcast time, and
 * OnLoadFinished posts them to the recycler for binding. SetFilter, and SyncComplete messages
 * received while the fragment is resumed, restart the loader with the current filter. Tapping an
 * item re-reads the events and opens ZoomActivity at the matching entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Java.Lang;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Zoom;
using Brirolin.Shared.Data.Files;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Views.Showcase
{
    public class ShowcaseOnTvFragment : Fragment, LoaderManager.ILoaderCallbacks, IShowcaseFragment
    {
        /// <summary>
        /// Used both for the saved instance state and for the loader's argument bundle.
        /// </summary>
        private const string FilterKey = "Filter";
        private const bool OnDemandFalse = false;
        private const int LoaderId = 3;

        private ShowcaseOnTvGridLayoutManager _layoutManager;

        private ShowcaseAdapter _adapter;
        private RecyclerView _recycler;

        private IMessenger _messenger;


        public int Filter { get; private set; }




        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A fresh fragment starts with filter 1, and a recreated one keeps its previous
            // filter.
            if (savedInstanceState != null)
            {
                Filter = savedInstanceState.GetInt(FilterKey);
            }
            else
            {
                Filter = 1;
            }


            _messenger = ServiceLocator.Container.Resolve<IMessenger>();

            // Gives an approximate pixel size per cell so the adapter can request pick images
            // close to the size they will be shown at.
            ShowcaseConfiguration.GetApproximateShowcaseCellSize(Activity, out var widthPx, out var heightPx);

            _adapter = ServiceLocator.Container.Resolve<ShowcaseAdapter>();
            _adapter.ImageWidthPxHint = widthPx;
            _adapter.ImageHeightPxHint = heightPx;
            // Stable IDs depend on the adapter's GetItemId, which packs svcId and evtId together.
            _adapter.HasStableIds = true;
            _adapter.PlaceholderName = Resources.GetResourceName(Resource.Drawable.placeholder);
            _adapter.ItemClick += Adapter_ItemClick;

            var cols = ShowcaseConfiguration.GetShowcaseNumberOfColumns(Activity);
            _layoutManager = new ShowcaseOnTvGridLayoutManager(cols);

            var data = ShowcaseOnTvLoader.NewBundle(Filter);
            // InitLoader reuses an existing loader with this ID, for example across recreation.
            // Otherwise it calls OnCreateLoader with this bundle.
            LoaderManager.InitLoader(LoaderId, data, this);
        }




        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_showcase, container, false);

            _recycler = view.FindViewById<RecyclerView>(Resource.Id.showcase_recycler);
            // The grid's own size does not depend on its contents, so the recycler can skip
            // remeasuring when the data changes.
            _recycler.HasFixedSize = true;
            _recycler.SetLayoutManager(_layoutManager);
            _recycler.SetAdapter(_adapter);

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt(FilterKey, Filter);
        }

        public override void OnResume()
        {
            base.OnResume();

            // The subscription is held only between OnResume and OnPause, so syncs that finish
            // while the fragment is paused do not trigger reloads.
            _messenger.Subscribe(this, "SyncComplete", RestartLoader);
        }

        public override void OnPause()
        {
            base.OnPause();
            _messenger.Unsubscribe(this, "SyncComplete");
        }


        /// <summary>
        /// Stores the new filter before restarting, because RestartLoader reads Filter when it
        /// builds the bundle.
        /// </summary>
        public void SetFilter(int filter)
        {
            Filter = filter;
            RestartLoader();
        }




        /// <summary>
        /// Queues the restart on the UI thread, so callers on any thread can use it. If the
        /// fragment is detached, Activity is null and nothing happens.
        /// </summary>
        private void RestartLoader() => Activity?.RunOnUiThread(() =>
        {
            var data = ShowcaseOnTvLoader.NewBundle(Filter);
            LoaderManager.RestartLoader(LoaderId, data, this);
        });




        private void Bind(List<ShowcaseModel> models)
        {
            _adapter.UpdateEvents(models);
        }


        /// <summary>
        /// Events without a model or event are ignored. The list passed to ZoomActivity comes
        /// straight from the repository and is not sorted by Start the way the grid is, so the
        /// clicked event is found by matching evtId and svcId rather than by its grid position. If
        /// there is no match, ZoomActivity opens at the first event.
        /// </summary>
        private void Adapter_ItemClick(object sender, ShowcaseModel model)
        {
            var evt = model?.Event;
            if (evt == null)
                return;
            var intent = new Android.Content.Intent(Activity, typeof(ZoomActivity));
            intent.PutExtra("themeId", Enums.ThemeFlags.Showcase);
            intent.PutExtra("titleId", Resource.String.title_activity_showcase);
            IShowcaseRepository repository = ServiceLocator.Container.Resolve<IShowcaseRepository>();
            var enumerable = repository.GetEvents(OnDemandFalse, Filter).Cast<Brirolin.Shared.Models.Event>();
            var events = enumerable.ToList();
            var position = events.FindIndex(e => e.evtId == model.Event.evtId && e.svcId == model.Event.svcId);
            if (position == -1) position = 0;
            intent.PutExtra("eventList", ZoomActivity.MarshallEvents(events, position));
            StartActivity(intent);
        }




        #region ILoaderCallbacks

        public Loader OnCreateLoader(int id, Bundle args)
        {
            return new ShowcaseOnTvLoader(Activity, args);
        }

        /// <summary>
        /// Results that are not the expected wrapper, or whose list is null, are dropped, and the
        /// adapter keeps its current items. Binding is posted to the recycler's queue rather than
        /// run immediately.
        /// </summary>
        public void OnLoadFinished(Loader loader, Java.Lang.Object data)
        {
            var wrapper = data as JavaObjectWrapper<List<ShowcaseModel>>;
            if (wrapper == null) return;

            var result = wrapper.Obj;
            if (result == null) return;

            _recycler.Post(() =>
            {
                Bind(result);
            });
        }

        /// <summary>
        /// The adapter keeps the last list it was given.
        /// </summary>
        public void OnLoaderReset(Loader loader)
        {
        }

        #endregion




        /// <summary>
        /// Builds the on-TV models for the loader. It reads the filter from the bundle that
        /// NewBundle created.
        /// </summary>
        public class ShowcaseOnTvLoader : BaseAsyncLoader<List<ShowcaseModel>>
        {
            Bundle _args;

            public ShowcaseOnTvLoader(Android.Content.Context context, Bundle args) : base(context)
            {
                _args = args;
            }


            public static Bundle NewBundle(int filter)
            {
                var args = new Bundle();
                args.PutInt(FilterKey, filter);
                return args;
            }


            /// <summary>
            /// If the bundle is null the filter falls back to 1; a bundle without the key yields 0
            /// from GetInt. The call blocks until the channel dictionary has been fetched. Events
            /// are sorted by Start before they are mapped to models.
            /// </summary>
            protected override JavaObjectWrapper<List<ShowcaseModel>> Load()
            {
                var filter = _args?.GetInt(FilterKey);

                var repository = ServiceLocator.Container.Resolve<IShowcaseRepository>();

                var channelRepo = ServiceLocator.Container.Resolve<IChannelRepository>();
                var getTask = channelRepo.GetAllAsDictionary();
                getTask.Wait();
                var channels = getTask.Result;

                var result = repository
                    .GetEvents(OnDemandFalse, filter ?? 1)
                    .OrderBy(x => x.Start)
                    .Select(e => GetModelForEvent(e, channels))
                    .ToList();

                return new JavaObjectWrapper<List<ShowcaseModel>>
                {
                    Obj = result,
                };
            }


            /// <summary>
            /// An event whose svcId is not in the dictionary gets a null channel logo URL. Each row
            /// shows its own broadcast time taken from the event.
            /// </summary>
            private ShowcaseModel GetModelForEvent(Brirolin.Shared.Models.ShowcaseEvent e, Dictionary<int, ChannelRow> channels)
            {
                channels.TryGetValue(e.svcId, out var channelRow);

                return new ShowcaseModel
                {
                    Event = e,
                    PreviewImageUrl = e.sc_image,
                    PickImageUrl = e.pick_flag,
                    ChannelImageUrl = channelRow?.LogoUrl,
                    Title = e.sc_title,
                    Time = e.GetBroadcastTime(),
                };
            }
        }
    }
}
