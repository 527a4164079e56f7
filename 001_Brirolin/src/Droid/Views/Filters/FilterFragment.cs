/*
 * Fragment that shows the filter list and forwards the picked section title, item title and item
 * id to a callback. NewInstance stores the sections as JSON. OnCreateView deserialises that JSON,
 * applies any selection saved by OnSaveInstanceState, and resets an adapter resolved from the
 * service locator. The callback is the target fragment when set. Otherwise it is, in HomeActivity,
 * the first fragment not tagged "home", or, in FilterActivity, the activity itself.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Brirolin.Shared.Utilities;
using System;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;

namespace Brirolin.Droid.Views.Filters
{
    public class FilterFragment : Fragment
    {
        const string FiltersJson = "filtersJson";
        const string Selected = "selected";

        RecyclerView _recycler;
        FilterAdapter _adapter;
        LinearLayoutManager _layoutManager;

        /// <summary>
        /// The adapter flips IsSelected on these same objects, which is why OnSaveInstanceState can
        /// read the current selection from here.
        /// </summary>
        FilterSectionModel[] _filters;

        /// <summary>
        /// Serialises and then delegates to the string overload, so both paths store the same
        /// argument format.
        /// </summary>
        public static FilterFragment NewInstance(FilterSectionModel[] filters)
        {
            var filtersJson = JsonConvert.SerializeObject(filters);
            return NewInstance(filtersJson);
        }

        public static FilterFragment NewInstance(string filtersJson)
        {
            Bundle bundle = new Bundle();
            bundle.PutString(FiltersJson, filtersJson);

            var fragment = new FilterFragment();
            fragment.Arguments = bundle;

            return fragment;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (_filters != null)
            {
                // Titles of every selected item across all sections, in section order. For
                // example, one pick in each of three sections gives a three-element array.
                var selectedTitles = _filters
                    .SelectMany(s => s.Items)
                    .Where(i => i.IsSelected)
                    .Select(i => i.Title)
                    .ToArray();

                outState.PutStringArray(Selected, selectedTitles);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_filter, container, false);

            _adapter = ServiceLocator.Container.Resolve<FilterAdapter>();
            _adapter.ItemSelected += Adapter_ItemSelected;

            _layoutManager = new LinearLayoutManager(Activity);
            _recycler = view.FindViewById<RecyclerView>(Resource.Id.contentRecycler);
            _recycler.HasFixedSize = true;
            _recycler.SetLayoutManager(_layoutManager);
            _recycler.SetAdapter(_adapter);
            _recycler.SetItemAnimator(null);

            var filtersJson = Arguments.GetString(FiltersJson);
            // Missing JSON gives an empty array rather than null, so the restore code and the
            // adapter always have an array to read.
            _filters = filtersJson != null
                ? JsonConvert.DeserializeObject<FilterSectionModel[]>(filtersJson)
                : new FilterSectionModel[0];
            // Must run before Reset so the adapter is built from the restored flags.
            RestoreSelected(savedInstanceState);

            _adapter.Reset(_filters);

            return view;
        }

        void RestoreSelected(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                return;
            }

            var selectedValues = savedInstanceState.GetStringArray(Selected);
            if (selectedValues == null)
            {
                return;
            }

            // Saved titles are matched to sections by position: the n-th title is applied to the
            // n-th section. Titles beyond the section count are dropped.
            for (int sectionIndex = 0; sectionIndex < selectedValues.Length; sectionIndex++)
            {
                if (sectionIndex >= _filters.Length)
                {
                    return;
                }

                string selectedTitle = selectedValues[sectionIndex];

                var section = _filters[sectionIndex];

                for (int i = 0; i < section.Items.Length; i++)
                {
                    var item = section.Items[i];
                    // Case-insensitive title match that sets the matching item and clears the
                    // rest. A title found nowhere in the section leaves nothing selected there.
                    item.IsSelected = string.Equals(item.Title, selectedTitle, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        void Adapter_ItemSelected(object sender, (FilterSectionModel section, FilterItemModel item) e)
        {
            var callback = GetCallback();

            if (callback == null)
            {
                return;
            }

            // A null item sends -1 as the id; FilterActivity's four-argument UnwrapResult later
            // turns -1 back into null.
            callback.OnItemSelected(
                e.section?.Title,
                e.item?.Title,
                e.item == null ? -1 : e.item.Id);
        }

        IFilterFragmentCallback GetCallback()
        {
            if (TargetFragment != null)
            {
                return TargetFragment as IFilterFragmentCallback;
            }
            else if (Activity is Brirolin.Droid.Views.Home.HomeActivity homeActivity)
            {
                // If it's one of the nested fragments, search for the one filtered - ignore the home fragment.
                var filterable = homeActivity.SupportFragmentManager.Fragments.FirstOrDefault(x => x.Tag != "home");
                if (filterable != null)
                {
                    return filterable as IFilterFragmentCallback;
                }
            }
            else if (Activity is FilterActivity filterActivity)
            {
                // Returns FilterActivity's explicit IFilterFragmentCallback implementation.
                return Activity as IFilterFragmentCallback;
            }

            return null;
        }
    }
}
