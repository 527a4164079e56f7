/*
 * Base dialog fragment that shows a titled NumberPicker over a string array from Arguments and, on
 * OK, reports the selected key and value to a callback. Callers fill the Bundle under the Bundle*
 * keys: values for display, a parallel keys array read on OK, a title, a default and a request
 * code. On first creation the picker index is seeded from the default; after a configuration
 * change it comes from the index written by OnSaveInstanceState. The callback is the target
 * fragment when one is set, otherwise the hosting activity; if neither implements
 * IPickerDialogCallback, OK only dismisses.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace Brirolin.Droid.Views
{
    public abstract class BasePickerDialogFragment : AppCompatDialogFragment
    {
        public const string BundleRequestCode = "code";
        public const string BundleDefault = "default";
        public const string BundleIndex = "index";
        public const string BundleKeys = "keys";
        public const string BundleTitle = "title";
        public const string BundleValues = "values";

        NumberPicker _picker;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            ContextThemeWrapper themedContext = new ContextThemeWrapper(Activity, Resource.Style.PickerDialogTheme);
            LayoutInflater inflater = LayoutInflater.From(themedContext);
            View view = inflater.Inflate(Resource.Layout.view_dialog_picker, null);

            // A missing title shows an empty header.
            string title = Arguments.GetString(BundleTitle) ?? string.Empty;

            var title_dialog_alert = view.FindViewById<TextView>(Resource.Id.title);
            title_dialog_alert.Text = title;

            _picker = view.FindViewById<NumberPicker>(Resource.Id.pk_picker);


            var values = Arguments.GetStringArray(BundleValues);
            // With a null or empty values array, the picker keeps its default range and no index
            // is set.
            if (values != null && values.Length > 0)
            {
                // Indices 0 to Length-1 map one-to-one to values; for example, three values give
                // range 0–2, and index 1 shows values[1].
                _picker.MaxValue = values.Length - 1;
                _picker.MinValue = 0;
                _picker.SetDisplayedValues(values);
                // Stops the wheel from wrapping from last to first. Blocking descendant focus
                // keeps the picker's child views from taking focus.
                _picker.WrapSelectorWheel = false;
                _picker.DescendantFocusability = DescendantFocusability.BlockDescendants;

                if (savedInstanceState == null)
                {
                    // Not a configuration change, so use the defaults.
                    var defaultValue = Arguments.GetString(BundleDefault);
                    // Exact string match against the displayed values; for example, default "B" in
                    // [A, B, C] selects index 1.
                    var indexOfDefault = Array.IndexOf(values, defaultValue);
                    if (indexOfDefault == -1)
                    {
                        // The default value isn't in the list so just select the first.
                        indexOfDefault = 0;
                    }
                    _picker.Value = indexOfDefault;
                }
                else
                {
                    // Restore the picker value.
                    int index = savedInstanceState.GetInt(BundleIndex);
                    // The saved index is applied as is. The values array is read again from
                    // Arguments, so it lines up with the saved index.
                    _picker.Value = index;
                }
            }

            var button_OK = view.FindViewById<Button>(Resource.Id.pk_OK);
            button_OK.Click += OkButton_Click;

            var button_Cancel = view.FindViewById<Button>(Resource.Id.pk_Cancel);
            button_Cancel.Click += CancelButton_Click;

            //Dialog
            Android.Support.V7.App.AlertDialog.Builder dialogBuilder = new Android.Support.V7.App.AlertDialog.Builder(Activity, Resource.Style.PickerDialogTheme);
            dialogBuilder.SetView(view);

            return dialogBuilder.Create();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (_picker != null)
            {
                // Save the current index of the picker so 
                // it won't be lost if the device rotates.
                outState.PutInt(BundleIndex, _picker.Value);
            }
        }

        void CancelButton_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        void OkButton_Click(object sender, EventArgs e)
        {
            // Dismissed before the callback is looked up, so the dialog closes even when no one
            // listens.
            Dismiss();

            var callback = GetCallback();
            if (callback == null)
            {
                return;
            }

            int requestCode = Arguments.GetInt(BundleRequestCode);

            var keys = Arguments.GetStringArray(BundleKeys);
            // keys is indexed with the same position as values, so callers must pass a keys array
            // at least as long as values.
            var selectedKey = keys[_picker.Value];

            var values = Arguments.GetStringArray(BundleValues);
            // Only the value is trimmed; the key is passed on as stored.
            var selectedValue = values[_picker.Value]?.Trim();

            callback.OnItemSelected(requestCode, selectedKey, selectedValue);
        }

        /// <summary>
        /// The target fragment takes priority. When it is set but is not an IPickerDialogCallback,
        /// the result is null and the activity is not tried.
        /// </summary>
        IPickerDialogCallback GetCallback()
        {
            if (TargetFragment != null)
            {
                return TargetFragment as IPickerDialogCallback;
            }
            else
            {
                return Activity as IPickerDialogCallback;
            }
        }
    }
}
