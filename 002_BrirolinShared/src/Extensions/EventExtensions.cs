/*
 * Extension helpers on Event: one finds the reservations whose broadcast time overlaps the event,
 * the other looks up an HD showing of the same event.
 */
using System.Collections.Generic;
using System.Linq;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Extensions
{
    public static class EventExtensions
    {
        public static IEnumerable<RpData> FindOverlappingBookings(this Event evt, IEnumerable<RpData> reservations)
        {
            // A null event or list yields an empty sequence, not null.
            if (evt == null || reservations == null)
            {
                return Enumerable.Empty<RpData>();
            }

            // Reservations without metaData are skipped. The Where call is lazy, so the overlap
            // test runs only when the result is enumerated.
            return reservations.Where(p => p.metaData != null && p.metaData.IsBroadcastTimeOverlapping(evt));
        }

        public static Event GetHDVersionOfEvent(this Event evt)
        {
            // Returns null if the event is already HD or has no other showings.
            if (evt == null || evt.showingAgain == null || evt.hd)
            {
                return null;
            }

            // A match needs the identical start time and the hd flag. Null if no showing matches.
            return evt.showingAgain.@event.FirstOrDefault(e => e.startTime == evt.startTime && e.hd);
        }
    }
}
