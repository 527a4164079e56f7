/*
 * Lists the recorded and planned episodes that share one SCRID, passed in the start intent, and
 * opens an episode in ZoomActivity. OnCreate wires the adapter before loading anything. It then
 * awaits the recorded and planned lists and the channel dictionary, merges them into display
 * models and hands them to the adapter in one call. Adapter_ItemClick turns a tapped model back
 * into the event, service and local ids that ZoomActivity reads from its extras.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Views.Zoom;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Views.MyTv
{
    /// <summary>
    /// The recorded and planned episodes of one series (by SCRID), newest first; an episode opens
    /// its programme details.
    /// </summary>
    [Activity(Label = "@string/MyTvSeriesListHeader", Theme = "@style/Theme.Brirolin")]
    public class MyTvEpisodeListActivity : BaseActivity
    {
        private const string ScridKey = "scrid";

        private MyTvSeriesListAdapter _adapter;

        /// <summary>
        /// Callers build the intent here so the SCRID goes under the same key that OnCreate reads
        /// back.
        /// </summary>
        public static Intent CreateStartIntent(Context context, string scrid)
        {
            var intent = new Intent(context, typeof(MyTvEpisodeListActivity));
            intent.PutExtra(ScridKey, scrid);
            return intent;
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_my_tv_episode_list);

            _adapter = ServiceLocator.Container.Resolve<MyTvSeriesListAdapter>();
            _adapter.ItemClick += Adapter_ItemClick;
            var recycler = FindViewById<RecyclerView>(Resource.Id.recycler);
            recycler.SetLayoutManager(new LinearLayoutManager(this));
            recycler.SetAdapter(_adapter);

            var scrid = Intent.GetStringExtra(ScridKey);
            var recordings = ServiceLocator.Container.Resolve<IRecordingManager>();
            var recorded = await recordings.GetRecorded();
            var planned = await recordings.GetPlanned();
            var channels = await ServiceLocator.Container.Resolve<IChannelRepository>().GetAllAsDictionary();
            var format = ServiceLocator.Container.Resolve<IStringFormatService>();

            // Entries without metaData are dropped before sorting, because the ordering and every
            // model field read from it. Recorded and planned entries are mixed and sorted together
            // by start time, latest first.
            var models = recorded.Concat(planned)
                .Where(r => r.SCRID == scrid && r.metaData != null)
                .OrderByDescending(r => r.metaData.Start)
                .Select(r =>
                {
                    // A service id missing from the channel dictionary leaves channel null, so the
                    // logo and SvcId stay null instead of the whole list failing.
                    channels.TryGetValue(r.metaData.svcId, out var channel);
                    return new MyTvSeriesModel
                    {
                        TopText = r.metaData.name,
                        BottomText = format.GetFriendlierBroadcastDay(r.metaData.Start, r.metaData.End),
                        IsUnwatched = !r.Watched && r.metaData.IsFinished(System.DateTime.UtcNow),
                        PreviewImageUrl = r.metaData.image,
                        ChannelImageUrl = channel?.LogoUrl,
                        Item = new GroupedSavedItem(r),
                        SvcId = channel?.Id
                    };
                }).ToList();
            _adapter.UpdateEvents(models);
            // The error text doubles as the empty state and is shown only when no entry matched
            // the SCRID.
            FindViewById<TextView>(Resource.Id.error).Visibility = models.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        private void Adapter_ItemClick(object sender, MyTvSeriesModel model)
        {
            // A model with no group, or a group with no first item, does nothing on tap.
            var item = model?.Item?.First;
            if (item == null)
            {
                return;
            }

            var intent = new Intent(this, typeof(ZoomActivity));
            intent.PutExtra("themeId", Enums.ThemeFlags.SavedItems);
            intent.PutExtra("titleId", Resource.String.MyTvSeriesListHeader);
            intent.PutExtra("eventId", item.metaData.evtId);
            intent.PutExtra("serviceId", item.metaData.svcId);
            intent.PutExtra("localId", item.metaData.localId);
            StartActivity(intent);
        }
    }
}
