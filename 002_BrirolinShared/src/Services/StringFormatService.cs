/*
 * Builds localized display text from resource templates: series and episode labels, time-remaining
 * phrases and broadcast times worded as on now, today, tonight, tomorrow or yesterday, falling
 * back to a formatted date. Each method fetches a template by key from the string resource
 * provider and fills it with string.Format. Minutes remaining uses the injected time provider's
 * clock, while the broadcast-time methods read DateTime.Now, DateTime.UtcNow and DateTime.Today
 * directly, in the device's local time zone.
 */
using System;
using Brirolin.Shared.Extensions;
using Brirolin.Shared.Interfaces;

namespace Brirolin.Shared.Services
{
    public class StringFormatService : IStringFormatService
    {
        private readonly IStringResourceProvider _stringResourceProvider;
        private readonly Models.TimeProvider _timeProvider;

        public StringFormatService(Models.TimeProvider timeProvider, IStringResourceProvider stringResourceProvider)
        {
            _timeProvider = timeProvider;
            _stringResourceProvider = stringResourceProvider;
        }

        public string GetFriendlySeriesEpisodeText(int? seriesNo, int? episodeNo)
        {
            var text = string.Empty;

            // Only values from 1 to 99 are shown. For example (3, 7) gives the series text, a
            // space, then the episode text; (0, 7) gives only the episode text; (null, null) gives
            // an empty string.
            if (seriesNo.HasValue && seriesNo > 0 && seriesNo < 100)
            {
                text += string.Format(_stringResourceProvider.Get("saved_items_series"), seriesNo);
            }

            if (episodeNo.HasValue && episodeNo > 0 && episodeNo < 100)
            {
                if (text.Length > 0)
                {
                    text += " ";
                }

                text += string.Format(_stringResourceProvider.Get("saved_items_episode"), episodeNo);
            }

            return text;
        }

