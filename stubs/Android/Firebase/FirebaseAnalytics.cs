// Stand-in for Firebase.Analytics.FirebaseAnalytics (Xamarin.Firebase.Analytics): events are only
// written to the debug log, nothing leaves the machine.
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics _instance = new FirebaseAnalytics();

        FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context)
        {
            return _instance;
        }

        public void LogEvent(string name, Bundle parameters)
        {
            System.Diagnostics.Debug.WriteLine("Firebase event: " + name);
        }

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
        {
            System.Diagnostics.Debug.WriteLine("Firebase screen: " + screenName);
        }
    }
}
