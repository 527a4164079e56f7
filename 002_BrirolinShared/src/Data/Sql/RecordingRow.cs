using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// A planned or recorded item of the box's reservation list; RpData holds its JSON.
    /// </summary>
    public class RecordingRow
    {
        [Indexed]
        public string LocalId { get; set; }

        public string Index { get; set; }

        public int EvtId { get; set; }

        public int SvcId { get; set; }

        [Indexed]
        public string DeviceId { get; set; }

        public bool IsRecorded { get; set; }

        public string RpData { get; set; }
    }
}
