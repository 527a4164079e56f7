using System;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Utilities
{
    /// <summary>
    /// A day offset counts local calendar days from today: 0 is local midnight today, 1 local
    /// midnight tomorrow, -1 yesterday.
    /// </summary>
    public class DayOffsetConverter : IDayOffsetConverter
    {
        private readonly ITimeProvider _timeProvider;

        public DayOffsetConverter(ITimeProvider timeProvider)
        {
            _timeProvider = timeProvider;
        }

        public DateTime ConvertToLocalTime(int offset)
        {
            return DateTime.SpecifyKind(_timeProvider.Now.Date.AddDays(offset), DateTimeKind.Local);
        }

        public int ConvertFromLocalTime(DateTime dateTime)
        {
            var local = dateTime.Kind == DateTimeKind.Utc ? dateTime.ToLocalTime() : dateTime;
            return (int)(local.Date - _timeProvider.Now.Date).TotalDays;
        }
    }
}
