/*
 * Positions the views of a two-dimensional TV guide grid inside a RecyclerView: a row of day cells
 * along the top, a row of time cells beneath it, a fixed column of channel cells on the left, a
 * corner cell over their crossing, events and placeholders placed by their start and end times,
 * and a current-time marker. Positions derive from two scroll offsets and a fixed
 * pixels-per-second scale, so an item's x comes from its UTC times and its y from its channel
 * index. OnLayoutChildren rebuilds everything only when the adapter structure changes or a scroll
 * target is set; otherwise it applies pending work recorded by OnItemsAdded and OnItemsUpdated.
 * Scrolling shifts attached views, recycles those that leave the screen and adds those that enter,
 * asking the adapter for models and for the adapter position of each cell. Drawing order comes
 * from the index passed to AddView, so the header rows, channel column and corner cell draw over
 * the grid content.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Java.Interop;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brirolin.Droid.Views.TvGuide.Grid
{
    public partial class TvGuideGridLayoutManager : RecyclerView.LayoutManager
    {
        /// <summary>
        /// Index 0 for AddView inserts the view beneath every attached child in drawing order;
        /// events and placeholders use it so the headers and channel column are drawn over them.
        /// </summary>
        private const int AddUnderAllViews = 0;
        /// <summary>
        /// Index -1 for AddView appends the view, so it draws over every child already attached.
        /// </summary>
        private const int AddOverAllViews = -1;
        /// <summary>
        /// Plain zero, used wherever a coordinate, padding or measure allowance is simply zero.
        /// </summary>
        private const int NotApplicable = 0;

        /// <summary>
        /// Cell sizes in pixels, read once from dimension resources; the positions computed below
        /// are multiples or sums of these.
        /// </summary>
        private readonly int _channelCellWidth;
        private readonly int _channelCellHeight;
        private readonly int _currentTimeCellWidth;
        private readonly int _dayCellWidth;
        private readonly int _dayCellHeight;
        private readonly int _timeCellWidth;
        private readonly int _timeCellHeight;

        /// <summary>
        /// Set only by OnAdapterChanged; while it is null, layout does nothing but scrap views.
        /// </summary>
        private TvGuideGridAdapter _adapter;
        /// <summary>
        /// Vertical scroll position in content pixels: 0 shows the first channel row directly below
        /// the header rows, and the largest value scrolling reaches is _verticalSize minus Height.
        /// </summary>
        private int _verticalOffset;
        /// <summary>
        /// Full content height: all channel rows plus the day and time header rows; recomputed on
        /// each full layout.
        /// </summary>
        private int _verticalSize;
        /// <summary>
        /// Horizontal scroll position in content pixels; screen x is content x minus this offset,
        /// and 0 puts the grid start just right of the channel column.
        /// </summary>
        private int _horizontalOffset;
        /// <summary>
        /// Full content width: all day columns plus the channel column; recomputed on each full
        /// layout.
        /// </summary>
        private int _horizontalSize;
        /// <summary>
        /// Extra lead added to the reported scroll offsets so the scrollbar thumb allows for the
        /// fixed channel column or header rows; see InitScrollIndicators.
        /// </summary>
        private int _horizontalScrollIndicatorStartAdjustment;
        private int _verticalScrollIndicatorStartAdjustment;
        /// <summary>
        /// Time range from the adapter; _startUtc maps to the content x just right of the channel
        /// column.
        /// </summary>
        private DateTime _startUtc;
        private DateTime _endUtc;
        /// <summary>
        /// Converts seconds since _startUtc into pixels; one day spans exactly _dayCellWidth.
        /// </summary>
        private double _pixelsPerSecond;
        /// <summary>
        /// Channel indices whose events or placeholders changed since the last layout, filled by
        /// OnItemsAdded and OnItemsUpdated and drained by OnLayoutChildren.
        /// </summary>
        private HashSet<int> _eventsAddedToChannelIndex;
        /// <summary>
        /// Adapter position of the current-time item when OnItemsUpdated reported a change to it;
        /// cleared after the next layout.
        /// </summary>
        private int? _updateCurrentTimeAtPosition;


        public TvGuideGridLayoutManager(Context context)
        {
            var density = context.Resources.DisplayMetrics.Density;
            _channelCellWidth = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideChannelCellWidth);
            _channelCellHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideChannelCellHeight);
            _currentTimeCellWidth = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideCurrentTimeCellWidth);
            _dayCellWidth = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideDayCellWidth);
            _dayCellHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideDayCellHeight);
            _timeCellWidth = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideTimeCellWidth);
            _timeCellHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideTimeCellHeight);
            _eventsAddedToChannelIndex = new HashSet<int>();
            ItemPrefetchEnabled = false;
        }

        /// <summary>
        /// When set, the next OnLayoutChildren does a full layout, scrolls so this UTC time sits at
        /// the left edge of the event area, then resets it to null; the horizontal offset it yields
        /// is not clamped.
        /// </summary>
        public DateTime? ScrollToOnNextLayout { get; set; }
        public int ItemHeight => _channelCellHeight;

        /// <summary>
        /// Sizes the shared recycled-view pool from how many channel rows fit below the header
        /// rows: one placeholder and three events per row. Example: screen height 1920, headers
        /// totalling 150 and rows of 100 give ceil(1770 / 100) = 18 rows, so 18 placeholders and 54
        /// events may be pooled.
        /// </summary>
        public static void SetRecyclerViewPoolSize(RecyclerView recyclerView)
        {
            var context = recyclerView.Context;
            var displayMetrics = context.Resources.DisplayMetrics;
            var screenHeight = displayMetrics.HeightPixels;
            var dayCellHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideDayCellHeight);
            var timeCellHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideTimeCellHeight);
            var channelCellHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.tvGuideChannelCellHeight);
            var adjustedScreenHeight = screenHeight - dayCellHeight - timeCellHeight;
            var numberOfRows = (int)Math.Ceiling((double)adjustedScreenHeight / channelCellHeight);
            var recycledViewPool = recyclerView.GetRecycledViewPool();
            recycledViewPool.SetMaxRecycledViews(Placeholder.ViewType, numberOfRows);
            recycledViewPool.SetMaxRecycledViews(Event.ViewType, 3 * numberOfRows);
        }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            // Without an adapter or items there is nothing to place, so every attached view is
            // scrapped and layout ends.
            if (_adapter == null || _adapter.ItemCount == 0)
            {
                DetachAndScrapAttachedViews(recycler);
                return;
            }
            // A full rebuild happens only when the adapter's structure changed or a scroll target
            // is pending; any other layout pass just applies the incremental work queued by the
            // item callbacks.
            var isRelayout = state.DidStructureChange() || ScrollToOnNextLayout != null;
            // Queued work is skipped on a full rebuild because the rebuild lays out every visible
            // view anyway.
            if (_eventsAddedToChannelIndex.Count > 0 && !isRelayout)
            {
                OnEventsAdded(recycler, _eventsAddedToChannelIndex);
            }
            if (_updateCurrentTimeAtPosition != null && !isRelayout)
            {
                UpdateCurrentTime(_updateCurrentTimeAtPosition.Value);
            }
            // Queued work is cleared on every pass that has items, whether it was applied or made
            // redundant by the rebuild, so it never carries into a later layout.
            _eventsAddedToChannelIndex.Clear();
            _updateCurrentTimeAtPosition = null;
            if (!isRelayout)
            {
                return;
            }
            // Example: 7 days of width 8640 plus a 200 px channel column give a content width of
            // 60680; 30 channels of height 100 plus headers of 50 and 100 give a content height of
            // 3150.
            _horizontalSize = _adapter.GetDayCount() * _dayCellWidth + _channelCellWidth;
            _verticalSize = _adapter.GetChannelCount() * _channelCellHeight + _dayCellHeight + _timeCellHeight;
            // Uses the new sizes and the current Width and Height, so it must follow the two size
            // lines above.
            InitScrollIndicators();
            _startUtc = _adapter.GetStartUtc();
            _endUtc = _adapter.GetEndUtc();
            // Example: a day width of 8640 px gives 8640 / 86400 = 0.1 px per second, so one hour
            // is 360 px and a 30 minute event is 180 px wide.
            _pixelsPerSecond = _dayCellWidth / 24.0f / 60.0f / 60.0f; // (24h = 1 day width) * (60m = 1h) * (60s = 1m)
            if (ScrollToOnNextLayout != null)
            {
                // Subtracting the channel column width puts the requested time exactly at the left
                // edge of the event area, since its screen x is content x minus _horizontalOffset.
                _horizontalOffset = GetXForDateTime(ScrollToOnNextLayout.Value) - _channelCellWidth;
                ScrollToOnNextLayout = null;
            }
            // If the content got shorter, so that the current offset would show space past the
            // last row, scrolling returns to the top instead of clamping to the bottom.
            if (_verticalSize < _verticalOffset + Height)
            {
                _verticalOffset = 0;
            }
            // Everything is scrapped and re-added in this order so the later additions, appended
            // with index -1, draw over earlier ones: grid content first, then the time marker,
            // channel column, time and day rows, and the corner cell last, on top.
            DetachAndScrapAttachedViews(recycler);
            AddVisibleEventsAndPlaceholders(recycler);
            AddCurrentTime(recycler);
            AddVisibleChannels(recycler);
            AddVisibleTimes(recycler);
            AddVisibleDays(recycler);
            AddIntersect(recycler);
        }

        /// <summary>
        /// Maps a content x to the day column containing it, clamped to the valid day range.
        /// Example: with a 200 px channel column and 8640 px days, x 9000 gives (9000 - 200) / 8640
        /// = 1; an x inside the channel column yields 0 because integer division truncates toward
        /// zero and the result is clamped.
        /// </summary>
        private int GetDayIndexForX(int x)
        {
            int index = (x - _channelCellWidth) / _dayCellWidth;
            index = Math.Max(0, index);
            index = Math.Min(_adapter.GetDayCount() - 1, index);
            return index;
        }

        /// <summary>
        /// Same mapping as GetDayIndexForX but over the narrower time cells, clamped to the
        /// adapter's time count; time cells are indexed from the grid start, not per day.
        /// </summary>
        private int GetTimeIndexForX(int x)
        {
            int index = (x - _channelCellWidth) / _timeCellWidth;
            index = Math.Max(0, index);
            index = Math.Min(_adapter.GetTimeCount() - 1, index);
            return index;
        }

        /// <summary>
        /// Maps a content y to a channel row below the two header rows, clamped to the channel
        /// count. Example: headers totalling 150 and rows of 100, y 475 gives (475 - 150) / 100 =
        /// 3.
        /// </summary>
        private int GetChannelIndexForY(int y)
        {
            int index = (y - _timeCellHeight - _dayCellHeight) / _channelCellHeight;
            index = Math.Max(0, index);
            index = Math.Min(_adapter.GetChannelCount() - 1, index);
            return index;
        }

        /// <summary>
        /// Visible rows run from the content y just under the header rows to the content y of the
        /// bottom screen edge; both ends are inclusive, so a partly visible row counts.
        /// </summary>
        private void GetVisibleChannels(
            out int startIndex,
            out int endIndex)
        {
            startIndex = GetChannelIndexForY(_verticalOffset + _timeCellHeight + _dayCellHeight);
            endIndex = GetChannelIndexForY(_verticalOffset + Height);
        }

        /// <summary>
        /// Inverse of GetXForDateTime: removes the channel column and divides by the pixel scale,
        /// so an x equal to _channelCellWidth returns _startUtc.
        /// </summary>
        private DateTime GetDateTimeForX(int x)
        {
            var seconds = (x - _channelCellWidth) / _pixelsPerSecond;
            return _startUtc.AddSeconds(seconds);
        }

        /// <summary>
        /// Converts a UTC time to content x; the int cast truncates toward zero, and times before
        /// _startUtc give x left of the grid start. Example: 2.5 hours after the start at 0.1 px/s
        /// gives 900 + 200 = 1100 with a 200 px channel column.
        /// </summary>
        private int GetXForDateTime(DateTime dateTimeUtc)
        {
            var seconds = dateTimeUtc.Subtract(_startUtc).TotalSeconds;
            return ((int)(seconds * _pixelsPerSecond)) + _channelCellWidth;
        }

        /// <summary>
        /// Time window shown in the event area, from the right edge of the channel column to the
        /// right edge of the screen; these bounds decide which events and placeholders the adapter
        /// returns.
        /// </summary>
        public void GetVisibleDates(
            out DateTime startUtc,
            out DateTime endUtc)
        {
            startUtc = GetDateTimeForX(_horizontalOffset + _channelCellWidth);
            endUtc = GetDateTimeForX(_horizontalOffset + Width);
        }

        /// <summary>
        /// Inclusive range of day columns overlapping the event area, used both for the full layout
        /// and to detect newly exposed days when scrolling.
        /// </summary>
        public void GetVisibleDays(
            out int startIndex,
            out int endIndex)
        {
            startIndex = GetDayIndexForX(_horizontalOffset + _channelCellWidth);
            endIndex = GetDayIndexForX(_horizontalOffset + Width);
        }

        public void GetVisibleTimes(
            out int startIndex,
            out int endIndex)
        {
            startIndex = GetTimeIndexForX(_horizontalOffset + _channelCellWidth);
            endIndex = GetTimeIndexForX(_horizontalOffset + Width);
        }

        private void AddVisibleDays(RecyclerView.Recycler recycler)
        {
            GetVisibleDays(out int startIndex, out int endIndex);
            AddDays(recycler, startIndex, endIndex);
        }

        /// <summary>
        /// Adds day cells startIndex to endIndex, assuming the adapter keeps consecutive days at
        /// consecutive positions starting from the position of startIndex; if that first lookup
        /// fails, nothing is added.
        /// </summary>
        private void AddDays(RecyclerView.Recycler recycler, int startIndex, int endIndex, int addAtIndex = AddOverAllViews)
        {
            if (!_adapter.GetPositionForDayIndex(startIndex, out int pos))
            {
                return;
            }
            for (int i = startIndex; i <= endIndex; i += 1)
            {
                var view = recycler.GetViewForPosition(pos);
                AddView(view, addAtIndex);
                // Screen x of the day column: grid start plus whole days, minus the horizontal
                // scroll.
                var left = (i * _dayCellWidth) + _channelCellWidth - _horizontalOffset;
                var top = NotApplicable;
                var right = left + _dayCellWidth;
                var bottom = top + _dayCellHeight;
                // A day cell partly hidden under the corner cell gets left padding equal to the
                // hidden width, so its content starts at the visible edge; padding returns to 0
                // once it is fully visible. Example: left 120 with a 200 px column gives padding
                // 80.
                var isVisibleUnderCornerCell = left < _channelCellWidth;
                var paddingLeft = isVisibleUnderCornerCell ? _channelCellWidth - left : NotApplicable;
                if (paddingLeft != view.PaddingLeft)
                {
                    view.SetPadding(paddingLeft, NotApplicable, NotApplicable, NotApplicable);
                }
                // Exact pixel sizes go into the layout params before measuring, so MeasureChild,
                // with no space used, measures the cell at this size.
                var layoutParams = view.LayoutParameters;
                layoutParams.Width = _dayCellWidth;
                layoutParams.Height = _dayCellHeight;
                MeasureChild(view, NotApplicable, NotApplicable);
                // LayoutDecorated places the view at screen coordinates, allowing for any item
                // decoration insets.
                LayoutDecorated(view, left, top, right, bottom);
                pos++;
            }
        }

        private void AddVisibleTimes(RecyclerView.Recycler recycler)
        {
            GetVisibleTimes(out int startIndex, out int endIndex);
            AddTimes(recycler, startIndex, endIndex);
        }

        /// <summary>
        /// Adds time cells in the row beneath the days, with the same consecutive-position
        /// assumption as AddDays; time cells get no padding, so one partly under the corner cell is
        /// simply covered.
        /// </summary>
        private void AddTimes(RecyclerView.Recycler recycler, int startIndex, int endIndex, int addAtIndex = AddOverAllViews)
        {
            if (!_adapter.GetPositionForTimeIndex(startIndex, out int pos))
            {
                return;
            }
            for (int i = startIndex; i <= endIndex; i += 1)
            {
                var view = recycler.GetViewForPosition(pos);
                AddView(view, addAtIndex);
                var left = (i * _timeCellWidth) + _channelCellWidth - _horizontalOffset;
                var top = _dayCellHeight;
                var right = left + _timeCellWidth;
                var bottom = top + _timeCellHeight;
                var layoutParams = view.LayoutParameters;
                layoutParams.Width = _timeCellWidth;
                layoutParams.Height = _timeCellHeight;
                MeasureChild(view, NotApplicable, NotApplicable);
                LayoutDecorated(view, left, top, right, bottom);
                pos++;
            }
        }

        private void AddVisibleChannels(RecyclerView.Recycler recycler)
        {
            GetVisibleChannels(out int startIndex, out int endIndex);
            AddChannels(recycler, startIndex, endIndex);
        }

        private void AddChannels(RecyclerView.Recycler recycler, int startChannelIndex, int endChannelIndex, int addAtIndex = AddOverAllViews)
        {
            for (int channelIndex = startChannelIndex; channelIndex <= endChannelIndex; channelIndex += 1)
            {
                AddChannel(recycler, channelIndex, addAtIndex);
            }
        }

        /// <summary>
        /// Places one channel cell at x 0 in the fixed left column; only its y follows the vertical
        /// scroll. Its layout params are not resized here, so it is measured from whatever params
        /// it carries and then laid out to the exact cell bounds.
        /// </summary>
        private void AddChannel(RecyclerView.Recycler recycler, int channelIndex, int addAtIndex = AddOverAllViews)
        {
            if (!_adapter.GetPositionForChannelIndex(channelIndex, out int pos))
            {
                return;
            }
            var view = recycler.GetViewForPosition(pos);
            AddView(view, addAtIndex);
            var left = NotApplicable;
            // Example: channel 3 with rows of 100, headers totalling 150 and an offset of 220
            // gives top 300 + 150 - 220 = 230.
            var top = (channelIndex * _channelCellHeight) + _timeCellHeight + _dayCellHeight - _verticalOffset;
            var right = left + _channelCellWidth;
            var bottom = top + _channelCellHeight;
            MeasureChild(view, NotApplicable, NotApplicable);
            LayoutDecorated(view, left, top, right, bottom);
        }

        private void AddVisibleEventsAndPlaceholders(RecyclerView.Recycler recycler)
        {
            GetVisibleChannels(out int startIndex, out int endIndex);
            AddEventsAndPlaceholders(recycler, startIndex, endIndex);
        }

        /// <summary>
        /// For each visible channel, adds the placeholders and then the events overlapping the
        /// visible time window. Both are inserted at index 0, so each view added goes beneath
        /// everything already attached.
        /// </summary>
        private void AddEventsAndPlaceholders(
            RecyclerView.Recycler recycler,
            int channelStartIndex,
            int channelEndIndex)
        {
            GetVisibleDates(out DateTime startUtc, out DateTime endUtc);
            for (int channelIndex = channelStartIndex; channelIndex <= channelEndIndex; ++channelIndex)
            {
                var channel = _adapter.GetChannel(channelIndex);
                AddPlaceholders(recycler, startUtc, endUtc, channelIndex);
                AddEvents(recycler, startUtc, endUtc, channelIndex);
            }
        }

        private void AddPlaceholders(
            RecyclerView.Recycler recycler,
            DateTime startUtc,
            DateTime endUtc,
            int channelIndex)
        {
            // The adapter returns model and position pairs already filtered to this channel and
            // time window.
            var currentlyVisiblePlaceholders = _adapter.GetVisiblePlaceholders(channelIndex, startUtc, endUtc);
            foreach (var (model, position) in currentlyVisiblePlaceholders)
            {
                AddPlaceholder(recycler, channelIndex, position, model.StartUtc, model.EndUtc, AddUnderAllViews);
            }
        }

        private void AddEvents(
            RecyclerView.Recycler recycler,
            DateTime startUtc,
            DateTime endUtc,
            int channelIndex)
        {
            var currentlyVisibleEvents = _adapter.GetVisibleEvents(channelIndex, startUtc, endUtc);
            foreach (var (model, position) in currentlyVisibleEvents)
            {
                AddEvent(recycler, channelIndex, position, model.StartUtc, model.EndUtc, AddUnderAllViews);
            }
        }

        /// <summary>
        /// Places one placeholder in its channel row, clipped rather than padded: its bounds are
        /// cut to between the right edge of the channel column and the screen width. Example: left
        /// 150, right 1300, column 200 and width 1080 give bounds 200 to 1080, 880 px wide.
        /// </summary>
        private void AddPlaceholder(
            RecyclerView.Recycler recycler,
            int channelIndex,
            int position,
            DateTime startUtc,
            DateTime endUtc,
            int addAtIndex = AddOverAllViews)
        {
            var view = recycler.GetViewForPosition(position);
            AddView(view, addAtIndex);
            GetEventLayoutParams(channelIndex, startUtc, endUtc, out int left, out int top, out int width, out int height);
            var right = left + width;
            var bottom = top + height;
            var visibleLeft = left < _channelCellWidth ? _channelCellWidth : left;
            var visibleRight = right > Width ? Width : right;
            var layoutParams = (RecyclerView.LayoutParams)view.LayoutParameters;
            layoutParams.Width = visibleRight - visibleLeft;
            layoutParams.Height = height;
            MeasureChild(view, NotApplicable, NotApplicable);
            LayoutDecorated(view, visibleLeft, top, visibleRight, bottom);
        }

        /// <summary>
        /// Places one event at its full time span; the part under the channel column is compensated
        /// by left padding, as for day cells, so its content stays in view while the view keeps its
        /// true position and width.
        /// </summary>
        private void AddEvent(
            RecyclerView.Recycler recycler,
            int channelIndex,
            int position,
            DateTime startUtc,
            DateTime endUtc,
            int addAtIndex = AddOverAllViews)
        {
            var view = recycler.GetViewForPosition(position);
            AddView(view, addAtIndex);
            GetEventLayoutParams(channelIndex, startUtc, endUtc, out int left, out int top, out int width, out int height);
            var right = left + width;
            var bottom = top + height;
            var isVisibleUnderCornerCell = left < _channelCellWidth;
            var paddingLeft = isVisibleUnderCornerCell ? _channelCellWidth - left : NotApplicable;
            if (paddingLeft != view.PaddingLeft)
            {
                view.SetPadding(paddingLeft, NotApplicable, NotApplicable, NotApplicable);
            }
            var layoutParams = (RecyclerView.LayoutParams)view.LayoutParameters;
            layoutParams.Width = width;
            layoutParams.Height = height;
            MeasureChild(view, NotApplicable, NotApplicable);
            LayoutDecorated(view, left, top, right, bottom);
        }

        /// <summary>
        /// Computes screen bounds for a time span in a channel row: x from the two times, y from
        /// the channel index, height one row, all shifted by the two scroll offsets. Example: at
        /// 0.1 px/s a 30 minute span is 180 px wide.
        /// </summary>
        private void GetEventLayoutParams(
            int channelIndex,
            DateTime startUtc,
            DateTime endUtc,
            out int left,
            out int top,
            out int width,
            out int height)
        {
            var x1 = GetXForDateTime(startUtc);
            var x2 = GetXForDateTime(endUtc);
            left = x1 - _horizontalOffset;
            top = (channelIndex * _channelCellHeight) + _timeCellHeight + _dayCellHeight - _verticalOffset;
            width = x2 - x1;
            height = _channelCellHeight;
        }

        /// <summary>
        /// Places the current-time marker with its right edge at the current time, spanning from
        /// below the header rows to the screen bottom, or to the content bottom if the content is
        /// shorter. Does nothing if the adapter reports no current-time item.
        /// </summary>
        private void AddCurrentTime(RecyclerView.Recycler recycler, int addAtIndex = AddOverAllViews)
        {
            if (!_adapter.GetPositionForCurrentTime(out int pos))
            {
                return;
            }

            // The adapter must return a CurrentTimeModel for this position, otherwise the cast
            // throws.
            var currentTimeModel = (CurrentTimeModel)_adapter.GetModelForPosition(pos);
            var right = GetXForDateTime(currentTimeModel.CurrentTimeUtc) - _horizontalOffset;
            var left = right - _currentTimeCellWidth;
            var top = _dayCellHeight + _timeCellHeight;
            // Example: headers totalling 150 on a 1000 px screen with content 3150 give a marker
            // 850 px tall; with content 700 it stops at 700 and is 550 px tall.
            var maxBottom = Math.Min(Height, _verticalSize);
            var view = recycler.GetViewForPosition(pos);
            var layoutParams = view.LayoutParameters;
            layoutParams.Width = _currentTimeCellWidth;
            layoutParams.Height = maxBottom - top;
            AddView(view, addAtIndex);
            MeasureChild(view, NotApplicable, NotApplicable);
            LayoutDecorated(view, left, top, right, maxBottom);
        }

        /// <summary>
        /// Places the corner cell covering the crossing of the header rows and channel column; it
        /// is appended last so it draws over the day, time and channel cells scrolling beneath it.
        /// </summary>
        private void AddIntersect(RecyclerView.Recycler recycler)
        {
            if (!_adapter.GetPositionForIntersect(out int pos))
            {
                return;
            }
            var view = recycler.GetViewForPosition(pos);
            var layoutParams = view.LayoutParameters;
            layoutParams.Width = _channelCellWidth;
            layoutParams.Height = _dayCellHeight + _timeCellHeight;
            var left = NotApplicable;
            var top = NotApplicable;
            AddView(view);
            MeasureChild(view, NotApplicable, NotApplicable);
            LayoutDecorated(view, left, top, left + layoutParams.Width, top + layoutParams.Height);
        }

        /// <summary>
        /// Both axes report scrollable; the scroll methods themselves return 0 when the content
        /// fits along that axis.
        /// </summary>
        public override bool CanScrollVertically()
        {
            return true;
        }

        public override bool CanScrollHorizontally()
        {
            return true;
        }

        /// <summary>
        /// Moves an attached current-time marker to match its updated model; if the marker is not
        /// attached nothing happens, and it is re-laid out only when its bounds changed.
        /// </summary>
        private void UpdateCurrentTime(int currentTimePosition)
        {
            var currentTimeModel = (CurrentTimeModel)_adapter.GetModelForPosition(currentTimePosition);
            var view = FindViewByPosition(currentTimePosition);
            if (view == null)
            {
                return;
            }
            var right = GetXForDateTime(currentTimeModel.CurrentTimeUtc) - _horizontalOffset;
            var left = right - _currentTimeCellWidth;
            var top = _dayCellHeight + _timeCellHeight;
            var maxBottom = Math.Min(Height, _verticalSize);
            if (view.Left != left || view.Right != right || view.Top != top || view.Bottom != maxBottom)
            {
                var layoutParams = view.LayoutParameters;
                layoutParams.Width = _currentTimeCellWidth;
                layoutParams.Height = maxBottom - top;
                MeasureChild(view, NotApplicable, NotApplicable);
                LayoutDecorated(view, left, top, right, maxBottom);
            }
        }

        /// <summary>
        /// Called from OnLayoutChildren when events were added or placeholders updated, patching
        /// only the affected channels without a full rebuild.
        /// </summary>
        private void OnEventsAdded(RecyclerView.Recycler recycler, HashSet<int> eventsAddedToChannelIndex)
        {
            OnEventsAddedInternal(recycler, eventsAddedToChannelIndex);
        }

        /// <summary>
        /// Works in two passes. The first walks attached children, dropping loaded placeholders,
        /// re-fitting or dropping placeholders in affected channels, and noting the positions of
        /// every attached event and kept placeholder. The second asks the adapter for the visible
        /// placeholders and events of each affected channel and adds only those whose position was
        /// not noted, so nothing is attached twice.
        /// </summary>
        private void OnEventsAddedInternal(RecyclerView.Recycler recycler, HashSet<int> eventsAddedToChannelIndex)
        {
            var addedEventPositions = new HashSet<int>();
            var addedPlaceholderPositions = new HashSet<int>();
            var childCount = ChildCount;
            // Walks backward so removing a child does not shift the index of children still to be
            // visited.
            for (int i = childCount - 1; i >= 0; i -= 1)
            {
                var view = GetChildAt(i);
                var viewType = GetItemViewType(view);
                if (viewType == Placeholder.ViewType)
                {
                    var position = GetPosition(view);
                    var placeholder = (PlaceholderModel)_adapter.GetModelForPosition(position);
                    // A placeholder whose model reports IsLoaded is recycled in any channel and
                    // not noted, so the second pass may add it back only if the adapter still
                    // lists it in an affected channel.
                    if (placeholder.IsLoaded)
                    {
                        RemoveAndRecycleView(view, recycler);
                        continue;
                    }
                    if (_adapter.GetChannelIndexForSvcId(placeholder.SvcId, out int channelIndex) &&
                        _eventsAddedToChannelIndex.Contains(channelIndex))
                    {
                        GetEventLayoutParams(channelIndex, placeholder.StartUtc, placeholder.EndUtc, out int left, out int top, out int width, out int height);
                        var right = left + width;
                        var bottom = top + height;
                        // Visible means overlapping the event area from the channel column edge to
                        // the screen width; touching edges count.
                        var isVisible = right >= _channelCellWidth && left <= Width;
                        if (!isVisible)
                        {
                            RemoveAndRecycleView(view, recycler);
                            continue;
                        }
                        addedPlaceholderPositions.Add(position);
                        var visibleLeft = left < _channelCellWidth ? _channelCellWidth : left;
                        var visibleRight = right > Width ? Width : right;
                        // Bounds already match, so no re-measure or re-layout is needed.
                        if (view.Left == visibleLeft && view.Top == top && view.Right == visibleRight && view.Bottom == bottom)
                        {
                            continue;
                        }
                        var layoutParams = (RecyclerView.LayoutParams)view.LayoutParameters;
                        layoutParams.Width = visibleRight - visibleLeft;
                        layoutParams.Height = height;
                        MeasureChild(view, NotApplicable, NotApplicable);
                        LayoutDecorated(view, visibleLeft, top, visibleRight, bottom);
                        continue;
                    }
                }
                // Events are never moved here; their positions are noted only to keep the second
                // pass from adding them again. Placeholders of unaffected channels fall through
                // both checks and are left as they are.
                if (viewType == Event.ViewType)
                {
                    var position = GetPosition(view);
                    addedEventPositions.Add(position);
                    continue;
                }
            }
            GetVisibleDates(out DateTime startUtc, out DateTime endUtc);
            foreach (var channelIndex in eventsAddedToChannelIndex)
            {
                var currentlyVisiblePlaceholders = _adapter.GetVisiblePlaceholders(channelIndex, startUtc, endUtc);
                foreach (var (model, position) in currentlyVisiblePlaceholders)
                {
                    if (addedPlaceholderPositions.Contains(position))
                    {
                        continue;
                    }
                    AddPlaceholder(recycler, channelIndex, position, model.StartUtc, model.EndUtc, AddUnderAllViews);
                }
                var currentlyVisibleEvents = _adapter.GetVisibleEvents(channelIndex, startUtc, endUtc);
                foreach (var (model, position) in currentlyVisibleEvents)
                {
                    if (addedEventPositions.Contains(position))
                    {
                        continue;
                    }
                    AddEvent(recycler, channelIndex, position, model.StartUtc, model.EndUtc, AddUnderAllViews);
                }
            }
        }

        /// <summary>
        /// The return value is the distance actually scrolled after clamping, which may be less
        /// than dy.
        /// </summary>
        public override int ScrollVerticallyBy(
            int dy,
            RecyclerView.Recycler recycler,
            RecyclerView.State state)
        {
            return ScrollVerticallyByInternal(dy, recycler);
        }

        /// <summary>
        /// Returns 0 when all content fits in the view height. Otherwise it moves the offset,
        /// shifts channel, event and placeholder views by the clamped delta, recycles those that
        /// end fully above the header rows or below the screen, and fills in newly exposed rows;
        /// header rows, the marker and the corner cell stay put.
        /// </summary>
        private int ScrollVerticallyByInternal(int dy, RecyclerView.Recycler recycler)
        {
            if (Height > _verticalSize)
            {
                return NotApplicable;
            }
            var minimumTop = _dayCellHeight + _timeCellHeight;
            // Visible rows are taken before and after the offset change; the difference tells
            // which rows became exposed. Example: headers 150, rows 100, screen 1000, scrolling
            // from 0 by 250 moves the range from 0..8 to 2..11, so rows 9 to 11 are added.
            GetVisibleChannels(out int startChannelIndexBefore, out int endChannelIndexBefore);
            var delta = ComputeActualVerticalScrollDelta(dy);
            _verticalOffset += delta;
            GetVisibleChannels(out int startChannelIndex, out int endChannelIndex);
            var currentChildCount = ChildCount;
            for (int i = currentChildCount - 1; i >= 0; i -= 1)
            {
                var view = GetChildAt(i);
                var viewType = GetItemViewType(view);
                if ((viewType != Channel.ViewType) && (viewType != Event.ViewType) && (viewType != Placeholder.ViewType))
                {
                    continue;
                }
                // The test uses the bounds after the pending shift; a view whose bottom would be
                // above the header rows or whose top would be below the screen is recycled instead
                // of moved.
                if (view.Bottom - delta < minimumTop || view.Top - delta > Height)
                {
                    RemoveAndRecycleView(view, recycler);
                    continue;
                }
                view.OffsetTopAndBottom(-delta);
            }
            GetVisibleDates(out DateTime startUtc, out DateTime endUtc);
            // Only rows outside the previous range are added, since rows in both ranges kept their
            // views and were just shifted.
            if (startChannelIndex < startChannelIndexBefore)
            {
                for (var i = startChannelIndex; i < startChannelIndexBefore; i++)
                {
                    AddChannelAfterVerticalScroll(recycler, i, startUtc, endUtc);
                }
            }
            if (endChannelIndex > endChannelIndexBefore)
            {
                for (var i = endChannelIndexBefore + 1; i <= endChannelIndex; i++)
                {
                    AddChannelAfterVerticalScroll(recycler, i, startUtc, endUtc);
                }
            }
            return delta;
        }

        /// <summary>
        /// Adds a newly exposed channel row: the channel cell goes just below the last child,
        /// keeping that child, which after a full layout is the corner cell, on top, while its
        /// placeholders and events go beneath everything.
        /// </summary>
        private void AddChannelAfterVerticalScroll(RecyclerView.Recycler recycler, int channelIndex, DateTime startUtc, DateTime endUtc)
        {
            AddChannel(recycler, channelIndex, ChildCount - 1);
            var currentlyVisiblePlaceholders = _adapter.GetVisiblePlaceholders(channelIndex, startUtc, endUtc);
            foreach (var (model, position) in currentlyVisiblePlaceholders)
            {
                AddPlaceholder(recycler, channelIndex, position, model.StartUtc, model.EndUtc, AddUnderAllViews);
            }
            var currentlyVisibleEvents = _adapter.GetVisibleEvents(channelIndex, startUtc, endUtc);
            foreach (var (model, position) in currentlyVisibleEvents)
            {
                AddEvent(recycler, channelIndex, position, model.StartUtc, model.EndUtc, AddUnderAllViews);
            }
        }

        /// <summary>
        /// Clamps the requested distance so the offset stays between 0 and _verticalSize minus
        /// Height. Example: size 3150, height 1000, offset 2000 and dy 300 give 150; offset 50 and
        /// dy -80 give -50.
        /// </summary>
        private int ComputeActualVerticalScrollDelta(int dy)
        {
            var delta = dy;
            if (dy > 0)
            {
                if (_verticalOffset + Height + dy > _verticalSize)
                {
                    delta = _verticalSize - _verticalOffset - Height;
                }
            }
            else if (dy < 0)
            {
                if (_verticalOffset + dy <= 0)
                {
                    delta = -_verticalOffset;
                }
            }
            return delta;
        }

        public override int ScrollHorizontallyBy(
            int dx,
            RecyclerView.Recycler recycler,
            RecyclerView.State state)
        {
            return ScrollHorizontallyByInternal(dx, recycler);
        }

        /// <summary>
        /// Same pattern as vertical scrolling but along time: returns 0 when content is narrower
        /// than the view, shifts day, time, marker, event and placeholder views, recycles those
        /// leaving the event area, then adds exposed day and time cells and any missing events and
        /// placeholders in every visible channel. Channel cells and the corner cell are not in the
        /// switch and stay fixed.
        /// </summary>
        private int ScrollHorizontallyByInternal(
            int dx,
            RecyclerView.Recycler recycler)
        {
            if (Width > _horizontalSize)
            {
                return NotApplicable;
            }
            GetVisibleDays(out int startDayIndexBefore, out int endDayIndexBefore);
            GetVisibleTimes(out int startTimeIndexBefore, out int endTimeIndexBefore);
            var delta = ComputeActualHorizontalScrollDelta(dx);
            _horizontalOffset += delta;
            GetVisibleDays(out int startDayIndex, out int endDayIndex);
            GetVisibleTimes(out int startTimeIndex, out int endTimeIndex);
            var updatedEventPositions = new HashSet<int>();
            var updatedPlaceholderPositions = new HashSet<int>();
            var currentChildCount = ChildCount;
            for (int i = currentChildCount - 1; i >= 0; i -= 1)
            {
                var view = GetChildAt(i);
                var viewType = GetItemViewType(view);
                switch (viewType)
                {
                    case TvGuideGridAdapter.ViewTypeChannelCellDay:
                        // Day cells leaving the area between the channel column and the screen
                        // edge are recycled; the rest move and get their left padding recomputed
                        // for the new position.
                        if (view.Right - delta < _channelCellWidth || view.Left - delta > Width)
                        {
                            RemoveAndRecycleView(view, recycler);
                            break;
                        }
                        view.OffsetLeftAndRight(-delta);
                        SetPaddingForCollapsingCell(view);
                        break;
                    case TvGuideGridAdapter.ViewTypeChannelCellTime:
                        if (view.Right - delta < _channelCellWidth || view.Left - delta > Width)
                        {
                            RemoveAndRecycleView(view, recycler);
                            break;
                        }
                        view.OffsetLeftAndRight(-delta);
                        break;
                    // The marker is shifted but not recycled here, even when its time is scrolled
                    // off screen.
                    case TvGuideGridAdapter.ViewTypeChannelCellCurrentTime:
                        view.OffsetLeftAndRight(-delta);
                        break;
                    case Event.ViewType:
                        if (view.Right - delta < _channelCellWidth || view.Left - delta > Width)
                        {
                            RemoveAndRecycleView(view, recycler);
                            break;
                        }
                        // Kept events are noted so the fill-in pass below does not add a second
                        // view for the same position.
                        var position = GetPosition(view);
                        updatedEventPositions.Add(position);
                        view.OffsetLeftAndRight(-delta);
                        SetPaddingForCollapsingCell(view);
                        break;
                    // Placeholders are re-fitted from their model rather than only shifted,
                    // because their bounds are clipped to the visible area and change as they
                    // slide under the channel column or off the right edge.
                    case Placeholder.ViewType:
                        var posInt = GetPosition(view);
                        var placeholder = (PlaceholderModel)_adapter.GetModelForPosition(posInt);
                        if (_adapter.GetChannelIndexForSvcId(placeholder.SvcId, out int chanIndex))
                        {
                            GetEventLayoutParams(chanIndex, placeholder.StartUtc, placeholder.EndUtc, out int left, out int top, out int width, out int height);
                            var right = left + width;
                            var bottom = top + height;
                            var isVisible = right >= _channelCellWidth && left <= Width;
                            if (!isVisible)
                            {
                                RemoveAndRecycleView(view, recycler);
                                // This continue moves on to the next child of the for loop, past
                                // the switch.
                                continue;
                            }
                            // After the shift the bounds are compared with the clipped target, and
                            // the view is re-laid out only if they differ.
                            view.OffsetLeftAndRight(-delta);
                            updatedPlaceholderPositions.Add(posInt);
                            var visibleLeft = left < _channelCellWidth ? _channelCellWidth : left;
                            var visibleRight = right > Width ? Width : right;
                            if (view.Left == visibleLeft && view.Top == top && view.Right == visibleRight && view.Bottom == bottom)
                            {
                                continue;
                            }
                            var layoutParams = (RecyclerView.LayoutParams)view.LayoutParameters;
                            layoutParams.Width = visibleRight - visibleLeft;
                            layoutParams.Height = height;
                            MeasureChild(view, NotApplicable, NotApplicable);
                            LayoutDecorated(view, visibleLeft, top, visibleRight, bottom);
                        }
                        break;
                }
            }
            // New header cells go just below the current last child, so that child, which after a
            // full layout is the corner cell, keeps drawing over them.
            var addAtIndex = ChildCount - 1;
            if (startDayIndex < startDayIndexBefore)
            {
                AddDays(recycler, startDayIndex, startDayIndexBefore - 1, addAtIndex);
            }
            if (endDayIndex > endDayIndexBefore)
            {
                AddDays(recycler, endDayIndexBefore + 1, endDayIndex, addAtIndex);
            }
            if (startTimeIndex < startTimeIndexBefore)
            {
                AddTimes(recycler, startTimeIndex, startTimeIndexBefore - 1, addAtIndex);
            }
            if (endTimeIndex > endTimeIndexBefore)
            {
                AddTimes(recycler, endTimeIndexBefore + 1, endTimeIndex, addAtIndex);
            }
            // Refills every visible channel, not just the edges, because a horizontal scroll
            // exposes new time on every row; positions noted above are skipped.
            GetVisibleDates(out DateTime startUtc, out DateTime endUtc);
            GetVisibleChannels(out int startChannelIndex, out int endChannelIndex);
            for (var i = startChannelIndex; i <= endChannelIndex; i++)
            {
                var currentlyVisiblePlaceholders = _adapter.GetVisiblePlaceholders(i, startUtc, endUtc);
                foreach (var (model, position) in currentlyVisiblePlaceholders)
                {
                    if (updatedPlaceholderPositions.Contains(position))
                    {
                        continue;
                    }
                    AddPlaceholder(recycler, i, position, model.StartUtc, model.EndUtc, AddUnderAllViews);
                }
                var currentlyVisibleEvents = _adapter.GetVisibleEvents(i, startUtc, endUtc);
                foreach (var (model, position) in currentlyVisibleEvents)
                {
                    if (updatedEventPositions.Contains(position))
                    {
                        continue;
                    }
                    AddEvent(recycler, i, position, model.StartUtc, model.EndUtc, AddUnderAllViews);
                }
            }
            return delta;
        }

        /// <summary>
        /// Re-pads an already placed view after a horizontal shift, as AddDays and AddEvent do at
        /// placement; only a change in padding triggers a re-measure and re-layout at the same
        /// bounds.
        /// </summary>
        private void SetPaddingForCollapsingCell(View view)
        {
            var isVisibleUnderCornerCell = view.Left < _channelCellWidth;
            var paddingLeft = isVisibleUnderCornerCell ? _channelCellWidth - view.Left : NotApplicable;
            if (paddingLeft != view.PaddingLeft)
            {
                view.SetPadding(paddingLeft, NotApplicable, NotApplicable, NotApplicable);
                MeasureChild(view, NotApplicable, NotApplicable);
                LayoutDecorated(view, view.Left, view.Top, view.Right, view.Bottom);
            }
        }

        /// <summary>
        /// Clamps like ComputeActualVerticalScrollDelta, keeping the offset between 0 and
        /// _horizontalSize minus Width.
        /// </summary>
        private int ComputeActualHorizontalScrollDelta(int dx)
        {
            var delta = dx;
            if (dx > 0)
            {
                if (_horizontalOffset + Width + dx > _horizontalSize)
                {
                    delta = _horizontalSize - _horizontalOffset - Width;
                }
            }
            else if (dx < 0)
            {
                if (_horizontalOffset + dx <= 0)
                {
                    delta = -_horizontalOffset;
                }
            }
            return delta;
        }

        /// <summary>
        /// A 1 by 1 default; each Add method other than AddChannel overwrites width and height
        /// before measuring.
        /// </summary>
        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
        {
            return new RecyclerView.LayoutParams(
                1,
                1);
        }

        /// <summary>
        /// Switching adapters resets scrolling to the top left, drops queued incremental work and
        /// removes all views; the cast accepts only a TvGuideGridAdapter or null.
        /// </summary>
        public override void OnAdapterChanged(
            RecyclerView.Adapter oldAdapter,
            RecyclerView.Adapter newAdapter)
        {
            _adapter = (TvGuideGridAdapter)newAdapter;
            _verticalOffset = NotApplicable;
            _horizontalOffset = NotApplicable;
            _eventsAddedToChannelIndex?.Clear();
            _updateCurrentTimeAtPosition = null;
            RemoveAllViews();
        }

        /// <summary>
        /// A whole-data change discards queued incremental work.
        /// </summary>
        public override void OnItemsChanged(RecyclerView recyclerView)
        {
            _eventsAddedToChannelIndex?.Clear();
            _updateCurrentTimeAtPosition = null;
        }

        /// <summary>
        /// Only the model at positionStart is inspected; if it is an event, its channel is queued
        /// for the next layout, and other items in the added range are not examined.
        /// </summary>
        public override void OnItemsAdded(RecyclerView recyclerView, int positionStart, int itemCount)
        {
            var model = _adapter.GetModelForPosition(positionStart);
            if (!(model is EventModel eventModel))
            {
                return;
            }
            if (_adapter.GetChannelIndexForSvcId(eventModel.Event.svcId, out int channelIndex))
            {
                _eventsAddedToChannelIndex.Add(channelIndex);
            }
        }

        /// <summary>
        /// Handles single-item updates only: a current-time update records its position for
        /// UpdateCurrentTime, and a placeholder update queues its channel so the next layout
        /// re-fits or removes it.
        /// </summary>
        public override void OnItemsUpdated(RecyclerView recyclerView, int positionStart, int itemCount)
        {
            const int EpgItem = 1;
            if (itemCount != EpgItem)
            {
                return;
            }
            var viewType = _adapter.GetItemViewType(positionStart);
            if (viewType == TvGuideGridAdapter.ViewTypeChannelCellCurrentTime)
            {
                _updateCurrentTimeAtPosition = positionStart;
                return;
            }
            if (viewType == Placeholder.ViewType)
            {
                var placeholder = _adapter.GetModelForPosition(positionStart) as PlaceholderModel;
                if (placeholder == null)
                {
                    return;
                }
                if (_adapter.GetChannelIndexForSvcId(placeholder.SvcId, out int channelIndex))
                {
                    _eventsAddedToChannelIndex.Add(channelIndex);
                }
                return;
            }
        }

        /// <summary>
        /// Position-based scrolling is not handled; ScrollToOnNextLayout scrolls to a time at the
        /// next layout.
        /// </summary>
        public override void ScrollToPosition(int position)
        {
        }

        /// <summary>
        /// Computes the extra scroll-offset lead as the fraction of the screen taken by the fixed
        /// headers or channel column, times the full content size. Example: headers of 150 on a
        /// 1000 px screen and content 3150 give 0.15 * 3150 = 472.
        /// </summary>
        private void InitScrollIndicators()
        {
            var normalExtraRatio = (double)(_dayCellHeight + _timeCellHeight) / Height;
            _verticalScrollIndicatorStartAdjustment = (int)(normalExtraRatio * _verticalSize);
            var collapsedExtraRatio = (double)_channelCellWidth / Width;
            _horizontalScrollIndicatorStartAdjustment = (int)(collapsedExtraRatio * _horizontalSize);
        }

        public override int ComputeVerticalScrollRange(RecyclerView.State state)
        {
            return _verticalSize;
        }

        public override int ComputeVerticalScrollOffset(RecyclerView.State state)
        {
            // The lead shrinks linearly as the offset grows: at offset 0 the full adjustment is
            // added, and it falls in proportion to _verticalOffset / _verticalSize. Example:
            // adjustment 472 at offset 0 reports 472.
            var offsetRatio = (double)_verticalOffset / _verticalSize;
            return (int)((1.0 - offsetRatio) * _verticalScrollIndicatorStartAdjustment) + _verticalOffset;
        }

        public override int ComputeVerticalScrollExtent(RecyclerView.State state)
        {
            return Height;
        }

        public override int ComputeHorizontalScrollRange(RecyclerView.State state)
        {
            return _horizontalSize;
        }

        public override int ComputeHorizontalScrollOffset(RecyclerView.State state)
        {
            var offsetRatio = (double)_horizontalOffset / _horizontalSize;
            return (int)((1.0 - offsetRatio) * _horizontalScrollIndicatorStartAdjustment) + _horizontalOffset;
        }

        public override int ComputeHorizontalScrollExtent(RecyclerView.State state)
        {
            return Width;
        }

        /// <summary>
        /// Only the two scroll offsets are saved; sizes and the time range are recomputed on the
        /// next full layout.
        /// </summary>
        public override IParcelable OnSaveInstanceState()
        {
            var state = new SaveState
            {
                HorizontalOffset = _horizontalOffset,
                VerticalOffset = _verticalOffset,
            };
            return state;
        }

        public override void OnRestoreInstanceState(IParcelable state)
        {
            // The restored offsets replace the current ones; attached views are not moved here.
            var restoredState = JavaObjectExtensions.JavaCast<SaveState>(state);
            _horizontalOffset = restoredState.HorizontalOffset;
            _verticalOffset = restoredState.VerticalOffset;
        }

        /// <summary>
        /// Parcelable holder for the two scroll offsets.
        /// </summary>
        public class SaveState : Java.Lang.Object, IParcelable
        {
            public int HorizontalOffset;
            public int VerticalOffset;

            /// <summary>
            /// ExportField exposes the creator as the static CREATOR field that Android looks up to
            /// rebuild this parcelable.
            /// </summary>
            [ExportField("CREATOR")]
            public static SaveStateCreator InitializeCreator()
            {
                return new SaveStateCreator();
            }

            /// <summary>
            /// Writes the offsets in a fixed order that CreateFromParcel must read back in the same
            /// order.
            /// </summary>
            public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
            {
                dest.WriteInt(HorizontalOffset);
                dest.WriteInt(VerticalOffset);
            }

            /// <summary>
            /// Reports no special contents such as file descriptors.
            /// </summary>
            public int DescribeContents()
            {
                return NotApplicable;
            }
        }

        /// <summary>
        /// Rebuilds a SaveState from a parcel, reading fields in the order WriteToParcel wrote
        /// them.
        /// </summary>
        public class SaveStateCreator : Java.Lang.Object, IParcelableCreator
        {
            public Java.Lang.Object CreateFromParcel(Parcel source)
            {
                var state = new SaveState
                {
                    HorizontalOffset = source.ReadInt(),
                    VerticalOffset = source.ReadInt(),
                };
                return state;
            }

            public Java.Lang.Object[] NewArray(int size)
            {
                return new Java.Lang.Object[size];
            }
        }
    }
}
