/*
 * SQLite row for one queued recording change, with an auto-incremented Sequence key and indexes on
 * EvtId and LocalId for lookups.
 */
using Brirolin.Shared.Interfaces;
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    public class PendingRecordingRow
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Sequence { get; set; }

        [Indexed]
        public int EvtId { get; set; }

        [Indexed]
        public string LocalId { get; set; }

        public int SvcId { get; set; }

        public string DeviceId { get; set; }

        public bool IsAdd { get; set; }

        public bool IsSeries { get; set; }

        public bool HasBeenSent { get; set; }

        public string Data { get; set; }
    }
}
