/*
 * Holds an event's identifiers together with a flag saying whether it is recorded.
 */
namespace Brirolin.Shared.Data.Sql
{
    public class IsRecordedResult
    {
        public string LocalId { get; set; }
        public int EvtId { get; set; }
        public int SvcId { get; set; }
        public bool IsRecorded { get; set; }
    }
}
