/*
 * Builds a product picker dialog from a string-array resource. The first row is a no-preference
 * option with a null key, and the resource's own first entry is skipped.
 */
using Android.App;
using Android.OS;
using System.Collections.Generic;

namespace Brirolin.Droid.Views.Onboarding
{
    public class ProductPickerDialogFragment : BasePickerDialogFragment
    {
        public const string DialogTag = "ProductsPickerDialogFragment";

        public static ProductPickerDialogFragment NewInstance(int requestCode,
            string title, string defaultValue = null)
        {
            var itemsList = Application.Context.Resources.GetStringArray(Resource.Array.products_array);

            var productsKeys = new List<string> {null};
            var productsValues = new List<string> { Application.Context.GetString(Resource.String.no_preference) };

            for (var i = 1; i < itemsList.Length; ++i)
            {
                var item = itemsList[i];
                // Each entry is split at commas: the text after the first comma becomes the key
                // and the text before it becomes the shown label. An entry without a comma uses
                // its whole text for both. For example, "Name,code" gives key "code" and label
                // "Name", and any third part is ignored.
                var splits = item?.Split(',');
                var value = splits.Length == 1 ? splits[0] : splits[1];
                var key = splits[0];
                productsKeys.Add(value);
                productsValues.Add(key);
            }

            var frag = new ProductPickerDialogFragment();
            var args = new Bundle();
            args.PutInt(BundleRequestCode, requestCode);
            args.PutString(BundleTitle, title ?? string.Empty);
            args.PutStringArray(BundleKeys, productsKeys.ToArray());
            args.PutStringArray(BundleValues, productsValues.ToArray());
            args.PutString(BundleDefault, defaultValue);
            frag.Arguments = args;
            return frag;
        }
    }
}
