/*
 * Feeds a RecyclerView laid out as a TV guide grid from one flat item list: a corner intersect
 * cell, a current-time marker, day and time headers, channel cells, placeholders and events, each
 * reporting its own view type. Reset replaces all data, builds that list in a fixed order, and
 * builds the maps from model to adapter position and from service id to channel index; the lookup
 * methods rely on these maps. Binding and recycling a placeholder raise OnBindPlaceholder and
 * OnUnbindPlaceholder, so outside code learns which placeholders are on screen.
 * AddEventsForPlaceholder merges fetched events into the channel and the list, then trims
 * neighbouring placeholders. Event taps pass a shared one-second debounce before EventItemClick
 * fires; long taps raise EventItemLongClick directly.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Nostra13.Universalimageloader.Core;
using Java.Lang;
using Brirolin.Shared.Data;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Interfaces;
using ImageLoader = Com.Nostra13.Universalimageloader.Core.ImageLoader;

namespace Brirolin.Droid.Views.TvGuide.Grid
{
    public class TvGuideGridAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type ids returned by each model's ItemViewType and switched on in
        /// OnCreateViewHolder and OnBindViewHolder; a model reporting any other value makes
        /// OnCreateViewHolder throw.
        /// </summary>
        private const int GridPlaceholderItem = 1;
        private const int GridEventItem = 2;
        private const int GridChannelItem = 3;
        private const int GridDayItem = 4;
        private const int GridTimeItem = 5;
        private const int GridIntersectItem = 6;
        private const int GridCurrentTimeItem = 7;
        /// <summary>
        /// Public aliases let code outside the adapter recognise day, time and current-time cells
        /// by view type without the private ids.
        /// </summary>
        public const int ViewTypeChannelCellDay = GridDayItem;
        public const int ViewTypeChannelCellTime = GridTimeItem;
        public const int ViewTypeChannelCellCurrentTime = GridCurrentTimeItem;
        /// <summary>
        /// Minimum gap between two accepted event taps, measured with JavaSystem.CurrentTimeMillis
        /// in OnClickWithDebounce.
        /// </summary>
        private const long GridClickDebounceTimeMs = 1000L;

        /// <summary>
        /// Raised each time a placeholder cell is bound; OnUnbindPlaceholder fires for the same
        /// model when that holder is recycled.
        /// </summary>
        public Action<PlaceholderModel> OnBindPlaceholder { get; set; }
        public Action<PlaceholderModel> OnUnbindPlaceholder { get; set; }

        private readonly IImageDownloadService _imageService;
        private IImageManager _imageManager;

        /// <summary>
        /// Time of the last accepted tap, shared by every event holder, so a tap on one cell blocks
        /// taps on any other cell for a second. It starts at zero, so the first tap passes.
        /// </summary>
        private long _lastClickTime;

        /// <summary>
        /// Marker items created anew by each Reset and placed first in _all, ahead of the headers.
        /// </summary>
        private IntersectModel _intersect;
        private CurrentTimeModel _currentTime;

        private List<DayModel> _days;
        private List<TimeModel> _times;
        private List<ChannelModel> _channels;
        /// <summary>
        /// Recording state keyed by event LocalId; an event with no entry reads the enum's default
        /// value in BindEventViewHolder.
        /// </summary>
        private Dictionary<string, RecordingState> _recordedEvents;

        /// <summary>
        /// Flat list of every cell, where an item's index is its adapter position. After Reset the
        /// order is intersect, current time, days, times, channels, placeholders, events; events
        /// loaded later are appended at the end.
        /// </summary>
        private List<IModel> _all;
        /// <summary>
        /// Reverse index of _all from model to adapter position, kept in step with _all by Reset
        /// and AddEventsForPlaceholder.
        /// </summary>
        private Dictionary<IModel, int> _positionsByObject;
        /// <summary>
        /// Channel service id to index in _channels, built by Reset; event binding and service id
        /// lookups need a Reset first.
        /// </summary>
        private Dictionary<int, int> _indexesBySvcId;
        private Dictionary<string, int> _indexesByLcn;

        /// <summary>
        /// Text colours read once from resources at construction; _pastColor replaces both of the
        /// others for events that are past and have no live link.
        /// </summary>
        private readonly Color _nameColor;
        private readonly Color _timeColor;
        private readonly Color _pastColor;

        public event EventHandler<EventModel> EventItemClick;
        public event EventHandler<EventModel> EventItemLongClick;

        public override int ItemCount
        {
            get { return _all.Count; }
        }

        public TvGuideGridAdapter(IImageDownloadService imageService, IImageManager imageManager)
        {
            _imageService = imageService;
            _imageManager = imageManager;
            _days = new List<DayModel>();
            _times = new List<TimeModel>();
            _channels = new List<ChannelModel>();
            _recordedEvents = new Dictionary<string, RecordingState>();
            _all = new List<IModel>();
            _positionsByObject = new Dictionary<IModel, int>();

            var ctx = Application.Context;
            _nameColor = new Color(ContextCompat.GetColor(ctx, Resource.Color.gridEventName));
            _timeColor = new Color(ContextCompat.GetColor(ctx, Resource.Color.gridEventTime));
            _pastColor = new Color(ContextCompat.GetColor(ctx, Resource.Color.gridEventPast));
        }

        /// <summary>
        /// Start of the first day is the grid's start; DateTime.MinValue when there are no days.
        /// </summary>
        public DateTime GetStartUtc()
        {
            if (_days.Count == 0)
            {
                return DateTime.MinValue;
            }

            return _days[0].StartUtc;
        }

        /// <summary>
        /// End of the last day in _days, or DateTime.MinValue when the list is empty.
        /// </summary>
        public DateTime GetEndUtc()
        {
            var index = _days.Count;
            if (index == 0)
            {
                return DateTime.MinValue;
            }

            return _days[index - 1].EndUtc;
        }

        public int GetDayCount()
        {
            return _days.Count;
        }

        public int GetTimeCount()
        {
            return _times.Count;
        }

        public int GetChannelCount()
        {
            return _channels.Count;
        }

        /// <summary>
        /// Index -1 gives null; any other out-of-range index throws from the list indexer.
        /// </summary>
        public ChannelModel GetChannel(int channelIndex)
        {
            if (channelIndex == -1)
            {
                return null;
            }

            var result = _channels[channelIndex];
            return result;
        }

        public IModel GetModelForPosition(int position)
        {
            return _all[position];
        }

        /// <summary>
        /// Turns an index within a section list into its adapter position through
        /// _positionsByObject, returning false when the model is not in the grid. The index must be
        /// in range or the list indexer throws.
        /// </summary>
        public bool GetPositionForDayIndex(int dayIndex, out int position)
        {
            var model = _days[dayIndex];
            var found = _positionsByObject.TryGetValue(model, out position);
            return found;
        }

        public bool GetPositionForTimeIndex(int timeIndex, out int position)
        {
            var model = _times[timeIndex];
            var found = _positionsByObject.TryGetValue(model, out position);
            return found;
        }

        public bool GetPositionForChannelIndex(int channelIndex, out int position)
        {
            var model = _channels[channelIndex];
            var found = _positionsByObject.TryGetValue(model, out position);
            return found;
        }

        /// <summary>
        /// Intersect and current-time lookups use models created by Reset; before the first Reset
        /// the key is null and Dictionary.TryGetValue throws.
        /// </summary>
        public bool GetPositionForIntersect(out int position)
        {
            var found = _positionsByObject.TryGetValue(_intersect, out position);
            return found;
        }

        public bool GetPositionForCurrentTime(out int position)
        {
            var found = _positionsByObject.TryGetValue(_currentTime, out position);
            return found;
        }

        public bool GetChannelIndexForSvcId(int svcId, out int index)
        {
            var found = _indexesBySvcId.TryGetValue(svcId, out index);
            return found;
        }

        public bool GetChannelIndexForLcn(string lcn, out int index)
        {
            var found = _indexesByLcn.TryGetValue(lcn, out index);
            return found;
        }

        /// <summary>
        /// Yields the unloaded placeholders of one channel that overlap the window, with their
        /// adapter positions. The scan assumes Placeholders is in time order: it skips items until
        /// the first match and stops at the first non-match after that, so a loaded placeholder
        /// inside the window also ends the run.
        /// </summary>
        public IEnumerable<(PlaceholderModel placeholder, int position)>
            GetVisiblePlaceholders(int channelIndex, DateTime startUtc, DateTime endUtc)
        {
            var placeholders = _channels[channelIndex].Placeholders;
            var found = false;
            for (var index = 0; index < placeholders.Count; ++index)
            {
                var placeholder = placeholders[index];
                // Inclusive overlap test: a placeholder ending exactly at startUtc, or starting
                // exactly at endUtc, still counts.
                var inRange = !placeholder.IsLoaded && placeholder.EndUtc >= startUtc && placeholder.StartUtc <= endUtc;
                if (inRange)
                {
                    found = true;
                    // A match without an adapter position is not yielded but still keeps the run
                    // going.
                    if (_positionsByObject.TryGetValue(placeholder, out var position))
                    {
                        yield return (placeholder, position);
                    }
                }
                else if (found)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same time-ordered scan as GetVisiblePlaceholders, over all of the channel's events.
        /// Example: a window from 20:00 to 21:00 over events 19:00-20:00, 20:00-20:30 and
        /// 21:30-22:00 yields the first two and stops at the third.
        /// </summary>
        public IEnumerable<(EventModel item, int position)>
            GetVisibleEvents(int channelIndex, DateTime startUtc, DateTime endUtc)
        {
            var events = _channels[channelIndex].Events;
            var found = false;
            for (var index = 0; index < events.Count; ++index)
            {
                var evt = events[index];
                var inRange = evt.EndUtc >= startUtc && evt.StartUtc <= endUtc;
                if (inRange)
                {
                    found = true;
                    if (_positionsByObject.TryGetValue(evt, out var position))
                    {
                        yield return (evt, position);
                    }
                }
                else if (found)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The view type comes from the model itself, so each IModel must report one of the Grid*
        /// ids.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = _all[position];
            return item.ItemViewType;
        }

        /// <summary>
        /// Inflates one layout per view type. Only event holders get callbacks: taps go through the
        /// debounce and long taps are passed on directly.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case GridChannelItem:
                    var channelView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.tvguide_grid_channel_item, parent, false);
                    return new GridChannelViewHolder(channelView);
                case GridDayItem:
                    var dayView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.tvguide_grid_day_item, parent, false);
                    return new GridDayViewHolder(dayView);
                case GridTimeItem:
                    var timeView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.tvguide_grid_time_item, parent, false);
                    return new GridTimeViewHolder(timeView);
                case GridEventItem:
                    var eventView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.tvguide_grid_event_item, parent, false);
                    return new GridEventViewHolder(
                        eventView,
                        (p) => OnClickWithDebounce(p, OnEventItemClick),
                        OnEventItemLongClick);
                case GridPlaceholderItem:
                    var placeholderView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.tvguide_grid_placeholder_item, parent, false);
                    return new GridPlaceholderViewHolder(placeholderView);
                case GridCurrentTimeItem:
                    var currentTimeView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.tvguide_grid_current_time_item, parent, false);
                    return new GridCurrentTimeViewHolder(currentTimeView);
                case GridIntersectItem:
                    var intersectView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.tvguide_grid_intersect_item, parent, false);
                    return new GridIntersectViewHolder(intersectView);
                default:
                    throw new System.Exception($"Unexpected item view type {viewType}");
            }
        }

        /// <summary>
        /// Intersect and current-time items have no case here because their holders carry no bound
        /// data.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            switch (holder.ItemViewType)
            {
                case GridChannelItem:
                    BindChannelViewHolder(holder, position);
                    break;
                case GridDayItem:
                    BindDayViewHolder(holder, position);
                    break;
                case GridTimeItem:
                    BindTimeViewHolder(holder, position);
                    break;
                case GridEventItem:
                    BindEventViewHolder(holder, position);
                    break;
                case GridPlaceholderItem:
                    BindPlaceholderViewHolder(holder, position);
                    break;
            }
        }

        /// <summary>
        /// Shows the channel number and loads the logo through the shared ImageLoader, using a
        /// cache URL that _imageManager builds from the channel's image URL.
        /// </summary>
        private void BindChannelViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var channelHolder = (GridChannelViewHolder)holder;
            var model = (ChannelModel)_all[position];

            channelHolder.Number.Text = model.DisplayNumber;

            var width = channelHolder.Channel.LayoutParameters.Width;
            var height = channelHolder.Channel.LayoutParameters.Height;

            ImageLoader.Instance.DisplayImage(_imageManager.GetUrlForCache(model.ImageUrl, ImageType.ListParabolic, true, false), channelHolder.Channel);
        }

        private void BindDayViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var dayHolder = (GridDayViewHolder)holder;
            var model = (DayModel)_all[position];
            dayHolder.Day.Text = model.Display;
        }

        private void BindTimeViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var timeHolder = (GridTimeViewHolder)holder;
            var model = (TimeModel)_all[position];
            timeHolder.Time.Text = model.Display;
        }

        /// <summary>
        /// Records which placeholder this holder shows so that OnViewRecycled can report the
        /// matching unbind, then notifies the listener.
        /// </summary>
        private void BindPlaceholderViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var placeholderHolder = (GridPlaceholderViewHolder)holder;
            var model = (PlaceholderModel)_all[position];
            placeholderHolder.LastBoundPlaceholder = model;
            OnBindPlaceholder?.Invoke(model);
        }

        /// <summary>
        /// Finds the event's channel by service id to read its deep-link flags. If the id is
        /// unknown the method returns early, and the holder keeps whatever it showed before.
        /// </summary>
        private void BindEventViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var eventHolder = (GridEventViewHolder)holder;
            var model = (EventModel)_all[position];

            if (!_indexesBySvcId.TryGetValue(model.Event.svcId, out var channelIndex))
            {
                return;
            }

            var channel = _channels[channelIndex];

            // Classifies the event against the clock, with both ends inclusive for live: at 20:00
            // an event from 19:00 to 20:00 is live and one starting at 20:30 is planned. Anything
            // neither live nor planned is past.
            var now = DateTime.UtcNow;
            var isActive = model.StartUtc <= now && model.EndUtc >= now;
            var isPlanned = model.StartUtc > now;
            var isInPast = !isActive && !isPlanned;

            // An on-demand link counts only when the channel supports episode links and now falls
            // inside the on-demand window; a simulcast link counts only while the event is live.
            var isDeepLinkedOnDemand = channel.EpisodeDeepLink && model.OnDemandStartUtc <= now && model.OnDemandEndUtc >= now;
            var isDeepLinkedSimulcast = channel.SimulcastDeepLink && isActive;
            // True when the event should look current: it is live, upcoming, or still reachable
            // through an on-demand or simulcast link. Only events that are past and unlinked get
            // the past colour.
            var looksCurrent = isActive || isPlanned || isDeepLinkedOnDemand || isDeepLinkedSimulcast;

            eventHolder.Time.Text = model.StartTimeToDisplay;
            eventHolder.Time.SetTextColor(looksCurrent ? _timeColor : _pastColor);

            eventHolder.Name.Text = model.Name;
            eventHolder.Name.SetTextColor(looksCurrent ? _nameColor : _pastColor);

            // The deep-link icon shows for either link type, separately from the colour choice.
            eventHolder.DeepLink.Visibility = isDeepLinkedOnDemand || isDeepLinkedSimulcast ? ViewStates.Visible : ViewStates.Gone;
            
            // A missing LocalId leaves recordingState at the enum default. The Recorded icon
            // covers the recorded, clip-saved, recording and planned states alike, and the Planned
            // icon is hidden in every case.
            _recordedEvents.TryGetValue(model.LocalId, out var recordingState);
            eventHolder.Planned.Visibility = ViewStates.Gone;
            eventHolder.Recorded.Visibility = recordingState == RecordingState.Recorded 
                || recordingState == RecordingState.ClipSaved
                || recordingState == RecordingState.Recording
                || recordingState == RecordingState.Planned
                    ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Runs the action only when at least GridClickDebounceTimeMs has passed since the last
        /// accepted tap. Example: after a tap accepted at 5000 ms, a tap at 5800 is dropped (gap
        /// 800) and one at 6000 passes (gap 1000 is not below the limit). Dropped taps leave
        /// _lastClickTime unchanged.
        /// </summary>
        private void OnClickWithDebounce(int position, System.Action<int> action)
        {
            var currentClickTime = JavaSystem.CurrentTimeMillis();
            var clickTimeDif = currentClickTime - _lastClickTime;
            if (clickTimeDif < GridClickDebounceTimeMs)
            {
                return;
            }

            _lastClickTime = currentClickTime;
            action?.Invoke(position);
        }

        /// <summary>
        /// Rejects positions outside _all, such as RecyclerView's -1 for a holder no longer tied to
        /// an item, and raises the event only when the item at that position is an EventModel.
        /// </summary>
        private void OnEventItemClick(int position)
        {
            if (_all == null || _all.Count == 0 || position < 0)
            {
                return;
            }

            if (_all.Count - 1 < position)
                
            {
                return;
            }

            if (_all[position] is EventModel model)
            {
                EventItemClick?.Invoke(this, model);
            }
        }

        /// <summary>
        /// Uses the same guards as OnEventItemClick; long taps are not debounced.
        /// </summary>
        private void OnEventItemLongClick(int position)
        {
            if (_all == null || _all.Count == 0 || position < 0)
            {
                return;
            }

            if (_all.Count - 1 < position)

            {
                return;
            }

            if (_all[position] is EventModel model)
            {
                EventItemLongClick?.Invoke(this, model);
            }
        }

        /// <summary>
        /// Replaces all grid data. The lists are kept by reference, not copied, so
        /// AddEventsForPlaceholder later inserts into the caller's ChannelModel event lists.
        /// </summary>
        public void Reset(List<DayModel> days,
            List<TimeModel> times,
            List<ChannelModel> channels,
            Dictionary<string, RecordingState> recordedEvents,
            DateTime currentTimeUtc)
        {
            _intersect = new IntersectModel();
            _days = days;
            _times = times;
            _channels = channels;
            _currentTime = new CurrentTimeModel { CurrentTimeUtc = currentTimeUtc };
            _recordedEvents = recordedEvents;

            // Union drops repeats by the models' equality, so an object found in two sections
            // keeps only its first position; this also keeps the position dictionary below free of
            // duplicate keys.
            var unique = new List<IModel>() { _intersect, _currentTime }
                .Union(_days)
                .Union(_times)
                .Union(_channels);

            // Placeholders come before events, and each group is ordered channel by channel in
            // _channels order.
            _all = unique
                .Union(_channels.SelectMany(c => c.Placeholders))
                .Union(_channels.SelectMany(c => c.Events))
                .ToList();

            _positionsByObject =
                _all.Select((obj, position) => new { obj, position })
                .ToDictionary(t => t.obj, t => t.position);

            // ToDictionary throws if two channels share a SvcId, so service ids must be unique.
            _indexesBySvcId =
                _channels.Select((channel, index) => new { channel, index })
                    .ToDictionary(t => t.channel.SvcId, t => t.index);

            // A full refresh, since every position may have moved.
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Updates the marker in place and refreshes only its cell; does nothing before the first
        /// Reset.
        /// </summary>
        public void UpdateCurrentTime(DateTime currentTimeUtc)
        {
            if (_currentTime == null)
            {
                return;
            }

            _currentTime.CurrentTimeUtc = currentTimeUtc;

            if (!GetPositionForCurrentTime(out var position))
            {
                return;
            }

            NotifyItemChanged(position);
        }

        /// <summary>
        /// Merges events fetched for a placeholder into the grid. The placeholder must still be in
        /// the position map; an empty batch only refreshes the placeholder cell so that it rebinds.
        /// The events are expected in start order, and the channel is found through the
        /// placeholder's service id.
        /// </summary>
        public void AddEventsForPlaceholder(PlaceholderModel placeholder, EventModel[] events)
        {
            if (placeholder == null || !_positionsByObject.TryGetValue(placeholder, out var position))
            {
                return;
            }

            if (events.Length == 0)
            {
                NotifyItemChanged(position);
                return;
            }

            if (!GetChannelIndexForSvcId(placeholder.SvcId, out var channelIndex))
            {
                return;
            }

            var channel = GetChannel(channelIndex);
            if (channel == null)
            {
                return;
            }
            
            // We need to insert the events into the channel, and update any intersecting placeholders

            // The events are sorted.  Let's find the first event that starts no earlier than the last loaded event,
            // potentially none of them, and insert in that position.
            var lastEvent = events[events.Length - 1];
            // Example: with existing starts at 18:00 and 22:00 and a new batch at 20:00 and 21:00,
            // the first start at or after 21:00 is 22:00 at index 1, so the batch goes in there,
            // giving 18:00, 20:00, 21:00, 22:00.
            var index = channel.Events.FindIndex(e => e.StartUtc >= lastEvent.StartUtc);
            if (index == -1)
            {
                channel.Events.AddRange(events);
            }
            else
            {
                channel.Events.InsertRange(index, events);
            }

            // New events go at the end of _all rather than next to their placeholder, so no
            // existing adapter position shifts and one ranged insert at the tail describes the
            // change. The placeholder itself stays in the list.
            var firstIndex = _all.Count;
            _all.AddRange(events);
            for (var i = 0; i < events.Length; ++i)
            {
                _positionsByObject[events[i]] = firstIndex + i;
            }


            // Now update the placeholders adjacent to the loaded one
            AdjustAdjacentPlaceholders(channel, placeholder, events[0], lastEvent);
            NotifyItemRangeInserted(firstIndex, events.Length);
        }

        /// <summary>
        /// Shrinks the unloaded neighbours of a just-loaded placeholder so they do not overlap the
        /// fetched events. For example, if the last new event ends at 21:30 and the next
        /// placeholder starts at 21:00, its start moves to 21:30. The previous placeholder's end
        /// is cut back to the first event's start when it runs past it, and is never extended.
        /// Placeholders already loaded are left as they are.
        /// </summary>
        private static void AdjustAdjacentPlaceholders(ChannelModel channel,
            PlaceholderModel placeholder, EventModel firstEvent, EventModel lastEvent)
        {
            // A placeholder that is no longer in the channel's list leaves its neighbours
            // untouched.
            var index = channel.Placeholders.IndexOf(placeholder);
            if (index == -1)
            {
                return;
            }

            var nextIndex = index + 1;
            if (nextIndex < channel.Placeholders.Count)
            {
                var next = channel.Placeholders[nextIndex];
                // Only an unloaded next placeholder starting before the batch ends is moved; one
                // that already starts later keeps its start.
                if (!next.IsLoaded && next.StartUtc < lastEvent.EndUtc)
                {
                    next.StartUtc = lastEvent.EndUtc;
                }
            }

            var previousIndex = index - 1;
            if (previousIndex >= 0)
            {
                var previous = channel.Placeholders[previousIndex];
                if (!previous.IsLoaded && previous.EndUtc > firstEvent.StartUtc)
                {
                    previous.EndUtc = firstEvent.StartUtc;
                }
            }

            return;
        }

        /// <summary>
        /// Pairs with BindPlaceholderViewHolder: clearing LastBoundPlaceholder means the unbind
        /// fires at most once per bind. Other holder types need nothing here.
        /// </summary>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            var viewHolder = (RecyclerView.ViewHolder)holder;
            if (viewHolder.ItemViewType == GridPlaceholderItem)
            {
                var placeholderHolder = (GridPlaceholderViewHolder)holder;
                var boundPlaceholder = placeholderHolder.LastBoundPlaceholder;
                if (boundPlaceholder != null)
                {
                    OnUnbindPlaceholder?.Invoke(boundPlaceholder);
                    placeholderHolder.LastBoundPlaceholder = null;
                }
            }
        }

        public class GridDayViewHolder : RecyclerView.ViewHolder
        {
            public TextView Day { get; private set; }

            public GridDayViewHolder(View itemView) : base(itemView)
            {
                Day = itemView.FindViewById<TextView>(Resource.Id.day);
            }
        }

        public class GridTimeViewHolder : RecyclerView.ViewHolder
        {
            public TextView Time { get; private set; }

            public GridTimeViewHolder(View itemView) : base(itemView)
            {
                Time = itemView.FindViewById<TextView>(Resource.Id.time);
            }
        }

        public class GridChannelViewHolder : RecyclerView.ViewHolder
        {
            public ImageView Channel { get; private set; }
            public TextView Number { get; private set; }

            public GridChannelViewHolder(View itemView) : base(itemView)
            {
                Channel = itemView.FindViewById<ImageView>(Resource.Id.channel);
                Number = itemView.FindViewById<TextView>(Resource.Id.channel_number);
            }
        }

        public class GridEventViewHolder : RecyclerView.ViewHolder
        {
            public TextView Time { get; private set; }
            public TextView Name { get; private set; }
            public ImageView DeepLink { get; private set; }
            public ImageView Recorded { get; private set; }
            public ImageView Planned { get; private set; }

            public Action<int> OnClick { get; private set; }
            public Action<int> OnLongClick { get; private set; }

            /// <summary>
            /// The click handlers are attached once, when the holder is created. AdapterPosition is
            /// read at tap time, so the callbacks get the holder's current position even after
            /// items move.
            /// </summary>
            public GridEventViewHolder(View itemView, Action<int> onClick, Action<int> onLongClick) : base(itemView)
            {
                Time = itemView.FindViewById<TextView>(Resource.Id.time);
                Name = itemView.FindViewById<TextView>(Resource.Id.name);
                DeepLink = itemView.FindViewById<ImageView>(Resource.Id.deeplink);
                Recorded = itemView.FindViewById<ImageView>(Resource.Id.recorded);
                Planned = itemView.FindViewById<ImageView>(Resource.Id.planned);
                OnClick = onClick;
                OnLongClick = onLongClick;
                itemView.Click += ItemView_Click;
                itemView.LongClick += ItemView_LongClick;
            }

            private void ItemView_Click(object sender, EventArgs e)
            {
                OnClick?.Invoke(AdapterPosition);
            }

            private void ItemView_LongClick(object sender, EventArgs e)
            {
                OnLongClick?.Invoke(AdapterPosition);
            }
        }

        /// <summary>
        /// Holds no views and only remembers its model for the unbind callback.
        /// </summary>
        public class GridPlaceholderViewHolder : RecyclerView.ViewHolder
        {
            public PlaceholderModel LastBoundPlaceholder { get; set; }

            public GridPlaceholderViewHolder(View itemView) : base(itemView)
            {
            }
        }

        public class GridIntersectViewHolder : RecyclerView.ViewHolder
        {
            public GridIntersectViewHolder(View itemView) : base(itemView)
            {
            }
        }

        public class GridCurrentTimeViewHolder : RecyclerView.ViewHolder
        {
            public GridCurrentTimeViewHolder(View itemView) : base(itemView)
            {
            }
        }
    }
}
