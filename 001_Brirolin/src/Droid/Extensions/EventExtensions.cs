using Android.App;
using Android.Widget;

using Brirolin.Shared.Models;

using System;

namespace Brirolin.Droid.Extensions
{
    /// <summary>
    /// Extensions for the <see cref="Event"/> class.
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// Updates and sets the broadcast time into the specified <paramref name="time"/> <see cref="TextView"/> parameter.
        /// </summary>
        [Obsolete("Use GetBroadcastTime() instead.")]
        public static void UpdateBroadcastTime(this Event item, TextView time, bool showMinutesRemaining = true)
        {
            time.Text = GetBroadcastTime(item, showMinutesRemaining);
        }

        /// <summary>
        /// Returns null for a null event. The checks run in order: in progress, today, tomorrow,
        /// earlier year, earlier month, then any other date. The first match wins.
        /// </summary>
        public static string GetBroadcastTime(this Event item, bool showMinutesRemaining = true)
        {
            if (item == null)
            {
                return null;
            }

            var localTimeNow = DateTime.UtcNow;
            // Event is running now
            if (item.IsInProgress(localTimeNow))
                if (showMinutesRemaining)
                {
                    var countdown = item.End.Subtract(localTimeNow);
                    // Only the Hours component is tested. For example, 1h05m left gives "1:05" in
                    // the "ends at" text. Under an hour falls through to the minute plural.
                    if (countdown.Hours > 0)
                    {
                        var text = countdown.Hours + ":" + countdown.Minutes.ToString("D2");
                        return string.Format(Application.Context.GetString(Resource.String.broadcast_event_ends_at), text);

                    }
                    // The minute count picks the plural form and is also the format argument, e.g.
                    // 45 gives "45".
                    return Application.Context.Resources.GetQuantityString(Resource.Plurals.broadcast_mins_remaining, countdown.Minutes, countdown.Minutes.ToString("D1"));
                }
                else
                    return Application.Context.GetString(Resource.String.broadcast_event_now);

            // Event is showing today. Add suffix to indicate morning or evening
            if (item.IsBroadcastToday(localTimeNow))
            {
                var hour = item.Start.ToLocalTime().Hour;
                // A start hour from 04:00 to 17:59 uses the morning string, otherwise the evening
                // one. The hour and the time shown are both in local time.
                if (hour < 18
                    && hour >= 4)
                    return string.Format(Application.Context.GetString(Resource.String.broadcast_event_today_morning), item.Start.ToLocalTime().ToString("HH:mm"));
                else
                    return string.Format(Application.Context.GetString(Resource.String.broadcast_event_today_evening), item.Start.ToLocalTime().ToString("HH:mm"));
            }

            // Event is showing tomorrow
            if (item.IsBroadcastTomorrow(localTimeNow))
                return string.Format(Application.Context.GetString(Resource.String.broadcast_event_tomorrow), item.Start.ToLocalTime().ToString("HH:mm"));

            // Event was in an earlier year
            if (item.Start.Date.Year < localTimeNow.Date.Year)
                return item.Start.ToLocalTime().ToString("dd MMM yyyy");

            // Event was in an earlier month
            if (item.Start.Date.Month < localTimeNow.Date.Month)
                return item.Start.ToLocalTime().ToString("ddd MMM dd HH:mm");
            // Same year and month, or later: weekday, day and time, e.g. "Tue 14 20:30". Names
            // follow the current culture.
            return item.Start.ToLocalTime().ToString("ddd dd HH:mm");
        }
    }
}
