/*
 * Non-cancelable progress dialog fragment that shows an indeterminate spinner with a message.
 * NewInstance must be used so the message is in Arguments. DialogTag gives callers a fixed tag for
 * showing it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;

namespace Brirolin.Droid.Views
{
    public class LoadingDialogFragment : Android.Support.V4.App.DialogFragment
    {
        public const string DialogTag = "LoadingDialogFragment";

        public static LoadingDialogFragment NewInstance(string message)
        {
            // Rejecting empty text here lets OnCreateDialog read the message without checks.
            if (string.IsNullOrEmpty(message))
                throw new ArgumentException("message cannot be null or empty");

            LoadingDialogFragment fragment = new LoadingDialogFragment();
            // Back presses and outside taps do not close it, so the caller must dismiss it.
            fragment.Cancelable = false;
            Bundle args = new Bundle();
            args.PutString("message", message);
            fragment.Arguments = args;
            return fragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            string message = Arguments.GetString("message");
            var themedContext = new ContextThemeWrapper(Activity, Resource.Style.ProgressDialogTheme);
            var dialog = new ProgressDialog(themedContext);
            dialog.SetMessage(message);
            dialog.Indeterminate = true;
            return dialog;
        }
    }
}
