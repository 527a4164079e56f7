/*
 * Converts between DateTime and Unix timestamps in milliseconds or seconds, and tests whether a
 * moment falls strictly inside a range.
 */
using System;

namespace Brirolin.Shared.Extensions
{
    public static class DateTimeExtensions
    {
        public static Int64 ToUnixTimestampMillis(this DateTime value)
        {
            // DateTime subtraction ignores Kind, so a Local value is measured from local midnight
            // 1970 rather than being converted to UTC first.
            var timespan = value - new DateTime(1970, 1, 1, 0, 0, 0, value.Kind);
            // Convert.ToInt64 rounds a fractional total to the nearest whole number rather than
            // truncating it.
            return Convert.ToInt64(timespan.TotalMilliseconds);
        }

        public static Int64 ToUnixTimestampSeconds(this DateTime value)
        {
            var timespan = value - new DateTime(1970, 1, 1, 0, 0, 0, value.Kind);
            return Convert.ToInt64(timespan.TotalSeconds);
        }

        public static DateTime FromUnixTimestampMillis(this Int64 time)
        {
            // Results are always UTC.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(time);
        }

        public static DateTime FromUnixTimestampSeconds(this Int64 time)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(time);
        }

        public static bool Between(this DateTime input, DateTime date1, DateTime date2)
        {
            // Both ends are exclusive: input equal to date1 or date2 gives false.
            return (input > date1 && input < date2);
        }
    }
}
