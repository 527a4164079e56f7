/*
 * Builds a county picker dialog whose arguments hold the request code, the title, the default, and
 * parallel key and label arrays read from a string-array resource.
 */
using Android.App;
using Android.OS;
using System.Collections.Generic;

namespace Brirolin.Droid.Views.Onboarding
{
    public class CountyPickerDialogFragment : BasePickerDialogFragment
    {
        public const string DialogTag = "CountyPickerDialogFragment";

        public static CountyPickerDialogFragment NewInstance(int requestCode,
            string title, string defaultValue = null)
        {
            var itemsList = Application.Context.Resources.GetStringArray(Resource.Array.counties_array);

            // Row 0 is always a no-preference option with a null key. The resource's own first
            // entry is skipped, and each later entry serves as both key and label, so a four-entry
            // array yields no preference plus entries 1 to 3.
            var countiesKeys = new List<string> { null };
            var countiesValues = new List<string> { Application.Context.GetString(Resource.String.no_preference) };

            for (var i = 1; i < itemsList.Length; ++i)
            {
                var item = itemsList[i];
                countiesKeys.Add(item);
                countiesValues.Add(item);
            }

            var frag = new CountyPickerDialogFragment();
            var args = new Bundle();
            args.PutInt(BundleRequestCode, requestCode);
            args.PutString(BundleTitle, title ?? string.Empty);
            args.PutStringArray(BundleKeys, countiesKeys.ToArray());
            args.PutStringArray(BundleValues, countiesValues.ToArray());
            args.PutString(BundleDefault, defaultValue);
            frag.Arguments = args;
            return frag;
        }
    }
}
