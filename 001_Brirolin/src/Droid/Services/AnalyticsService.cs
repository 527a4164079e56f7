/*
 * Sends each analytics event and screen view to both Firebase Analytics and App Center Analytics,
 * building a name for each service from the same inputs. The Firebase instance is kept in a static
 * property that every construction overwrites.
 */
using Android.App;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.OS;

using Firebase.Analytics;

using Brirolin.Shared.Interfaces;

using Microsoft.AppCenter.Analytics;

using System.Collections.Generic;

namespace Brirolin.Droid.Services
{
    internal class AnalyticsService : IAnalytics
    {
        public static FirebaseAnalytics FirebaseAnalytics { get; private set; }

        public AnalyticsService()
        {
            FirebaseAnalytics = FirebaseAnalytics.GetInstance(Application.Context);
        }

        public void SendEvent(string category, string action, string label, long? code = null)
        {
            var hitBuilder = new EventBuilder(category, action).SetLabel(label);
            if (code != null)
                hitBuilder.SetValue(code.Value);

            var bundle = new Bundle();
            bundle.PutString("Label", label);

            // Firebase gets category_action with spaces removed and the label in a bundle, so
            // category Player and action Play Pressed give Player_PlayPressed here and "Player -
            // Play Pressed" for App Center.
            FirebaseAnalytics.LogEvent($"{category}_{action}".Replace(" ", ""), bundle);
            var actionName = $"{category} - {action}";
            Analytics.TrackEvent(actionName, new Dictionary<string, string>() { { "Label", label } });
        }

        public void SetScreenName(string screenName)
        {
            FirebaseAnalytics.SetCurrentScreen(null, screenName, null);
            // Screen Home becomes Home_screen_opened for Firebase and "Home screen opened" for App
            // Center.
            FirebaseAnalytics.LogEvent($"{screenName}_screen_opened".Replace(" ", ""), null);
            Analytics.TrackEvent($"{screenName} screen opened");
        }

        public void DispatchLocalHits()
        {

        }
    }
}
