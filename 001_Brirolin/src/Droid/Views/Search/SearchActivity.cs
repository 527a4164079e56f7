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
    /// Programme search. A query is saved as a past search and opens this screen again with the
    /// query as "eventTitle"; that screen pages the On TV and On Demand results.
    /// </summary>
    [Activity(Label = "@string/search", Theme = "@style/Theme.Brirolin")]
    public class SearchActivity : BaseActivity, ISearchResultTitleHost
    {
        private readonly List<string> _loading = new List<string>();
        private PagerItem[] _pages;
        private TabLayout _tabs;
        private ProgressBar _progress;
        private List<Channel> _channels;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_search);

            var query = FindViewById<EditText>(Resource.Id.search_query);
            var eventTitle = Intent.GetStringExtra(SearchResultsFragment.EventTitle);
            query.Text = eventTitle;
            FindViewById<View>(Resource.Id.search_button).Click += (sender, e) => Search(query.Text);

            _progress = FindViewById<ProgressBar>(Resource.Id.progress_circular);
            _progress.Visibility = ViewStates.Gone;
            _tabs = FindViewById<TabLayout>(Resource.Id.search_pager_indicator);
            var pager = FindViewById<ViewPager>(Resource.Id.search_pager);
            if (string.IsNullOrEmpty(eventTitle))
            {
                pager.Visibility = ViewStates.Gone;
                return;
            }

            _pages = new[]
            {
                new PagerItem(Resource.String.search_on_tv, EventFragmentType.SearchOnTv),
                new PagerItem(Resource.String.search_on_demand, EventFragmentType.SearchOnDemand)
            };
            pager.Adapter = new SearchPagerAdapter(this, SupportFragmentManager, _pages);
            _tabs.SetupWithViewPager(pager);
        }

        private async void Search(string text)
        {
            var query = text?.Trim();
            if (string.IsNullOrEmpty(query))
            {
                return;
            }

            await ServiceLocator.Container.Resolve<ISearchService>().SavePastSearch(query);
            var intent = new Intent(this, typeof(SearchActivity));
            intent.PutExtra(SearchResultsFragment.EventTitle, query);
            StartActivity(intent);
            Finish();
        }

        public async Task<List<Channel>> GetChannels()
        {
            if (_channels == null)
            {
                var genres = await ServiceLocator.Container.Resolve<IPostcodeRepository>().GetGenreList();
                _channels = genres.Where(g => g.channels != null).SelectMany(g => g.channels)
                    .GroupBy(c => c.channelid).Select(g => g.First()).ToList();
            }
            return _channels;
        }

        public void ShowLoading(string id = null)
        {
            _loading.Add(id);
            _progress.Visibility = ViewStates.Visible;
        }

        public void HideLoading(string id = null)
        {
            _loading.Remove(id);
            if (_loading.Count == 0)
            {
                _progress.Visibility = ViewStates.Gone;
            }
        }

        public void IndicatorTitleInvalidated(PagerItem page)
        {
            var index = Array.IndexOf(_pages, page);
            _tabs.GetTabAt(index)?.SetText(new Java.Lang.String(page.TitleString));
        }

        public void ThumbnailImageAvailable(string path)
        {
            var image = FindViewById<ImageView>(Resource.Id.search_event_image);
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
                args.PutInt(SearchResultsFragment.ProgrammeListingType, (int) PagerItems[position].Type);
                return new SearchResultsFragment { Arguments = args, PagerItem = PagerItems[position] };
            }
        }
    }
}
