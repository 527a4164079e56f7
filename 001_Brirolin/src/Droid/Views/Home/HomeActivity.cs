using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Services;
using Brirolin.Droid.Views.Filters;
using Brirolin.Droid.Views.MyTv;
using Brirolin.Droid.Views.OnDemand;
using Brirolin.Droid.Views.Search;
using Brirolin.Droid.Views.SettingsNs;
using Brirolin.Droid.Views.Showcase;
using Brirolin.Droid.Views.TvGuide;
using Brirolin.Droid.Views.TvGuide.Grid;
using Brirolin.Droid.Views.TvGuide.NowNext;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using Fragment = Android.Support.V4.App.Fragment;

namespace Brirolin.Droid.Views.Home
{
    /// <summary>
    /// Main shell. Its content frame holds one fragment, found by tag: the "home" dashboard or a
    /// section ("tvguide", "tvgridguide", "showcase", "recordings"). The toolbar's filter button
    /// goes to the section, and FilterActivity results come back here and go on to it.
    /// </summary>
    [Activity(Label = "@string/ApplicationName", Theme = "@style/Theme.Brirolin")]
    public class HomeActivity : BaseActivityWithRemoteControl
    {
        private const string HomeTag = "home";
        private const string TvGuideTag = "tvguide";
        private const string TvGridGuideTag = "tvgridguide";
        private const string ShowcaseTag = "showcase";
        private const string RecordingsTag = "recordings";
        private const string SectionKey = "section";

        private string _section;
        private View _filterOff;
        private View _filterOn;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_home);
            _offline = FindViewById<FrameLayout>(Resource.Id.offline);

            _filterOff = FindViewById<View>(Resource.Id.toolbar_menu_filter_off);
            _filterOn = FindViewById<View>(Resource.Id.toolbar_menu_filter_on);
            _filterOff.Click += Filter_Click;
            _filterOn.Click += Filter_Click;
            OnClick(Resource.Id.menu_action_home, () => ShowSection(HomeTag));
            OnClick(Resource.Id.menu_action_tv_guid, () => ShowSection(TvGuideTag));
            OnClick(Resource.Id.menu_action_showcase, () => ShowSection(ShowcaseTag));
            OnClick(Resource.Id.menu_action_recording, () => ShowSection(RecordingsTag));
            OnClick(Resource.Id.toolbar_menu_tv_guide_grid, () => ShowSection(TvGridGuideTag));
            OnClick(Resource.Id.toolbar_menu_tv_guide_list, () => ShowSection(TvGuideTag));
            OnClick(Resource.Id.button_search, () => StartActivity(typeof(SearchActivity)));
            OnClick(Resource.Id.button_settings, () => StartActivity(typeof(SettingsActivity)));

