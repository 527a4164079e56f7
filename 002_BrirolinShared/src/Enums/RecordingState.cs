namespace Brirolin.Shared.Enums
{
    /// <summary>
    /// Members keep their default ordinal values, so inserting or reordering changes any stored or
    /// compared integer.
    /// </summary>
    public enum RecordingState
    {
        NotRecorded,
        RecordPending,
        RecordPlanned,
        RecordInProgress,
        Recorded,
        DeletePending
    }
}
