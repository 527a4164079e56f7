/*
 * Hides the soft keyboard by asking the input method service to close it for the focused view's
 * window, and does nothing when no view has focus.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;

namespace Brirolin.Droid.Extensions
{
    public static class ActivityExtensions
    {
        public static void CloseKeyboard(this Activity activity)
        {
            var view = activity.CurrentFocus;
            if (view == null)
                return;

            var imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(view.WindowToken, 0);
        }
    }
}
