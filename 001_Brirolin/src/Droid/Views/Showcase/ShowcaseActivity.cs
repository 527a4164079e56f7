/*
 * Hosts the showcase screen: a `ViewPager` with an on-TV page and, when the feature toggle allows
 * it, an on-demand page, plus a genre filter. `FilterClick` either slides a `FilterFragment`
 * sidebar in and out (when the layout has a sidebar container) or starts `FilterActivity`. A
 * chosen filter comes back through `OnItemSelected`, which applies it to the current page and
 * mirrors it on `HomeActivity`'s filter button. A filter value of 1 is treated as "no filter"
 * throughout. Whether the sidebar is expanded is saved in the instance state and restored without
 * animation.
 */
using Android.App;
using Android.OS;
using Android.Support.Constraints;
using Android.Support.Transitions;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.View.Animation;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Brirolin.Droid.Views.Filters;
using Brirolin.Droid.Views.Home;

using System;
using System.Linq;

using Brirolin.Shared;
using Brirolin.Shared.Data.Files;
using Brirolin.Shared.Utilities;
using Brirolin.Shared.Models;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using Filter = Brirolin.Shared.Models.Filter;

namespace Brirolin.Droid.Views.Showcase
{
    [Activity(Label = "@string/showcase_title", Theme = "@style/Theme.Brirolin.Showcase")]
    public class ShowcaseActivity : BaseFragment, IFilterFragmentCallback
    {
        /// <summary>
        /// Passed to the host activity's `StartActivityForResult`, so the filter result is
        /// delivered to that activity rather than to this class.
        /// </summary>
        private const int FilterRequestCode = 555;

        private long _lastClickTime;
        private const int SidebarAnimateInDurationMs = 250;
        private const int SidebarAnimateOutDurationMs = 200;
        private const int SidebarAnimateOutDelayMs = 200;

        private const string ShowcaseFilter = "showcaseFilter";
        private const string SidebarExpanded = "sidebarExpanded";

        /// <summary>
        /// A missing page fragment also reports 1, so `HasFilter` is false until a page exists.
        /// </summary>
        public bool HasFilter => (GetCurrentPageFilter() != 1);

        private ShowcasePagerAdapter _adapter;
        private ConstraintLayout _constraintLayout;
        private FrameLayout _filterFragmentContainer;
        private ViewPager _pager;
        private ImageButton _filter;
        private bool _onDemandEnabled;
        private bool _sidebarExpanded;

        private View _view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.Activity_Showcase, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var toggles = ServiceLocator.Container.Resolve<IFeatureToggles2>();
            _onDemandEnabled = toggles.IsEnabled("ShowcaseOnDemandEnabled");

            _pager = view.FindViewById<ViewPager>(Resource.Id.pager);
            // The child fragment manager makes the pages children of this screen;
            // `GetCurrentPagerFragment` searches that same manager.
            _adapter = new ShowcasePagerAdapter(ChildFragmentManager);
            _constraintLayout = view.FindViewById<ConstraintLayout>(Resource.Id.constralint);
            _filterFragmentContainer = view.FindViewById<FrameLayout>(Resource.Id.frame_filter_fragment_container);

            _pager.Adapter = _adapter;
            // Opens on the TV page, which is index 1 when on-demand is enabled and index 0
            // otherwise, without a scroll animation.
            _pager.SetCurrentItem(_adapter.OnTvPageIndex, false);
            _pager.PageSelected += Pager_PageSelected;

            // The expanded flag must be restored before `InitFilterSidebar`, which reads it.
            if (savedInstanceState != null)
            {
                _sidebarExpanded = savedInstanceState.GetBoolean(SidebarExpanded);
            }

            UpdateFilterButton();

            // Kept so the expand and collapse methods can find the dim background view later.
            _view = view;

            InitFilterSidebar(savedInstanceState);
        }

        public void FilterClick()
        {
            // The layout decides the mode: a layout that includes the filter container gets the
            // sidebar, and one without it launches a separate filter activity.
            if (_filterFragmentContainer != null)
            {
                HandleFilterClick_Sidebar();
            }
            else
            {
                HandleFilterClick_NewActivity();
            }
        }

