/*
 * Shows a scrolling list of the selected channel's events from today onward, loading one day at a
 * time. A DayListScrollListener asks for the next day as the user nears the end, up to
 * DayListUpperLimit, and each loaded day is appended to the adapter. The host fragment tagged
 * "tvguide", found in OnAttach, supplies the selected channel, the loading indicator and title
 * invalidation. On resume with no adapter, RefreshAdapter either loads today or jumps to a pending
 * day offset through JumpToDay. That offset comes from Arguments or from a jump requested while
 * the fragment was inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Adapters;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Plugin.Connectivity;

namespace Brirolin.Droid.Fragments
{
	public class LaterEventFragment : BaseEventFragment<Event>
	{
	    public const string DayOffset = "dayOffset";
	    /// <summary>
	    /// Caps both the scroll listener's MaximumDays and the day that JumpToDay's fill loop may
	    /// reach.
	    /// </summary>
	    private const int DayListUpperLimit = 7;

        private ListView _listView;
        private LaterEventsAdapter _adapter;
        private DayListScrollListener _dayListScrollListener;
        private int _preSelectedDay;
	    private ScrollPosition _scrollPosition;
        /// <summary>
        /// Created on first use, so SetupList and JumpToDay read and write the same instance.
        /// </summary>
        private ScrollPosition ScrollPosition => _scrollPosition ?? (_scrollPosition = new ScrollPosition());

	    private ITvGuideFragmentHost _callback;
	    private IEventFragmentParent _parent;
        private IOnChannelSelection _channelSelection;

	    private TitleTypes _currentTitle;
	    private TitleTypes _prevTitle;
	    private Event _prevEvent;

	    private ScrollBroadcasterMkTwo _scrollBroadcaster;
	    protected override ScrollBroadcasterMkTwo ScrollBroadcaster
	    {
	        get { return _scrollBroadcaster ?? (_scrollBroadcaster = _callback.GetScrollBroadcaster());}
	    }

	    public int SelectedDay { get; private set; }

	    enum TitleTypes
	    {
	        Today,
            Tomorrow,
            AfterTomorrow
	    }

	    public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

	        _dayListScrollListener = new DayListScrollListener {MaximumDays = DayListUpperLimit};
            // Runs when the listener asks for another day: it shows the loading indicator, appends
            // that day's events to the existing adapter and redraws the list.
            _dayListScrollListener.LoadMoreData += async day =>
            {
                _parent.ShowLoading();
                var eventList = await LoadData(day);
                _adapter.AddRange(eventList);
                _adapter.NotifyDataSetChanged();
                _parent.HideLoading();
                return true;
            };

            // Tells the host to invalidate the title only when the first visible event moves into
            // a different bucket (today, tomorrow, later). Within AfterTomorrow, it also
            // invalidates when that event is on a different broadcast day from the last one
            // recorded. _prevTitle starts as Today, so a first visible event from today triggers
            // nothing. For example, scrolling from a tomorrow event to one three days ahead
            // invalidates once, and reaching a four-days-ahead event invalidates again.
            _dayListScrollListener.OnFirstVisiblePositionChanged += current =>
            {
                var now = DateTime.Now;
                var evt = _adapter[current];
                _currentTitle = TypeForEvent(evt, now);

                if(_currentTitle.Equals(_prevTitle) && TitleTypes.AfterTomorrow == _currentTitle)
                {
                    var same = evt.IsBroadcastOnSameDay(_prevEvent);
                    if (!same)
                    {
                        _channelSelection.OnLaterTitleInvalidated();
                        _prevTitle = _currentTitle;
                        _prevEvent = evt;
                    }
                }
                else if (!_currentTitle.Equals(_prevTitle))
                {
                    _channelSelection.OnLaterTitleInvalidated();
                    _prevTitle = _currentTitle;
                    _prevEvent = evt;
                }
            };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.now_next_with_list, container, false);
            _listView = rootView.FindViewById<ListView>(Resource.Id.now_next_list);
            SetupList();
            return rootView;
        }

	    /// <summary>
	    /// The host is looked up by tag in HomeActivity's fragment manager. The direct casts below
	    /// throw if a non-null host lacks one of the interfaces.
	    /// </summary>
	    public override void OnAttach(Android.Content.Context activity)
	    {
	        base.OnAttach(activity);
	        var a = activity as Views.Home.HomeActivity;
	        var tvGuideFragment = a.SupportFragmentManager.FindFragmentByTag("tvguide");

	        if (Arguments != null)
	        {
	            // A missing key yields 0, which RefreshAdapter treats as no jump.
	            _preSelectedDay = Arguments.GetInt(DayOffset, 0);
	        }

            var callback = tvGuideFragment as ITvGuideFragmentHost;
            callback?.OnAttached(this);
            _callback = (ITvGuideFragmentHost)tvGuideFragment;
            _channelSelection = (IOnChannelSelection)tvGuideFragment;
            _parent = (IEventFragmentParent)tvGuideFragment;
	    }

	    public override void OnResume()
	    {
	        base.OnResume();
	        // Loads only while no adapter exists, so later resumes keep the list already built.
	        if (_adapter == null)
	        {
	            RefreshAdapter();
	        }
	    }

	    /// <summary>
	    /// Anything neither today nor tomorrow falls to AfterTomorrow.
	    /// </summary>
	    private TitleTypes TypeForEvent(Event evt, DateTime now)
	    {
	        if (evt.IsBroadcastToday(now))
	        {
	            return TitleTypes.Today;
	        }

	        if (evt.IsBroadcastTomorrow(now))
	        {
	            return TitleTypes.Tomorrow;
	        }

	        return TitleTypes.AfterTomorrow;
        }

		void SetupList()
		{
		    // Starts the listener at day 0; JumpToDay and LoadLaterToday reset it again after
		    // loading.
		    _dayListScrollListener.Reset(0);
		    _listView.SetOnScrollListener(_dayListScrollListener);

            _listView.ItemClick += (sender, args) =>
            {
                var evt = _adapter[args.Position];
                StartEventDetailActivity(evt, args.View);
            };

		    _listView.Divider = ImageUtilites.GetDrawable(Context, Resource.Drawable.TvGuideDivider);
		    _listView.DividerHeight = (int) (4f*Resources.DisplayMetrics.Density);
		    _listView.VerticalScrollBarEnabled = false;

		    // When the view is recreated after an adapter was built, this reattaches it and
		    // restores the saved scroll position instead of reloading.
		    if (_adapter != null)
		    {
		        _listView.Adapter = _adapter;
		        _listView.SetSelectionFromTop(ScrollPosition);
		    }
		}

	    /// <summary>
	    /// Loads days 0 through dayOffset into a new adapter and finds the row for timeOffset. It
	    /// then keeps appending further days while that row is near the list's end, stopping after
	    /// DayListUpperLimit. Callers cannot await this async void method.
	    /// </summary>
	    public async void JumpToDay(int dayOffset, DateTime timeOffset = default(DateTime))
	    {
	        SelectedDay = dayOffset;

	        // While inactive, the day is only remembered so the next RefreshAdapter jumps there.
	        if (!IsActivityActive())
	        {
	            _preSelectedDay = dayOffset;
	            return;
	        }

	        if(timeOffset == default(DateTime))
	        {
                timeOffset = DateTime.UtcNow.AddDays(dayOffset);
            }

            _parent.ShowLoading();

	        var daysToJumpPoint = new List<Event>();
	        var day = 0;
	        // Days are fetched one after another; for dayOffset 2, days 0, 1 and 2 load and day
	        // ends at 3, the next day to fetch.
	        for (; day <= dayOffset; day++)
	        {
	            var eventList = await LoadData(day);

                if(eventList != null && eventList.Count > 0)
	                daysToJumpPoint.AddRange(eventList);
            }
	        // Rechecked because the activity may have gone away during the awaits.
	        if (!IsActivityActive())
	        {
                return;
	        }

	        _dayListScrollListener.Reset(dayOffset);

	        _adapter =  LaterEventsAdapter.CreateFromDayList(Activity, daysToJumpPoint);
            _listView.Adapter = _adapter;
            
	        var position = _adapter.PositionForDateTime(timeOffset);
            // HitThreshold judges whether the target row is too close to the end of
            // _adapter.Count. The loop appends the next day until it is not, or until day passes
            // DayListUpperLimit, so day 7 is the last that can load.
            var hitTheEndPre = DayListScrollListener.HitThreshold(position, _adapter.Count);
            while (hitTheEndPre && day <= DayListUpperLimit)
	        {
	            var eventList = await LoadData(day++);
	            _adapter.AddRange(eventList);
	            _adapter.NotifyDataSetChanged();

                hitTheEndPre = DayListScrollListener.HitThreshold(position, _adapter.Count);
            }
            // Days appended above count as loaded too, so scrolling asks for the one after them.
            _dayListScrollListener.Reset(day - 1);

            // A top offset of 0 puts the target row at the top of the list.
            ScrollPosition.Set(position, 0);
	        _listView.SetSelectionFromTop(ScrollPosition);

            // Clears the pending jump so a later refresh loads today instead of repeating it.
            _preSelectedDay = 0;
            _parent.HideLoading();
	    }

	    public override Event GetFirstVisibleEvent()
	    {
	        if (!IsActivityActive())
	        {
	            return null;
	        }

	        // The index is checked against the adapter's count before use.
	        var position = _listView.FirstVisiblePosition;

	        if (_adapter != null && position < _adapter.Count)
	        {
	            return _adapter[position];
	        }

	        return null;
	    }

        public override BaseEventAdapter<Event> Adapter => _adapter;

        public override void RefreshAdapter()
	    {
	        if (!IsActivityActive())
	        {
	            return;
	        }

	        // A pending jump replaces the default today load; JumpToDay is not awaited.
	        if (_preSelectedDay > 0)
	        {
	            JumpToDay(_preSelectedDay);
                return;
	        }
	        LoadLaterToday();
        }

        /// <summary>
        /// Builds a fresh adapter from day 0 alone. The listener reset, the loading indicator and
        /// the adapter swap are posted through RunOnUiThread.
        /// </summary>
        private async void LoadLaterToday()	    {
	        if (!IsActivityActive())
	        {
	            return;
	        }

	        Activity.RunOnUiThread(() =>
	        {
	            _dayListScrollListener.Reset(0);
                _parent.ShowLoading();
	        });

	        var eventList = await LoadData(0);
	        // On this path the loading indicator shown above is not hidden.
	        if (!IsActivityActive() || eventList == null)
	        {
                return;
	        }

	        Activity.RunOnUiThread(() =>
	        {
	            _adapter = LaterEventsAdapter.CreateFromDayList(Activity, eventList);
	            _listView.Adapter = _adapter;
	            _parent.HideLoading();
	        });
	    }

        /// <summary>
        /// When no channel is selected (no host, or -1), this returns an empty list without
        /// querying. Otherwise it sends an analytics event on each call and fetches that channel's
        /// events for dayOffset.
        /// </summary>
        async Task<List<Event>> LoadData(int dayOffset)
        {
            var manager = ServiceLocator.Container.Resolve<IEPGRepository>();
            var channel = _channelSelection?.SelectedChannel();
            var channelName = _channelSelection?.ChannelName();
            if(!channel.HasValue || channel == -1)
                return new List<Event>();

            ServiceLocator.Container.Resolve<IAnalytics>().SendEvent("User Actions", "Channel", "Later - " + channel.ToString());
            return await manager.GetLaterAll(channel.Value, dayOffset);
        }
	}
}
