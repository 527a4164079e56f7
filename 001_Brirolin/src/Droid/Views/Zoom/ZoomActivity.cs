/*
 * Shows event details either as a swipeable pager of events or as a single event fragment, with
 * the choice made in OnCreate. When no service or event id arrives, the JSON event list that was
 * passed in or saved earlier feeds a ZoomFragmentPagerAdapter; otherwise one ZoomFragment is added
 * under a fixed tag and reused after recreation. Settings come from the saved-state bundle when
 * there is one and from the intent otherwise, and OnSaveInstanceState writes them back under the
 * same keys, re-serializing the adapter's current list. In the TV guide theme, scrolling near
 * either end of the pager fetches the neighbouring day's events and adds them at that end, and the
 * fetched day offsets are tracked in a sorted set. Large screens get padded pages with their
 * neighbours partly visible, and a queue of ids keeps the progress bar shown until every pending
 * load has been hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Net;
using Android.OS;
using Android.Support.Constraints;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Enums;
using Brirolin.Droid.Fragments;
using Brirolin.Droid.Models;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Details;
using Brirolin.Droid.Views.Home;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Plugin.Connectivity; 

namespace Brirolin.Droid.Views.Zoom
{
	[Activity(ParentActivity = typeof(HomeActivity))]
	public class ZoomActivity : BaseActivityWithRemoteControl, IZoomFragmentHost, IEventFragmentParent
	{
		/// <summary>
		/// These keys are shared by the intent extras, the saved-state bundle and the single
		/// fragment's arguments. The event list key carries the JSON written by MarshallEvents or
		/// MarshallAdapterState.
		/// </summary>
		public const string EventList = "eventList";
		public int ChosenTheme { get; private set; }

		private const string SingleTag = "SingleTag";

		public const string TitleId = "titleId";
		public const string ServiceId = "serviceId";
		public const string IsSinglePage = "isSinglePage";

		public const string EventId = "eventId";
		public const string LocalId = "localId";

		public const string Position = "position";
		public const string PageSeparation = "page_separation";

		protected int ThemeId;

		public const string GenreFilm = "film";
		public const string ThemeIdKey = "themeId";

		/// <summary>
		/// These two sizes are converted from dp to pixels before use; they are not used as raw
		/// pixels.
		/// </summary>
		private const int PageSeparationPx = 24;
		private const int TabPageWidthPortPx = 480;
		/// <summary>
		/// GetDayToLoad returns this value when there is no current item; it lies outside the
		/// EarliestDay to LatestDay range of -7 to 7.
		/// </summary>
		private const int DayUnavailable = -55;
		private const int MinimumVisibleEntries = 3;
		private const int LatestDay = 7;
		private const int EarliestDay = -7;

		private int _titleId;

		/// <summary>
		/// Day offsets whose events are already in the pager. The set is created as a SortedSet,
		/// and only for the TV guide theme, so its first element is the earliest loaded day.
		/// </summary>
		private ISet<int> _loadedDays;

		private int _serviceId;
		private int _eventId;
		private string _localId;
		private string _marshalledJson;
		private ZoomFragmentPagerAdapter _adapter;
		private ZoomFragment _currentFragment;
		private ViewPager _pager;
		private Android.Support.Constraints.ConstraintLayout _background;
		private Android.Support.V4.Widget.ContentLoadingProgressBar _progressbar;
		/// <summary>
		/// Ids of loads in progress; the progress bar is hidden only once this list is empty.
		/// </summary>
		private List<string> _loadingQueue;

		protected string ActivityName => GetParentName(ThemeId) + " Zoom";

		/// <summary>
		/// Ninety percent of the display height, used as the page body width in landscape; a
		/// display 1600 px high gives 1440.
		/// </summary>
		private int TabPageWidthLandPx
		{
			get
			{
				var dim = Resources.DisplayMetrics.HeightPixels;
				dim = (int)(dim * 0.9f);
				return dim;
			}
		}
		protected override void OnCreate(Bundle bundle)
		{
			if (bundle != null)
			{
				ThemeId = bundle.GetInt(ThemeIdKey, Resource.Style.RedTheme);
				_titleId = bundle.GetInt(TitleId, Resource.String.title_zoom);
				_serviceId = bundle.GetInt(ServiceId, 0);
				_eventId = bundle.GetInt(EventId, 0);
				_localId = bundle.GetString(LocalId, null);
				_marshalledJson = bundle.GetString(EventList, null);
			}
			else
			{
				ThemeId = Intent.GetIntExtra(ThemeIdKey, Resource.Style.RedTheme);
				_titleId = Intent.GetIntExtra(TitleId, Resource.String.title_zoom);
				_serviceId = Intent.GetIntExtra(ServiceId, 0);
				_eventId = Intent.GetIntExtra(EventId, 0);
				_localId = Intent.GetStringExtra(LocalId);
				_marshalledJson = Intent.GetStringExtra(EventList);
			}

			// The theme and title are applied before base.OnCreate so the activity's views are
			// created with the chosen theme.
			SetTheme(ThemeId);
			ChosenTheme = ThemeId;
			SetTitle(_titleId);

			_loadingQueue = new List<string>();
            base.OnCreate(bundle);

            // Both ids being 0 means a list was passed rather than one event, so the pager is
            // built from the JSON list.
            if (_serviceId == 0 && _eventId == 0)
		    {
		        SetupPager();
		    }
		    else
		    {
		        CreateZoomFragment(bundle);
		    }
		}

        public bool IsConnectionAvailable()
	    {
	        var connectivityManager = (ConnectivityManager) GetSystemService(ConnectivityService);
	        var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;

	        return activeNetworkInfo != null;
	    }

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutInt(ThemeIdKey, ThemeId);
			outState.PutInt(TitleId, _titleId);
			outState.PutInt(ServiceId, _serviceId);
			outState.PutInt(EventId, _eventId);
			outState.PutString(LocalId, _localId);

			// In pager mode the adapter may hold days added since launch, so its items are
			// serialized instead of the JSON received. Without an adapter, the received JSON is
			// saved unchanged.
			var events = _marshalledJson;
			if (_adapter != null)
			{
				events = MarshallAdapterState();
			}
			outState.PutString(EventList, events);
		}

		private void SetupPager()
		{
			var state = RetrieveMarshalledEvents(_marshalledJson);
			// With an empty list no layout is set and _adapter stays null.
			if (!state.Events.Any())
			{
				return;
			}

			SetContentView(Resource.Layout.zoom_pager_view);
			_pager = FindViewById<ViewPager>(Resource.Id.Pager);
			_progressbar = FindViewById<ContentLoadingProgressBar>(Resource.Id.Progress);
			_background = FindViewById<ConstraintLayout>(Resource.Id.DetailLayout);

			_adapter = new ZoomFragmentPagerAdapter(SupportFragmentManager, state.Events, ThemeId, _titleId);
			_pager.PageSelected += OnPageSelected;
			_pager.Adapter = _adapter;
			_pager.SetCurrentItem(state.SelectedItem, false);

			SetupThemeColors(ChosenTheme);

			// Only the TV guide theme grows the list by day, so only it listens for scrolling and
			// seeds the loaded days with the selected item's day offsets.
			if (ThemeFlags.TvGuide == ChosenTheme)
			{
				_pager.PageScrolled += PagerOnPageScrolled;
				_loadedDays = new SortedSet<int>();
				foreach (var day in state.SelectedItemDay)
				{
					_loadedDays.Add(day);
				}

			}

		    // This step reads _pager and _adapter, so it has to run after both are set.
		    ApplyTabletEffectsIfRequired();

            _offline = FindViewById<FrameLayout>(Resource.Id.offline_banner);
            HandleConnectivityChange(CrossConnectivity.Current.IsConnected, true);
        }

		private void SetupThemeColors(int theme)
		{
			if (theme == ThemeFlags.Showcase)
			{
				_background.SetBackgroundResource(Resource.Drawable.showcase_diagonal_gradient);
			}
			else if (theme == ThemeFlags.TvGuide)
			{
				_background.SetBackgroundResource(Resource.Drawable.epg_diagonal_gradient);
			}
			else if (theme == ThemeFlags.Search)
			{
				_background.SetBackgroundResource(Resource.Drawable.search_diagonal_gradient);
			}
			else if (theme == ThemeFlags.SavedItems)
			{
				_background.SetBackgroundResource(Resource.Drawable.savedItems_diagonal_gradient);
			}
		}

		private void CreateZoomFragment(Bundle bundle)
		{
			ZoomFragment zoomFragment = null;

			SetContentView(Resource.Layout.zoom_pager_view);
			_background = FindViewById<ConstraintLayout>(Resource.Id.DetailLayout);
			_progressbar = FindViewById<ContentLoadingProgressBar>(Resource.Id.Progress);
			SetupThemeColors(ChosenTheme);
			
			// After recreation the fragment manager restores the fragment itself, so it is found
			// by its tag instead of a second one being added.
			if (bundle != null)
			{
				zoomFragment = SupportFragmentManager.FindFragmentByTag(SingleTag) as ZoomFragment;
			}

			if (zoomFragment == null)
			{
				var fragmentBundle = new Bundle();
				fragmentBundle.PutInt(ThemeIdKey, ThemeId);
				fragmentBundle.PutInt(TitleId, _titleId);
				fragmentBundle.PutInt(ServiceId, _serviceId);
				fragmentBundle.PutInt(EventId, _eventId);
				fragmentBundle.PutString(LocalId, _localId);
				// The fragment gets the same values the activity read, plus a flag marking it as
				// the single page.
				fragmentBundle.PutBoolean(IsSinglePage, true);

				zoomFragment = new ZoomFragment { Arguments = fragmentBundle };

				var ft = SupportFragmentManager.BeginTransaction();
				ft.Add(Resource.Id.FragmentContainer, zoomFragment, SingleTag).Commit();
			}

			_currentFragment = zoomFragment;
            ApplySingleFragmentTabletEffectsIfRequired();
        }

		private string GetParentName(int theme)
		{
			if (theme == Resource.Style.TealishTheme)
			{
				return "Showcase";
			}
			if (theme == Resource.Style.BlackishTheme)
			{
				return "TV Guide";
			}
			if (theme == Resource.Style.PurpleTheme)
			{
				return "Search";
			}
			if (theme == Resource.Style.BlueTheme)
			{
				return "My TV";
			}
			return "Home";
		}

		private void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs pageSelectedEventArgs)
		{
			_currentFragment = _adapter.GetCachedFragment(pageSelectedEventArgs.Position);
			Analytics.SendEvent("Zoom Navigation", ActivityName, _adapter?.Items[pageSelectedEventArgs.Position]?.Name);
		}

		private void PagerOnPageScrolled(object sender, ViewPager.PageScrolledEventArgs pageScrolledEventArgs)
		{
			var day = GetDayToLoad(pageScrolledEventArgs.Position);
			if (day == DayUnavailable)
			{
				return;
			}
			LoadDayListIfRequired(day);
		}

		/// <summary>
		/// Picks the day that should be loaded. Within MinimumVisibleEntries of the start it picks
		/// the day before the current fragment's day, and within that many of the end it picks the
		/// day after, staying within -7 to 7; anywhere else it picks the current day. With 20
		/// pages, position 18 is at or past 17, so day 0 becomes 1; at position 2 with day -7, the
		/// result stays -7.
		/// </summary>
		private int GetDayToLoad(int position)
		{
			if (_currentFragment?.Item == null)
			{
				return DayUnavailable;
			}
			var day = _currentFragment.Item.DayOffset;
			if (position <= MinimumVisibleEntries)
			{
				if (day > EarliestDay)
				{
					day--;
				}

			}
			else if (position >= _adapter.Count - MinimumVisibleEntries)
			{
				if (day < LatestDay)
				{
					day++;
				}
			}
			return day;
		}

		/// <summary>
		/// The day is marked loaded before the fetch is awaited, so further scroll events during
		/// the request do not fetch it again.
		/// </summary>
		private async void LoadDayListIfRequired(int day)
		{
			if (_loadedDays.Contains(day))
			{
				return;
			}
			Log.Debug("ZoomPager", "Loading day {0}", day);

			_loadedDays.Add(day);

			var epgRepository = ServiceLocator.Container.Resolve<IEPGRepository>();
			var dayList = await epgRepository.GetDayList(_currentFragment.Item.svcId, day);
			var list =
				dayList.Select(i => new MarshalledEvent(i))
				.ToList();

			// A day earlier than every other loaded day is prepended, and the current item moves
			// forward by the added count so the same page stays in view: page 2 becomes page 12
			// after 10 events are added at the start. Any other new day is appended.
			if (day == _loadedDays.First())
			{
				var selectedItem = _pager.CurrentItem + list.Count;
				_adapter.AddRangeAtStart(list);
				_pager.SetCurrentItem(selectedItem, false);
			}
			else
			{
				_adapter.AddRangeAtEnd(list);
			}
		}

		public Task<List<Channel>> GetChannels()
		{
			return
				null;
		}

		/// <summary>
		/// Only one occurrence of id is removed, so an id shown twice needs two hides. The bar
		/// hides only when no ids remain, and a call with no id hides it whenever nothing is
		/// pending.
		/// </summary>
		public void HideLoading(string id = null)
		{
			if (id != null && _loadingQueue != null && _loadingQueue.Contains(id))
			{
				_loadingQueue.Remove(id);
			}

			if (_loadingQueue == null || _loadingQueue.Count == 0)
			{
				_progressbar.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Without an id nothing is queued, so a bar shown this way is hidden by the next
		/// HideLoading call made while the queue is empty.
		/// </summary>
		public void ShowLoading(string id = null)
		{
			if (id != null && _loadingQueue != null)
			{
				_loadingQueue.Add(id);
			}
			_progressbar.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Stores the page separation in the single fragment's arguments. It is 0 on phones or in
		/// portrait; on large landscape screens it is half the amount by which the width exceeds
		/// the height, never below 0. A 2560 × 1600 screen gives (2560 − 1600) / 2 = 480.
		/// </summary>
		private void ApplySingleFragmentTabletEffectsIfRequired()
		{
			var isTablet = (Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) >=
						   Android.Content.Res.ScreenLayout.SizeLarge;

			var isPortrait = Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait;

			if (!isTablet || isPortrait)
			{
				_currentFragment.Arguments.PutInt(PageSeparation, 0);
				return;
			}

			var displayMetrics = Resources.DisplayMetrics;

			var pageHeight = displayMetrics.HeightPixels;

			var screenWidth = displayMetrics.WidthPixels;

			int margin = (screenWidth - pageHeight) >> 1;
			if (margin <= 0)
			{
				margin = 0;
			}

			_currentFragment.Arguments.PutInt(PageSeparation, margin);
		}

		/// <summary>
		/// On large screens, pads the pager so each page gets the body width plus one separation on
		/// each side, with the neighbouring pages showing in the padding. In landscape on a 2560 ×
		/// 1600 screen at density 2, the body is 1440 px, the separation 48 px and the page 1536
		/// px, so the margin is (2560 − 1536) / 2 = 512 and the transform fraction is 512 / 1536 ≈
		/// 0.33. If the margin would be smaller than one separation, no effect is applied.
		/// </summary>
		private void ApplyTabletEffectsIfRequired()
		{
			var isLarge = (Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) >=
			              Android.Content.Res.ScreenLayout.SizeLarge;

			if (!isLarge)
			{
				return;
			}
			var displayMetrics = Resources.DisplayMetrics;
			var isPortrait = Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait;

			var bodyWidthPx = isPortrait ? (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, TabPageWidthPortPx, displayMetrics)
									   : TabPageWidthLandPx;

			var pageSepPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, PageSeparationPx, displayMetrics);

			var tabletPageWidth = bodyWidthPx + (2 * pageSepPx);

			var screenWidth = displayMetrics.WidthPixels;
		    
            var margin = (screenWidth - tabletPageWidth) >> 1;
		    
		    if (margin < pageSepPx)
		    {
                return;// device not suitable for effects
            }
            
			var percentageTransform = (float)margin / tabletPageWidth;
			var previewPageTransformer = new PreviewPageTransformer(percentageTransform);
			_pager.SetPadding(margin, 0, margin, 0);
			// Without this, content in the padding would be clipped and the neighbouring pages
			// would not show.
			_pager.SetClipToPadding(false);
			_pager.SetPageTransformer(false, previewPageTransformer);
			_adapter.PageSeparation = pageSepPx;
		}

		/// <summary>
		/// Serializes the events together with the selected index and that event's day offset.
		/// selectedEvent has to be a valid index into items, so an empty list throws.
		/// </summary>
		public static string MarshallEvents(List<Event> items, int selectedEvent = 0)
		{
			var marshalledList =
				items.Select(i => new MarshalledEvent(i))
				.ToList();

			var zoomEvents = new ZoomEvents
			{
				Events = marshalledList,
				SelectedItem = selectedEvent,
				SelectedItemDay = new SortedSet<int>{
						items[selectedEvent].DayOffset
					}
			};

			return JsonConvert.SerializeObject(zoomEvents);
		}

		private static ZoomEvents RetrieveMarshalledEvents(string json)
		{
			return JsonConvert.DeserializeObject<ZoomEvents>(json);
		}

		/// <summary>
		/// This runs only when _adapter exists, which means pager mode. SelectedItemDay carries
		/// every loaded day, so a restored pager seeds its set with them and does not fetch them
		/// again; it is null outside the TV guide theme.
		/// </summary>
		private string MarshallAdapterState()
		{
			var zoomEvents = new ZoomEvents
			{
                Events = _adapter.Items,
                SelectedItem = _pager?.CurrentItem ?? 0,
				SelectedItemDay = _loadedDays
			};

			return JsonConvert.SerializeObject(zoomEvents);
		}
	}
}
