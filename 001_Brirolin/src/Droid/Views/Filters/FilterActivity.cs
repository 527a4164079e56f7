/*
 * Screen that hosts a FilterFragment for a set of filter sections and returns the user's choice as
 * the activity result. Callers build the launch intent with CreateStartIntent, which carries a
 * theme, a title and the sections as JSON, and read the result back through UnwrapResult. Picking
 * an item finishes with Result.Ok plus the section title, item title and optional id. The close
 * button finishes with Result.Canceled and no data.
 */
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Widget;
using Newtonsoft.Json;

namespace Brirolin.Droid.Views.Filters
{
    [Activity]
    public class FilterActivity : BaseActivity, IFilterFragmentCallback
    {
        const string TitleResId = "titleResId";
        const string ThemeResId = "themeResId";
        const string FiltersJson = "filtersJson";

        const string SectionTitle = "section";
        const string ItemTitle = "item";
        const string IdTitle = "id";

        RecyclerView _recycler;
        FilterAdapter _adapter;
        LinearLayoutManager _layoutManager;

        public static Intent CreateStartIntent(Context context, int titleResId, int themeResId, FilterSectionModel[] filters)
        {
            Intent intent = new Intent(context, typeof(FilterActivity));
            intent.PutExtra(TitleResId, titleResId);
            intent.PutExtra(ThemeResId, themeResId);
            // Sections travel as a JSON string, so they fit in a string extra and can be handed
            // unchanged to FilterFragment.NewInstance.
            var filtersJson = JsonConvert.SerializeObject(filters);
            intent.PutExtra(FiltersJson, filtersJson);
            return intent;
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // First set the theme (dictates the primary colour etc)
            var themeResId = this.Intent.GetIntExtra(ThemeResId, 0);
            if (themeResId != 0)
            {
                this.SetTheme(themeResId);
            }

            base.OnCreate(savedInstanceState);

            var titleResId = this.Intent.GetIntExtra(TitleResId, 0);
            if (titleResId != 0)
            {
                this.SetTitle(titleResId);
            }

            SetContentView(Resource.Layout.activity_filter);

            SetInitialFragment(savedInstanceState);

            var optionsClose = FindViewById<ImageButton>(Resource.Id.close);
            optionsClose.Click += Close_Click;
        }

        private void SetInitialFragment(Android.OS.Bundle savedInstanceState)
        {
            // After recreation the fragment manager restores the existing fragment, so adding
            // another here would stack a duplicate.
            if (savedInstanceState != null)
            {
                return;
            }

            var filtersJson = this.Intent.GetStringExtra(FiltersJson);
            var fragment = FilterFragment.NewInstance(filtersJson);

            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.Add(Resource.Id.fragment_container, fragment);
            transaction.Commit();
        }

        protected override void InitializeToolbar()
        {
            base.InitializeToolbar();

            // Hides the home and up affordances; the screen is left through the close button or a
            // selection.
            this.SupportActionBar?.SetDisplayShowHomeEnabled(false);
            this.SupportActionBar?.SetDisplayHomeAsUpEnabled(false);
        }

        void Close_Click(object sender, System.EventArgs e)
        {
            this.SetResult(Result.Canceled);
            this.Finish();
        }

        void IFilterFragmentCallback.OnItemSelected(string section, string item, int? id)
        {
            var resultData = new Intent();
            resultData.PutExtra(SectionTitle, section);
            resultData.PutExtra(ItemTitle, item);
            // The id extra is written only when present; the four-argument UnwrapResult reads its
            // absence back as null.
            if (id.HasValue)
            {
                resultData.PutExtra(IdTitle, id.Value);
            }
            this.SetResult(Result.Ok, resultData);
            this.Finish();
        }

        public static void UnwrapResult(Intent data, out string sectionTitle, out string itemTitle)
        {
            sectionTitle = data?.GetStringExtra(SectionTitle);
            itemTitle = data?.GetStringExtra(ItemTitle);
        }

        public static void UnwrapResult(Intent data, out string sectionTitle, out string itemTitle, out int? itemId)
        {
            sectionTitle = data?.GetStringExtra(SectionTitle);
            itemTitle = data?.GetStringExtra(ItemTitle);

            // GetIntExtra yields -1 when the extra is absent, and -1 is mapped to null; a null
            // intent also gives null. For example, no id extra gives -1 and then null, while id 7
            // gives 7.
            var tempResult = data?.GetIntExtra(IdTitle, -1);
            itemId = tempResult == -1 ? null : tempResult;
        }
    }
}
