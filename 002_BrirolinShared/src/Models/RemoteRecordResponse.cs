/*
 * Holds a recording sync reply: status fields, RpData lists for bookings, recordings and planned
 * items, a trash list, and sync timing values. Each list wrapper carries its own Count next to its
 * list. The constructor creates all four wrappers and sets code to -1.
 */
using System.Collections.Generic;

namespace Brirolin.Shared.Models
{
    public class RemoteRecordResponse
    {
        public RemoteRecordResponse()
        {
            BookingList = new RemoteRecordResponseBookings();
            RecordedList = new RemoteRecordResponseRecordings();
            PlannedList = new RemoteRecordResponsePlannedRecordings();
            trashList = new RemoteRecordResponseRecordings();
            // Starts at -1 instead of the int default 0, so a code that is never filled in reads
            // as -1.
            code = -1;
        }

        public bool status { get; set; }
        public int code { get; set; }
        public string message { get; set; }
        public int version { get; set; }
        public RemoteRecordResponseBookings BookingList { get; set; }
        public RemoteRecordResponseRecordings RecordedList { get; set; }
        public RemoteRecordResponsePlannedRecordings PlannedList { get; set; }
        public RemoteRecordResponseRecordings trashList { get; set; }
        public long LastSync { get; set; }
        public int NextPoll { get; set; }
        public long LastUpdateDate { get; set; }

        public bool IsEmpty()
        {
            // Sums the stored Count values, not the list lengths, and ignores trashList. For
            // example, counts 0, 0 and 0 give true even if trashList holds items. Replacing a
            // wrapper with null makes this throw.
            return BookingList.Count + RecordedList.Count + PlannedList.Count == 0;
        }
    }

    public class RemoteRecordResponseBookings
    {
        /// <summary>
        /// Set independently of the list, and not kept in step with RpData.Count by this class.
        /// </summary>
        public int Count { get; set; }
        public List<RpData> RpData { get; set; }

        public RemoteRecordResponseBookings()
        {
            RpData = new List<RpData>();
        }
    }

    public class RemoteRecordResponsePlannedRecordings
    {
        public int Count { get; set; }
        public List<RpData> Planned { get; set; }

        public RemoteRecordResponsePlannedRecordings()
        {
            Planned = new List<RpData>();
        }
    }

    public class RemoteRecordResponseRecordings
    {
        public int Count  { get; set; }
        public List<RpData> Recorded { get; set; }

        public RemoteRecordResponseRecordings()
        {
            Recorded = new List<RpData>();
        }
    }
}
