/*
 * Shows a horizontal strip of showcase items on the home screen, either the TV list or the
 * on-demand list depending on `_isTv`. `OnCreate` resolves the adapter and messenger, and
 * `OnCreateView` wires them into the recycler. `ShowcaseLoader` builds the item models.
 * `OnLoadFinished` unwraps its result and posts it to `Bind`. While the fragment is resumed, a
 * "SyncComplete" message restarts the loader, and `CheckLoaders` restarts it whenever the adapter
 * is still empty. Tapping an item queries the repository again and opens `ZoomActivity` positioned
 * on the tapped event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Brirolin.Droid.Controls;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Zoom;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using Brirolin.Droid.Extensions;
using Brirolin.Shared.Data.Files;
using Brirolin.Shared.Models;
using Java.Lang;
using Object = Java.Lang.Object;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Data;

namespace Brirolin.Droid.Views.Showcase
{
    public class HomeShowcaseFragment : Fragment, LoaderManager.ILoaderCallbacks
    {
        /// <summary>
        /// TV and on-demand instances use different loader ids, so the two strips keep separate
        /// loaders; `RestartLoader` picks the id from `_isTv`.
        /// </summary>
        internal const int LoaderIdTv = 97;

        internal const int LoaderIdDemand = 96;

        private LinearLayoutManager _layoutManager;
        private HomeShowcaseAdapter _adapter;
        private RecyclerView _recycler;
        private IMessenger _messenger;

        /// <summary>
        /// Must be set before `OnCreateView` runs, because the title is fixed there. It also
        /// decides which loader id is used and which list `ShowcaseLoader` queries.
        /// </summary>
        internal bool _isTv;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _messenger = ServiceLocator.Container.Resolve<IMessenger>();
            _adapter = ServiceLocator.Container.Resolve<HomeShowcaseAdapter>();
            // The adapter receives the placeholder's resource name, not its numeric id.
            _adapter.PlaceholderName = Resources.GetResourceName(Resource.Drawable.placeholder_showcase_home);
            _adapter.HasStableIds = true;
            _adapter.ItemClick += Adapter_ItemClick;
        
            _layoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = inflater.Inflate(Resource.Layout.item_home_section, container, false);
            var title = root.FindViewById<Android.Widget.TextView>(Resource.Id.title);
            title.Text = _isTv ? "Showcase TV" : "Showcase on demand";

            _recycler = root.FindViewById<RecyclerView>(Resource.Id.recycler);
            _recycler.HasFixedSize = true;
            _recycler.SetLayoutManager(_layoutManager);
            _recycler.AddItemDecoration(HoriztontalSpaceDecoration.InDimen(Activity, Resource.Dimension.home_showcase_recyclerView_itemSpacing));
            _recycler.SetAdapter(_adapter);
            return root;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The subscription only lives between `OnResume` and `OnPause`, so syncs that finish
            // while the fragment is paused do not reload it; `CheckLoaders` covers the empty case
            // afterwards.
            _messenger.Subscribe(this, "SyncComplete", RestartLoader);
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
        }

        public override void OnPause()
        {
            base.OnPause();
            _messenger.Unsubscribe(this, "SyncComplete");
        }

        private void RestartLoader()
        {
            // The restart is marshalled onto the UI thread and skipped if the fragment has no
            // activity, checked both before posting and again when the action runs.
            Activity?.RunOnUiThread(() =>
                {
                    if (Activity != null)
                    {
                        // Restarting discards the old loader, so `OnCreateLoader` builds a fresh
                        // `ShowcaseLoader` with the current `_isTv`.
                        LoaderManager.RestartLoader(_isTv ? LoaderIdTv : LoaderIdDemand, null, this);
                    }
                });
        }

        private void Bind(List<HomeShowcaseModel> models)
        {
            _adapter.UpdateEvents(models);
        }

        private void Adapter_ItemClick(object sender, HomeShowcaseModel model)
        {
            if (model?.Event == null)
            {
                return;
            }

            var intent = new Android.Content.Intent(Activity, typeof(ZoomActivity));
            intent.PutExtra("themeId", Enums.ThemeFlags.Showcase);
            intent.PutExtra("titleId", Resource.String.showcase_title);
            
            // The first argument to `GetEvents` is chosen by whether the tapped event has ended;
            // for example, an event ending at 10:00 UTC tapped at 11:00 UTC gives true.
            var isShowcase = model.Event.End < DateTime.UtcNow;
            var showcaseRepo = ServiceLocator.Container.Resolve<IShowcaseRepository>();
            var eventList = showcaseRepo.GetEvents(isShowcase, 1).Cast<Event>().ToList();
            
            // An event is identified by both `evtId` and `svcId`, so equal event ids on different
            // services do not match.
            var eventIndex = eventList
                .FindIndex(e => e.evtId == model.Event.evtId && e.svcId == model.Event.svcId);

            // If the tapped event is not in the fresh list, the zoom view opens on the first item
            // instead.
            if (eventIndex == -1)
            {
                eventIndex = 0;
            }

            var eventListStr = ZoomActivity.MarshallEvents(eventList, eventIndex);
            intent.PutExtra("eventList", eventListStr);
            StartActivity(intent);
        }
        
        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            //temporary workaround until the Xamarin team fixes the Child Fragment design flaw
            //https://bugzilla.xamarin.com/show_bug.cgi?id=26549
            return new ShowcaseLoader(Activity, _isTv);
        }

        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Object data)
        {
            // Null data or an unexpected type fails this test, so the adapter keeps whatever items
            // it already shows.
            if (!(data is JavaObjectWrapper<List<HomeShowcaseModel>> wrapper))
            {
                return;
            }

            if (!(wrapper.Obj is List<HomeShowcaseModel> result))
            {
                return;
            }

            // Binding is posted to the recycler's message queue rather than done inline inside the
            // loader callback.
            _recycler.Post(() =>
            {
                Bind(result);
            });
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {
            // no-op
        }

        internal void CheckLoaders()
        {
            // Part of a workaround until the Xamarin team fixes the Child Fragment design flaw:
            // https://bugzilla.xamarin.com/show_bug.cgi?id=26549
            // This is especially necessary after resuming the Other Fragment in this parent fragments view pager
            if (_adapter.ItemCount == 0)
            {
                Console.WriteLine("Forced to Reload HomeShowcase Loaders");
                RestartLoader();
            }
        }
    }

    /// <summary>
    /// Builds the list of home showcase models for one strip from the showcase repository, adding
    /// channel logos from the channel repository.
    /// </summary>
    public class ShowcaseLoader : BaseAsyncLoader<List<HomeShowcaseModel>>
    {
        private bool _isTv;

        public ShowcaseLoader(Android.Content.Context context, bool isTv) : base(context)
        {
            _isTv = isTv;
        }

        protected override JavaObjectWrapper<List<HomeShowcaseModel>> Load()
        {
            var settings = ServiceLocator.Container.Resolve<ISettingsService>();
            var visible = settings.ReadBool("isHomeVisible");
            // Only an explicit false hides the section; an unset setting (no value) is treated as
            // visible and loading continues.
            if (visible.HasValue && !visible.Value)
            {
                return null;
            }

            var showcaseRepo = ServiceLocator.Container.Resolve<IShowcaseRepository>();
            var channelRepo = ServiceLocator.Container.Resolve<IChannelRepository>();
            var imageMgr = ServiceLocator.Container.Resolve<IImageManager>();
            var imageDownloadSvc = ServiceLocator.Container.Resolve<IImageDownloadService>();

            Console.WriteLine("DID HOME ShowcaseLoader");
            Task<Dictionary<int, ChannelRow>> channelTask = channelRepo.GetAllAsDictionary();
            // Blocks the loading thread until the channel dictionary is ready, because every model
            // needs it for the logo lookup.
            channelTask.Wait();
            var channels = channelTask.Result;
            // The TV loader passes false and the on-demand loader passes true.
            var items = showcaseRepo.GetEvents(!_isTv, 1);

            // Grab/build all the necessary models.
            var models = items
                .Select(e => GetModelForEvent(e, channels, _isTv))
                .ToList();
            return new JavaObjectWrapper<List<HomeShowcaseModel>> { Obj = models };
        }

        private HomeShowcaseModel GetModelForEvent(ShowcaseEvent e, Dictionary<int, ChannelRow> channels, bool isTv = false)
        {
            // An event whose service has no channel row leaves `channel` null, so
            // `ChannelImageUrl` is null rather than throwing.
            channels.TryGetValue(e.svcId, out var channel);

            // TV items show the event's broadcast time, while on-demand items all show the same
            // "watch now" string. `IsFilm` needs an exact, case-sensitive match on "film".
            return new HomeShowcaseModel
            {
                Event = e,
                PreviewImageUrl = e.sc_image,
                ChannelImageUrl = channel?.LogoUrl,
                Time = isTv ? e.GetBroadcastTime(false) : Context.GetString(Resource.String.showcase_watch_now),
                IsFilm = e.genre == "film",
                PickImageUrl = e.pick_flag,
            };
        }
    }
}
