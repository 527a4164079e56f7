// Stand-in for Firebase.Analytics.FirebaseAnalytics (Xamarin.Firebase.Analytics): events and
// screens are printed on the host's output, as the AppCenter stand-in prints its own; nothing
// leaves the machine.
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
            AndroidStandIn.Platform.Print("Firebase: " + name);
        }

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
        {
            AndroidStandIn.Platform.Print("Firebase: screen " + screenName);
        }
    }
}
