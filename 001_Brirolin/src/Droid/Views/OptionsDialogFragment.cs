/*
 * Dialog fragment that shows a title, a message and one button per option string, and reports the
 * chosen option text with a request code to a callback. NewInstance validates its input and stores
 * everything in Arguments, so the dialog can be rebuilt after recreation. Tapping a button
 * dismisses the dialog and reports that button's text. Cancelling reports the last option, so the
 * last option doubles as the cancel result. The callback is the target fragment when set,
 * otherwise the hosting activity.
 */
using System;
using System.Linq;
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
    public class OptionsDialogFragment : AppCompatDialogFragment
    {
        public const string DialogTag = "OptionsDialogFragment";
        public const string BundleRequestCode = "code";
        public const string BundleMessage = "message";
        public const string BundleOptions = "options";
        public const string BundleTitle = "title";

        public static OptionsDialogFragment NewInstance(int requestCode, string title, string message, params string[] options)
        {
            if (string.IsNullOrEmpty(title))
                throw new ArgumentException("title cannot be null or empty");
            if (string.IsNullOrEmpty(message))
                throw new ArgumentException("message cannot be null or empty");
            // params allows a call with no options, which would leave no button to tap and no last
            // option for OnCancel; this check rejects it.
            if (options == null || options.Length == 0)
                throw new ArgumentException("options must have at least one value");

            OptionsDialogFragment fragment = new OptionsDialogFragment();
            Bundle args = new Bundle();
            args.PutInt(BundleRequestCode, requestCode);
            args.PutString(BundleTitle, title);
            args.PutString(BundleMessage, message);
            args.PutStringArray(BundleOptions, options);
            fragment.Arguments = args;
            return fragment;
        }

        /// <summary>
        /// Overload for callers that need no request code; the callback receives 0.
        /// </summary>
        public static OptionsDialogFragment NewInstance(string title, string message, params string[] options)
        {
            return NewInstance(0, title, message, options);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            ContextThemeWrapper themedContext = new ContextThemeWrapper(Activity, Resource.Style.DialogTheme);
            LayoutInflater inflater = LayoutInflater.From(themedContext);
            View view = inflater.Inflate(Resource.Layout.view_dialog_options, null);

            string title = Arguments.GetString(BundleTitle);
            string message = Arguments.GetString(BundleMessage);
            string[] options = Arguments.GetStringArray(BundleOptions);
            
            var title_dialog_alert = view.FindViewById<TextView>(Resource.Id.title);
            title_dialog_alert.Text = title;

            var message_dialog_alert = view.FindViewById<TextView>(Resource.Id.message);
            message_dialog_alert.Text = message;

            ViewGroup root = view.FindViewById<ViewGroup>(Resource.Id.root);

            for (int i = 0; i < options.Length; i++)
            {
                string option = options[i];
                // Each option gets its own inflated button, added to root in array order.
                Button optionView = (Button)LayoutInflater.From(Activity).Inflate(Resource.Layout.view_dialog_options_item, root, false);
                optionView.Text = option;
                // All buttons share one handler, which tells them apart by their text.
                optionView.Click += Button_Click;
                root.AddView(optionView);
            }

            Android.Support.V7.App.AlertDialog.Builder dialogBuilder = new Android.Support.V7.App.AlertDialog.Builder(Activity, Resource.Style.DialogTheme);
            dialogBuilder.SetView(view);

            return dialogBuilder.Create();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);

            var callback = GetCallback();
            if (callback == null)
            {
                return;
            }

            int requestCode = Arguments.GetInt(BundleRequestCode);
            string[] options = Arguments.GetStringArray(BundleOptions);
            // A cancel (back press or outside tap) reports the last option; for example, options
            // [Retry, Cancel] report "Cancel".
            callback.OnDialogOption(requestCode, options.Last());
        }

        void Button_Click(object sender, EventArgs e)
        {
            // Dismiss does not go through OnCancel, so a tap reports only its own option.
            Dismiss();

            var callback = GetCallback();
            if (callback == null)
            {
                return;
            }

            var button = sender as Button;
            if (button == null)
            {
                return;
            }

            int requestCode = Arguments.GetInt(BundleRequestCode);
            // button.Text is the option string the caller supplied, so callers can match on the
            // same strings.
            callback.OnDialogOption(requestCode, button.Text);
        }

        /// <summary>
        /// When a target fragment is set but does not implement IOptionsDialogCallback, null is
        /// returned and the activity is not asked.
        /// </summary>
        IOptionsDialogCallback GetCallback()
        {
            if (TargetFragment != null)
            {
                return TargetFragment as IOptionsDialogCallback;
            }
            else
            {
                return Activity as IOptionsDialogCallback;
            }
        }
    }
}