        public string GetMinutesRemainingText(DateTime endTimeUtc)
        {
            try
            {
                // Measured against the time provider, not the system clock. Any failure returns an
                // empty string.
                var timeSpan = endTimeUtc - _timeProvider.UtcNow;
                return GetMinutesRemainingText(timeSpan);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string GetMinutesRemainingText(TimeSpan timeSpan)
        {
            try
            {
                // Anything under two minutes, including negative spans for shows already ended,
                // uses the one-minute text.
                if (timeSpan.TotalMinutes < 2)
                {
                    return _stringResourceProvider.Get("ios_zoom_one_minute_remaining");
                }

                if (timeSpan.TotalHours < 1)
                {
                    // Passes only the Minutes component: 45m30s gives 45.
                    return string.Format(_stringResourceProvider.Get("ios_zoom_minutes_remaining"), timeSpan.Minutes);
                }

                if (timeSpan.TotalHours < 2)
                {
                    // The template supplies the hour, so only minutes are passed: 1h20m gives 20.
                    return string.Format(_stringResourceProvider.Get("ios_zoom_one_hour_minutes_remaining"), timeSpan.Minutes);
                }

                // Passes the Hours and Minutes components: 2h05m gives 2 and 5.
                return string.Format(_stringResourceProvider.Get("ios_zoom_hours_minutes_remaining"), timeSpan.Hours,
                    timeSpan.Minutes);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string GetFriendlierBroadcastTime(DateTime startTimeUtc, DateTime endTimeUtc)
        {
            var startTimeLocal = startTimeUtc.ToLocalTime();
            var startTime = startTimeLocal.ToString("HH:mm");
            var endTimeLocal = endTimeUtc.ToLocalTime();
            var now = DateTime.Now;

            // For today the ended check comes first, so a finished show gets "today" plus its
            // start time instead of "on now". Example: at 19:00 a show from 18:30 to 19:30 has not
            // ended and has started, so it is on now.
            if (startTimeLocal.Date == DateTime.Today)
            {
                if (endTimeLocal < now)
                {
                    return string.Format(_stringResourceProvider.Get("zoom_today"), startTime);
                }
                if (startTimeLocal < now)
                {
                    return _stringResourceProvider.Get("showcase_on_now");
                }
                // 18:00 local is the cut-off between the today and tonight wording.
                if (startTimeLocal.Hour < 18)
                {
                    return string.Format(_stringResourceProvider.Get("zoom_today"), startTime);
                }

                return string.Format(_stringResourceProvider.Get("zoom_tonight"), startTime);
            }

            if (IsDateTimeNextDay(startTimeLocal))
            {
                // A start before 04:00 tomorrow still counts as tonight: 01:30 tomorrow gives the
                // tonight text.
                if (startTimeLocal.Hour < 4)
                {
                    return string.Format(_stringResourceProvider.Get("zoom_tonight"), startTime);
                }

                return string.Format(_stringResourceProvider.Get("zoom_tomorrow"), startTime);
            }
            
            // Any other day gives the short weekday, day and time, for example "Fri 14 20:30".
            return startTimeLocal.ToString("ddd dd HH:mm");
        }

        /// <summary>
        /// Same rules as GetFriendlierBroadcastTime; only the fallback format differs by adding the
        /// month.
        /// </summary>
        public string GetFriendlierBroadcastTimeWithMonth(DateTime startTimeUtc, DateTime endTimeUtc)
        {
            var startTimeLocal = startTimeUtc.ToLocalTime();
            var startTime = startTimeLocal.ToString("HH:mm");
            var endTimeLocal = endTimeUtc.ToLocalTime();
            var now = DateTime.Now;

            if (startTimeLocal.Date == DateTime.Today)
            {
                if (endTimeLocal < now)
                {
                    return string.Format(_stringResourceProvider.Get("zoom_today"), startTime);
                }
                if (startTimeLocal < now)
                {
                    return _stringResourceProvider.Get("showcase_on_now");
                }
                if (startTimeLocal.Hour < 18)
                {
                    return string.Format(_stringResourceProvider.Get("zoom_today"), startTime);
                }

                return string.Format(_stringResourceProvider.Get("zoom_tonight"), startTime);
            }

            if (IsDateTimeNextDay(startTimeLocal))
            {
                if (startTimeLocal.Hour < 4)
                {
                    return string.Format(_stringResourceProvider.Get("zoom_tonight"), startTime);
                }

                return string.Format(_stringResourceProvider.Get("zoom_tomorrow"), startTime);
            }

            return startTimeLocal.ToString("ddd MMM dd HH:mm");
        }

        /// <summary>
        /// The "today" and "next day" tests and the 04:00 and 18:00 cut-offs use the local start
        /// time.
        /// </summary>
        public string GetFriendlyBroadcastDayWithShortDayString(DateTime startTimeUtc, DateTime endTimeUtc)
        {
            var nowOnTv = _stringResourceProvider.Get("showcase_on_now");
            string friendlierWhen;
            var timeNow = DateTime.UtcNow;

            // The yesterday test runs first and in UTC, so it takes priority over the ended check.
            if (IsBroadcastYesterday(startTimeUtc))
            {
                friendlierWhen = _stringResourceProvider.Get("saved_items_yesterday") + " " +
                                 startTimeUtc.ToLocalTime().ToString("HH:mm");
            }
            else if (endTimeUtc < timeNow)
            {
                // Ended shows return the full date at once and skip the placeholder cleanup at the
                // end.
                return startTimeUtc.ToLocalTime().ToString("ddd dd MMM HH:mm");
            }
            else
            {
                if (startTimeUtc.ToLocalTime().Date == DateTime.Today)
                {
                    // Compared in UTC: a show starting today at a time already passed is treated
                    // as on now, since the ended check above has already ruled out finished shows.
                    if (startTimeUtc < timeNow)
                    {
                        friendlierWhen = nowOnTv;
                    }
                    else if (startTimeUtc.ToLocalTime().Hour < 18)
                    {
                        friendlierWhen = string.Format(_stringResourceProvider.Get("zoom_today"),
                            startTimeUtc.ToLocalTime().ToString("HH:mm"));
                    }
                    else
                    {
                        friendlierWhen = string.Format(_stringResourceProvider.Get("zoom_tonight"),
                            startTimeUtc.ToLocalTime().ToString("HH:mm"));
                    }
                }
                else if (IsDateTimeNextDay(startTimeUtc.ToLocalTime()))
                {
                    if (startTimeUtc.ToLocalTime().Hour < 4)
                    {
                        friendlierWhen = string.Format(_stringResourceProvider.Get("zoom_tonight"),
                            startTimeUtc.ToLocalTime().ToString("HH:mm"));
                    }
                    else
                    {
                        friendlierWhen = string.Format(_stringResourceProvider.Get("zoom_tomorrow"),
                            startTimeUtc.ToLocalTime().ToString("HH:mm"));
                    }
                }
                else
                {
                    friendlierWhen = startTimeUtc.ToLocalTime().ToString(@"ddd dd MMM HH:mm");
                }
            }

            // Removes any " {0}" placeholder left in the chosen text.
            friendlierWhen = friendlierWhen.Replace(" {0}", "");

            return friendlierWhen;
        }

        /// <summary>
        /// Like GetFriendlierBroadcastTime but returns only the day wording with no clock time.
        /// </summary>
        public string GetFriendlierBroadcastDay(DateTime startTimeUtc, DateTime endTimeUtc)
        {
            var nowOnTv = _stringResourceProvider.Get("showcase_on_now");
            string friendlierWhen;
            var timeNow = DateTime.UtcNow;

            if (endTimeUtc < timeNow)
            {
                return startTimeUtc.ToLocalTime().ToString("ddd dd MMM");
            }
            if (startTimeUtc.ToLocalTime().Date == DateTime.Today)
            {
                // A start that is 00:xx local but 23:xx UTC counts as tonight. Example in UTC+1:
                // 23:30 UTC is 00:30 local today, so it gives tonight.
                if (startTimeUtc.ToLocalTime().Hour < 1 && startTimeUtc.TimeOfDay.Hours >= 23)
                {
                    // The templates here are fetched without string.Format, so their " {0}"
                    // placeholder is stripped below.
                    friendlierWhen = _stringResourceProvider.Get("zoom_tonight");
                }
                else if (startTimeUtc < timeNow)
                {
                    friendlierWhen = nowOnTv;
                } else if (startTimeUtc.ToLocalTime().Hour < 18)
                {
                    friendlierWhen = _stringResourceProvider.Get("zoom_today");
                }
                else
                {
                    friendlierWhen = _stringResourceProvider.Get("zoom_tonight");
                }
            }
            else if (IsDateTimeNextDay(startTimeUtc.ToLocalTime()))
            {
                if (startTimeUtc.ToLocalTime().Hour < 4)
                {
                    friendlierWhen = _stringResourceProvider.Get("zoom_tonight");
                }
                else
                {
                    friendlierWhen = _stringResourceProvider.Get("zoom_tomorrow");
                }
            }
            else
            {
                friendlierWhen = startTimeUtc.ToLocalTime().ToString("ddd dd MMM");                
            }

            friendlierWhen = friendlierWhen.Replace(" {0}", "");

            return friendlierWhen;
        }

        /// <summary>
        /// Comparing Year and DayOfYear with tomorrow also works at year end: 31 December followed
        /// by 1 January of the next year gives true.
        /// </summary>
        private bool IsDateTimeNextDay(DateTime date)
        {
            var tomorrow = DateTime.Today.AddDays(1);
            return date.Year == tomorrow.Year && date.DayOfYear == tomorrow.DayOfYear;
        }

        /// <summary>
        /// Uses a broadcast day that runs from 04:00 to 04:00 UTC and checks whether the start
        /// falls in the broadcast day before the current one. Example: now is 10:00 on day 100 and
        /// the start is 02:00 on day 100; the start belongs to broadcast day 99, so the second
        /// clause is true.
        /// </summary>
        private bool IsBroadcastYesterday(DateTime startTimeUtc)
        {
            var now = DateTime.UtcNow;
            return (now.DayOfYear - 1 == startTimeUtc.DayOfYear && startTimeUtc.Hour >= 4 && now.Hour >= 4) ||
                    (now.DayOfYear == startTimeUtc.DayOfYear && startTimeUtc.Hour < 4 && now.Hour >= 4) ||
                   (now.DayOfYear - 1 == startTimeUtc.DayOfYear && startTimeUtc.Hour < 4 && now.Hour < 4) ||
                    (now.DayOfYear - 2 == startTimeUtc.DayOfYear && startTimeUtc.Hour >= 4 && now.Hour < 4);
        }
    }
}
