/*
 * Records the events that clash with a booking against the number of tuners available. It also
 * holds an error flag and an optional clash-free alternative showing.
 */
using System;
using System.Collections.Generic;

namespace Brirolin.Shared.Models
{
    public class RemoteClashResult
    {
        public bool HasClash
        {
            get
            {
                // A clash exists once the clashing events reach the tuner count. With 2 tuners, 2
                // events clash but 1 does not. Error set to true forces false.
                return Error ? false : !(ClashingEvents.Count < NumberOfTuners);
            }
        }

        public List<RpData> ClashingEvents { get; private set; }
        public int NumberOfTuners { get; private set; }
        public bool Error { get; set; }
        public Event NextClashFreeShowing { get; set; }

        public RemoteClashResult(int numberOfTuners)
        {
            ClashingEvents = new List<RpData>();
            NumberOfTuners = numberOfTuners;
        }
    }
}
