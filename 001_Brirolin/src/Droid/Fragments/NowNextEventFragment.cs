/*
 * Lists the current or the next event on every channel, depending on the listing type read from
 * Arguments in OnAttach. The host fragment tagged "tvguide" must implement INowNextParent and
 * IEventFragmentParent. It supplies the ScrollBroadcasterMkTwo this list registers with, the
 * channel list and the loading indicator. RefreshAdapter rebuilds the adapter from the network
 * repository when connected, or from local storage otherwise, adds recording states and restores
 * the scroll position. It runs when the view is created, when connectivity returns, and on resume
 * when the data is empty or stale. A down touch on a row reports that row's channel to the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Adapters;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace Brirolin.Droid.Fragments
{
    public class NowNextEventFragment : BaseEventFragment<Event>
    {
        public const string ProgrammeListingType = "programme_listing_type";
        public const string HideScrollbarsKey = "HideScrollbars";
        private NowNextEventsAdapter _adapter;
        private EventFragmentType _listingType;
        private INowNextParent _callback;
        private IEventFragmentParent _parent;
        private ITvGuideFragmentHost _tvGuideParent;
        private ScrollBroadcasterMkTwo _scrollBroadcaster;
        /// <summary>
        /// Fetched from the host on first use; OnAttach also sets it, so it is normally present
        /// already.
        /// </summary>
        protected override ScrollBroadcasterMkTwo ScrollBroadcaster
        {
            get
            {
                return _scrollBroadcaster ?? (_scrollBroadcaster = _callback.GetScrollBroadcaster());
            }
        }

        private IPairingManager _pairingManager;
        private IRecordingManager _recordingManager;
        /// <summary>
        /// Used only to check for a signed-in user before recording states are reloaded.
        /// </summary>
        protected IJanRainClient Jump;

        public override BaseEventAdapter<Event> Adapter
        {
            get
            {
                return _adapter;
            }
        }

        public int SelectedServiceId { get; set; }
        public bool NoImages { get; set; }
        private ListView _listView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Jump = ServiceLocator.Container.Resolve<IJanRainClient>();
            _recordingManager = ServiceLocator.Container.Resolve<IRecordingManager>();
            _pairingManager = ServiceLocator.Container.Resolve<IPairingManager>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Scrollbars stay visible when Arguments is missing or lacks the key.
            var hideScrollbars = false;
            if (Arguments != null)
            {
                hideScrollbars = Arguments.GetBoolean(HideScrollbarsKey);
            }

            var view = inflater.Inflate(Resource.Layout.now_next_with_list, container, false);
            _listView = view.FindViewById<ListView>(Resource.Id.now_next_list);
            _listView.VerticalScrollBarEnabled = !hideScrollbars;

            SetupList();
            // Subscribed here and removed in OnDestroyView, giving one subscription per view
            // lifetime.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
            return view;
        }

        private void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only a reconnection reloads; losing the connection leaves the current list in place.
            if (e.IsConnected)
            {
                RefreshAdapter();
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Unregisters the list added to the broadcaster in SetupList.
            ScrollBroadcaster.RemoveList(_listView);
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }

        public override void OnAttach(Android.Content.Context activity)
        {
            base.OnAttach(activity);

            // The context must be a HomeActivity; otherwise a is null and the lookup below throws.
            var a = activity as Views.Home.HomeActivity;
            var tvGuideFragment = a.SupportFragmentManager.FindFragmentByTag("tvguide");

            // Arguments must be set here, unlike in OnCreateView, which checks for null.
            _listingType = (EventFragmentType)Arguments.GetInt(ProgrammeListingType);
            _tvGuideParent = tvGuideFragment as ITvGuideFragmentHost;
            // Reports itself to the host only when nested directly inside it.
            if (_tvGuideParent != null && ParentFragment == tvGuideFragment)
            {
                _tvGuideParent.OnAttached(this);
            }

            _callback = tvGuideFragment as INowNextParent;
            if (_callback == null)
                throw new Java.Lang.ClassCastException("Hosting Activity must implement INowNextParent");

            _parent = tvGuideFragment as IEventFragmentParent;
            if (_parent == null)
                throw new Java.Lang.ClassCastException("Hosting Activity must implement IEventFragmentParent");

            // Cached now so the ScrollBroadcaster getter already has a value when SetupList runs
            // from OnCreateView.
            _scrollBroadcaster = _callback.GetScrollBroadcaster();
        }

        public override void OnResume()
        {
            base.OnResume();

            // There is nothing to refresh until the first adapter has been built.
            if (_adapter == null)
            {
                return;
            }

            // Empty or stale data gets a full reload; otherwise the events are kept and only the
            // recording markers are refreshed.
            if (_adapter.IsEmpty || _adapter.IsDataStale())
            {
                RefreshAdapter();
            }
            else
            {
                LoadRecordingState();
            }
        }

        public void UpdateScrollPosition(ScrollPosition position)
        {
            // Restores a row index and pixel offset from the top; it is ignored before the
            // activity, the list or the position exists.
            if (Activity != null && _listView != null && position != null)
            {
                _listView.SetSelectionFromTop(position.Position, position.Top);
            }
        }

        void SetupList()
        {
            if (!IsActivityActive())
            {
                return;
            }

            if (ScrollBroadcaster != null)
            {
                // OnListviewDown is passed as the MotionEvent callback for this list.
                ScrollBroadcaster.AddList(_listView, OnListviewDown);
            }

            _listView.ItemClick += (sender, args) =>
            {
                // Clicks are dropped while the broadcaster has them disabled; OnListviewDown turns
                // them back on.
                if (!ScrollBroadcaster.IsClickEnabled)
                    return;
                
                Android.Util.Log.Debug("Scroll", "Fragment "+ _listingType.ToString() + " ItemClick callback triggered");

                // Skips the position lookup when there is no data.
                if (_adapter.IsEmpty) {
                    return;
                }

                var evt = _adapter[args.Position];
                StartEventDetailActivity(evt, args.View);
            };

            // Only the Next listing gets this divider, 4 dp tall (for example, 8 px at density 2).
            if (_listingType == EventFragmentType.Next)
            {
                _listView.Divider = ImageUtilites.GetDrawable(Context, Resource.Drawable.TvGuideNextDivider);
                _listView.DividerHeight = (int)(4f * Resources.DisplayMetrics.Density);
            }

            RefreshAdapter();
        }

        /// <summary>
        /// Re-enables clicks for each event passed in. On a down press, it finds the row under the
        /// finger and asks the host to select that event's channel.
        /// </summary>
        void OnListviewDown(MotionEvent e)
        {
            ScrollBroadcaster.IsClickEnabled = true;

            if (e.ActionMasked == MotionEventActions.Down)
            {
                var position = _listView.PointToPosition((int)e.GetX(), (int)e.GetY());
                var row = _listView.GetItemAtPosition(position);

                if(row != null)
                {
                    var evt = row.Cast<Event>();
                    _callback.OnChannelSelected(evt.svcId);
                }
            }
        }

        /// <summary>
        /// Shows the loading indicator, loads events and channels, then fetches recording states.
        /// It then replaces the adapter and restores the scroll position, with an activity check
        /// after the awaits.
        /// </summary>
        public override async void RefreshAdapter()
		{
            try
            {
                if (!IsActivityActive())
                { 
                    return;
                }

                if (_parent != null)
                {
                    _parent.ShowLoading(); 
                }

                // The source is chosen by connectivity at the moment of the call.
                var eventList = CrossConnectivity.Current.IsConnected ? await LoadData() : await LoadLocalData();
                var channelList = await _parent.GetChannels();

                // Starts from the broadcaster's shared position, but a list that already has an
                // adapter keeps its own current position.
                var scrollPosition = ScrollBroadcaster.ScrollPosition;
                if (_listView.Adapter != null)
                {
                    scrollPosition = _listView.GetScrollPosition();
                }

                if (!IsActivityActive())
                {
                    return;
                }

                // Fetched on every rebuild, without the sign-in and pairing checks that
                // LoadRecordingState applies.
                var recordedEvents = await _recordingManager.GetRecordingStates();

                if (IsActivityActive())
                {
                    _adapter = new NowNextEventsAdapter(Activity, channelList, eventList) { NoImages = NoImages, RecordedEvents = recordedEvents };
                    if (_listingType == EventFragmentType.Next && _adapter != null)
                    {
                        _adapter.ShowingNext = true;
                    }
                    _listView.Adapter = _adapter;

                    if (scrollPosition != null)
                    {
                        _listView.SetSelectionFromTop(scrollPosition.Position, scrollPosition.Top);
                    }
                }

                // This is skipped on the early returns above, so the loading indicator can stay
                // visible there.
                _parent.HideLoading(); 
            }
            catch (Exception ex)
            {
                // Any exception from loading or binding is logged here and the indicator hidden;
                // nothing else sees it, because the method is async void.
                Android.Util.Log.Error("NowNextEventFragment", "Refresh failed: " + ex);
                _parent?.HideLoading();
            }
        }

        public override Event GetFirstVisibleEvent()
        {
            // Returns null until an adapter is attached to the list.
            var source = _listView?.Adapter;
            if (source == null)
            {
                return null;
            }

            var scrollPosition = _listView.GetScrollPosition();
            return _adapter?[scrollPosition.Position];
        }

	    /// <summary>
	    /// Now maps to GetNowAll and Next to GetNextAll; any other type throws ArgumentException.
	    /// </summary>
	    async Task<List<Event>> LoadData()
	    {
	        var manager = ServiceLocator.Container.Resolve<IEPGRepository>();
	        switch (_listingType)
	        {
	            case EventFragmentType.Now:
	                return await manager.GetNowAll();
	            case EventFragmentType.Next:
                    return await manager.GetNextAll();
	            default:
                    throw new ArgumentException();
	        }
        }

        /// <summary>
        /// The offline counterpart reads from IEventManager; a null result stays null and is passed
        /// to the adapter as it is.
        /// </summary>
        async Task<List<Event>> LoadLocalData()
        {
            var manager = ServiceLocator.Container.Resolve<IEventManager>();
            switch (_listingType)
            {
                case EventFragmentType.Now:
                    var now = await manager.GetNowEvents();
                    return now?.ToList();
                case EventFragmentType.Next:
                    var next = await manager.GetNextEvents();
                    return next?.ToList();
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Moves the list by translation rather than a layout margin; OnFragmentSelected puts it
        /// back to 0.
        /// </summary>
        public override void SetTopMargin(int marginPx)
        {
            _listView.TranslationY = marginPx;
        }

        public override void OnFragmentSelected()
        {
            _listView.TranslationY = 0;
        }

        /// <summary>
        /// Refreshes only the recording markers, and only when an adapter exists, a user is signed
        /// in and the device is paired. Rows are redrawn without rebuilding the adapter.
        /// </summary>
        async void LoadRecordingState()
        {
            if (_adapter == null)
            {
                return;
            }

            if (Jump.SignedInUser == null)
            {
                return;
            }
            var isPaired = _pairingManager.IsPaired;
            if (!isPaired)
            {
                return;
            }

	        var recordedEvents = await _recordingManager.GetRecordingStates();
	        _adapter.RecordedEvents = recordedEvents;

            if (IsActivityActive())
            {
                _adapter?.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The contract the "tvguide" host must implement; OnAttach throws ClassCastException
        /// without it.
        /// </summary>
        public interface INowNextParent
        {
            void OnChannelSelected(int serviceId);
            void OnFragmentScrolled(ScrollPosition scrollPosition);
            void SetScrollingEnabled(bool enabled);
            ScrollBroadcasterMkTwo GetScrollBroadcaster();
        }
    }
}
