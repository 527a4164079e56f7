/*
 * Holds catch-up availability for one service. The start and end are stored as strings of Unix
 * seconds and checked against a time passed in by the caller.
 */
using System;
using Brirolin.Shared.Extensions;

namespace Brirolin.Shared.Models
{
    public class Tstv
    {
        public const string TypeDefault = "IP_HTML";
        public const string TypeItv = "MHEG";
        public const int SidItv = 903;
        
        public int sid { get; set; }
        public string type { get; set; }
        public string availabilityStart { get; set; }
        public string availabilityEnd { get; set; }
        public bool mediaAvailable { get; set; }
        public string mediaLocation { get; set; }

		public bool IsAvailableNow(DateTime now)
        {
            // long.Parse throws on null or non-numeric text. Both bounds are exclusive: with start
            // 100 and end 200, now 150 is available, while 100 and 200 are not.
            long start = long.Parse(availabilityStart);
            long end   = long.Parse(availabilityEnd);
            long nowS = now.ToUnixTimestampSeconds();

            return (nowS > start && nowS < end);
        }

        public bool IsAvailableLater(DateTime now)
        {
            // Only the start is parsed here, so a missing or malformed end does not affect this
            // check.
            long start = long.Parse(availabilityStart);
			long nowS = now.ToUnixTimestampSeconds();
            return nowS < start;
        }
    }
}
