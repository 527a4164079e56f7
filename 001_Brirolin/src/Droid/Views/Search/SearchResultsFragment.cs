/*
 * Shows one pager tab of detailed events matching a searched title, split on whether each event
 * has finished: the on-demand tab lists finished events newest first, and the on-TV tab lists
 * unfinished ones earliest first. The host activity, cast to ISearchResultTitleHost in OnAttach,
 * supplies channels, the loading indicator, thumbnail display and tab-title redraws. OnCreate
 * reads the title from the activity intent and OnCreateView reads the tab type from the arguments
 * before starting the asynchronous load. The adapter puts a day header before each run of same-day
 * events, and a tap sends the header-free list plus the tapped index to ZoomActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Adapters;
using Brirolin.Droid.Fragments;
using Brirolin.Droid.PagerAdapters;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Zoom;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Plugin.CurrentActivity;

namespace Brirolin.Droid.Views.Search
{
    public class SearchResultsFragment : BaseEventFragment<Event>
    {
        public const string FormFactor = "tablet";
        /// <summary>
        /// Argument key holding the EventFragmentType as an int; it is read in both OnAttach and
        /// OnCreateView.
        /// </summary>
        public const string ProgrammeListingType = "programme_listing_type";
        /// <summary>
        /// Boolean intent extra, set to true when ZoomActivity is opened with a whole list of
        /// events.
        /// </summary>
        public const string MultipleResults = "multipleResults";
        /// <summary>
        /// Intent extra on the host activity carrying the searched title, so every tab in that
        /// activity searches the same title.
        /// </summary>
        public const string EventTitle = "eventTitle";
        public const string QueryString = "queryString";

        private ISearchResultTitleHost _parent;
        private string _eventTitle;

        /// <summary>
        /// Every event loaded for the title; the thumbnail is chosen from this full set, not from
        /// the tab's subset.
        /// </summary>
        private List<Event> _items;
        /// <summary>
        /// The subset shown by this tab, already sorted; the adapter's day headers depend on that
        /// order.
        /// </summary>
        private List<Event> _filteredItems;

        private EventFragmentType _listingType;
        private SearchResultsEventsAdapter _adapter;

        private ListView _listView;
        private TextView _empty;

        protected override ScrollBroadcasterMkTwo ScrollBroadcaster => null;

        public override BaseEventAdapter<Event> Adapter => _adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The title comes from the activity's intent, not the fragment arguments.
            _eventTitle = Activity.Intent.GetStringExtra(EventTitle);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_search_results, container, false);
            _listingType = (EventFragmentType) Arguments.GetInt(ProgrammeListingType);

            _listView = view.FindViewById<ListView>(Resource.Id.search_results_detail_list);
            _empty = view.FindViewById<TextView>(Resource.Id.search_results_detail_empty);

            _listView.ItemClick += OnItemSelected;

            // RefreshAdapter is async void, so the view is returned before data arrives and the
            // list has no adapter until the load finishes.
            RefreshAdapter();
            return view;
        }

        public override void OnDestroyView()
        {
            // Releases the channel-logo bitmaps of the rows still attached to the list before the
            // view is torn down.
            SearchResultsEventsAdapter.Cleanup(_listView);
            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Before the first refresh completes there is no adapter, and the load already running
            // will create one.
            if (_adapter == null)
                return;

            // SearchResultsEventsAdapter.IsDataStale always returns false, so in practice only a
            // list with no rows, including a search with zero results, reloads on resume.
            if (_adapter.IsEmpty || _adapter.IsDataStale())
            {
                RefreshAdapter();
            }
        }

        public override void OnAttach(Context activity)
        {
            base.OnAttach(activity);
            _listingType = (EventFragmentType) Arguments.GetInt(ProgrammeListingType);
            _parent = (ISearchResultTitleHost) activity;
        }

        /// <summary>
        /// Shows the loading indicator, awaits the channel list and then the events, and replaces
        /// the adapter; if the activity is no longer active after the awaits it returns without
        /// touching views or hiding the indicator.
        /// </summary>
        public override async void RefreshAdapter()
        {
            _parent.ShowLoading();
            var channelList = await _parent.GetChannels();
            await LoadData();

            // The awaits can outlast the fragment, and the views below would then no longer belong
            // to a live screen.
            if (!IsActivityActive())
                return;

            var count = _filteredItems.Count;
            // The empty message text itself was chosen per tab in LoadData.
            _empty.Visibility = count == 0 ? ViewStates.Visible : ViewStates.Gone;

            // A new adapter is built on every refresh; its constructor inserts the day headers
            // into the filtered list.
            _adapter = new SearchResultsEventsAdapter(Activity, _filteredItems, channelList)
            {
                HighlightColour = ImageUtilites.GetColor(Context, Resource.Color.brirolin_accent_light)
            };

            _listView.Adapter = _adapter;
            _parent.HideLoading();
        }

        /// <summary>
        /// Loads all events for the title, keeps the ones belonging to this tab, updates the tab
        /// title with the count and the empty message, then passes a thumbnail to the host.
        /// </summary>
        private async Task LoadData()
        {
            // Captured once so every IsFinished check in this load compares against the same
            // instant.
            var now = DateTime.UtcNow;
            var repo = ServiceLocator.Container.Resolve<ISearchRepository>();

            // Each tab runs this same query and applies its own filter.
            _items = await repo.LoadDetailedEvents(_eventTitle);
            if (!IsActivityActive())
                return;

            switch (_listingType)
            {
                case EventFragmentType.SearchOnDemand:

                    // Finished events only, latest start first, so recent programmes appear at the
                    // top.
                    _filteredItems = _items.Where(e => e.IsFinished(now))
                                           .OrderByDescending(e => e.startTime)
                                           .ToList();

                    // The count is appended to the localized label, giving "<label> (3)" for three
                    // results.
                    SetTabTitle($"{GetString(Resource.String.search_on_demand)} ({_filteredItems.Count})");
                    _empty.Text = Resources.GetString(Resource.String.search_no_demand_results);
                    break;
                case EventFragmentType.SearchOnTv:
                    // Events not finished yet, earliest start first, so the next broadcast comes
                    // first.
                    _filteredItems = _items.Where(e => !e.IsFinished(now))
                                           .OrderBy(e => e.startTime)
                                           .ToList();
                    SetTabTitle($"{GetString(Resource.String.search_on_tv)} ({_filteredItems.Count})");
                    _empty.Text = Resources.GetString(Resource.String.search_no_results);
                    break;
                default:
                    // Any other tab type shows nothing, and its title and empty text are left
                    // unchanged.
                    _filteredItems = new List<Event>();
                    break;

            }

			// Runs for every tab type, so each tab reports a thumbnail to the host.
			SetupThumbnail();
        }

        private void SetupThumbnail()
        {
            var pictureUrl = TryGetImagePath();
            _parent.ThumbnailImageAvailable(pictureUrl);
        }

        private string TryGetImagePath()
        {
            // Takes the earliest-starting event with a non-empty image; the result is null when
            // nothing is loaded or no event has an image, and that null is passed on to the host.
            var firstEntryWithPath = _items?.OrderBy(e => e.startTime)
                                            .FirstOrDefault(i => !string.IsNullOrEmpty(i.image));

            return firstEntryWithPath?.image;
        }

        private void SetTabTitle(string title)
        {
            // PagerItem is inherited; setting TitleString makes ProgrammeAdapter show this text,
            // and the host is told to redraw the indicator.
            PagerItem.TitleString = title;
            _parent.IndicatorTitleInvalidated(PagerItem);
        }

        private void OnItemSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Null until the first refresh has set an adapter, in which case the tap is ignored.
            var adapter = _listView.Adapter as SearchResultsEventsAdapter;
            if (adapter == null)
                return;

            // The position indexes the list including headers; header rows are disabled, so taps
            // arrive on event rows.
            var item = adapter[e.Position];

            var eventId = item.evtId;
            var serviceId = item.svcId;

            var intent = new Intent(Activity, typeof(ZoomActivity));
            intent.PutExtra("themeId", Enums.ThemeFlags.Search);
            intent.PutExtra("titleId", Resource.String.search);
            intent.PutExtra(MultipleResults, true);

            int newPosition = 0;

            // Rebuilds the list without header rows, so the tapped index must be recomputed: for
            // rows [header, A, B, header, C], tapping C at position 4 gives list [A, B, C] and
            // newPosition 2.
            var adapterItems = new List<Event>(_adapter.Count);
            foreach (var searchResultItem in _adapter.SearchResultItems)
            {
                adapterItems.Add(searchResultItem);
                // Matches on both event id and service id; if nothing matches, newPosition stays 0
                // and the viewer opens on the first event.
                if (searchResultItem.evtId == eventId && searchResultItem.svcId == serviceId)
                {
                    newPosition = adapterItems.IndexOf(searchResultItem);
                }
            }

            // The events and starting index are packed into one value that ZoomActivity reads back
            // from the "eventList" extra.
            var transparent = ZoomActivity.MarshallEvents(adapterItems, newPosition);
            intent.PutExtra("eventList", transparent);

            StartActivity(intent);
        }
    }

    /// <summary>
    /// List adapter that interleaves synthetic HeaderEvent rows between days and shows two row
    /// types: date headers and event rows with time, series and episode, and channel logo.
    /// </summary>
    public class SearchResultsEventsAdapter : BaseEventAdapter<Event>
    {
        /// <summary>
        /// Logo size in density-independent units, converted to pixels in the constructor: a
        /// density of 2.0 gives 96 by 96.
        /// </summary>
        const int BaseWidth = 48;
        const int BaseHeight = 48;
        const int ResizeMode = 2;

        public Color HighlightColour { get; set; }

        /// <summary>
        /// Event rows only, in display order, with the date headers skipped.
        /// </summary>
        public IEnumerable<Event> SearchResultItems => Items.Where(e => !(e is HeaderEvent));

        private readonly List<Channel> _channels;

        private readonly int _width;
        private readonly int _height;

        /// <summary>
        /// Set on each GetView call and valid only while that call runs.
        /// </summary>
        private ViewHolder _holder;

        public SearchResultsEventsAdapter(Activity context, List<Event> items, List<Channel> channels)
            : base(context, InsertHeaders(items))
        {
            _channels = channels;
            _width = (int)(context.Resources.DisplayMetrics.Density * BaseWidth);
            _height = (int)(context.Resources.DisplayMetrics.Density * BaseHeight);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = this[position];
            if (item is HeaderEvent)
            {
                return SetupHeaderView(position, convertView, item);
            }

            return SetupStandardView(position, convertView, item);
        }

        private View SetupStandardView(int position, View convertView, Event item)
        {
            var view = convertView;
            // A recycled view without a Tag is inflated fresh; rows built here always carry a
            // ViewHolder tag.
            if (view?.Tag == null)
            {
                view = Inflater.Inflate(Resource.Layout.search_results_list_item, null);

                _holder = new ViewHolder(view);
                view.Tag = _holder;

                // default(Color) means no highlight was set, so the layout's own text colour
                // stays; the colour is applied only when a row is inflated.
                if (HighlightColour != default(Color))
                {
                    _holder.Time.SetTextColor(HighlightColour);
                }
            }
            else
            {
                _holder = (ViewHolder)view.Tag;
            }

            _holder.Time.Text = item.FriendlyBroadcastTime;
            // Shown when either number is positive, so series 2 with episode 0 still prints a
            // line.
            if (item.episodeNo > 0 || item.seriesNo > 0)
            {
                _holder.Series.Text = string.Format(view.Context.GetString(Resource.String.search_series_and_ep_no), item.seriesNo, item.episodeNo);
            }
            else
            {
                // Cleared so a recycled row does not keep the previous event's series text.
                _holder.Series.Text = "";
            }

            // An unknown channel gives an empty logo URL; generic_channel_tile is passed to the
            // image loader alongside it.
            var locationString = BuildImageUrlChannel(_width, _height, ResizeMode, ChannelLogoUrl(item.svcId));
            ImageUtilites.LoadImage(locationString, _holder.Channel, Resource.Drawable.generic_channel_tile);
            return view;
        }

        private View SetupHeaderView(int position, View convertView, Event item)
        {
            // Recycling is safe because GetItemViewType keeps header and event views in separate
            // pools.
            var view = convertView ?? Inflater.Inflate(Resource.Layout.search_results_date_header, null);
            var text = view.FindViewById<TextView>(Resource.Id.search_results_date_header_textview);
            text.Text = item.name;

            return view;
        }

        private string ChannelLogoUrl(int channelId)
        {
            // Linear search for each bound row; a missing channel yields an empty string.
            var channel = _channels.FirstOrDefault(c => channelId == c.channelid);
            return channel != null ? channel.logourl : "";
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public readonly TextView Series;
            public readonly TextView Time;
            public readonly ImageView Channel;

            public ViewHolder(View root)
            {
                Time = root.FindViewById<TextView>(Resource.Id.search_row_time);
                Series = root.FindViewById<TextView>(Resource.Id.search_row_series);
                Channel = root.FindViewById<ImageView>(Resource.Id.search_row_channel);
            }

            public void Cleanup()
            {
                Channel.SetImageBitmap(null);
            }
        }

        public override int GetItemViewType(int position)
        {
            // 0 is an event row and 1 a header; each value must stay below ViewTypeCount.
            return (this[position] is HeaderEvent) ? 1 : 0;
        }

        public override int ViewTypeCount => 2;

        public override bool IsEnabled(int position)
        {
            // Headers cannot be clicked or selected.
            return !(this[position] is HeaderEvent);
        }

        public override bool AreAllItemsEnabled()
        {
            // Must be false because header rows are disabled.
            return false;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Indexes the list including headers, so positions from the list view map onto it
        /// directly.
        /// </summary>
        public override Event this[int position] => Items[position];

        public override int Count => Items.Count;

        /// <summary>
        /// Walks the events in the given order and adds a header whenever an event is not on the
        /// same day as the one before it: [Mon 09:00, Mon 20:00, Tue 08:00] becomes [Mon header,
        /// Mon 09:00, Mon 20:00, Tue header, Tue 08:00]. Unsorted input can repeat a day's header,
        /// and empty input gives an empty list.
        /// </summary>
        private static List<Event> InsertHeaders(List<Event> events)
        {
            var size = events.Count;
            var output = new List<Event>(size);
            if (size > 0)
            {
                var first = events[0];
                var header = new HeaderEvent { name = GetHeaderText(first) };
                output.Add(header);
                output.Add(first);
                if (size > 1)
                {
                    for (var i = 1; i < size; i++)
                    {
                        var item = events[i];
                        if (!item.IsBroadcastOnSameDay(first))
                        {
                            var header1 = new HeaderEvent { name = GetHeaderText(item) };
                            output.Add(header1);
                        }

                        output.Add(item);
                        // Each event is compared with its predecessor, not with the first event of
                        // its group.
                        first = item;
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Labels a day as yesterday, today or tomorrow relative to the current UTC time, checked
        /// in that order; any other day becomes a local weekday and day number such as "Tue 14".
        /// </summary>
        private static string GetHeaderText(Event item)
        {
            var utcNow = DateTime.UtcNow;

            if (item.IsBroadcastYesterday(utcNow))
            {
                return Application.Context.GetString(Resource.String.search_yesterday);
            }
            if (item.IsBroadcastToday(utcNow))
            {
                return Application.Context.GetString(Resource.String.search_today);
            }
            if (item.IsBroadcastTomorrow(utcNow))
            {
                return Application.Context.GetString(Resource.String.today_tomorrow);
            }

            return item.Start.ToLocalTime().ToString("ddd dd");
        }

        public override bool IsDataStale()
        {
            // Search results never go stale, so OnResume reloads only an empty list.
            return false;
        }

        /// <summary>
        /// Visits only the child views the list currently holds; header rows have no ViewHolder tag
        /// and are skipped.
        /// </summary>
        public static void Cleanup(ViewGroup layout)
        {
            var count = layout.ChildCount;
            for (int i = 0; i < count; i++)
            {
                var view = layout.GetChildAt(i);
                var holder = view?.Tag as ViewHolder;

                holder?.Cleanup();
            }
        }

        /// <summary>
        /// Marker type; only the name, holding the header text, is used.
        /// </summary>
        private class HeaderEvent : Event
        { }
    }
}
