/*
 * Shows a single-choice list of filter options in a dialog and reports the tapped option to a
 * caller. NewInstance stores a request code, two parallel arrays (keys[i] is the id behind the
 * label values[i]) and the currently selected key in the fragment arguments. OnCreateDialog reads
 * them back to build the list. The click handler reads them again to send the request code, key
 * and label to the target fragment or, when none is set, the host activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Annotation;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Utilities;
using Fragment = Android.Support.V4.App.Fragment;

namespace Brirolin.Droid.Views.Showcase
{
    public class ShowcaseFilterDialogFragment : AppCompatDialogFragment
    {
        public const string DialogTag = nameof(ShowcaseFilterDialogFragment);

        public const string BundleRequestCode = "code";
        public const string BundleKeys = "keys";
        public const string BundleValues = "values";
        public const string BundleSelectedKey = "selectedKey";

        /// <summary>
        /// keys and values must have the same length and order, since a row's position indexes
        /// both.
        /// </summary>
        public static ShowcaseFilterDialogFragment NewInstance(int requestCode, string[] keys, string[] values, string selectedKey = null)
        {
            var fragment = new ShowcaseFilterDialogFragment();
            var args = new Bundle();
            args.PutInt(BundleRequestCode, requestCode);
            args.PutStringArray(BundleKeys, keys);
            args.PutStringArray(BundleValues, values);
            args.PutString(BundleSelectedKey, selectedKey);
            fragment.Arguments = args;
            return fragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = new CustomAlertDialog(Activity, Resource.Style.Theme_Brirolin_Dialog);
            dialog.SetTitle(Resource.String.ShowcaseFilterDialog_FilterByThemesTitle);

            var list = new ListView(Activity);
            dialog.SetContentView(list);

            var keys = Arguments.GetStringArray(BundleKeys);
            var selectedKey = Arguments.GetString(BundleSelectedKey);
            var values = Arguments.GetStringArray(BundleValues);
            // The selected key is turned into its label because the adapter highlights by label
            // text; a null or unknown key gives -1 and no highlighted row. Example: keys {a, b},
            // values {X, Y}, selected b gives index 1, so the Y row is highlighted.
            var index = Array.IndexOf(keys, selectedKey);
            var selectedItem = (index == -1) ? null : values[index];
            var adapter = new CategoryAdapter(values, selectedItem);
            list.Adapter = adapter;
            list.ChoiceMode = ChoiceMode.Single;
            list.SetSelector(Resource.Color.Brirolin_PrimaryTranslucent);
            list.ItemClick += ListItem_Click;

            return dialog;
        }

        private void ListItem_Click(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The dialog closes before the callback runs, and closes even when nobody receives the
            // choice.
            Dismiss();

            var callback = GetCallback();
            if (callback == null)
            {
                return;
            }

            var requestCode = Arguments.GetInt(BundleRequestCode);
            var keys = Arguments.GetStringArray(BundleKeys);
            // Key and label are looked up by the same position the adapter used to show the row.
            var key = keys[e.Position];
            var values = Arguments.GetStringArray(BundleValues);
            var value = values[e.Position];
            callback.OnItemSelected(requestCode, key, value);
        }

        private IPickerDialogCallback GetCallback()
        {
            var f = TargetFragment;
            // A set target fragment takes precedence; if it does not implement
            // IPickerDialogCallback the result is null and the activity is not tried.
            return f != null ? TargetFragment as IPickerDialogCallback : Activity as IPickerDialogCallback;
        }

        /// <summary>
        /// Draws each label as a plain TextView, giving a highlight background to the row that
        /// matches the selected label.
        /// </summary>
        public class CategoryAdapter : BaseAdapter<string>
        {
            private readonly string[] _items;
            private readonly string _selectedItem;
            private readonly int _minHeight;
            private readonly int _padding;

            public CategoryAdapter(string[] items, string selectedItem = null)
            {
                _items = items;
                _selectedItem = selectedItem;
                // 48 and 4 density-independent pixels converted to pixels; at density 2.0 rows are
                // at least 96 px tall with 8 px of left padding.
                _minHeight = (int)(Android.App.Application.Context.Resources.DisplayMetrics.Density * 48);
                _padding = (int)(Android.App.Application.Context.Resources.DisplayMetrics.Density * 4);
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // Recycled TextViews keep their size, gravity, padding and text style, so only new
                // ones are styled here.
                var view = convertView as TextView;
                if (view == null)
                {
                    view = new TextView(parent.Context);
                    var layoutParams = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, _minHeight);
                    view.LayoutParameters = layoutParams;
                    view.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
                    view.SetPadding(_padding, 0, 0, 0);
                    view.SetTextSize(ComplexUnitType.Sp, 20f);
                    view.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(parent.Context, Android.Resource.Color.White)));
                }

                var value = this[position];
                view.Text = value;

                // The background is set on every bind because a recycled row may still carry the
                // highlight; every row whose text equals the selected label by exact ordinal
                // comparison is highlighted.
                var color = string.Equals(value, _selectedItem, StringComparison.Ordinal)
                    ? ContextCompat.GetColor(parent.Context, Resource.Color.Brirolin_MediumLight)
                    : ContextCompat.GetColor(parent.Context, Android.Resource.Color.Transparent);
                view.SetBackgroundColor(new Android.Graphics.Color(color));

                return view;
            }

            public override long GetItemId(int position)
            {
                // Ids are just positions.
                return position;
            }

            public override int Count => _items.Length;

            public override string this[int position] => _items[position];
        }
    }
}
