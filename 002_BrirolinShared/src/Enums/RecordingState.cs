/*
 * The lifecycle of a recording, numbered 0 to 5: not recorded, pending, planned, in progress,
 * recorded, then pending deletion.
 */
namespace Brirolin.Shared.Enums
{
    public enum RecordingState
    {
        NotRecorded,
        RecordPending,
        RecordPlanned,
        RecordInProgress,
        Recorded,
        DeletePending,

        // Other names the screens use for the same states.
        NONE = NotRecorded,
        /// <summary>
        /// The aliases share values, so they can't be separate switch cases, and ToString may
        /// return any shared name.
        /// </summary>
        SETTING = RecordPending,
        Processing = RecordPending,
        PLANNED = RecordPlanned,
        Planned = RecordPlanned,
        RECORDING = RecordInProgress,
        Recording = RecordInProgress,
        RECORDED = Recorded,
        ClipSaved = Recorded
    }
}
