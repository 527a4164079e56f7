/*
 * Hosts the MyTV recorded and planned pages in a pager and keeps a filter UI in step with
 * whichever page is showing. Each page change rebuilds the sidebar from that page's filter models.
 * On layouts without the sidebar container, FilterClick opens FilterActivity instead. A choice
 * made in the sidebar is applied to the current page and reported to HomeActivity as filtered or
 * not.
 */
using System.Linq;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Views.Filters;
using Brirolin.Droid.Views.Home;
using SharedEnums = Brirolin.Shared.Enums.SharedEnums;

namespace Brirolin.Droid.Views.MyTv
{
    /// <summary>
    /// The MyTV section of the home screen (a fragment, tagged "recordings"): recorded and planned
    /// pages, with the filter sidebar (or FilterActivity) built from the current page's filters.
    /// </summary>
    public class MyTvSeriesListActivity : BaseFragment, IFilterFragmentCallback
    {
        private const int FilterRequestCode = 7;

        private ViewPager _pager;
        private FrameLayout _filterFragmentContainer;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.activity_my_tv_series_list, container, false);
            _pager = view.FindViewById<ViewPager>(Resource.Id.pager);
            _pager.Adapter = new MyTvSeriesListPagerAdapter(ChildFragmentManager);
            _pager.PageSelected += (sender, e) => InitFilterSidebar();
            // The tab strip may be absent from the layout, hence the null-conditional call.
            view.FindViewById<TabLayout>(Resource.Id.my_tv_tabs)?.SetupWithViewPager(_pager);
            // This is null on layouts without the sidebar, and FilterClick and OnItemSelected
            // branch on that.
            _filterFragmentContainer = view.FindViewById<FrameLayout>(Resource.Id.frame_filter_fragment_container);
            return view;
        }

        /// <summary>
        /// The page of the current tab, told apart by its IsRecorded argument.
        /// </summary>
        private MyTvSeriesListFragment GetCurrentPage()
        {
            // With no pager yet, isRecorded is false and the page with IsRecorded false is sought.
            // A page whose Arguments are null never matches, since null equals neither true nor
            // false.
            var isRecorded = _pager?.CurrentItem == MyTvSeriesListPagerAdapter.RecordedPage;
            return ChildFragmentManager.Fragments.OfType<MyTvSeriesListFragment>()
                .FirstOrDefault(f => f.Arguments?.GetBoolean("IsRecorded") == isRecorded);
        }

        internal void InitFilterSidebar()
        {
            var page = GetCurrentPage();
            if (page == null || _filterFragmentContainer == null)
            {
                return;
            }

            var transaction = ChildFragmentManager.BeginTransaction();
            // Replace, not Add, so switching tabs leaves a single filter fragment in the
            // container.
            transaction.Replace(Resource.Id.frame_filter_fragment_container, FilterFragment.NewInstance(page.GetFilterModels()));
            transaction.Commit();
        }

        public void FilterClick()
        {
            if (_filterFragmentContainer != null)
            {
                _filterFragmentContainer.Visibility = _filterFragmentContainer.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
                return;
            }

            var page = GetCurrentPage();
            if (page != null)
            {
                var intent = FilterActivity.CreateStartIntent(Context, Resource.String.MyTvSeriesListHeader, Resource.Style.CynotixThemeMyTv, page.GetFilterModels());
                // Started on the host activity, so the result for request code 7 returns to that
                // activity and not to this fragment.
                Activity.StartActivityForResult(intent, FilterRequestCode);
            }
        }

        public void OnItemSelected(string section, string item, int? id)
        {
            var page = GetCurrentPage();
            if (page != null && id.HasValue)
            {
                // Only a selection that carries an id changes the filter; the sidebar closes
                // either way.
                page.SetFilter(id.Value);
                (Activity as HomeActivity)?.SetFilter(page.Filter != SharedEnums.SavedItemFiltering.All);
            }

            if (_filterFragmentContainer != null)
            {
                _filterFragmentContainer.Visibility = ViewStates.Gone;
            }
        }
    }
}
