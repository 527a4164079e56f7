/*
 * Describes one recording or booking item with service, event, timing and repeat data, plus an
 * attached Event in metaData. Action and Repeat are plain ints. The constants name 1, 2 and 3 for
 * actions and 1 and 4 for single and series repeats.
 */
using System;
namespace Brirolin.Shared.Models
{
    public class RpData
    {
        public int Kind { get; set; }
        public int Action { get; set; }
        public int SVCID { get; set; }
        public int EventID { get; set; }
        public long Start { get; set; }
        public int RsvType { get; set; }
        public int Repeat { get; set; }
        public int ChannelNumber { get; set; }
        public int Count { get; set; }
        public Event metaData { get; set; }
        public string pcrid { get; set; }
        public string SCRID { get; set; }
        public int fsatid { get; set; }
        public int Result { get; set; }
        public string Index { get; set; }
        public bool Watched { get; set; }
        public int Duration { get; set; }

        public RpData()
        {
        }

        public const int ActionAdd = 1;
        public const int ActionDelete = 2;
        public const int ActionUndoDelete = 3;

        public const int RepeatSingle = 1;

        public const int RepeatSeries = 4;
    }
}
