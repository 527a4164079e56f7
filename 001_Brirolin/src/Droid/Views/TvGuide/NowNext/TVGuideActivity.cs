/*
 * Runs a TV guide screen as a fragment: a channel list sits beside a pager of programme pages,
 * each page typed by EventFragmentType, and the two follow each other's scroll position and
 * channel selection. Genres come from the postcode repository. They are filtered by the chosen
 * genre and sorted by lcn into ChannelList, which feeds the channels adapter. Page fragments
 * register through OnAttached, so this host can push scroll positions, selection calls and adapter
 * refreshes to them. Tab changes select and deselect fragments, switch the list between all
 * channels and tstv channels, and retitle the Later and Earlier tabs by the day shown. A calendar
 * panel and a filter sidebar (or a separate filter activity) change the day and the genre, and the
 * selection, page, filter and expanded states are kept in the saved-instance bundle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Constraints;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V4.View.Animation;
using Android.Support.Transitions;
using Android.Util;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Adapters;
using Brirolin.Droid.Controls.Animations;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Fragments;
using Brirolin.Droid.PagerAdapters;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Filters;
using Brirolin.Shared;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Extensions;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Analytics;

namespace Brirolin.Droid.Views.TvGuide.NowNext
{
    [Activity(Label = "@string/guide_title", Theme = "@style/Theme.Brirolin.TvGuide")]
    public class TVGuideActivity
        : BaseFragment, NowNextEventFragment.INowNextParent, IEventFragmentParent, IOnChannelSelection, ITvGuideFragmentHost, IFilterFragmentCallback
    {
        /// <summary>
        /// Bundle keys written by OnSaveInstanceState and read back in OnViewCreated and
        /// RestoreSavedPage. Page and Day together identify the pager page. Each page fragment's
        /// own bundle is stored under its PagerItem's ToString() instead.
        /// </summary>
        private const string Channel = "channelSelected";
        private const string Page = "pageSelected";
        private const string Day = "daySelected";
        private const string FilterId = "filterId";
        private const string ShowingGridCallout = "showingGridCallout";
        private const string CalendarExpanded = "calendarExpanded";
        private const string SidebarExpanded = "sidebarExpanded";
        /// <summary>
        /// Date format for calendar labels other than yesterday, today and tomorrow: abbreviated
        /// day name, abbreviated month name and the day of the month without a leading zero,
        /// rendered in the current culture.
        /// </summary>
        private const string CalendarDateFormatString = "ddd MMM d";
        /// <summary>
        /// Request code passed to Activity.StartActivityForResult when the filter opens as its own
        /// activity, so the result arrives at the hosting activity under this code.
        /// </summary>
        private const int FilterRequestCode = 5;
        /// <summary>
        /// Expanded calendar size in dp, converted to pixels in ExpandCalendar; at a density of 2.0
        /// this gives 320 by 640 pixels.
        /// </summary>
        private const int CalendarExpandedWidthDp = 160;
        private const int CalendarExpandedHeightDp = 320;
        /// <summary>
        /// Slide durations for opening and closing the filter sidebar.
        /// </summary>
        private const int SidebarAnimateInDurationMs = 250;
        private const int SidebarAnimateOutDurationMs = 200;
        private const int SidebarAnimateOutDelayMs = 200;

        /// <summary>
        /// Day offsets relative to today, shared by the calendar labels, GetCalendarDateDisplay and
        /// the tab-title switches. Yesterday and NotSet are both -1, but NotSet is only compared
        /// with channel ids.
        /// </summary>
        public const int Today = 0;
        public const int Yesterday = -1;
        public const int Tomorrow = 1;
        private const int NotSet = -1;

        private ISettingsService _settingsService;
        /// <summary>
        /// Resolved in OnViewCreated; GetFilterModels reads genre rows through it.
        /// </summary>
        private IChannelRepository _channelRepository;
        private IFeatureToggles2 _featureToggles;
        /// <summary>
        /// Created in SetupSplitScreen with the split-screen flag. It builds the pager listings and
        /// maps page types and day offsets to pager indexes, so SetupSplitScreen has to run before
        /// SetupPager.
        /// </summary>
        private GuideListingsHelper _guideListingsHelper;

        private TvGuidePagerAdapter _programmeAdapter;
        private ChannelsAdapter _channelsAdapter;
        /// <summary>
        /// Page descriptors from the helper, indexed by pager position. CurrentFragmentType and
        /// CurrentFragmentItem index into it, so they can only be used after SetupPager has run.
        /// </summary>
        private PagerItem[] _programmeListings;

        private bool UseSplitScreen { get; set; }
        /// <summary>
        /// Created per view and handed to the pager and, through GetScrollBroadcaster, to callers.
        /// Its ScrollPosition is the one position object that ChannelsScrollPosition reads and
        /// sets.
        /// </summary>
        private ScrollBroadcasterMkTwo _scrollBroadcaster;
        private ImageButton _gridButton;
        private ImageButton _filterButton;
        private ImageButton _calendarButton;
        private ConstraintLayout _calendarScrimLayout;
        private ViewGroup _calendarContainer;
        private ViewGroup _calendarLayout;
        private bool _calendarExpanded;
        private bool _showGridCalloutImmediately;
        private bool _isActvityActive;
        private List<Channel> _channelList;
        /// <summary>
        /// Highest channel-list row reached through UpdateScrollPositions, reported to analytics in
        /// OnDestroy.
        /// </summary>
        private int _furthestViewedChannel;
        private List<Genre> _genres;
        /// <summary>
        /// Channel id highlighted on the Later and Earlier pages. It stays NotSet until the saved
        /// bundle restores one or UpdateChannelList picks the first channel.
        /// </summary>
        private int SelectedChannelId { get; set; } = NotSet;
        /// <summary>
        /// Live page fragments keyed by their PagerItem and filled by OnAttached. GetFragment
        /// returns null for a page whose fragment has not attached.
        /// </summary>
        private Dictionary<PagerItem, BaseEventFragment<Event>> _fragments;

        private Dictionary<PagerItem, BaseEventFragment<Event>> Fragments =>
            _fragments ?? (_fragments = new Dictionary<PagerItem, BaseEventFragment<Event>>());

        private List<Channel> ChannelList => _channelList ?? (_channelList = new List<Channel>());
        private bool _calendarChange;
        private ListView _channelListView;
        private LockableViewPager _pager;
        private TabLayout _indicator;
        private ConstraintLayout _constraintLayout;
        private FrameLayout _filterFragmentContainer;
        private bool _sidebarExpanded;
        private View _view;
        private List<Genre> Genres => _genres ?? (_genres = new List<Genre>());

        private string SelectedChannelName { get; set; }
        public string GenreFilter { get; set; }
        public int GenreFilterId { get; private set; } = -1;

        /// <summary>
        /// Shorthand for the broadcaster's position; the methods below call Set on it and then read
        /// Position and Top back.
        /// </summary>
        private ScrollPosition ChannelsScrollPosition => _scrollBroadcaster.ScrollPosition;
        public EventFragmentType CurrentFragmentType => _programmeListings[_pager.CurrentItem].Type;
        private PagerItem CurrentFragmentItem => _programmeListings[_pager.CurrentItem];

        /// <summary>
        /// Pager index of the page that last got OnFragmentSelected, so the next tab change can
        /// deselect it; -1 until the first change.
        /// </summary>
        private int _previousFragment = -1;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.tvGuideFragment, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Services are resolved before the setup calls because InitFilterSidebar reads genres
            // through the channel repository.
            _featureToggles = ServiceLocator.Container.Resolve<IFeatureToggles2>();
            _settingsService = ServiceLocator.Container.Resolve<ISettingsService>();
            _channelRepository = ServiceLocator.Container.Resolve<IChannelRepository>();

            // On re-creation, the saved channel, filter and expanded flags are restored before the
            // setup calls below, which read them. The saved page is restored separately inside
            // SetupPager.
            if (savedInstanceState != null)
            {
                SelectedChannelId = savedInstanceState.GetInt(Channel);
                GenreFilter = savedInstanceState.GetString(FilterId);
                _calendarExpanded = savedInstanceState.GetBoolean(CalendarExpanded);
                _showGridCalloutImmediately = savedInstanceState.GetBoolean(ShowingGridCallout);
                _sidebarExpanded = savedInstanceState.GetBoolean(SidebarExpanded);
            }

            _channelListView = view.FindViewById<ListView>(Resource.Id.channel_list_view);

            _pager = view.FindViewById<LockableViewPager>(Resource.Id.pager);
            _pager.PageSelected += Pager_PageSelected;
            _indicator = view.FindViewById<TabLayout>(Resource.Id.tab_layout);

            _calendarButton = view.FindViewById<ImageButton>(Resource.Id.calendar_button);
            _calendarButton.Click += CalendarButton_Click;
            _calendarScrimLayout = view.FindViewById<ConstraintLayout>(Resource.Id.calendar_scrim_layout);
            _calendarContainer = view.FindViewById<ViewGroup>(Resource.Id.calendar_container);
            _calendarContainer.Background = GetCollapsedCalendarBackground();

            _constraintLayout = view.FindViewById<ConstraintLayout>(Resource.Id.constraint_node);
            _filterFragmentContainer = view.FindViewById<FrameLayout>(Resource.Id.filter_fragment_container);
            _calendarLayout = view.FindViewById<ViewGroup>(Resource.Id.calendar_layout);

            _scrollBroadcaster = new ScrollBroadcasterMkTwo(Context);
            _offline = view.FindViewById<FrameLayout>(Resource.Id.offline);

            // Kept as the root for the calendar label and sidebar scrim lookups.
            _view = view;

            // Order matters here. SetupSplitScreen creates the listings helper that SetupPager
            // needs, and SetupChannelList creates the adapter that RestoreSavedPage configures.
            SetupSplitScreen();
            SetupChannelList();
            SetupPager(savedInstanceState);
            InitFilterSidebar(savedInstanceState);

            // A restored open calendar is reopened without animation; ExpandCalendar changes
            // nothing unless the restored page is Earlier or Later.
            if (_calendarExpanded)
            {
                ExpandCalendar(false);
            }
        }

        /// <summary>
        /// Checks if the user currently has a filter applied to the list of channels.
        /// </summary>
        public bool HasFilter => !string.IsNullOrEmpty(GenreFilter);

        private void InitFilterSidebar(Bundle savedInstanceState)
        {
            // Layouts without the sidebar container use the separate filter activity instead, so
            // there is nothing to set up.
            if (_filterFragmentContainer == null)
            {
                return;
            }
            // A new FilterFragment is placed only for a null bundle; after re-creation the child
            // fragment manager restores the earlier one. Pager_PageSelected also passes null, so
            // every page change replaces the sidebar fragment with one built from the current
            // genre filter.
            if (savedInstanceState == null)
            {
                FilterSectionModel[] items = GetFilterModels();
                var fragment = FilterFragment.NewInstance(items);
                var transaction = ChildFragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.filter_fragment_container, fragment);
                transaction.Commit();
            }
            // Reopens a restored or still-open sidebar without animation.
            if (_sidebarExpanded)
            {
                ExpandSidebar(false);
            }
        }
    
        public override void OnResume()
        {
            base.OnResume();

            _isActvityActive = true;

            //Re-populate Channel List using latest Genre query
            UpdateChannelList().DoNotAwait();
        }

        public override void OnPause()
        {
            base.OnPause();

            _isActvityActive = false;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Undoes the AddList made in SetupChannelList.
            _scrollBroadcaster.RemoveList(_channelListView);

            var currentPage = CurrentFragmentItem;
            var pageName    = GetCurrentPageName();
            // Reports the page being shown and the furthest channel row reached, as tracked by
            // UpdateScrollPositions.
            Analytics.SendEvent("Grid Guide", "Furthest Viewed Channel", pageName, _furthestViewedChannel);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Clearing after the base call leaves only the keys written below in the bundle.
            outState.Clear();

            // preserve channel
            outState.PutInt(Channel, SelectedChannelId);

            // preserve current Page and date
            try
            {
                // Page type and day offset are what RestoreSavedPage passes back to
                // GetIndexForPage. If a NullReferenceException occurs here, it is logged and both
                // keys are left out, so a restore falls back to 0 for both.
                var page = CurrentFragmentItem;
                outState.PutInt(Page, (int)page.Type);
                outState.PutInt(Day, page.DayOffset);
            }
            catch (NullReferenceException)
            {
                Log.Debug("TVG", "OnSaveInstanceState failed to store current page");
            }

            // preserve filter
            outState.PutString(FilterId, GenreFilter);
            outState.PutBoolean(CalendarExpanded, _calendarExpanded);
            outState.PutBoolean(SidebarExpanded, _sidebarExpanded);

            // Each attached page fragment saves into its own nested bundle under its PagerItem's
            // string form. The pager adapter gets the whole bundle in SetupPager.
            var fragments = Fragments;
            foreach (var current in fragments)
            {
                var saveBundle = new Bundle();
                current.Value.OnSaveInstanceState(saveBundle);
                outState.PutBundle(current.Key.ToString(), saveBundle);
            }
        }

        private void SetupSplitScreen()
        {
            var isLandscape = Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
            var isTablet = Resources.GetBoolean(Resource.Boolean.FixedTvGuide);
            var isTabletLandscape = Resources.GetBoolean(Resource.Boolean.TvGuideSplitScreen);

            // use split screen in landscape or where configured, unless the guide is fixed
            UseSplitScreen = !isTablet && (isLandscape || isTabletLandscape);

            // For example, a landscape configuration with FixedTvGuide false gets split screen,
            // while FixedTvGuide true turns it off in any orientation.
            _guideListingsHelper = new GuideListingsHelper(UseSplitScreen);
        }

        private async Task UpdateChannelList()
        {
            // Genres are fetched on every call, so GetChannels fetches again only if this call
            // loaded none.
            await SetupGenres();
            await GetChannels();
            // With no channel chosen, the first channel in lcn order becomes the default.
            if (SelectedChannelId == NotSet && ChannelList.Count > 0)
            {
                SelectedChannelId = ChannelList[0].channelid;
                SelectedChannelName = ChannelList[0].channelname;
            }
            // Skips the refresh if the channel adapter or the pager listings do not exist yet.
            if (_channelsAdapter != null && _programmeListings != null)
            {
                _channelsAdapter.NotifyDataSetChanged();
                foreach (var fragment in Fragments.Values)
                {
                    fragment.Adapter?.NotifyDataSetChanged();
                }
            }
        }

        private void SetupChannelList()
        {
            // The adapter starts in the state used for the Now pages: all channels, with the
            // earlier arrow shown. UpdateView and RestoreSavedPage later change both flags for
            // each page.
            _channelsAdapter = new ChannelsAdapter(Context, ChannelList) {FilterTstv = false, ShowEarlierArrow = true};
            _channelListView.Adapter = _channelsAdapter;

            // Tapping a row changes the selected channel only on the Later and Earlier pages. On
            // other pages the tap returns here without touching the scroll positions.
            _channelListView.ItemClick += (sender, args) =>
            {
                var channel = _channelsAdapter[args.Position];
                switch (CurrentFragmentType)
                {
                    case EventFragmentType.Later:
                        LaterSwapChannels(channel.channelid);
                        break;
                    case EventFragmentType.Earlier:
                        EarlierSwapChannels(channel.channelid, channel.channelname);
                        break;
                    default:
                        return;
                }
                // After the swap, the shared position points at the new channel row. It is pushed
                // to the NowNext and Double fragments, and the list scrolls to it.
                UpdateScrollPositions(ChannelsScrollPosition);
                _channelListView.SmoothScrollToPositionFromTop(ChannelsScrollPosition);
            };
            // Touches on the list reach OnListviewDown through the broadcaster.
            _scrollBroadcaster.AddList(_channelListView, OnListviewDown);
        }

        private void Pager_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            // The calendar button shows only on Earlier and Later, and the sidebar fragment is
            // rebuilt for the new page.
            AnimateCalendarButtonVisibility();

            InitFilterSidebar(null);
        }

        private void AnimateCalendarButtonVisibility()
        {
            var fragmentType = CurrentFragmentType;
            var visibility = (fragmentType == EventFragmentType.Earlier || fragmentType == EventFragmentType.Later)
                ? ViewStates.Visible : ViewStates.Invisible;

            // Returning when nothing changes avoids starting a transition that would replay the
            // same state.
            if (visibility == _calendarButton.Visibility)
            {
                return;
            }

            // BeginDelayedTransition records the current state, so the visibility and scale
            // changes made after it are what animate. Shown items fade in at full scale; hidden
            // ones fade out while shrinking to half size; both start after a 250 ms delay.
            if (visibility == ViewStates.Visible)
            {
                var fadeInTransition = new TransitionSet()
                    .AddTransition(new ChangeTransform())
                    .AddTransition(new Fade())
                    .SetInterpolator(new LinearOutSlowInInterpolator())
                    .SetDuration(250)
                    .SetStartDelay(250)
                    .AddTarget(_calendarButton)
                    .AddTarget(_calendarContainer);

                TransitionManager.BeginDelayedTransition(_calendarScrimLayout, fadeInTransition);

                _calendarButton.Visibility = visibility;
                _calendarButton.ScaleX = _calendarButton.ScaleY = 1f;

                _calendarContainer.Visibility = visibility;
                _calendarContainer.ScaleX = _calendarContainer.ScaleY = 1f;
            }
            else
            {
                var fadeOutTransition = new TransitionSet()
                    .AddTransition(new ChangeTransform())
                    .AddTransition(new Fade())
                    .SetInterpolator(new FastOutLinearInInterpolator())
                    .SetDuration(200)
                    .SetStartDelay(250)
                    .AddTarget(_calendarButton)
                    .AddTarget(_calendarContainer);

                TransitionManager.BeginDelayedTransition(_calendarScrimLayout, fadeOutTransition);

                _calendarButton.Visibility = visibility;
                _calendarButton.ScaleX = _calendarButton.ScaleY = .5f;

                _calendarContainer.Visibility = visibility;
                _calendarContainer.ScaleX = _calendarContainer.ScaleY = .5f;
            }
        }

        private void CalendarButton_Click(object sender, EventArgs e)
        {
            ExpandCalendar();
        }

        private void ExpandCalendar(bool animate = true)
        {
            // Labels are filled for the current direction: past days for Earlier, future days for
            // Later. On any other page the calendar stays collapsed and no state changes.
            var fragmentType = CurrentFragmentType;
            if (fragmentType == EventFragmentType.Earlier)
            {
                SetCalendarDateLabelsEarlier();
            }
            else if (fragmentType == EventFragmentType.Later)
            {
                SetCalendarDateLabelsLater();
            }
            else
            {
                return;
            }

            _calendarExpanded = true;

            // The scrim becomes clickable so a tap outside the panel collapses it;
            // CollpaseCalendar removes this handler again.
            var layout = _calendarScrimLayout;
            layout.Clickable = true;
            layout.Click += CalendarScrimLayout_Click;

            var width = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, CalendarExpandedWidthDp, Resources.DisplayMetrics);
            var height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, CalendarExpandedHeightDp, Resources.DisplayMetrics);
            // The size change goes through a cloned ConstraintSet, so only the calendar
            // container's width and height differ from the current layout.
            var constraintSet = new ConstraintSet();
            constraintSet.Clone(_calendarScrimLayout);
            constraintSet.ConstrainWidth(Resource.Id.calendar_container, width);
            constraintSet.ConstrainHeight(Resource.Id.calendar_container, height);

            // The inner set runs in order: the button fades (150 ms), then the calendar layout
            // (100 ms). The container's bounds, corner and colour changes run alongside it over
            // 200 ms, because the outer set keeps the default together ordering.
            if (animate)
            {
                var transition = new TransitionSet();
                transition.SetOrdering(TransitionSet.OrderingSequential);
                transition.AddTransition(new Fade()
                    .AddTarget(_calendarButton)
                    .SetDuration(150));
                transition.AddTransition(new Fade()
                    .AddTarget(_calendarLayout)
                    .SetDuration(100));
                var transition2 = new TransitionSet()
                    .AddTransition(new ChangeBounds()
                        .AddTarget(_calendarContainer))
                    .AddTransition(new CornerRadius()
                        .AddTarget(_calendarContainer))
                    .AddTransition(new Recolor()
                        .AddTarget(_calendarContainer));
                transition2.SetInterpolator(new FastOutSlowInInterpolator());
                transition2.SetDuration(200);
                var overallTransition = new TransitionSet();
                overallTransition.AddTransition(transition);
                overallTransition.AddTransition(transition2);
                TransitionManager.BeginDelayedTransition(_calendarScrimLayout, overallTransition);
            }

            // Applied after BeginDelayedTransition, so the new bounds, visibilities and background
            // are the end state that the transitions animate to.
            constraintSet.ApplyTo(_calendarScrimLayout);

            _calendarButton.Visibility = ViewStates.Gone;
            _calendarLayout.Visibility = ViewStates.Visible;
            _calendarContainer.Background = GetExpandedCalendarBackground();
        }

        private void SetCalendarDateLabelsEarlier()
        {
            // Labels 1 to 8 cover today back to seven days ago (offsets 0 to -7); the Later
            // variant below covers offsets 0 to 7.
            SetCalendarDateLabel(Resource.Id.calendar_label_1, Today);
            SetCalendarDateLabel(Resource.Id.calendar_label_2, Yesterday);
            SetCalendarDateLabel(Resource.Id.calendar_label_3, -2);
            SetCalendarDateLabel(Resource.Id.calendar_label_4, -3);
            SetCalendarDateLabel(Resource.Id.calendar_label_5, -4);
            SetCalendarDateLabel(Resource.Id.calendar_label_6, -5);
            SetCalendarDateLabel(Resource.Id.calendar_label_7, -6);
            SetCalendarDateLabel(Resource.Id.calendar_label_8, -7);
        }

        private void SetCalendarDateLabelsLater()
        {
            SetCalendarDateLabel(Resource.Id.calendar_label_1, Today);
            SetCalendarDateLabel(Resource.Id.calendar_label_2, Tomorrow);
            SetCalendarDateLabel(Resource.Id.calendar_label_3, 2);
            SetCalendarDateLabel(Resource.Id.calendar_label_4, 3);
            SetCalendarDateLabel(Resource.Id.calendar_label_5, 4);
            SetCalendarDateLabel(Resource.Id.calendar_label_6, 5);
            SetCalendarDateLabel(Resource.Id.calendar_label_7, 6);
            SetCalendarDateLabel(Resource.Id.calendar_label_8, 7);
        }

        private void SetCalendarDateLabel(int textViewId, int dayOffset)
        {
            // The offset rides on the label as a tag, so the shared click handler can read it
            // back. Removing the handler before adding it keeps one subscription when the calendar
            // is opened repeatedly.
            var dayLabel = _view.FindViewById<TextView>(textViewId);
            dayLabel.Text = GetCalendarDateDisplay(dayOffset);
            dayLabel.SetTag(Resource.Id.calendar_label_day_offset_tag, dayOffset);
            dayLabel.Click -= CalendarDateLabel_Click;
            dayLabel.Click += CalendarDateLabel_Click;
        }

        private void CalendarDateLabel_Click(object sender, EventArgs e)
        {
            // Clicks whose sender is not a label, or that carry no offset tag, are ignored.
            var dayLabel = sender as TextView;
            if (dayLabel == null)
            {
                return;
            }
            var dayOffsetTag = dayLabel.GetTag(Resource.Id.calendar_label_day_offset_tag);
            if (dayOffsetTag == null)
            {
                return;
            }
            var dayOffset = (int) dayOffsetTag;
            // The collapse is posted to run 200 ms later, so the jump below starts first while the
            // panel is still open.
            _calendarScrimLayout.PostDelayed(() => CollpaseCalendar(), 200);

            // Any page other than Earlier is treated as Later, since the calendar only opens on
            // those two.
            var currentFragmentType = CurrentFragmentType;
            if (currentFragmentType == EventFragmentType.Earlier)
            {
                var earlierFragment = (EarlierEventFragment) GetFragment(EventFragmentType.Earlier);
                earlierFragment.JumpToDay(dayOffset);
            }
            else
            {
                var laterFragment = (LaterEventFragment) GetFragment(EventFragmentType.Later);
                laterFragment.JumpToDay(dayOffset);
            }
        }

        private string GetCalendarDateDisplay(int offset)
        {
            // Offsets 0, -1 and 1 use localised words. Any other offset becomes a date; offset 3,
            // for example, shows the date three days after today in CalendarDateFormatString.
            switch (offset)
            {
                case Today:
                    return Resources.GetString(Resource.String.Today);
                case Yesterday:
                    return Resources.GetString(Resource.String.Yesterday);
                case Tomorrow:
                    return Resources.GetString(Resource.String.Tomorrow);
                default:
                    var date = DateTime.Today;
                    date = date.AddDays(offset);
                    return date.ToString(CalendarDateFormatString);
            }
        }

        private void CalendarScrimLayout_Click(object sender, EventArgs e)
        {
            CollpaseCalendar();
        }

        private void CollpaseCalendar(bool animate = true)
        {
            _calendarExpanded = false;

            var layout = _calendarScrimLayout;
            layout.Click -= CalendarScrimLayout_Click;
            layout.Clickable = false;

            // The collapsed size is a square whose side is the calendarWidth dimension.
            var expandedWidth = Resources.GetDimensionPixelSize(Resource.Dimension.calendarWidth);
            var constraintSet = new ConstraintSet();
            constraintSet.Clone(_calendarScrimLayout);
            constraintSet.ConstrainWidth(Resource.Id.calendar_container, expandedWidth);
            constraintSet.ConstrainHeight(Resource.Id.calendar_container, expandedWidth);

            // This mirrors the expand animation: the calendar layout fades out (50 ms), then the
            // button fades in (100 ms), while the container's bounds, corners and colour change
            // over 150 ms.
            if (animate)
            {
                var transition = new TransitionSet();
                transition.SetOrdering(TransitionSet.OrderingSequential);
                transition.AddTransition(new Fade()
                    .AddTarget(_calendarLayout)
                    .SetDuration(50));
                transition.AddTransition(new Fade()
                    .AddTarget(_calendarButton)
                    .SetDuration(100));
                var transition2 = new TransitionSet()
                    .AddTransition(new ChangeBounds()
                        .AddTarget(_calendarContainer))
                    .AddTransition(new CornerRadius()
                        .AddTarget(_calendarContainer))
                    .AddTransition(new Recolor()
                        .AddTarget(_calendarContainer));
                transition2.SetInterpolator(new FastOutSlowInInterpolator());
                transition2.SetDuration(150);
                var overallTransition = new TransitionSet();
                overallTransition.AddTransition(transition);
                overallTransition.AddTransition(transition2);
                TransitionManager.BeginDelayedTransition(_calendarScrimLayout, overallTransition);
            }

            constraintSet.ApplyTo(_calendarScrimLayout);

            _calendarLayout.Visibility = ViewStates.Gone;
            _calendarButton.Visibility = ViewStates.Visible;
            _calendarContainer.Background = GetCollapsedCalendarBackground();
        }

        private MorphDrawable GetCollapsedCalendarBackground()
        {
            // The collapsed and expanded backgrounds differ in colour and corner radius. The
            // Recolor and CornerRadius transitions target the container whose background is
            // swapped between them.
            var fillColour = ContextCompat.GetColor(Context, Resource.Color.tertiaryRed);
            var cornerRadius = Resources.GetDimension(Resource.Dimension.calendar_layout_highlight_corner_radius);
            return new MorphDrawable(fillColour, cornerRadius);
        }

        private MorphDrawable GetExpandedCalendarBackground()
        {
            var fillColour = ContextCompat.GetColor(Context, Resource.Color.backgroundBlack);
            var cornerRadius = Resources.GetDimension(Resource.Dimension.expanded_calendar_corner_radius);
            return new MorphDrawable(fillColour, cornerRadius);
        }

        private void OnListviewDown(MotionEvent e)
        {
            // Runs for every touch the broadcaster forwards and turns off its click flag; only a
            // Down event selects a channel.
            _scrollBroadcaster.IsClickEnabled = false;
            if (e.ActionMasked == MotionEventActions.Down)
            {
                // Maps the touch point to the list row under it; a row with no channel is ignored.
                var position = _channelListView.PointToPosition((int) e.GetX(), (int) e.GetY());
                var channel = (_channelListView.Adapter as ChannelsAdapter)?[position];
                if (channel == null)
                {
                    return;
                }
                var serviceId = channel.channelid;
                OnChannelSelected(serviceId);
            }
        }

        private void SetupPager(Bundle bundle)
        {
            // The listings depend on the split-screen flag given to the helper.
            _programmeListings = _guideListingsHelper.CreatePagerListings();

            _programmeAdapter = new TvGuidePagerAdapter(Context, bundle, ChildFragmentManager, _programmeListings);
            _pager.Adapter = _programmeAdapter;
            // Index 1 is the default starting page; RestoreSavedPage overrides it when a bundle
            // exists.
            _pager.SetCurrentItem(1, false);
            _pager.ScrollBroadcaster = _scrollBroadcaster;
            _indicator.SetupWithViewPager(_pager);

            RestoreSavedPage(bundle);

            // The tab handler is attached after the restore, so restoring the page does not run
            // the tab-selection logic.
            _indicator.TabSelected += IndicatorOnPageSelected;
            // Before a tab tap is handled, the channel at the top of the list becomes the selected
            // channel, so a Later or Earlier page opens on that channel through UpdateView.
            // Setting Handled to false lets the TabLayout still process the touch.
            _indicator.Touch += (sender, args) =>
            {
                var channelState = _channelListView.GetScrollPosition();
                var channelListingChannel = _channelsAdapter[channelState.Position];
                SelectedChannelId = channelListingChannel.channelid;
                SelectedChannelName = channelListingChannel.channelname;

                args.Handled = false;
            };
        }

        public override void ReloadData()
        {
            base.ReloadData();

            // Re-runs the selection part of IndicatorOnPageSelected for the current page, without
            // the Earlier tstv check or analytics. An exception stops the remaining steps and is
            // not passed to the caller.
            try
            {
                var toBeSelectedFragment = GetFragment(CurrentFragmentItem);
                toBeSelectedFragment?.OnFragmentSelected();

                if (_previousFragment > -1)
                {
                    var previousFragmentItem = _programmeListings[_previousFragment];
                    var toBeUnselectedFragment = GetFragment(previousFragmentItem);
                    toBeUnselectedFragment?.OnFragmentDeselected();
                }

                UpdateView(toBeSelectedFragment);

                _previousFragment = _pager.CurrentItem;
                OnLaterTitleInvalidated();
                OnEarlierTitleInvalidated();
            }
            catch (Exception x)
            {
            }
        }

        private void IndicatorOnPageSelected(object sender, TabLayout.TabSelectedEventArgs args)
        {
            // A tab chosen by tap moves the pager; when the pager already shows that page, the
            // calendar flag is cleared instead.
            if (args.Tab.Position != _pager.CurrentItem)
            {
                _pager.CurrentItem = args.Tab.Position;
            }
            else if (_calendarChange)
            {
                _calendarChange = false;
            }

            // Earlier needs a channel with tstv. If the list has none, the pager is sent back in a
            // posted call and nothing else runs; otherwise the selection moves to the nearest tstv
            // channel.
            if (EventFragmentType.Earlier == CurrentFragmentType)
            {
                if (ChannelList.All(c => !c.tstv))
                {
                    _indicator.Post(ResetEarlier);
                    return;
                }
                else
                {
                    UpdateSelectedChannelToTstv();
                }
            }

            // The new page is told it is selected before the previous one is deselected, and then
            // the channel list is reconfigured for it.
            var toBeSelectedFragment = GetFragment(CurrentFragmentItem);
            toBeSelectedFragment?.OnFragmentSelected();

            if (_previousFragment > -1)
            {
                var previousFragmentItem = _programmeListings[_previousFragment];
                var toBeUnselectedFragment = GetFragment(previousFragmentItem);
                toBeUnselectedFragment?.OnFragmentDeselected();
            }

            UpdateView(toBeSelectedFragment);

            // Recorded after use so the next change deselects this page. Both tab titles are
            // recomputed because one page may have gained, and the other lost, its per-day title.
            _previousFragment = _pager.CurrentItem;
            OnLaterTitleInvalidated();
            OnEarlierTitleInvalidated();
            TrackPageView();
        }

        private void ResetEarlier()
        {
            // Scrolls back to index 1 and configures the channel list for NowNext in split screen
            // or Now otherwise, applying the list change immediately rather than posting it.
            _pager.SetCurrentItem(1, true);

            if (UseSplitScreen)
            {
                var nowNextFragment = GetFragment(EventFragmentType.NowNext);
                UpdateView(nowNextFragment, false);
            }
            else
            {
                var nowFragment = GetFragment(EventFragmentType.Now);
                UpdateView(nowFragment, false);
            }
        }

        private void RestoreSavedPage(Bundle bundle)
        {
            if (bundle == null)
            {
                return;
            }

            // set up saved position without scrolling
            var eventFragmentType = (EventFragmentType) bundle.GetInt(Page, Today);
            // Missing keys default to 0, which becomes enum value 0 for the page type and Today
            // for the day.
            var dayOffset = bundle.GetInt(Day, Today);
            var savedIndex = _guideListingsHelper.GetIndexForPage(eventFragmentType, dayOffset);
            _pager.SetCurrentItem(savedIndex, false);

            // ensure the channel list UI is prepared for the content about to be displayed
            switch (CurrentFragmentType)
            {
                // Only Earlier restricts the list to tstv channels and re-highlights the saved
                // channel; only Now and NowNext show the earlier arrow.
                case EventFragmentType.Now:
                case EventFragmentType.NowNext:
                    _channelsAdapter.FilterTstv = false;
                    _channelsAdapter.ShowEarlierArrow = true;
                    break;
                case EventFragmentType.Next:
                case EventFragmentType.Later:
                    _channelsAdapter.FilterTstv = false;
                    _channelsAdapter.ShowEarlierArrow = false;
                    break;
                case EventFragmentType.Earlier:
                    _channelsAdapter.FilterTstv = true;
                    _channelsAdapter.ShowEarlierArrow = false;
                    _channelsAdapter.SetChannelSelection(SelectedChannelId);
                    break;
                default:
                    _channelsAdapter.FilterTstv = false;
                    _channelsAdapter.ShowEarlierArrow = false;
                    break;
            }
        }

        private void TrackPageView()
        {
            // The screen name is "TV Guide " plus the page name, for example "TV Guide Later"; a
            // type without a name gives "TV Guide " alone.
            var description = GetCurrentPageName();
            var title = "TV Guide " + description;
            Analytics.SetScreenName(title);
        }

        private void UpdateView(BaseEventFragment<Event> fragment, bool smoothScroll = true)
        {
            // With no fragment only the tstv filter is reset, because null matches none of the
            // type checks below.
            if (fragment == null)
            {
                _channelsAdapter.FilterTstv = false;
            }

            // NowNext and Double pages keep the same channel at the top of the list across the
            // filter change. The top channel id and its pixel offset are read before the adapter
            // changes, and its new row is looked up afterwards.
            if (fragment is NowNextEventFragment || fragment is DoubleEventFragment)
            {
                var channelid = GetTopChannelId();
                var offset = ChannelsScrollPosition.Top;
                _channelsAdapter.FilterTstv = false;
                _channelsAdapter.ResetChannelSelection();
                if (CurrentFragmentType == EventFragmentType.Now ||
                    EventFragmentType.NowNext == CurrentFragmentType)
                {
                    _channelsAdapter.ShowEarlierArrow = true;
                }
                else
                {
                    _channelsAdapter.ShowEarlierArrow = false;
                }
                _channelsAdapter.NotifyDataSetChanged();
                var channelPosition = _channelsAdapter.GetItemPosition(channelid);
                // Posted so the selection runs after the list handles the data change; the
                // resulting position is then sent to the NowNext and Double fragments.
                _channelListView.Post(() =>
                {
                    _channelListView.SetSelectionFromTop(channelPosition, offset);
                    ChannelsScrollPosition.Set(channelPosition, offset);
                    UpdateScrollPositions(ChannelsScrollPosition);
                });
            }
            else if (fragment is LaterEventFragment || fragment is EarlierEventFragment)
            {
                // Later and Earlier highlight SelectedChannelId. Earlier shows only tstv channels,
                // and a genre filter that leaves none opens the no-channels dialog.
                _channelsAdapter.SetChannelSelection(SelectedChannelId);

                if (fragment is EarlierEventFragment)
                {
                    _channelsAdapter.FilterTstv = true;
                    if (_channelsAdapter.Count == 0 && GenreFilter != null)
                    {
                        DisplayNoFilteredChannels();
                    }
                }
                else
                {
                    _channelsAdapter.FilterTstv = false;
                }

                _channelsAdapter.ShowEarlierArrow = false;
                _channelsAdapter.NotifyDataSetChanged();
                // The selected channel is placed at the top of the list. With smoothScroll the
                // move is posted and the fragment's adapter refreshed; without it, the list moves
                // at once to the shared position.
                var channelPosition = _channelsAdapter.GetItemPosition(SelectedChannelId);
                ChannelsScrollPosition.Set(channelPosition, 0);
                if (smoothScroll)
                {
                    _channelListView.Post(() =>
                    {
                        _channelListView.SetSelectionFromTop(channelPosition, 0);
                        ChannelsScrollPosition.Set(channelPosition, 0);
                    });

                    fragment.RefreshAdapter();
                }
                else
                {
                    _channelListView.SetSelectionFromTop(ChannelsScrollPosition);
                }
            }
        }

        private void UpdateScrollPositions(ScrollPosition position)
        {
            // Copies the position into the shared one, forwards it to the NowNext and Double
            // fragments, and raises the furthest-viewed row when the new position is lower in the
            // list.
            ChannelsScrollPosition.Set(position);
            UpdateScrollPositions();


            if (position.Position > _furthestViewedChannel)
            {
                _furthestViewedChannel = position.Position;
            }
        }

        private void UpdateScrollPositions()
        {
            // Only NowNext and Double fragments follow the channel list's scroll; other page types
            // are skipped.
            foreach (var fragment in Fragments.Values)
            {
                if (fragment is NowNextEventFragment)
                {
                    var nnFragment = fragment as NowNextEventFragment;
                    nnFragment.UpdateScrollPosition(ChannelsScrollPosition);
                }
                else if (fragment is DoubleEventFragment)
                {
                    var dFragment = fragment as DoubleEventFragment;
                    dFragment.UpdateScrollPosition(ChannelsScrollPosition);
                }
            }
        }

        private void LaterSwapChannels(int channelId)
        {
            // When the Later fragment is attached, the new channel is shown from the same moment
            // as the first visible event, or from today when nothing is visible.
            var fragment = (LaterEventFragment) GetFragment(EventFragmentType.Later);
            if (fragment != null)
            {
                SelectedChannelId = channelId;

                var firstVisibleEvent = fragment.GetFirstVisibleEvent();
                if (firstVisibleEvent == null)
                {
                    fragment.JumpToDay(0);
                }
                else
                {
                    // The day offset is the span from today's midnight to the event start, and
                    // TimeSpan.Days truncates. A start tomorrow at 09:00 gives 1 day 9 hours, so
                    // the offset is 1.
                    var start = firstVisibleEvent.Start;
                    var now = DateTime.Now;
                    var todayStart = new DateTime(now.Year, now.Month, now.Day);
                    var selectedDay = (start.Subtract(todayStart)).Days;
                    fragment.JumpToDay(selectedDay, start);
                }
            }

            // The adapter highlight and the shared position are updated even when the fragment is
            // missing; in that case SelectedChannelId keeps its previous value.
            _channelsAdapter.SetChannelSelection(SelectedChannelId);
            _channelsAdapter.NotifyDataSetChanged();
            var channelPosition = _channelsAdapter.GetItemPosition(SelectedChannelId);
            ChannelsScrollPosition.Set(channelPosition, 0);
            OnLaterTitleInvalidated();
        }

        private void EarlierSwapChannels(int channelId, string channelName)
        {
            var fragment = (EarlierEventFragment) GetFragment(EventFragmentType.Earlier);
            if (fragment != null)
            {
                SelectedChannelName = channelName;
                SelectedChannelId = channelId;

                var firstVisibleEvent = fragment.GetFirstVisibleEvent();
                if (firstVisibleEvent == null)
                {
                    fragment.JumpToDay(0);
                }
                else
                {
                    var start = firstVisibleEvent.Start;
                    var now = DateTime.Now;
                    var todayStart = new DateTime(now.Year, now.Month, now.Day);
                    // One is subtracted after truncation. A start 4 hours before today's midnight
                    // gives Days 0 and offset -1; a start today at 10:00 also gives -1; a start 28
                    // hours before midnight gives -2.
                    var selectedDay = (start.Subtract(todayStart)).Days - 1;
                    fragment.JumpToDay(selectedDay, start);
                }
            }

            _channelsAdapter.SetChannelSelection(SelectedChannelId);
            _channelsAdapter.NotifyDataSetChanged();
            var channelPosition = _channelsAdapter.GetItemPosition(SelectedChannelId);
            ChannelsScrollPosition.Set(channelPosition, 0);
            OnEarlierTitleInvalidated();
        }

        private bool CheckIfChannelHasTstv()
        {
            // True only when the selected id is in the current list and that channel has tstv.
            return ChannelList.Any(c => c.channelid.Equals(SelectedChannelId) && c.tstv);
        }

        private void UpdateSelectedChannelToTstv()
        {
            // The selection is left alone if the selected channel is not in the list, already has
            // tstv, or no channel has tstv.
            var selectedChannel = ChannelList.Find(c => c.channelid.Equals(SelectedChannelId));
            if (selectedChannel != null && !selectedChannel.tstv) //Check if the selected channel has tstv turned off, if so, find the first channel with tstv enabled
            {
                // The search prefers the nearest tstv channel after the current one, then the
                // nearest before it. For [A tstv, B selected, C, D tstv] it picks D; for [A tstv,
                // B, C selected] it picks A.
                var channels = ChannelList;
                var selectedIndex = channels.IndexOf(selectedChannel);
                var total = channels.Count;
                var currentIndex = selectedIndex;
                Channel findNext = null;

                while (findNext == null && ++currentIndex < total) //Search for the first tstv channel (after the selected one)
                {
                    if (channels[currentIndex].tstv)
                    {
                        findNext = channels[currentIndex];
                    }
                }

                if (findNext == null) //No channels found after the current channel, search for channel before the current
                {
                    currentIndex = selectedIndex;
                    while (findNext == null && --currentIndex >= 0)
                    {
                        if (channels[currentIndex].tstv)
                        {
                            findNext = channels[currentIndex];
                        }
                    }
                }

                if (findNext != null)
                {
                    this.SelectedChannelId = findNext.channelid;
                }
            }
        }

        public void OnLaterTitleInvalidated()
        {
            // Returns early when the listings have no Later page.
            var fragmentListing = _guideListingsHelper.FindByType(EventFragmentType.Later);
            if (fragmentListing == null)
            {
                return;
            }
            
            int titleResId;
            Event firstVisibleEvent = null;
            var selectedDay = 0;
            // On the Later page the title follows the day of the first visible event, or the
            // fragment's selected day when nothing is visible. Day 0 uses the now title, day 1 the
            // next title, and any other day a date; with no attached fragment the day stays 0. Off
            // the page the tab shows the plain later title.
            if (EventFragmentType.Later == CurrentFragmentType)
            {
                var laterFragment = (LaterEventFragment) GetFragment(EventFragmentType.Later);
                if (laterFragment != null)
                {
                    firstVisibleEvent = laterFragment.GetFirstVisibleEvent();
                    selectedDay = firstVisibleEvent?.DayOffset ?? laterFragment.SelectedDay;
                }

                switch (selectedDay)
                {
                    case Today:
                        titleResId = Resource.String.guide_now_title;
                        break;
                    case Tomorrow:
                        titleResId = Resource.String.guide_next_title;
                        break;
                    default:
                        titleResId = 0;
                        break;
                }
            }
            else
            {
                titleResId = Resource.String.guide_later_title;
            }

            // if we have no title id then display the date instead
            if (titleResId == 0 )
            {
                // The date text comes from the event's broadcast day when there is one, otherwise
                // from now plus the day offset.
                var date = DateTime.Now.AddDays(selectedDay);
                fragmentListing.TitleString = firstVisibleEvent?.GetTVBroadcastDay() ?? Event.GetTVBroadcastDay(date);
            }
            else
            {
                fragmentListing.TitleString = null;
            }
            fragmentListing.TitleResId = titleResId;

            // Tab text is taken from the adapter after the listing changes, and a page with no
            // index is skipped. The header typeface is applied again after the text changes.
            var index = _guideListingsHelper.GetIndexForPage(fragmentListing);
            if (index < 0)
            {
                return;
            }
            var tab = _indicator.GetTabAt(index);

            tab.SetText(_programmeAdapter.GetPageTitleFormatted(index));
            FontHelper.SetHeaderTypeface(_indicator);
            _indicator.Invalidate();
        }

        public void OnEarlierTitleInvalidated()
        {
            var fragmentListing = _guideListingsHelper.FindByType(EventFragmentType.Earlier);
            if (fragmentListing == null)
            {
                return;
            }
            
            int titleResId;
            Event firstVisibleEvent = null;
            var selectedDay = 0;
            // Same scheme as the Later title with a different mapping: offset -1 uses
            // guide_tstv_last_week, 0 uses guide_tstv_yesterday, and other days a date. Off the
            // page the tab shows guide_earlier_title.
            if (EventFragmentType.Earlier == CurrentFragmentType)
            {
                var earlierFragment = (EarlierEventFragment) GetFragment(EventFragmentType.Earlier);
                if (earlierFragment != null)
                {
                    firstVisibleEvent = earlierFragment.GetFirstVisibleEvent();
                    selectedDay = firstVisibleEvent?.DayOffset ?? earlierFragment.SelectedDay;
                }

                switch (selectedDay)
                {
                    case Yesterday:
                        titleResId = Resource.String.guide_tstv_last_week;
                        break;
                    case Today:
                        titleResId = Resource.String.guide_tstv_yesterday;
                        break;
                    default:
                        titleResId = 0;
                        break;
                }
            }
            else
            {
                titleResId = Resource.String.guide_earlier_title;
            }

            // if we have no title id then display the date instead
            if (titleResId == 0 )
            {
                var date = DateTime.Now.AddDays(selectedDay);
                fragmentListing.TitleString = firstVisibleEvent?.GetTVBroadcastDay() ?? Event.GetTVBroadcastDay(date);
            }
            else
            {
                fragmentListing.TitleString = null;
            }
            fragmentListing.TitleResId = titleResId;

            var index = _guideListingsHelper.GetIndexForPage(fragmentListing);
            if (index < 0)
            {
                return;
            }
            var tab = _indicator.GetTabAt(index);

            tab.SetText(_programmeAdapter.GetPageTitleFormatted(index));
            FontHelper.SetHeaderTypeface(_indicator);
            _indicator.Invalidate();
        }

        public int SelectedChannel()
        {
            return SelectedChannelId;
        }

        public async Task<List<Channel>> GetChannels()
        {
            // Genres are fetched only when none are loaded.
            if (Genres.Count == 0)
            {
                await SetupGenres();
            }

            // ChannelList is emptied and refilled in place, not replaced, so the instance given to
            // the channels adapter is the one updated.
            ChannelList.Clear();
            ChannelList.AddRange(GenerateChannelListFromGenre());

            return ChannelList;
        }

        private void UpdateFilterButton()
        {
            // The plain icon shows with no filter, the tinted icon when a genre is applied.
            if (GenreFilter == null)
            {
                _filterButton?.SetImageResource(Resource.Drawable.ic_filter_white);
            }
            else
            {
                _filterButton?.SetImageResource(Resource.Drawable.ic_filter_tinted);
            }
        }

        public void FilterClick()
        {
            // Uses the sidebar when the layout has its container, otherwise opens the filter
            // screen as its own activity.
            if (_filterFragmentContainer != null)
            {
                HandleFilterClick_Sidebar();
            }
            else
            {
                HandleFilterClick_NewActivity();
            }
        }

        private void HandleFilterClick_Sidebar()
        {
            ExpandSidebar();
        }

        private void HandleFilterClick_NewActivity()
        {
            FilterSectionModel[] items = GetFilterModels();
            var intent = FilterActivity.CreateStartIntent(
                Context,
                Resource.String.guide_filter_title,
                Resource.Style.Theme_Brirolin_Filter_NoTranslucency,
                items);
            // Started from the hosting activity, so the result is delivered to that activity's
            // OnActivityResult under FilterRequestCode.
            Activity.StartActivityForResult(intent, FilterRequestCode);
        }

        private void Layout_OnClick(object sender, EventArgs e)
        {
            CollapseSidebar();
        }

        private void ExpandSidebar(bool animate = true)
        {
            // The flag is saved with the instance state, so the sidebar reopens after re-creation.
            _sidebarExpanded = true;

            // Tapping the scrim closes the sidebar; CollapseSidebar removes this handler again.
            var container = _view.FindViewById<View>(Resource.Id.sidebar_scrim);
            if (container != null)
            {
                container.Click += Layout_OnClick;
                container.Visibility = ViewStates.Visible;
            }

            // Slides in from the right within the constraint layout; without animation the
            // container simply appears.
            if (animate)
            {
                var slideinTransition = new Slide((int)GravityFlags.Right);
                slideinTransition.AddTarget(_filterFragmentContainer);
                slideinTransition.SetDuration(SidebarAnimateInDurationMs);
                slideinTransition.SetInterpolator(new LinearOutSlowInInterpolator());
                TransitionManager.BeginDelayedTransition(_constraintLayout, slideinTransition);
            }
            _filterFragmentContainer.Visibility = ViewStates.Visible;
        }

        private void CollapseSidebar(bool animate = true)
        {
            // Reverse of ExpandSidebar, with a shorter slide out to the right and the scrim
            // hidden.
            _sidebarExpanded = false;

            var container = _view.FindViewById<View>(Resource.Id.sidebar_scrim);
            if (container != null)
            {
                container.Click -= Layout_OnClick;
                container.Visibility = ViewStates.Gone;
            }

            if (animate)
            {
                var slideOutTransition = new Slide((int)GravityFlags.Right);
                slideOutTransition.AddTarget(_filterFragmentContainer);
                slideOutTransition.SetDuration(SidebarAnimateOutDurationMs);
                slideOutTransition.SetInterpolator(new FastOutLinearInInterpolator());
                TransitionManager.BeginDelayedTransition(_constraintLayout, slideOutTransition);
            }
            _filterFragmentContainer.Visibility = ViewStates.Gone;
        }

        private FilterSectionModel[] GetFilterModels()
        {
            // Genre rows are read synchronously from the channel repository.
            var dbGenreRows = _channelRepository.GetGenresFilteredSync();
            var firstItem = new FilterItemModel()
            {
                // add "All" to the beginning of the list of genres
                Title = Resources.GetString(Resource.String.guide_filter_none)
            };
            // "All" leads the list, followed by one item per genre row titled with the genre name.
            var items = new[] {firstItem}.Union(dbGenreRows.Select(GenreRowToFilterItemModel)).ToArray();
            if (items != null && items.Count() > 0)
            {
                var firstSelectedItem = items[0];

                // select currently selected item if we know it
                if (GenreFilter != null)
                {
                    // The item whose title exactly matches GenreFilter (ordinal comparison) is
                    // marked selected; with no filter or no match, the leading "All" item is
                    // marked instead.
                    var foundSelectedItem = items.FirstOrDefault(i => String.Equals(GenreFilter, i.Title, StringComparison.Ordinal));
                    if (foundSelectedItem != null)
                    {
                        firstSelectedItem = foundSelectedItem;
                    }
                }

                firstSelectedItem.IsSelected = true;
            }

            // Returned as a single section titled with the channel-genres string.
            var result = new[]
            {
                new FilterSectionModel()
                {
                    Title = Resources.GetString(Resource.String.guide_filter_channel_genres),
                    Items = items
                }
            };

            return result;
        }

        private FilterItemModel GenreRowToFilterItemModel(GenreRow row)
        {
            var item = new FilterItemModel()
            {
                Title = row.Name
            };
            return item;
        }

        public void OnItemSelected(string section, string item, int? id)
        {
            // "All" in any letter case clears the filter; OnGenreFilterApplied also clears it for
            // the localised none string.
            if (item.ToLower() == "all")
            {
                item = null;
            }

            OnGenreFilterApplied(item);

            // The sidebar closes after a choice; when the filter activity is used there is no
            // sidebar to close.
            if (_filterFragmentContainer != null)
            {
                CollapseSidebar();
            }
        }

        public void OnGenreFilterApplied(string filter)
        {
            if (filter == GetString(Resource.String.guide_filter_none))
            {
                filter = null;
            }

            GenreFilter = filter;
            UpdateFilterButton();

            // The channel list is rebuilt for the new genre before any of the checks below read
            // it.
            ChannelList.Clear();
            ChannelList.AddRange(GenerateChannelListFromGenre());

            if (_channelsAdapter != null && _programmeListings != null)
            {
                // When a filter matches no channel, the dialog resets the filter to all channels;
                // with a null filter this branch cannot run.
                if (_channelsAdapter.Count == 0 && GenreFilter != null)
                {
                    DisplayNoFilteredChannels();
                    return;
                }
                else if (EventFragmentType.Earlier == CurrentFragmentType && !CheckIfChannelHasTstv())
                {
                    var firstTstvChannel = ChannelList.FirstOrDefault(c => c.tstv);
                    if (firstTstvChannel == null)
                    {
                        DisplayNoFilteredChannels();
                        return;
                    }
                    EarlierSwapChannels(firstTstvChannel.channelid, firstTstvChannel.channelname);
                    UpdateScrollPositions(ChannelsScrollPosition);
                }
                else if (EventFragmentType.Later == CurrentFragmentType && ChannelList.All(c => c.channelid != SelectedChannelId))
                {
                    var firstTstvChannel = ChannelList.FirstOrDefault();
                    if (firstTstvChannel == null)
                    {
                        DisplayNoFilteredChannels();
                        return;
                    }
                    LaterSwapChannels(firstTstvChannel.channelid);
                    UpdateScrollPositions(ChannelsScrollPosition);
                }
                else
                {
                    _channelsAdapter.NotifyDataSetChanged();
                    // Otherwise the selection still exists, and on Later and Earlier the list is
                    // moved so that channel is at the top.
                    if (EventFragmentType.Earlier == CurrentFragmentType || EventFragmentType.Later == CurrentFragmentType)
                    {
                        var channelPosition = _channelsAdapter.GetItemPosition(SelectedChannelId);
                        ChannelsScrollPosition.Set(channelPosition, 0);
                        _channelListView.SetSelectionFromTop(ChannelsScrollPosition.Position, 0);
                    }
                }

                // Every attached page refreshes its adapter after the list changes.
                foreach (var fragment in Fragments.Values)
                {
                    fragment.Adapter?.NotifyDataSetChanged();
                }
            }
        }

        private async Task SetupGenres()
        {
            // Genres from the postcode repository replace the current contents, and
            // GenerateChannelListFromGenre reads them afterwards.
            var postcodeRepository = ServiceLocator.Container.Resolve<IPostcodeRepository>();
            var genres = await postcodeRepository.GetGenreList();
            Genres.Clear();
            Genres.AddRange(genres);
        }

        private List<Channel> GenerateChannelListFromGenre()
        {
            var channelList = new List<Channel>();
            // Without a filter, every genre's channels are concatenated, with repeats kept. With a
            // filter, only the genre whose name equals GenreFilter contributes, and an unknown
            // name yields an empty list.
            if (GenreFilter == null)
            {
                foreach (var genre in Genres)
                {
                    channelList.AddRange(genre.channels);
                }
            }
            else
            {
                var currentGenre = Genres.FirstOrDefault(g => g.name == GenreFilter);

                if (currentGenre != null)
                {
                    channelList.AddRange(currentGenre.channels);
                }
            }
            // Sorted by lcn; OrderBy is stable, so equal lcn values keep their genre order.
            return channelList.OrderBy(c => c.lcn).ToList();
        }

        private int GetTopChannelId()
        {
            // Returns the channel id of the row at the list's current scroll position; UpdateView
            // uses it to keep that channel on top.
            var scrollState = _channelListView.GetScrollPosition();
            var serviceId = _channelsAdapter[scrollState.Position];
            return serviceId.channelid;
        }

        public void OnChannelSelected(int serviceId)
        {
            SelectedChannelId = serviceId;
            // On Now and NowNext, pager swiping is locked while the touched channel has no tstv; a
            // channel not in the list leaves the lock as it was.
            if (CurrentFragmentType == EventFragmentType.Now || EventFragmentType.NowNext == CurrentFragmentType)
            {
                var channel = ChannelList.Find(c => c.channelid.Equals(serviceId));
                if (channel != null)
                {
                    SetScrollingEnabled(channel.tstv);
                }
            }
        }

        public void SetScrollingEnabled(bool enabled)
        {
            Log.Debug("Pager", "scrolling is enabled = {0}", enabled);
            // The pager holds the inverse flag, so enabled true unlocks scrolling.
            _pager.ScrollingLocked = !enabled;
        }

        public void OnFragmentScrolled(ScrollPosition scrollPosition)
        {
            // A page's own scroll is mirrored into the shared position and the channel list.
            ChannelsScrollPosition.Set(scrollPosition);
            _channelListView.SetSelectionFromTop(scrollPosition);
        }

        public void ShowLoading(string id = null)
        {
        }

        public void HideLoading(string id = null)
        {
        }

        public void OnAttached(BaseEventFragment<Event> fragment)
        {
            var page = fragment.PagerItem;
            Log.Info("TVG", "Attaching fragment: " + page);

            // A re-created fragment for the same page replaces the old entry. Removing first is
            // needed because Dictionary.Add throws on an existing key. Fragments without a
            // PagerItem are not recorded.
            if (page != null && Fragments.ContainsKey(page))
            {
                Log.Info("TVG", "Removing entry: " + page);
                Fragments.Remove(page);
            }

            if (page != null)
            {
                Fragments.Add(page, fragment);
            }
        }

        private BaseEventFragment<Event> GetFragment(EventFragmentType type)
        {
            // Looks up the listing of that type through the helper, then the fragment attached for
            // it.
            var fragmentListing = _guideListingsHelper.FindByType(type);
            return GetFragment(fragmentListing);
        }

        private BaseEventFragment<Event> GetFragment(PagerItem type)
        {
            // Returns null when no fragment for that page has attached yet.
            Fragments.TryGetValue(type, out BaseEventFragment<Event> value);
            return value;
        }

        public string ChannelName()
        {
            return SelectedChannelName;
        }

        public ScrollBroadcasterMkTwo GetScrollBroadcaster()
        {
            return _scrollBroadcaster;
        }

        private void JumpToNowFragment(DateTime selectedDate, bool showpopup = true)
        {
            if (showpopup)
            {
                // The toast text fills guide_return_to_time with the channel name, the day name
                // and the day of the month.
                var toShow = string.Format(
                    GetString(Resource.String.guide_return_to_time),
                    ChannelName(),
                    selectedDate.DayOfWeek.ToString(),
                    selectedDate.Day);
                Toast.MakeText(Application.Context, toShow, ToastLength.Long).Show();
            }

            // Goes straight to the NowNext page in split screen, or Now otherwise, without
            // scrolling, and sets up the channel list for it.
            var fragmentType = UseSplitScreen ? EventFragmentType.NowNext : EventFragmentType.Now;
            var pagerPosition = _guideListingsHelper.GetIndexForPage(fragmentType);
            _pager.SetCurrentItem(pagerPosition, false);

            var toBeSelectedFragment = GetFragment(fragmentType);
            UpdateView(toBeSelectedFragment, false);
        }

        private void DisplayNoFilteredChannels()
        {
            var builder = new CustomAlertDialog(Context, Resource.Style.BrirolinAlertDialog);
            builder.SetTitle(Resource.String.guide_filter_none_title);
            builder.SetMessage(Resource.String.guide_filter_none_message);

            // OK only dismisses the dialog; the filter is cleared as soon as the dialog appears,
            // because the calls below run straight after Show.
            builder.SetNegativeButton(Android.Resource.String.Ok, (sender, args) => { builder.Dismiss(); });
            builder.Show();
            OnGenreFilterApplied(null);
            // After clearing, the selection moves to a tstv channel if the current one lacks it.
            UpdateSelectedChannelToTstv();
        }

        private string GetCurrentPageName()
        {
            var name = "";
            // These names go into analytics screen names and events; a type outside these cases
            // gives an empty string.
            switch (CurrentFragmentType)
            {
                case EventFragmentType.Now:
                    name = "Now";
                    break;
                case EventFragmentType.Next:
                    name = "Next";
                    break;
                case EventFragmentType.Later:
                    name = "Later";
                    break;
                case EventFragmentType.Earlier:
                    name = "Earlier";
                    break;
                case EventFragmentType.NowNext:
                    name = "Now/Next";
                    break;
                default:
                    return name;
            }
            return name;
        }

        public void OnGenreFilterApplied(int genreFilterId)
        {
        }
    }
}