            // On first start only: show the dashboard, count the session and start maintenance. On
            // recreation the fragment manager restores the shown fragment itself, so only the
            // section name and toolbar are restored.
            if (savedInstanceState == null)
            {
                ShowSection(HomeTag);
                ServiceLocator.Container.Resolve<IRateAppService>().SessionStarted();
                StartService(new Intent(this, typeof(MaintenanceService)));
            }
            else
            {
                // A missing saved value falls back to the dashboard.
                _section = savedInstanceState.GetString(SectionKey) ?? HomeTag;
                UpdateToolbar();
            }
        }

        private void OnClick(int id, Action action)
        {
            FindViewById<View>(id).Click += (sender, e) => action();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(SectionKey, _section);
        }

        private void ShowSection(string tag)
        {
            // Tapping the section already shown does nothing, so its fragment and state are kept.
            // On first start _section is null, so home is still shown.
            if (tag == _section)
            {
                return;
            }

            Fragment fragment;
            switch (tag)
            {
                case TvGuideTag:
                    fragment = new TVGuideActivity();
                    break;
                case TvGridGuideTag:
                    fragment = new TvGuideGridActivity();
                    break;
                case ShowcaseTag:
                    fragment = new ShowcaseActivity();
                    break;
                case RecordingsTag:
                    fragment = new MyTvSeriesListActivity();
                    break;
                default:
                    fragment = new HomeFragment();
                    break;
            }

            // Set before UpdateToolbar, which reads it to choose the visible buttons.
            _section = tag;
            var transaction = SupportFragmentManager.BeginTransaction();
            // Found by container id rather than tag, so whatever fragment is shown is removed.
            var current = SupportFragmentManager.FindFragmentById(Resource.Id.home_holder);
            if (current != null)
            {
                transaction.Remove(current);
            }
            // The tag is the section name; Filter_Click and OnActivityResult find the section by
            // it.
            transaction.Add(Resource.Id.home_holder, fragment, tag);
            // Commit is queued, so FindFragmentByTag may not see the new fragment until the
            // transaction runs.
            transaction.Commit();
            UpdateToolbar();
        }

        private void UpdateToolbar()
        {
            // A section change clears the lit filter button; a section lights it again through
            // SetFilter.
            SetFilter(false);
            // The grid toggle shows only in the list guide and the list toggle only in the grid
            // guide; other sections hide both.
            FindViewById<View>(Resource.Id.toolbar_menu_tv_guide_grid).Visibility = _section == TvGuideTag ? ViewStates.Visible : ViewStates.Gone;
            FindViewById<View>(Resource.Id.toolbar_menu_tv_guide_list).Visibility = _section == TvGridGuideTag ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Shows the filter button of a section lit when a filter is applied; home has none.
        /// </summary>
        public void SetFilter(bool hasFilter)
        {
            // Sections may call this before OnCreate has found the buttons; it then does nothing.
            if (_filterOff == null)
            {
                return;
            }

            // The dashboard hides both filter buttons.
            var filterable = _section != HomeTag;
            _filterOff.Visibility = filterable && !hasFilter ? ViewStates.Visible : ViewStates.Gone;
            _filterOn.Visibility = filterable && hasFilter ? ViewStates.Visible : ViewStates.Gone;
        }

        private void Filter_Click(object sender, EventArgs e)
        {
            // Fragments with no matching case, such as the dashboard, ignore the click.
            switch (SupportFragmentManager.FindFragmentByTag(_section))
            {
                case TVGuideActivity tvGuide:
                    tvGuide.FilterClick();
                    break;
                case TvGuideGridActivity gridGuide:
                    gridGuide.FilterClick();
                    break;
                case ShowcaseActivity showcase:
                    showcase.FilterClick();
                    break;
                case MyTvSeriesListActivity recordings:
                    recordings.FilterClick();
                    break;
            }
        }

        /// <summary>
        /// The sections start FilterActivity from this activity; the chosen item goes back to the
        /// section shown.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Cancelled or failed results are dropped.
            if (resultCode != Result.Ok)
            {
                return;
            }

            // The request code is not checked; any OK result goes to the current section, and a
            // section without IFilterFragmentCallback drops it.
            FilterActivity.UnwrapResult(data, out var section, out var item, out var id);
            (SupportFragmentManager.FindFragmentByTag(_section) as IFilterFragmentCallback)?.OnItemSelected(section, item, id);
        }

        /// <summary>
        /// Back from a section returns to the dashboard.
        /// </summary>
        public override void OnBackPressed()
        {
            // Only from the dashboard does back leave the activity.
            if (_section != HomeTag)
            {
                ShowSection(HomeTag);
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// The dashboard: now and next on TV, showcase, recordings and on-demand players.
        /// </summary>
        public class HomeFragment : BaseFragment
        {
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                var view = inflater.Inflate(Resource.Layout.fragment_new_home, container, false);
                // Child fragments are added only on first creation; after recreation the child
                // manager restores them, and adding them again would stack duplicates.
                if (savedInstanceState == null)
                {
                    var transaction = ChildFragmentManager.BeginTransaction();
                    transaction.Add(Resource.Id.onnow_fragment_holder, new HomeTvGuideNowFragment());
                    transaction.Add(Resource.Id.onnext_fragment_holder, new HomeTvGuideNextFragment());
                    transaction.Add(Resource.Id.showcase_fragment_holder, new HomeShowcaseOnTvFragment());
                    transaction.Add(Resource.Id.showcase_fragment_holder2, new HomeShowcaseOnDemandFragment());
                    transaction.Add(Resource.Id.recordings_fragment_holder, new HomeRecordedMyTvFragment());
                    transaction.Add(Resource.Id.plannedrecordings_fragment_holder, new HomePlannedMyTvFragment());
                    transaction.Add(Resource.Id.ondemand_fragment_holder, new HomeOnDemandFragment());
                    transaction.Commit();
                }
                return view;
            }

            /// <summary>
            /// Each section reloads an empty strip, e.g. after a sync missed while paused.
            /// </summary>
            public override void OnResume()
            {
                base.OnResume();
                // Children of other types are skipped.
                foreach (var child in ChildFragmentManager.Fragments)
                {
                    switch (child)
                    {
                        case HomeTvGuideFragment tvGuide: tvGuide.CheckLoaders(); break;
                        case HomeShowcaseFragment showcase: showcase.CheckLoaders(); break;
                        case HomeMyTvFragment myTv: myTv.CheckLoaders(); break;
                        case HomeOnDemandFragment onDemand: onDemand.CheckLoaders(); break;
                    }
                }
            }
        }
    }
}
