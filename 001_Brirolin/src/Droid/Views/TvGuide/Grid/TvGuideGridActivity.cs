/*
 * Shows a scrollable TV guide grid of channels against 30-minute time cells over fifteen days
 * around today. The nested GridGuideLoader builds the day cells, time cells, filtered channels and
 * their placeholders on a background thread, and Bind hands that result to the adapter on the main
 * thread. Events for each channel-day are loaded lazily: a bound placeholder is queued on
 * GetDayListQueue, and its callback converts the events and posts them back to the adapter. The
 * genre filter and the channel-name search restart the loader, while the three-digit
 * channel-number jump scrolls the recycler. OnStart and OnStop pair the queue and messenger
 * subscriptions.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.Constraints;
using Android.Support.V4.App;
using Brirolin.Droid.Views.Filters;
using Brirolin.Shared.Interfaces;
using Android.Support.V7.Widget;
using Android.Support.Transitions;
using Android.Support.V4.Content;
using Android.Support.V4.View.Animation;
using System;
using System.Collections.Generic;
using Java.Lang;
using Android.Graphics;
using Android.Graphics.Drawables;
using Brirolin.Shared.Extensions;
using System.Linq;
using Android.Animation;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Utilities;
using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Display;
using Android.Util;
using Android.Content;
using Plugin.Connectivity;
using Brirolin.Shared;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using System.Threading.Tasks;
using Brirolin.Shared.Enums;
using Microsoft.AppCenter.Crashes;
using Android.Text;

namespace Brirolin.Droid.Views.TvGuide.Grid
{
    /// <summary>
    /// The attribute applies the TV guide theme and title, while the class derives from
    /// BaseFragment and implements the loader, filter-sidebar and calendar callbacks.
    /// </summary>
    [Activity(Theme = "@style/Theme.Brirolin.TvGuide", Label = "@string/guide_title")]
    public class TvGuideGridActivity : BaseFragment, Android.Support.V4.App.LoaderManager.ILoaderCallbacks, IFilterFragmentCallback, ITvGuideCalendarCallback
    {
        /// <summary>
        /// Day label format used by GetCalendarItems and by the loader for any day other than
        /// today, tomorrow or yesterday.
        /// </summary>
        private const string DayCellFormatString = "ddd MMM d";
        private const string TimeFormatString = "HH:mm";
        /// <summary>
        /// Each time cell covers 30 minutes, so a 24-hour day yields 48 time cells.
        /// </summary>
        private const int TimeCellIntervalMins = 30;
        /// <summary>
        /// Equals -20, so Bind scrolls the grid to 20 minutes before the current UTC time rather
        /// than exactly to now.
        /// </summary>
        private const int NavigateToNowOffset = 20 * -1;
        private const int LoadAfterMins = 15;
        /// <summary>
        /// First day offset relative to today. With OffsetCount 15, the guide covers offsets -7
        /// through 7: a week back, today and a week ahead.
        /// </summary>
        private const int OffsetStart = -7;
        private const int OffsetCount = 15;
        /// <summary>
        /// These bundle keys are shared by the saved instance state and the loader argument bundles
        /// built by NewBundle.
        /// </summary>
        private const string ChannelFilter = "channelFilter";
        private const string ChannelQuery = "channelQuery";
        private const string SidebarExpanded = "sidebarExpanded";
        private const string ScrollToNow = "scrollToNow";
        /// <summary>
        /// Request code passed to the host activity when FilterActivity is started for a result.
        /// </summary>
        private const int FilterRequestCode = 5;
        /// <summary>
        /// The single loader id, so each RestartLoader call replaces the arguments of the running
        /// loader instead of adding a second loader.
        /// </summary>
        private const int LoaderId = 4;
        /// <summary>
        /// Slide-in and slide-out durations for the filter sidebar. The out delay is the pause
        /// OnItemSelected waits before collapsing.
        /// </summary>
        private const int SidebarAnimateInDurationMs = 250;
        private const int SidebarAnimateOutDurationMs = 200;
        private const int SidebarAnimateOutDelayMs = 200;
        private const bool ScrollToNowFalse = false;

        public const string GenreFilm = "film";

        /// <summary>
        /// All of these services are resolved from the service locator in OnViewCreated.
        /// </summary>
        private IMessenger _messenger;
        /// <summary>
        /// Fed by Adapter_OnBindPlaceholder. It is started with GetDayListCallback in OnStart and
        /// stopped and cleared in OnStop.
        /// </summary>
        private GetDayListQueue _getDayListQueue;
        private IChannelRepository _channelRepository;
        private IDayOffsetConverter _offsetConverter;
        private IImageManager _imageManager;
        private ISettingsService _settings;

        private TvGuideGridLayoutManager _layoutManager;
        private TvGuideGridAdapter _adapter;
        private RecyclerView _recycler;
        private View _view;
        private ImageButton _filterButton;
        private ConstraintLayout _constraintLayout;

        /// <summary>
        /// Whether the filter sidebar is open. It is saved in OnSaveInstanceState and restored in
        /// OnViewCreated, so recreation reopens it.
        /// </summary>
        private bool _sidebarExpanded;
        /// <summary>
        /// Genre name that channels must match. Null means no filter, because HandleFilterChange
        /// maps the "everything" item to null.
        /// </summary>
        private string _channelFilter;
        private FrameLayout _filterFragmentContainer;
        /// <summary>
        /// Quick view intro overlay. Bind shows it until the user has tapped the quick view image
        /// once.
        /// </summary>
        private RelativeLayout _popup;

        private Android.Support.V7.Widget.SearchView _searchView;
        private ImageButton _searchButton;
        private ImageButton _buttonLcn;
        /// <summary>
        /// Assigned only when the JumpChannelEPG toggle is on, which is why the search button
        /// handler checks it for null.
        /// </summary>
        private EditText _lcnEditText;

        /// <summary>
        /// Read by UpdateFilterButton to show the filter state on HomeActivity.
        /// </summary>
        public bool HasFilter => !string.IsNullOrEmpty(_channelFilter);
        /// <summary>
        /// Set on view creation and after each sync. Bind consumes it once, so later reloads keep
        /// the current scroll position.
        /// </summary>
        private bool _shouldGoToNow;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without attaching to the container; the fragment manager adds the returned
            // view itself.
            return inflater.Inflate(Resource.Layout.fragment_grid_tv_guide, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _view = view;

            // State is restored before InitFilterSidebar runs, because that method reads
            // _sidebarExpanded to reopen the sidebar without animation.
            if (savedInstanceState != null)
            {
                _channelFilter = savedInstanceState.GetString(ChannelFilter);
                _sidebarExpanded = savedInstanceState.GetBoolean(SidebarExpanded);
            }

            _messenger = ServiceLocator.Container.Resolve<IMessenger>();

            _getDayListQueue = ServiceLocator.Container.Resolve<GetDayListQueue>();
            _channelRepository = ServiceLocator.Container.Resolve<IChannelRepository>();
            _offsetConverter = ServiceLocator.Container.Resolve<IDayOffsetConverter>();
            _imageManager = ServiceLocator.Container.Resolve<IImageManager>();

            _settings = ServiceLocator.Container.Resolve<ISettingsService>();

            _constraintLayout = view.FindViewById<ConstraintLayout>(Resource.Id.fragment_grid_tvguide_constraint_layout);
            _filterFragmentContainer = view.FindViewById<FrameLayout>(Resource.Id.fragment_grid_tvguide_filter_constraint_container);

            // Both child fragments are added only on a fresh start; after recreation the child
            // fragment manager restores them itself.
            InitFilterSidebar(savedInstanceState);
            InitCalendarButton(savedInstanceState);

            // The bind and unbind callbacks drive the lazy loading of each placeholder's events,
            // and the two click events open the zoom view or the quick view dialog.
            _adapter = ServiceLocator.Container.Resolve<TvGuideGridAdapter>();
            _adapter.OnBindPlaceholder = Adapter_OnBindPlaceholder;
            _adapter.OnUnbindPlaceholder = Adapter_OnUnbindPlaceholder;
            _adapter.EventItemClick += Adapter_EventItemClick;
            _adapter.EventItemLongClick += _adapter_EventItemLongClick;


            _recycler = view.FindViewById<RecyclerView>(Resource.Id.fragment_grid_tvguide_recycler);
            _recycler.HasFixedSize = true;
            _recycler.OverScrollMode = OverScrollMode.Never;

            TvGuideGridLayoutManager.SetRecyclerViewPoolSize(_recycler);

            // With no item animator, rows swap instantly when the adapter replaces placeholders
            // with events.
            _recycler.SetItemAnimator(null); // Remove annoying fading animation when rows change
            _recycler.SetOnFlingListener(new LowerFlingListener(_recycler)); // Lower max fling velocity to give bit more control

            // The custom layout manager owns the scroll target (ScrollToOnNextLayout), the row
            // height and the visible date range used elsewhere in this class.
            _layoutManager = new TvGuideGridLayoutManager(Context);
            _recycler.SetLayoutManager(_layoutManager);
            _recycler.SetAdapter(_adapter);

            // Runs after the adapter, recycler and layout manager are assigned, because the
            // handlers it wires use all three.
            UpdateSearchAndJumpToChannelButtons(view);
            // Makes the first Bind after creation scroll to near the current time.
            _shouldGoToNow = true;
            Bundle arguments = GridGuideLoader.NewBundle(_channelFilter);
            // InitLoader reuses an existing loader with this id after a configuration change. Its
            // arguments carry the restored filter and no search query.
            LoaderManager.InitLoader(LoaderId, arguments, this);
            _offline = view.FindViewById<FrameLayout>(Resource.Id.offline_tvguide);
            //Quick view popup
            _popup = view.FindViewById<RelativeLayout>(Resource.Id.quick_view_intro);
            // Tapping the quick view image hides the intro popup and stores a flag, so Bind stops
            // showing the popup from then on.
            ImageView qv = view.FindViewById<ImageView>(Resource.Id.tv_quick_view);
            qv.Clickable = true;
            qv.Click += (sender, e) =>
            {
                _popup.Visibility = ViewStates.Gone;
                _settings.WriteBool("tv_grid_guide_quick_view", true);
            };
        }

        /// <summary>
        /// A long press opens a dialog summarising the event, and "see more" from the dialog leads
        /// to the same zoom view as a tap. A null model is ignored.
        /// </summary>
        private void _adapter_EventItemLongClick(object sender, EventModel e)
        {
            if (e == null)
            {
                return;
            }

            ServiceLocator.Container.Resolve<IAnalytics>().SendEvent("Experiments", "TV Grid Guide Quick View", e.Name);

            // The low-resolution placeholder is shrunk to half size and shown while the image
            // loads.
            var loading = ScaleImage(ContextCompat.GetDrawable(Context, Resource.Drawable.tv_event_placeholder_low_res), .5f);
            // The image fades in over 500 ms and is cached both on disk and in memory.
            var options = new DisplayImageOptions
                .Builder()
                .Displayer(new FadeInBitmapDisplayer(500))
                .ShowImageOnLoading(loading)
                .CacheOnDisk(true)
                .CacheInMemory(true)
                .Build();
            //Create the dialog
            var builder = new Dialog(Context, 16973937);
            builder.SetContentView(Resource.Layout.tv_grid_guide_detail);
            // The dialog closes on a touch outside it or on the back key.
            builder.SetCanceledOnTouchOutside(true);
            builder.SetCancelable(true);
            //Fill in Views
            var image = builder.FindViewById<ImageView>(Resource.Id.tv_event_image);
            var time = builder.FindViewById<TextView>(Resource.Id.tv_event_time);
            var name = builder.FindViewById<TextView>(Resource.Id.tv_event_name);
            var titleEpisode = builder.FindViewById<TextView>(Resource.Id.tv_event_title_episode);
            var description = builder.FindViewById<TextView>(Resource.Id.tv_event_description);
            var guidance = builder.FindViewById<TextView>(Resource.Id.tv_event_guidance);
            var categories = builder.FindViewById<LinearLayout>(Resource.Id.detail_categories_layout);
            var seeMore = builder.FindViewById<TextView>(Resource.Id.tv_event_see_more);
            //Build it
            e.Event.UpdateBroadcastTime(time, true);
            name.Text = e.Name;
            if (e.Event != null)
                description.Text = e.Event.description;
            // The series and episode line appears only when both numbers are positive. For
            // example, series 2 episode 5 fill the tv_guide_title_episode format string; otherwise
            // the line is hidden.
            if (e.Event.episodeNo > 0 && e.Event.seriesNo > 0)
                titleEpisode.Text = string.Format(GetString(Resource.String.tv_guide_title_episode), e.Event.seriesNo, e.Event.episodeNo);
            else
                titleEpisode.Visibility = ViewStates.Gone;
            // The guidance text is shown only when the event's guidance flag is set.
            if (e.Event.guidance)
                guidance.Text = e.Event.guidanceText;
            else
                guidance.Visibility = ViewStates.Gone;
            // The image is requested only while the device is connected; offline, the image view
            // keeps its inflated content.
            if (CrossConnectivity.Current.IsConnected)
            {
                string imageUrl = _imageManager.GetUrlForCache(e.Event.image, ImageType.TvDetail, preferWide: false, preferHighRes: true);
                ImageLoader.Instance.DisplayImage(imageUrl, image, options);
            }
            // "See more" dismisses the dialog first and then reuses the tap handler, so the zoom
            // view opens for the same event.
            seeMore.Click += (senderSeeMore, eSeeMore) =>
            {
                builder.Dismiss();
                Adapter_EventItemClick(this, e);
            };
            builder.Show();
        }

        /// <summary>
        /// Scales a bitmap drawable by the given factor.
        /// </summary>
        /// <param name="image">The drawable to scale</param>
        /// <param name="scaleFactor">The numerical factor by how much to scale it as a decimal</param>
        /// <returns>The scaled drawable, the original one if it is not a bitmap, or null on failure</returns>
        public Drawable ScaleImage(Drawable image, float scaleFactor)
        {
            // Null and non-bitmap drawables are returned unchanged, and any exception returns
            // null. For example, a 200×120 bitmap scaled by 0.5 becomes a new 100×60
            // BitmapDrawable.
            try
            {
                if (image == null || !(image is BitmapDrawable))
                {
                    return image;
                }

                using (var bitmap = ((BitmapDrawable)image).Bitmap)
                {
                    // Sizes are based on the intrinsic size and rounded. For example, 75 × 0.5 =
                    // 37.5 rounds to 38.
                    var width = (int)System.Math.Round(image.IntrinsicWidth * scaleFactor);
                    var height = (int)System.Math.Round(image.IntrinsicHeight * scaleFactor);
                    using (var bitmaps = Bitmap.CreateScaledBitmap(bitmap, width, height, false))
                    {
                        image = new BitmapDrawable(Resources, bitmaps);

                    }
                }

                return image;
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates an icon image view with a right margin.
        /// </summary>
        /// <param name="resId">The id of the Integer to the icon</param>
        /// <returns></returns>
        private ImageView LoadIcon(int resId)
        {
            ImageView image = new ImageView(Context);
            image.SetImageResource(resId);

            var layoutParams = new LinearLayout.LayoutParams(
            ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            // add a bit of margin to the right side
            var spacer = (int)(Resources.DisplayMetrics.Density * 8.0f);
            layoutParams.RightMargin = spacer;

            image.LayoutParameters = layoutParams;

            return image;
        }

        private void UpdateSearchAndJumpToChannelButtons(View view)
        {
            // Each feature hides its button when its toggle is off. An exception is reported to
            // crash tracking, and any wiring after the failing step is left undone.
            try
            {
                var Toggle = ServiceLocator.Container.Resolve<IFeatureToggles2>();
                //Search EPG
                _searchButton = view.FindViewById<ImageButton>(Resource.Id.search_button_tvguide);
                _buttonLcn = view.FindViewById<ImageButton>(Resource.Id.button_channel_pick);
                if (Toggle.IsEnabled("SearchEPG"))
                {
                    _searchView = view.FindViewById<Android.Support.V7.Widget.SearchView>(Resource.Id.search_view_tvguide);
                    _searchButton.Click += (sender, e) =>
                    {
                        _searchView.Visibility = ViewStates.Visible;
                        _searchView.Iconified = false;
                        // Reopening the search view with existing text resubmits that query, so
                        // the filtered grid is reloaded.
                        if (!string.IsNullOrEmpty(_searchView.Query))
                        {
                            _searchView.SetQuery(_searchView.Query, true);
                        }
                        // Hides the channel-number box so that only one of the two inputs is
                        // shown.
                        if (_lcnEditText != null)
                            _lcnEditText.Visibility = ViewStates.Gone;
                    };
                    _searchView.QueryTextSubmit += (sender, e) =>
                    {
                        // The plain reload first restarts the loader without a query. The
                        // following RestartLoader with the same LoaderId then replaces those
                        // arguments with the typed query, so the query is what loads.
                        ReloadData();
                        base.ReloadData();
                        try
                        {
                            Bundle arguments = GridGuideLoader.NewBundle(_channelFilter, e.NewText);
                            LoaderManager.RestartLoader(LoaderId, arguments, this);
                        }
                        catch (System.Exception ex)
                        {
                        }
                        _searchView.ClearFocus();
                    };
                    _searchView.QueryHint = "Type channel name or press close";
                    // Closing the search hides it and reloads without a query, which brings back
                    // every channel that passes the genre filter.
                    _searchView.Close += (sender, e) =>
                    {
                        _searchView.Visibility = ViewStates.Gone;
                        _searchView.ClearFocus();
                        ReloadData();
                    };
                }
                else if(_searchButton != null)
                {
                    _searchButton.Visibility = ViewStates.Gone;
                }
                //Jump to Channel EPG
                if (Toggle.IsEnabled("JumpChannelEPG"))
                {
                    _lcnEditText = view.FindViewById<EditText>(Resource.Id.editText_channel_pick);
                    _buttonLcn.Click += (sender, e) =>
                    {
                        // Opening the box also scrolls the grid back to the top by its current
                        // offset. The jump below relies on this, because it scrolls relatively
                        // from the top.
                        _lcnEditText.Visibility = ViewStates.Visible;
                        _lcnEditText.FocusableInTouchMode = true;
                        showSoftKeyboard(_lcnEditText);
                        _recycler.SmoothScrollBy(0, -_recycler.ComputeVerticalScrollOffset());
                    };
                    _lcnEditText.TextChanged += (sender, e) =>
                    {
                        // Acts only once exactly three characters are typed. For example, "1" and
                        // "10" are ignored, while "101" is looked up by channel number.
                        if (string.IsNullOrEmpty(e.Text.ToString()))
                            return;
                        if (e.Text.Count() != 3)
                            return;
                        int channelIndex;
                        bool foundChannel = _adapter.GetChannelIndexForLcn(e.Text.ToString(), out channelIndex);
                        if (foundChannel)
                        {
                            // The jump distance is the row index times the row height. For
                            // example, index 12 with ItemHeight 150 scrolls 1800 px down from the
                            // top.
                            int yMovement = channelIndex * _layoutManager.ItemHeight;
                            hideSoftKeyboard();
                            // After the keyboard is hidden, it waits 1000 ms before scrolling.
                            // Clearing the text afterwards raises TextChanged again with empty
                            // text, which returns early.
                            Handler handler = new Handler();
                            Action delayed = () =>
                            {
                                _recycler.SmoothScrollBy(0, yMovement);
                                _lcnEditText.Text = string.Empty;
                                _lcnEditText.Visibility = ViewStates.Gone;
                                _lcnEditText.ClearFocus();
                            };
                            handler.PostDelayed(delayed, 1000L);
                        }
                        else
                        {
                            // An unknown three-digit number shows a toast, and the box stays open
                            // for another try.
                            Toast.MakeText(Context, "Invalid channel number", ToastLength.Short).Show();
                        }
                    };
                }
                else if(_buttonLcn != null)
                {
                    _buttonLcn.Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void hideSoftKeyboard()
        {
            // Uses the focused view's window token; when nothing has focus, the keyboard is left
            // as it is.
            View view = Activity.CurrentFocus;
            if (view != null)
            {
                var imm = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(view.WindowToken, 0);
            }
        }

        public void showSoftKeyboard(View view)
        {
            var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            // Focus is requested first, so the input method has a target view to open for.
            view.RequestFocus();
            inputMethodManager.ShowSoftInput(view, 0);
        }

        public override void ReloadData()
        {
            // Restarts the loader with the current filter and no query, so any active channel-name
            // search is dropped. An exception from the restart is caught.
            base.ReloadData();
            try
            {
                Bundle arguments = GridGuideLoader.NewBundle(_channelFilter);
                LoaderManager.RestartLoader(LoaderId, arguments, this);
            }
            catch (System.Exception ex)
            {
            }
            
        }

        #region Filter

        private void InitFilterSidebar(Bundle savedInstanceState)
        {
            // A layout without the sidebar container uses FilterActivity instead, so there is
            // nothing to set up here.
            if (_filterFragmentContainer == null)
                return;

            if (savedInstanceState == null)
            {
                // The filter fragment is built from the genre list with the current filter
                // preselected.
                FilterSectionModel[] sections = GetFilterModels();

                FilterFragment fragment = FilterFragment.NewInstance(sections);
                var transaction = ChildFragmentManager.BeginTransaction();
                transaction.Add(Resource.Id.fragment_grid_tvguide_filter_constraint_container, fragment);
                transaction.Commit();
            }

            // A restored open sidebar is shown again without the slide animation.
            if (_sidebarExpanded)
            {
                ExpandSidebar(false);
            }
        }
        private void InitCalendarButton(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                TvGuideGridCalendarFragment fragment = new TvGuideGridCalendarFragment();
                var transaction = ChildFragmentManager.BeginTransaction();
                transaction.Add(Resource.Id.fragment_grid_tvguide_calendar, fragment);
                transaction.Commit();
            }
        }

        private void UpdateFilterButton()
        {
            // The filter indicator is updated only when the host is HomeActivity.
            if (Activity is Home.HomeActivity homeActivity)
            {
                homeActivity.SetFilter(HasFilter);
            }

        }

        public override void OnStop()
        {
            // Undoes what OnStart set up: both messenger subscriptions are removed, and the
            // day-list queue is stopped and emptied.
            if (_messenger != null)
            {
                _messenger.Unsubscribe(this, "ShortMaintenanceTimerElapsed");
                _messenger.Unsubscribe(this, "SyncComplete");
            }

            if (_getDayListQueue != null)
            {
                _getDayListQueue.StopAndClear();
            }

            base.OnStop();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Only the filter and the sidebar state survive recreation; the search query and
            // scroll position are not stored here.
            outState.PutString(ChannelFilter, _channelFilter);
            outState.PutBoolean(SidebarExpanded, _sidebarExpanded);
        }

        public override void OnStart()
        {
            base.OnStart();

            if (_getDayListQueue != null)
            {
                // The queue delivers fetched events to GetDayListCallback.
                _getDayListQueue.Start(GetDayListCallback);
            }

            if (_messenger != null)
            {
                // Both callbacks are posted to the recycler so they run on the main thread. The
                // maintenance tick passes the current UTC time to the adapter, and a sync arms the
                // scroll-to-now flag.
                _messenger.Subscribe(this, "ShortMaintenanceTimerElapsed", () => _recycler.Post(UpdateCurrentTime));
                _messenger.Subscribe(this, "SyncComplete", () => _recycler.Post(OnSyncComplete));
            }
        }

        private void OnSyncComplete()
        {
            // Only sets the flag. The loader's own SyncComplete subscription triggers the reload,
            // and the Bind that follows performs the scroll.
            _shouldGoToNow = true;
        }

        private void UpdateCurrentTime()
        {
            _adapter.UpdateCurrentTime(DateTime.UtcNow);
        }

        public void FilterClick()
        {
            // With the sidebar container present, the click toggles the sidebar; otherwise
            // FilterActivity is started for a result on the host activity.
            if (_filterFragmentContainer != null)
            {
                HandleFilterClick_Sidebar();
            }
            else
            {
                HandleFilterClick_NewActivity();
            }
        }

        private void HandleFilterClick_NewActivity()
        {
            FilterSectionModel[] models = GetFilterModels();

            // The activity receives the guide title, the filter theme and the current filter
            // sections with the active item selected.
            Intent intent = FilterActivity.CreateStartIntent(Context, Resource.String.guide_title, Resource.Style.Theme_Brirolin_Filter, models);
            Activity.StartActivityForResult(intent, FilterRequestCode);
        }

        private void HandleFilterClick_Sidebar()
        {
            if (_sidebarExpanded)
                CollapseSidebar();
            else
                ExpandSidebar();
        }

        /// <summary>
        /// Tapping the cover outside the open sidebar closes it.
        /// </summary>
        private void Layout_OnClick(object sender, EventArgs e)
        {
            CollapseSidebar();
        }

        private void ExpandSidebar(bool animate = true)
        {
            // The cover view catches taps outside the sidebar. Its click handler is attached here
            // and detached on collapse, so it is not added twice across open and close cycles.
            _sidebarExpanded = true;

            View v = _view.FindViewById(Resource.Id.expand_cover);
            if (v != null)
            {
                v.Click += Layout_OnClick;
                v.Visibility = ViewStates.Visible;
            }

            if (animate)
            {
                // BeginDelayedTransition must be called before the visibility change, so the
                // change animates as a slide from the right edge.
                var slide = new Slide((int)GravityFlags.Right);
                slide.AddTarget(_filterFragmentContainer);
                slide.SetDuration(SidebarAnimateInDurationMs);
                slide.SetInterpolator(new LinearOutSlowInInterpolator());
                TransitionManager.BeginDelayedTransition(_constraintLayout, slide);
            }
            _filterFragmentContainer.Visibility = ViewStates.Visible;
        }

        private void CollapseSidebar(bool animate = true)
        {
            // Mirrors ExpandSidebar, but with a shorter duration and an accelerating interpolator
            // for the exit.
            _sidebarExpanded = false;

            View v = _view.FindViewById(Resource.Id.expand_cover);
            if (v != null)
            {
                v.Click -= Layout_OnClick;
                v.Visibility = ViewStates.Gone;
            }

            if (animate)
            {
                var slide = new Slide((int)GravityFlags.Right);
                slide.AddTarget(_filterFragmentContainer);
                slide.SetDuration(SidebarAnimateOutDurationMs);
                slide.SetInterpolator(new FastOutLinearInInterpolator());
                TransitionManager.BeginDelayedTransition(_constraintLayout, slide);
            }
            _filterFragmentContainer.Visibility = ViewStates.Gone;
        }

        private FilterSectionModel[] GetFilterModels()
        {
            // The first item is always "everything", followed by one item per genre name, so the
            // array is never empty.
            List<GenreRow> genres = _channelRepository.GetGenresFilteredSync();

            FilterItemModel[] items = new[] { new FilterItemModel { Title = Resources.GetString(Resource.String.common_filter_everything) } }
                .Union(genres.Select(GenreRowToFilterItemModel))
                .ToArray();

            if (items != null && items.Count() > 0)
            {
                // The selected item is the one whose title matches the current filter ignoring
                // case, and otherwise the "everything" item. For example, filter "Film" selects an
                // item titled "film".
                FilterItemModel selectedItem = items[0];
                if (_channelFilter != null)
                {
                    FilterItemModel item = items.FirstOrDefault(i => string.Equals(_channelFilter, i.Title, StringComparison.InvariantCultureIgnoreCase));
                    if (item != null)
                        selectedItem = item;
                }
                selectedItem.IsSelected = true;
            }

            // A single section holds every filter item.
            FilterSectionModel[] sections = new[]
            {
                new FilterSectionModel { Title = Resources.GetString(Resource.String.tv_guide_group_filter), Items = items }
            };

            return sections;
        }

        private FilterItemModel GenreRowToFilterItemModel(GenreRow row)
        {
            return new FilterItemModel { Title = row.Name };
        }

        /// <summary>
        /// Collapsing is delayed by 200 ms so the selection can be seen in the sidebar before it
        /// slides away. Without a sidebar (a phone) the choice came from FilterActivity.
        /// </summary>
        void IFilterFragmentCallback.OnItemSelected(string section, string item, int? id)
        {
            // The filter is applied first, so the reload starts while the sidebar is still
            // visible.
            HandleFilterChange(item);
            if (_filterFragmentContainer == null)
            {
                return;
            }

            _recycler.PostDelayed(() =>
            {
                _sidebarExpanded = false;
                CollapseSidebar();
            }, SidebarAnimateOutDelayMs);
        }

        public void HandleFilterChange(string newChannelFilter)
        {
            // Choosing the "everything" label clears the filter by storing null; any other title
            // becomes the genre filter.
            _channelFilter = newChannelFilter == Resources.GetString(Resource.String.common_filter_everything)
                ? null
                : newChannelFilter;

            UpdateFilterButton();

            // Restarts the loader with the new filter and no query, so an active search is
            // dropped. The scrollToNow flag is false.
            Bundle arguments = GridGuideLoader.NewBundle(_channelFilter, scrollToNow: false);
            LoaderManager.RestartLoader(LoaderId, arguments, this);
        }

        private string[] GetCalendarItems()
        {
            // Builds one label per day offset. For example, i = 0 gives offset -7, i = 7 gives
            // today and i = 14 gives offset 7. Offsets -1, 0 and 1 use localised words, and the
            // rest format the converted date plus six hours as "ddd MMM d".
            string[] calendarItems = new string[OffsetCount];
            for (int i = 0; i < OffsetCount; i++)
            {
                int dayOffset = i + OffsetStart;

                DateTime dayEndTime = _offsetConverter.ConvertToLocalTime(dayOffset).Date.AddHours(06);

                string display;
                if (dayOffset == 0)
                    display = GetString(Resource.String.tv_guide_today);
                else if (dayOffset == 1)
                    display = GetString(Resource.String.tv_guide_tomorrow);
                else if (dayOffset == -1)
                    display = GetString(Resource.String.tv_guide_yesterday);
                else
                    display = dayEndTime.ToString(DayCellFormatString);

                calendarItems[i] = display;
            }
            return calendarItems;
        }
        void ITvGuideCalendarCallback.NavigateToDayOffset(int dayOffset)
        {
            // Keeps the time of day at the start of the visible range and moves to the chosen day.
            // For example, with the view starting at 21:30 and offset 2, it scrolls to 21:30 two
            // days from now.
            DateTime startVisible;
            DateTime stopVisible;
            _layoutManager.GetVisibleDates(out startVisible, out stopVisible);

            DateTime newTime = DateTime.Now.AddDays(dayOffset);
            DateTime currentTime = MergeDates(newTime, startVisible);

            // The scroll target is applied during the next layout pass, which RequestLayout
            // triggers.
            _layoutManager.ScrollToOnNextLayout = currentTime;
            _layoutManager.RequestLayout();
        }
        private DateTime MergeDates(DateTime day, DateTime hours)
        {
            // The date comes from the first argument and the time from the second. Milliseconds
            // are dropped, and the result has unspecified DateTimeKind.
            return new DateTime(day.Year, day.Month, day.Day, hours.Hour, hours.Minute, hours.Second);
        }

        #endregion

        private void Adapter_OnBindPlaceholder(PlaceholderModel placeholder)
        {
            // A placeholder already queued or loaded is skipped, so rebinding a visible row does
            // not enqueue it twice.
            if (placeholder.IsQueued || placeholder.IsLoaded)
                return;

            placeholder.IsQueued = true;
            _getDayListQueue.Enqueue(placeholder);
        }

        private void Adapter_OnUnbindPlaceholder(PlaceholderModel placeholder)
        {
            // Note that we don't dequeue it here because recently-removed placeholders are more likely to become visible again
            placeholder.IsQueued = false;
        }

        private void GetDayListCallback(PlaceholderModel placeholder, Brirolin.Shared.Models.Event[] events)
        {
            // Null events leave the placeholder unloaded, so a later bind can retry it. A result
            // for an already-loaded placeholder is discarded.
            placeholder.IsQueued = false;

            if (events == null || placeholder.IsLoaded)
                return;

            placeholder.IsLoaded = true;

            // ToArray to materialize before going back to main thread
            EventModel[] eventModels = events.Select(EventToEventModel).ToArray();

            // The adapter is changed only on the main thread, through the recycler's Post.
            _recycler.Post(() => _adapter.AddEventsForPlaceholder(placeholder, eventModels));
        }

        private static EventModel EventToEventModel(Brirolin.Shared.Models.Event evt)
        {
            EventModel eventModel = new EventModel();
            eventModel.LocalId = evt.localId;
            eventModel.StartUtc = evt.Start;
            // The displayed start time is local, formatted as HH:mm. For example, 19:00 UTC in a
            // UTC+1 zone shows "20:00".
            eventModel.StartTimeToDisplay = evt.Start.ToLocalTime().ToString(TimeFormatString);
            eventModel.EndUtc = evt.End;
            eventModel.Name = evt.name;
            // The on-demand window comes from optional tstv strings; a missing value gives null.
            eventModel.OnDemandStartUtc = GetOnDemandDate(evt?.tstv?.availabilityStart);
            eventModel.OnDemandEndUtc = GetOnDemandDate(evt?.tstv?.availabilityEnd);
            eventModel.Event = evt;

            return eventModel;
        }

        private static DateTime? GetOnDemandDate(string unixTimestamp)
        {
            try
            {
                // The string holds seconds since the Unix epoch. Empty or non-numeric text, such
                // as "abc", gives null because the parse exception is caught.
                if (string.IsNullOrEmpty(unixTimestamp))
                    return null;

                long time = long.Parse(unixTimestamp);

                return time.FromUnixTimestampSeconds();
            }
            catch
            {
                return null;
            }
        }

        private void Adapter_EventItemClick(object sender, EventModel eventModel)
        {
            Brirolin.Shared.Models.Event evt = eventModel?.Event;
            // A service id of 0 is treated as having no channel, so nothing opens.
            if (evt == null || evt.svcId == 0)
                return;

            int channelIndex;
            if (!_adapter.GetChannelIndexForSvcId(evt.svcId, out channelIndex))
                return;

            ChannelModel channel = _adapter.GetChannel(channelIndex);
            // Collects the channel's events for the same day offset as the tapped one. Its
            // position in that list tells the zoom view which event to open.
            List<Brirolin.Shared.Models.Event> zoomEvents = channel.Events.Select(e => e.Event).Where(e => e != null && e.DayOffset == evt.DayOffset).ToList();

            int clickIndex = zoomEvents.IndexOf(evt);
            if (clickIndex == -1)
                return;

            Intent intent = new Intent(Context, typeof(Zoom.ZoomActivity));
            intent.PutExtra("themeId", Enums.ThemeFlags.TvGuide);
            intent.PutExtra("titleId", Resource.String.guide_title);
            string data = Zoom.ZoomActivity.MarshallEvents(zoomEvents, clickIndex);
            intent.PutExtra("eventList", data);

            StartActivity(intent);
        }

        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            // The id is not checked, because this class uses the single LoaderId.
            return new GridGuideLoader(Context, args);
        }

        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
        {
            // A null wrapper or result, for example from Load when no arguments were given, leaves
            // the grid as it is.
            JavaObjectWrapper<GridGuideLoaderResult> wrapper = data as JavaObjectWrapper<GridGuideLoaderResult>;
            if (wrapper == null)
                return;

            GridGuideLoaderResult result = wrapper.Obj;
            if (result == null)
                return;

            // Post to main thread to make sure binding happens on main thread
            _recycler.Post(() => Bind(result));
        }

        private void Bind(GridGuideLoaderResult result)
        {
            var toggle = ServiceLocator.Container.Resolve<IFeatureToggles2>();
            // The scroll-to-now request is consumed by the first Bind after it is set; later Binds
            // keep the position.
            if (_shouldGoToNow)
            {
                _layoutManager.ScrollToOnNextLayout = DateTime.UtcNow.AddMinutes(NavigateToNowOffset);
                _shouldGoToNow = false;
            }
            if (result.Channels != null && result.Channels.Count > 0)
            {
                // The adapter is fully reset with days, time cells, channels, recording states and
                // the current UTC time.
                _adapter.Reset(result.Days, result.Times, result.Channels, result.RecordedEvents, DateTime.UtcNow);
                var showQV = _settings.ReadBool("tv_grid_guide_quick_view");
                // ReadBool returns null until the flag is first written, so the popup stays
                // visible until the quick view image has been tapped.
                _popup.Visibility = showQV == null ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                // With an empty channel list, the grid keeps its previous data. When search is
                // enabled, a toast appears and the search text is cleared without resubmitting.
                if (toggle.IsEnabled("SearchEPG") == false)
                {
                    return;
                }
                Toast.MakeText(Context, "No channels found, please try again", ToastLength.Short).Show();
                if (_searchView != null)
                {
                    _searchView.SetQuery("", false);
                }

            }
        }



        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {

        }

        /// <summary>
        /// Builds the grid skeleton on a background thread: days, time cells and filtered channels,
        /// each channel with one placeholder per day. It subscribes to SyncComplete on the first
        /// Load, so a sync triggers a reload with the same arguments.
        /// </summary>
        private class GridGuideLoader : BaseAsyncLoader<GridGuideLoaderResult>
        {
            private IMessenger _messenger;

            private Bundle _args;
            private DateTime? _lastFullReload;
            private GridGuideLoaderResult _lastResult;

            public GridGuideLoader(Context context, Bundle args)
                : base(context)
            {
                _args = args;
            }

            /// <summary>
            /// A null filter or query means no filtering by genre or name.
            /// </summary>
            public static Bundle NewBundle(string filter, string query = null, bool scrollToNow = true)
            {
                Bundle bundle = new Bundle();
                bundle.PutString(ChannelFilter, filter);
                bundle.PutString(ChannelQuery, query);
                bundle.PutBoolean(ScrollToNow, scrollToNow);

                return bundle;
            }

            protected override void OnReset()
            {
                base.OnReset();

                // Removes the SyncComplete subscription when the loader is reset.
                _messenger?.Unsubscribe(this, "SyncComplete");
            }

            private void OnSyncComplete()
            {
                // OnContentChanged asks the loader framework to load again while the loader is
                // started.
                OnContentChanged();
            }

            protected override JavaObjectWrapper<GridGuideLoaderResult> Load()
            {
                // Without arguments there is nothing to build, and OnLoadFinished ignores the
                // null.
                if (_args == null)
                    return null;

                // Subscribes once per loader instance, on its first load.
                if (_messenger == null)
                {
                    _messenger = ServiceLocator.Container.Resolve<IMessenger>();
                    _messenger.Subscribe(this, "SyncComplete", OnSyncComplete);
                }

                _lastFullReload = DateTime.UtcNow;
                _lastResult = new GridGuideLoaderResult();

                // Initialize day cells
                IDayOffsetConverter offsetConverter = ServiceLocator.Container.Resolve<IDayOffsetConverter>();
                List<DayModel> days = _lastResult.Days = new List<DayModel>();
                List<TimeModel> times = _lastResult.Times = new List<TimeModel>();
                // Evaluates to -7 + 15 = 8, an exclusive bound, so the loop covers offsets -7
                // through 7 (15 days). Each day runs from the converter's local start of its
                // offset to the start of the next offset, in UTC.
                const int dayCount = OffsetStart + OffsetCount;
                for (int dayOffset = OffsetStart; dayOffset < dayCount; dayOffset++)
                {
                    DayModel dayModel = new DayModel
                    {
                        StartUtc = offsetConverter.ConvertToLocalTime(dayOffset).ToUniversalTime(),
                        EndUtc = (offsetConverter.ConvertToLocalTime(dayOffset + 1)).ToUniversalTime(),
                        Display = GetDayDisplayForOffset(dayOffset)
                    };
                    days.Add(dayModel);

                    // Time cells step through the day in 30-minute intervals. A 24-hour day gives
                    // 48 cells and a 23-hour day gives 46. If a day's span is not a multiple of 30
                    // minutes, its last cell ends past EndUtc.
                    for (DateTime startUtc = dayModel.StartUtc; startUtc < dayModel.EndUtc; startUtc = startUtc.AddMinutes(TimeCellIntervalMins))
                    {
                        TimeModel timeModel = new TimeModel
                        {
                            StartUtc = startUtc,
                            EndUtc = startUtc.AddMinutes(TimeCellIntervalMins),
                            Display = startUtc.ToLocalTime().ToString(TimeFormatString)
                        };
                        times.Add(timeModel);
                    }
                }

                IChannelRepository channelRepository = ServiceLocator.Container.Resolve<IChannelRepository>();
                IDeepLinkRepository deepLinkRepository = ServiceLocator.Container.Resolve<IDeepLinkRepository>();

                // Execute queries in parallel
                Task<List<ChannelRow>> channels = channelRepository.GetFiltered();
                Task<HashSet<int>> episodeChannels = deepLinkRepository.GetEpisodeChannels();
                Task<HashSet<int>> simulcastChannels = deepLinkRepository.GetSimulcastChannels();
                Task.WaitAll(channels, episodeChannels, simulcastChannels);

                // Extract channels from tasks
                List<ChannelRow> channelRows = channels.Result;
                HashSet<int> episodeLookup = episodeChannels.Result;
                HashSet<int> simulcastLookup = simulcastChannels.Result;

                string filter = _args.GetString(ChannelFilter);
                List<ChannelModel> channelModels = _lastResult.Channels = new List<ChannelModel>();

                string query = _args.GetString(ChannelQuery);

                // Channels are added in ascending channel-number order. The genre must match
                // ignoring case, and the query must be a case-insensitive substring of the name.
                // For example, "news" matches "World News".
                foreach (ChannelRow channelRow in channelRows.OrderBy(r => r.Lcn))
                {
                    if (filter != null && !string.Equals(filter, channelRow.Genre, StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    if (query != null && !channelRow.Name.ToLower().Contains(query.ToLower()))
                        continue;

                    ChannelModel channelModel = new ChannelModel()
                    {
                        SvcId = channelRow.Id,
                        EpisodeDeepLink = episodeLookup.Contains(channelRow.Id),
                        SimulcastDeepLink = simulcastLookup.Contains(channelRow.Id),
                        DisplayNumber = channelRow.Lcn.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        ImageUrl = channelRow.LogoUrl
                    };
                    channelModels.Add(channelModel);

                    // Create placeholders
                    for (int dayOffset = OffsetStart; dayOffset < dayCount; dayOffset++)
                    {
                        PlaceholderModel placeholder = new PlaceholderModel()
                        {
                            SvcId = channelRow.Id,
                            StartUtc = offsetConverter.ConvertToLocalTime(dayOffset).ToUniversalTime(),
                            EndUtc = offsetConverter.ConvertToLocalTime(dayOffset + 1).ToUniversalTime(),
                            DayOffset = dayOffset
                        };
                        channelModel.Placeholders.Add(placeholder);
                    }
                }

                IRecordingManager recordingManager = ServiceLocator.Container.Resolve<IRecordingManager>();
                // The recording states are awaited with .Result, blocking the loader thread.
                var recordings = recordingManager.GetRecordingStates();
                _lastResult.RecordedEvents = recordings.Result;
                // The result is wrapped so it can pass through the loader API as a Java object.
                return new JavaObjectWrapper<GridGuideLoaderResult> { Obj = _lastResult };
            }

            /// <summary>
            /// Uses the same labels as GetCalendarItems, except that other days are formatted from
            /// DateTime.Today plus the offset instead of through the offset converter.
            /// </summary>
            private string GetDayDisplayForOffset(int offset)
            {
                if (offset == 0)
                {
                    return Context.Resources.GetString(Resource.String.tv_guide_today);
                }
                else if (offset == -1)
                {
                    return Context.Resources.GetString(Resource.String.tv_guide_yesterday);
                }
                else if (offset == 1)
                {
                    return Context.Resources.GetString(Resource.String.tv_guide_tomorrow);
                }
                else
                {
                    DateTime day = DateTime.Today.AddDays(offset);
                    return day.ToString(DayCellFormatString);
                }
            }
        }

        /// <summary>
        /// Carries the loader's output to Bind: the day and time axes, the channels with their
        /// placeholders, and the recording states.
        /// </summary>
        private class GridGuideLoaderResult
        {
            public List<DayModel> Days { get; set; }
            public List<TimeModel> Times { get; set; }
            public List<ChannelModel> Channels { get; set; }
            public System.Collections.Generic.Dictionary<string, Shared.Enums.RecordingState> RecordedEvents { get; set; }
            public DateTime? ScrollToDateTime { get; set; }
        }

        private class LowerFlingListener : RecyclerView.OnFlingListener
        {
            /// <summary>
            /// Holds the recycler weakly, so the listener does not keep the view alive.
            /// </summary>
            private readonly WeakReference<RecyclerView> _recyclerViewRef;
            private readonly int _maxFlingVelocity;

            public LowerFlingListener(RecyclerView recyclerView)
            {
                _recyclerViewRef = new WeakReference<RecyclerView>(recyclerView);
                // One fifth of the platform maximum. For example, 8000 gives a limit of 1600.
                _maxFlingVelocity = recyclerView.MaxFlingVelocity / 5;
            }

            /// <summary>
            /// Clamps each axis to the limit and keeps its sign. For example, -3000 becomes -1600.
            /// When clamping happens, it starts the fling itself and returns true, so RecyclerView
            /// skips its own. The nested call then sees values within the limit and returns false.
            /// </summary>
            public override bool OnFling(int velocityX, int velocityY)
            {
                bool bModified = false;

                int absVelocityX = System.Math.Abs(velocityX);
                int absVelocityY = System.Math.Abs(velocityY);

                if (absVelocityX > _maxFlingVelocity)
                {
                    velocityX = _maxFlingVelocity * System.Math.Sign(velocityX);
                    bModified = true;
                }

                if (absVelocityY > _maxFlingVelocity)
                {
                    velocityY = _maxFlingVelocity * System.Math.Sign(velocityY);
                    bModified = true;
                }

                if (bModified)
                {
                    _recyclerViewRef.TryGetTarget(out RecyclerView recyclerView);
                    recyclerView?.Fling(velocityX, velocityY);
                }

                return bModified;
            }
        }
    }
}