        private void InitFilterSidebar(Bundle savedInstanceState)
        {
            if (_filterFragmentContainer == null)
            {
                return;
            }

            // On a fresh start a new `FilterFragment` is placed in the container; after a restore,
            // the fragment manager brings back the earlier one. Page changes call this with null
            // so that the fragment is replaced with the new page's genres.
            if (savedInstanceState == null)
            {
                FilterSectionModel[] models = GetFilterModels();
                FilterFragment fragment = FilterFragment.NewInstance(models);
                FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.frame_filter_fragment_container, fragment);
                transaction.Commit();
            }

            if (_sidebarExpanded)
            {
                // Restores the expanded state instantly, with no slide.
                ExpandSidebar(false);
            }
        }

        private void HandleFilterClick_Sidebar()
        {
            if (_sidebarExpanded)
            {
                CollapseSidebar();
            }
            else
            {
                ExpandSidebar();
            }
        }

        private void HandleFilterClick_NewActivity()
        {
            FilterSectionModel[] models = GetFilterModels();
            Android.Content.Intent intent = FilterActivity.CreateStartIntent(Context, Resource.String.showcase_title, Resource.Style.Theme_Brirolin_Showcase, models);
            Activity.StartActivityForResult(intent, FilterRequestCode);
        }

        private void Layout_OnClick(object sender, EventArgs e)
        {
            CollapseSidebar();
        }

        private void ExpandSidebar(bool animate=true)
        {
            _sidebarExpanded = true;

            View background = _view.FindViewById<View>(Resource.Id.lay_dim_background);
            if (background != null)
            {
                // The click handler is attached on expand and detached on collapse, so tapping the
                // dimmed area closes the sidebar.
                background.Click += Layout_OnClick;
                background.Visibility = ViewStates.Visible;
            }

            if (animate)
            {
                // `BeginDelayedTransition` animates the layout changes made after it, so it must
                // run before the container's visibility is changed below.
                var transition = new Slide((int)GravityFlags.Right);
                transition.AddTarget(_filterFragmentContainer);
                transition.SetDuration(SidebarAnimateInDurationMs);
                transition.SetInterpolator(new LinearOutSlowInInterpolator());
                TransitionManager.BeginDelayedTransition(_constraintLayout, transition);
            }

            _filterFragmentContainer.Visibility = ViewStates.Visible;
        }

        private void CollapseSidebar(bool animate=true)
        {
            _sidebarExpanded = false;

            View background = _view.FindViewById<View>(Resource.Id.lay_dim_background);
            if (background != null)
            {
                background.Click -= Layout_OnClick;
                background.Visibility = ViewStates.Gone;
            }

            if (animate)
            {
                var transition = new Slide((int)GravityFlags.Right);
                transition.AddTarget(_filterFragmentContainer);
                transition.SetDuration(SidebarAnimateOutDurationMs   );
                // Slides out slightly faster than it slides in (200 ms against 250 ms) and uses an
                // accelerating curve.
                transition.SetInterpolator(new FastOutLinearInInterpolator());
                TransitionManager.BeginDelayedTransition(_constraintLayout, transition);

            }

            _filterFragmentContainer.Visibility = ViewStates.Gone;
        }

        private void Pager_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            // Each page keeps its own filter, so the button state and the sidebar genre list are
            // rebuilt for the page just selected.
            UpdateFilterButton();
            InitFilterSidebar(null);
        }

        private void UpdateFilterButton()
        {
            int currentFilter = GetCurrentPageFilter();
            UpdateFilterButton(currentFilter);
        }

        private void UpdateFilterButton(int filter)
        {
            // The button is only updated when the host is a `HomeActivity`; any other host is left
            // untouched.
            if (Activity is HomeActivity homeActivity)
            {
                homeActivity.SetFilter(filter != 1);
            }
        }

        private int GetCurrentPageFilter()
        {
            IShowcaseFragment currentFragment = GetCurrentPagerFragment();
            if (currentFragment == null)
            {
                return 1;
            }

            return currentFragment.Filter;
        }

        private FilterSectionModel[] GetFilterModels()
        {
            // Any page other than the TV index counts as the on-demand page when fetching genres.
            var isOnDemandFragment = _pager.CurrentItem != _adapter.OnTvPageIndex;
           
            var contentRepo = ServiceLocator.Container.Resolve<IShowcaseRepository>();
            var genres = contentRepo.GetFilters(isOnDemandFragment);
            FilterItemModel[] filters = genres.Select(GenreRowToFilterItemModel).ToArray();

            if (filters != null && filters.Count() > 0)
            {
                //select relevant item
                FilterItemModel selected = filters[0];
                if (GetCurrentPageFilter() != 1)
                {
                    FilterItemModel matching = filters.FirstOrDefault((FilterItemModel i) => i.Id == GetCurrentPageFilter());

                    if (matching != null)
                    {
                        selected = matching;
                    }
                }

                selected.IsSelected = true;
            }

            var models = new[]
            {
                new FilterSectionModel
                {
                    Title = Resources.GetString(Resource.String.showcase_filter_type),
                    Items = filters
                }
            };
            return models;
        }

        private FilterItemModel GenreRowToFilterItemModel(Filter row)
        {
            return new FilterItemModel
            {
                Title = row.Name,
                Id = row.Id
            };
        }

        private IShowcaseFragment GetCurrentPagerFragment()
        {
            // Pages are found by type in the child fragment manager. The result is null if the
            // current page has not been created yet.
            IShowcaseFragment frag = ChildFragmentManager.Fragments.OfType<ShowcaseOnDemandFragment>().FirstOrDefault();
            if (_pager.CurrentItem == _adapter.OnTvPageIndex)
            {
                frag = ChildFragmentManager.Fragments.OfType<ShowcaseOnTvFragment>().FirstOrDefault();
            }

            return frag;
        }

        public void OnItemSelected(string section, string item, int? id)
        {
            IShowcaseFragment currentFragment = GetCurrentPagerFragment();
            if (currentFragment == null)
            {
                return;
            }

            // A null id leaves the page's filter unchanged, but the sidebar still collapses.
            if (id != null)
            {
                currentFragment.SetFilter(id.Value);
                UpdateFilterButton(id.Value);
            }

            if (_filterFragmentContainer != null)
            {
                CollapseSidebar();
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutInt(ShowcaseFilter, GetCurrentPageFilter());
            outState.PutBoolean(SidebarExpanded, _sidebarExpanded);
        }
    }

    /// <summary>
    /// Page order: with on-demand enabled, position 0 is on-demand and position 1 is TV; otherwise
    /// there is a single TV page. `Count`, `OnTvPageIndex`, `GetItem` and `GetPageTitleFormatted`
    /// all branch on the same flag and must stay consistent with one another.
    /// </summary>
    public class ShowcasePagerAdapter : FragmentStatePagerAdapter
    {
        private bool _onDemandEnabled;
        private ICharSequence _onDemandTitle;
        private ICharSequence _onTvTitle;

        public int OnTvPageIndex
        {
            get
            {
                if (!_onDemandEnabled)
                    return 0;

                return 1;
            }
        }

        public ShowcasePagerAdapter(FragmentManager fm) : base(fm)
        {
            var toggles = ServiceLocator.Container.Resolve<IFeatureToggles2>();
            // Reads the same toggle as `ShowcaseActivity`, independently of it.
            _onDemandEnabled = toggles.IsEnabled("ShowcaseOnDemandEnabled");
            // Titles are wrapped as Java strings because `GetPageTitleFormatted` returns
            // `ICharSequence`.
            _onDemandTitle = new Java.Lang.String(Application.Context.Resources.GetString(Resource.String.showcase_ondemand_title));
            _onTvTitle = new Java.Lang.String(Application.Context.Resources.GetString(Resource.String.showcase_ontv_title)); 
        }

        public override int Count
        {
            get
            {
                if (!_onDemandEnabled)
                    return 1;

                return 2;
            }
        }

        public override Fragment GetItem(int position)
        {
            // Any position other than 0, or any position at all when on-demand is disabled, gets
            // the TV page.
            if (!_onDemandEnabled || (position != 0))
            {
                return new ShowcaseOnTvFragment();
            }
            else
            {
                return new ShowcaseOnDemandFragment();
            }
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            if (!_onDemandEnabled || (position != 0))
            {
                return _onTvTitle;
            }
            else
            {
                return _onDemandTitle;
            }
        }
    }
}
