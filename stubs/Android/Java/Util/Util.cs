// Stand-in for Java.Util (Calendar, Date, Locale) and Java.Util.Concurrent.TimeUnit (Mono.Android).
using System;
using System.Globalization;

namespace Java.Util
{
    public enum CalendarField
    {
        Year = 1,
        Month = 2,
        DayOfMonth = 5,
        HourOfDay = 11,
        Minute = 12,
        Second = 13
    }

    public class Date : Java.Lang.Object
    {
        public Date()
        {
            Instant = DateTimeOffset.Now;
        }

        internal Date(DateTimeOffset instant)
        {
            Instant = instant;
        }

        internal DateTimeOffset Instant { get; }

        public long Time => Instant.ToUnixTimeMilliseconds();
    }

    public abstract class Calendar : Java.Lang.Object
    {
        DateTimeOffset _instant = DateTimeOffset.Now;

        public static Calendar Instance => new GregorianCalendar();

        public Date Time
        {
            get => new Date(_instant);
            set => _instant = value.Instant;
        }

        /// <summary>
        /// Adding keeps the starting UTC offset, so a day across a daylight-saving change is always
        /// 24 hours, where Java keeps the local wall-clock time.
        /// </summary>
        public void Add(CalendarField field, int amount)
        {
            switch (field)
            {
                case CalendarField.Year: _instant = _instant.AddYears(amount); break;
                case CalendarField.Month: _instant = _instant.AddMonths(amount); break;
                case CalendarField.DayOfMonth: _instant = _instant.AddDays(amount); break;
                case CalendarField.HourOfDay: _instant = _instant.AddHours(amount); break;
                case CalendarField.Minute: _instant = _instant.AddMinutes(amount); break;
                case CalendarField.Second: _instant = _instant.AddSeconds(amount); break;
                // Fields other than these six throw here, where Java's Calendar accepts them.
                default: throw new ArgumentException("Unsupported field " + field);
            }
        }

        sealed class GregorianCalendar : Calendar
        {
        }
    }

    public sealed class Locale : Java.Lang.Object
    {
        readonly CultureInfo _culture;

        Locale(CultureInfo culture)
        {
            _culture = culture;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public string Language => _culture.TwoLetterISOLanguageName == "iv" ? "en" : _culture.TwoLetterISOLanguageName;

        public override string ToString()
        {
            return _culture.Name.Replace('-', '_');
        }
    }
}

namespace Java.Util.Concurrent
{
    public enum TimeUnit
    {
        Milliseconds = 0,
        Seconds = 1,
        Minutes = 2,
        Hours = 3,
        Days = 4
    }

    internal static class TimeUnitExtensions
    {
        internal static TimeSpan ToTimeSpan(this TimeUnit unit, long duration)
        {
            switch (unit)
            {
                case TimeUnit.Milliseconds: return TimeSpan.FromMilliseconds(duration);
                case TimeUnit.Seconds: return TimeSpan.FromSeconds(duration);
                case TimeUnit.Minutes: return TimeSpan.FromMinutes(duration);
                case TimeUnit.Hours: return TimeSpan.FromHours(duration);
                default: return TimeSpan.FromDays(duration);
            }
        }
    }
}
