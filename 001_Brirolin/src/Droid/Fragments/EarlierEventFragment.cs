/*
 * Shows one channel's earlier programmes as a single list that runs from today back to seven days
 * ago. Channel, header title and loading indicator come from the "tvguide" host fragment through
 * interfaces looked up on attach. The list is built either by LoadEarlierToday or, for a negative
 * preselected day, by JumpToDay, which loads every day from today back to the target. Both then
 * call LoadMoreIfRequired, which finds the row for a time, loads further earlier days while that
 * row sits near the list's end, and stores the row as the scroll position. After that,
 * DayListScrollListener appends days as the user scrolls and reports first-visible-row changes,
 * which drive title invalidation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Adapters;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Home;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Fragments
{
    public class EarlierEventFragment : BaseEventFragment<Event>
    {
        /// <summary>
        /// Argument key for the initial day offset, read in OnAttach.
        /// </summary>
        public const string DayOffset = "dayOffset";

        /// <summary>
        /// Day offsets count back from today as zero or negative numbers. Every loading loop
        /// continues only while the offset is above this value, so the furthest day loaded is seven
        /// days back.
        /// </summary>
        private const int DayListLowerLimit = -7;
        
        private ITvGuideFragmentHost _callback;
        private IOnChannelSelection _parent;
        private IEventFragmentParent _eventFragmentParent;

        private ListView _listView;
        private EarlierEventsAdapter _adapter;

        private DayListScrollListener _dayListScrollListener;
        private int _preSelectedDay;
        
        private ScrollPosition _scrollPosition;
        /// <summary>
        /// Created lazily and shared: LoadMoreIfRequired stores the target row here, and
        /// SetSelectionFromTop applies it.
        /// </summary>
        private ScrollPosition ScrollPosition => _scrollPosition ?? (_scrollPosition = new ScrollPosition());

        private ScrollBroadcasterMkTwo _scrollBroadcaster;

        /// <summary>
        /// Fetched from the host on first use and cached afterwards.
        /// </summary>
        protected override ScrollBroadcasterMkTwo ScrollBroadcaster => _scrollBroadcaster ?? 
                                                                       (_scrollBroadcaster = _callback.GetScrollBroadcaster());

        /// <summary>
        /// Set while JumpToDay rebuilds the list, so RefreshAdapter, including the base timer's
        /// refresh, does not start a competing load.
        /// </summary>
        public bool JumpInProgress { get; set; }

        public int SelectedDay { get; private set; }
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

            // The listener loads earlier days on scroll down to the lower limit, appending each
            // through ScrollLoadMoreData.
            _dayListScrollListener = new DayListScrollListener
            {
                MaximumDays = DayListLowerLimit,
                LoadEarlierDays = true,
            };
            _dayListScrollListener.LoadMoreData += ScrollLoadMoreData;
            _dayListScrollListener.OnFirstVisiblePositionChanged += ScrollOnFirstVisiblePositionChanged;
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_tvguide_earlier, container, false);

            _listView = rootView.FindViewById<ListView>(Resource.Id.Fragment_EarlierList);

            SetupList();
            
            return rootView;
        }
        
        public override void OnAttach(Context activity)
        {
            base.OnAttach(activity);
            var fragment = ((HomeActivity) activity).SupportFragmentManager.FindFragmentByTag("tvguide");
            // Arguments are read during attach, before OnCreate. The preselected day stays 0,
            // meaning today, when no argument is given.
            if (Arguments != null)
                _preSelectedDay = Arguments.GetInt(DayOffset, 0);
            
            var host = fragment as ITvGuideFragmentHost;
            host?.OnAttached(this);

            _callback = fragment as ITvGuideFragmentHost;
            _parent = fragment as IOnChannelSelection;
            _eventFragmentParent = fragment as IEventFragmentParent;
        }

        /// <summary>
        /// The list is built only on the first resume; later resumes keep the existing data and
        /// position.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (_adapter == null)
                RefreshAdapter();
        }

        /// <summary>
        /// Runs for every new view. An adapter kept from an earlier view is reattached and scrolled
        /// back to the saved position.
        /// </summary>
        private void SetupList()
        {
            _dayListScrollListener.Reset();
            _listView.SetOnScrollListener(_dayListScrollListener);
            _listView.ItemClick += OnItemClick;

            _listView.Divider = ImageUtilites.GetDrawable(Context, Resource.Color.white);
            // The 4 dp divider is converted to pixels, for example 8 px at density 2.0.
            _listView.DividerHeight = (int) (4.0f * Resources.DisplayMetrics.Density);

            _listView.VerticalScrollBarEnabled = false;

            if (_adapter != null)
            {
                _listView.Adapter = _adapter;
                _listView.SetSelectionFromTop(ScrollPosition);
            }
        }

        /// <summary>
        /// A tap on a row index the adapter does not have is ignored through the caught
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs args)
        {
            try
            {
                var item = _adapter[args.Position];
                StartEventDetailActivity(item, args.View);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// The requested day's events are appended at the end, because earlier days sit below later
        /// ones. If no adapter exists yet, the loaded data is dropped; true is returned either way.
        /// </summary>
        private async Task<bool> ScrollLoadMoreData(int day)
        {
            _eventFragmentParent.ShowLoading();
            var data = await LoadData(day);
            if (_adapter != null)
            {
                _adapter.AddRange(data);
                _adapter.NotifyDataSetChanged();
            }
                
            _eventFragmentParent.HideLoading();
            return true;
        }

        /// <summary>
        /// The host's title is invalidated when the first visible event's category changes, or,
        /// inside BeforeYesterday, when that event falls on a different day. Example: moving from a
        /// yesterday event to one two days back changes the category; moving from three to four
        /// days back keeps BeforeYesterday but changes the day; both invalidate.
        /// </summary>
        private void ScrollOnFirstVisiblePositionChanged(int current)
        {
            var now = DateTime.Now;
            if(_adapter == null || _adapter.IsEmpty)
            {
                _parent.OnEarlierTitleInvalidated();
                return;
            }

            var evt = _adapter[current];


            _currentTitle = TypeForEvent(evt, now);
            
            if (_currentTitle.Equals(_prevTitle) && TitleTypes.BeforeYesterday == _currentTitle)
            {
                var isBroadcastOnSameDay = evt.IsBroadcastOnSameDay(_prevEvent);
                if (isBroadcastOnSameDay == false)
                {
                    _parent.OnEarlierTitleInvalidated();
                    _prevTitle = _currentTitle;
                    _prevEvent = evt;
                }
            }
            else
            {
                if (_currentTitle.Equals(_prevTitle) == false)
                {
                    _parent.OnEarlierTitleInvalidated();
                    _prevTitle = _currentTitle;
                    _prevEvent = evt;
                }
            }
        }

        private enum TitleTypes
        {
            Today,
            Yesterday,
            BeforeYesterday
        }

        /// <summary>
        /// These fields hold the category and event at the last title invalidation, for comparison
        /// on the next scroll.
        /// </summary>
        private TitleTypes _currentTitle;
        private TitleTypes _prevTitle;
        private Event _prevEvent;



        public override BaseEventAdapter<Event> Adapter => _adapter;

        /// <summary>
        /// A negative preselected day triggers a jump; 0 or above loads from today.
        /// </summary>
        public override void RefreshAdapter()
        {
            if (IsActivityActive() == false)
                return;
            if (JumpInProgress)
                return;

            if (_preSelectedDay < 0)
                JumpToDay(_preSelectedDay);
            else
                LoadEarlierToday();
        }
        

        /// <summary>
        /// If the fragment is not active, it only remembers the day, and a later RefreshAdapter
        /// performs the jump. Otherwise it detaches and clears the list, then loads days 0, -1 and
        /// so on down to dayOffset in that order, so the combined list runs from today backward.
        /// Example: -2 loads 0, -1, then -2.
        /// </summary>
        public async void JumpToDay(int dayOffset, DateTime timeOffset = default(DateTime))
        {
            SelectedDay = dayOffset;
            if (IsActivityActive() == false)
            {   // Fragment not shown yet, save time and date and jump later
                _preSelectedDay = dayOffset;
                return;
            }

            JumpInProgress = true;

            _eventFragmentParent.ShowLoading();
            _listView.Adapter = null;
            _adapter?.Clear();

            var daysToJumpPoint = new List<Event>();
            for (var day = 0; day >= dayOffset; day--)
            {
                var daysData = await LoadData(day);
                // Early return clears JumpInProgress and hides loading.
                if (IsActivityActive() == false || daysData == null)
                {
                    JumpInProgress = false;
                    _eventFragmentParent.HideLoading();
                    return;
                }
                daysToJumpPoint.AddRange(daysData);
            }

            // The default target is the current UTC time shifted by dayOffset days, for example
            // the same clock time two days ago for -2.
            timeOffset = timeOffset == default(DateTime) ? DateTime.UtcNow.AddDays(dayOffset) : timeOffset;

            _dayListScrollListener.Reset(dayOffset);
            _adapter = EarlierEventsAdapter.CreateFromDayList(Activity, daysToJumpPoint);
            await LoadMoreIfRequired(dayOffset, timeOffset);

            if (IsActivityActive() == false)
            {
                JumpInProgress = false;
                _eventFragmentParent.HideLoading();
                return;
            }
                
            _listView.Adapter = _adapter;
            _listView.SetSelectionFromTop(ScrollPosition, () => RefreshTitle());
            // Resetting to 0 makes the next RefreshAdapter load today instead of repeating this
            // jump.
            _preSelectedDay = 0;
            _eventFragmentParent.HideLoading();
            JumpInProgress = false;
        }

        /// <summary>
        /// Builds the list from today's events, then lets LoadMoreIfRequired extend it and pick the
        /// scroll row for now.
        /// </summary>
        private async void LoadEarlierToday()
        {
            if (IsActivityActive() == false)
                return;
            _dayListScrollListener.Reset();
            _eventFragmentParent.ShowLoading();

            var data = await LoadData(0);
            if (IsActivityActive() == false || data == null)
                return;

            _adapter = EarlierEventsAdapter.CreateFromDayList(Activity, data);
            await LoadMoreIfRequired(0);
            _listView.Adapter = _adapter;
            _listView.SetSelectionFromTop(ScrollPosition, () => RefreshTitle());
            _eventFragmentParent.HideLoading();
        }

        /// <summary>
        /// Finds the row for timeOffset, defaulting to now. When there is no such row and the limit
        /// allows, it loads one earlier day and retries by date, falling back to row 0. It keeps
        /// loading earlier days while the list is empty or the row is within HitThreshold of the
        /// end. Finally it stores the row as the scroll position at offset 0.
        /// </summary>
        private async Task LoadMoreIfRequired(int day, DateTime timeOffset = default(DateTime))
        {
            if (IsActivityActive() == false)
                return;
            
            Activity.RunOnUiThread(() => { _eventFragmentParent.ShowLoading(); });

            var dayToLoad = day;
            if (timeOffset == default(DateTime))
            {
                timeOffset = DateTime.UtcNow;
            }

            var position = _adapter.PositionForTime(timeOffset);

            if (-1 == position)
            {
                
                if (dayToLoad > DayListLowerLimit)
                {
                    // The pre-decrement means the loop below continues from the day after this
                    // one.
                    var data = await LoadData(--dayToLoad);
                    if (IsActivityActive() == false)
                        return;
                    Activity.RunOnUiThread(() =>
                    {
                        _adapter.AddRange(data);
                        _adapter.NotifyDataSetChanged();
                    });
                }

                position = _adapter.PositionForDate(timeOffset);
                position = -1 == position ? 0 : position;
            }

            var needsMoreData = _adapter.Count == 0 || DayListScrollListener.HitThreshold(position, _adapter.Count);
            
            // Counts loaded days that contained events; the count is passed to the listener's
            // Reset at the end.
            var daystoLoadTemp = 0;
            
            while (needsMoreData && dayToLoad > DayListLowerLimit)
            {
                var data = await LoadData(--dayToLoad);
                if (IsActivityActive() == false)
                    return;
                Activity.RunOnUiThread(() =>
                {
                    if (data.Any())
                        ++daystoLoadTemp;
                    _adapter.AddRange(data);
                    _adapter.NotifyDataSetChanged();
                    // needsMoreData is recomputed inside the posted action, so the loop sees the
                    // new value only once that action has run.
                    needsMoreData = _adapter.Count == 0 || DayListScrollListener.HitThreshold(position, _adapter.Count);
                });

            }

            Activity.RunOnUiThread(() =>
            {
                _dayListScrollListener.Reset(daystoLoadTemp);
                ScrollPosition.Set(position, 0);
                _eventFragmentParent.HideLoading();
            });
        }

        /// <summary>
        /// Returns an empty list when inactive or when the host reports no channel (null or -1).
        /// Otherwise it sends an analytics event naming the channel, then fetches that channel's
        /// earlier events for the given day offset.
        /// </summary>
        private async Task<List<Event>> LoadData(int dayOffset)
        {
            if (IsActivityActive() == false)
                return new List<Event>();
            var repo = ServiceLocator.Container.Resolve<IEPGRepository>();
            var channelIndex = _parent?.SelectedChannel();
            var channelName = _parent?.ChannelName();
            
            if (channelIndex == null || channelIndex == -1)
                return new List<Event>();
            
            ServiceLocator.Container.Resolve<IAnalytics>().SendEvent("User Actions", "Channel", "Earlier - " + channelName);
            
            var data = await repo.GetEarlierSingle(channelIndex.Value, dayOffset);
            return data;
        }

        /// <summary>
        /// Today takes precedence over Yesterday, and anything older is BeforeYesterday.
        /// </summary>
        private static TitleTypes TypeForEvent(Event evt, DateTime now)
        {
            if (evt.IsBroadcastToday(now))
                return TitleTypes.Today;
            return evt.IsBroadcastYesterday(now) ? TitleTypes.Yesterday : TitleTypes.BeforeYesterday;
        }

        /// <summary>
        /// Returns null when inactive, when there is no adapter, or when the first visible position
        /// lies past the adapter's end.
        /// </summary>
        public override Event GetFirstVisibleEvent()
        {
            if (IsActivityActive() == false)
                return null;
            var pos = _listView.FirstVisiblePosition;
            if (_adapter != null && pos < _adapter.Count)
                return _adapter[pos];
            return null;
        }

        /// <summary>
        /// Passed as the callback of SetSelectionFromTop, so the title refreshes once the scroll
        /// position has been applied.
        /// </summary>
        private void RefreshTitle()
        {
            _parent.OnEarlierTitleInvalidated();
        }
    }
}
