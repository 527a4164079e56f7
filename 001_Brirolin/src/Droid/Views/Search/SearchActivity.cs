/*
 * Runs in one of two modes chosen by the eventTitle extra. Without it, the query screen lists past
 * searches or matching titles in two ListViews. ShowMatches refills each with a fresh
 * MyTvFilterDialogAdapter of strings, which Item reads back on a tap. With it, the results screen
 * shows the title and a two-tab pager. Its SearchResultsFragment pages call back through
 * ISearchResultTitleHost for channels, a shared progress spinner, tab titles and the thumbnail.
 * Fields used only by the other mode stay null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.PagerAdapters;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Channels;
using Brirolin.Shared.Data;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using Com.Nostra13.Universalimageloader.Core;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;

namespace Brirolin.Droid.Views.Search
{
    /// <summary>
    /// Programme search. With an empty query the past searches are listed (a tap searches one
    /// again); as the user types, the matching programme titles. A tapped title saves the query as
    /// a past search and opens this screen again with the title as "eventTitle"; that screen pages
    /// the title's On TV and On Demand showings.
    /// </summary>
    [Activity(Label = "@string/search", Theme = "@style/Theme.Brirolin")]
    public class SearchActivity : BaseActivity, ISearchResultTitleHost
    {
        /// <summary>
        /// Holds one entry per outstanding ShowLoading call; the spinner stays up until all of them
        /// are removed.
        /// </summary>
        private readonly List<string> _loading = new List<string>();
        private PagerItem[] _pages;
        private TabLayout _tabs;
        private ProgressBar _progress;
        private List<Channel> _channels;
        private EditText _query;
        private ListView _pastSearches;
        private ListView _results;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // An empty or missing eventTitle selects the query screen and returns early; otherwise
            // the results layout is used.
            var eventTitle = Intent.GetStringExtra(SearchResultsFragment.EventTitle);
            if (string.IsNullOrEmpty(eventTitle))
            {
                SetContentView(Resource.Layout.activity_search);
                _query = FindViewById<EditText>(Resource.Id.search_query);
                _query.TextChanged += (sender, e) => ShowMatches();
                _pastSearches = FindViewById<ListView>(Resource.Id.past_searches);
                // Setting the text fires TextChanged, so tapping a past search runs ShowMatches
                // with it as the query.
                _pastSearches.ItemClick += (sender, e) => _query.Text = Item(_pastSearches, e.Position);
                _results = FindViewById<ListView>(Resource.Id.search_results);
                _results.ItemClick += (sender, e) => OpenTitle(Item(_results, e.Position));
                // Clearing reruns ShowMatches so the emptied past list is shown at once.
                FindViewById<View>(Resource.Id.past_search_clear_all).Click += async (sender, e) =>
                {
                    await ServiceLocator.Container.Resolve<ISearchService>().ClearAllPastAsync();
                    ShowMatches();
                };
                ShowMatches();
                return;
            }

            SetContentView(Resource.Layout.activity_search_results_holder);
            FindViewById<TextView>(Resource.Id.search_event_title).Text = eventTitle;
            _progress = FindViewById<ProgressBar>(Resource.Id.progress_circular);
            _progress.Visibility = ViewStates.Gone;
            _tabs = FindViewById<TabLayout>(Resource.Id.search_pager_indicator);
            var pager = FindViewById<ViewPager>(Resource.Id.search_pager);
            _pages = new[]
            {
                new PagerItem(Resource.String.search_on_tv, EventFragmentType.SearchOnTv),
                new PagerItem(Resource.String.search_on_demand, EventFragmentType.SearchOnDemand)
            };
            pager.Adapter = new SearchPagerAdapter(this, SupportFragmentManager, _pages);
            _tabs.SetupWithViewPager(pager);
        }

        /// <summary>
        /// Works only on adapters set by ShowMatches; the position indexes the titles array given
        /// to that adapter.
        /// </summary>
        private static string Item(ListView list, int position) => ((MyTvFilterDialogAdapter<string>) list.Adapter)[position];

        /// <summary>
        /// The past searches for an empty query, else the distinct titles that match it. An answer
        /// for text the user has typed on from is dropped.
        /// </summary>
        private async void ShowMatches()
        {
            var text = _query.Text.Trim();
            var past = text.Length == 0;
            var titles = past
                ? (await ServiceLocator.Container.Resolve<ISearchService>().GetPastSearchesAsync()).Select(s => s.Key).ToArray()
                : (await ServiceLocator.Container.Resolve<ISearchRepository>().FindEvents(text)).Select(e => e.name).Distinct().ToArray();
            // For example, typing 'ne' and then 'new' starts two lookups. If the 'ne' answer
            // arrives after the box reads 'new', it is discarded and the 'new' answer fills the
            // list.
            if (text != _query.Text.Trim())
            {
                return;
            }

            // The past-search header shows only when there is at least one past search, and the
            // empty-result text only when a typed query found nothing.
            FindViewById<View>(Resource.Id.past_search_header).Visibility = past && titles.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
            _pastSearches.Visibility = past ? ViewStates.Visible : ViewStates.Gone;
            _results.Visibility = past ? ViewStates.Gone : ViewStates.Visible;
            FindViewById<View>(Resource.Id.search_results_empty).Visibility = !past && titles.Length == 0 ? ViewStates.Visible : ViewStates.Gone;
            (past ? _pastSearches : _results).Adapter = new MyTvFilterDialogAdapter<string>(titles, null);
        }

        private async void OpenTitle(string title)
        {
            // The typed query, not the tapped title, is what gets saved as a past search.
            await ServiceLocator.Container.Resolve<ISearchService>().SavePastSearch(_query.Text);
            var intent = new Intent(this, typeof(SearchActivity));
            intent.PutExtra(SearchResultsFragment.EventTitle, title);
            StartActivity(intent);
        }

        public async Task<List<Channel>> GetChannels()
        {
            if (_channels == null)
            {
                var genres = await ServiceLocator.Container.Resolve<IPostcodeRepository>().GetGenreList();
                // Channels are gathered across all genres and deduplicated by channelid, keeping
                // the first occurrence; the result is cached for later calls.
                _channels = genres.Where(g => g.channels != null).SelectMany(g => g.channels)
                    .GroupBy(c => c.channelid).Select(g => g.First()).ToList();
            }
            return _channels;
        }

        public void ShowLoading(string id = null)
        {
            // Ids may be null or repeated, and each call adds one entry.
            _loading.Add(id);
            _progress.Visibility = ViewStates.Visible;
        }

        public void HideLoading(string id = null)
        {
            // Remove takes out one matching entry, so calling ShowLoading("a") twice and
            // HideLoading("a") once leaves the spinner visible.
            _loading.Remove(id);
            if (_loading.Count == 0)
            {
                _progress.Visibility = ViewStates.Gone;
            }
        }

        public void IndicatorTitleInvalidated(PagerItem page)
        {
            var index = Array.IndexOf(_pages, page);
            // If the page is not in _pages, IndexOf gives -1, and the null check guards against
            // the missing tab.
            _tabs.GetTabAt(index)?.SetText(new Java.Lang.String(page.TitleString));
        }

        public void ThumbnailImageAvailable(string path)
        {
            var image = FindViewById<ImageView>(Resource.Id.search_event_image);
            // An empty path leaves the image view untouched.
            if (image != null && !string.IsNullOrEmpty(path))
            {
                var url = ServiceLocator.Container.Resolve<IImageManager>().GetUrlForCache(path, ImageType.Events);
                ImageLoader.Instance.DisplayImage(url, image);
            }
        }

        private class SearchPagerAdapter : ProgrammeAdapter
        {
            public SearchPagerAdapter(Context context, FragmentManager fm, PagerItem[] pagerItems) : base(context, fm, pagerItems)
            {
            }

            public override Fragment GetItem(int position)
            {
                var args = new Bundle();
                // Each page learns its listing type from its arguments. It also receives its
                // PagerItem, the same object that IndicatorTitleInvalidated looks up in _pages.
                args.PutInt(SearchResultsFragment.ProgrammeListingType, (int) PagerItems[position].Type);
                return new SearchResultsFragment { Arguments = args, PagerItem = PagerItems[position] };
            }
        }
    }
}
