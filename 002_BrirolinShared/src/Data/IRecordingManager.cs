/*
 * Reads recording state as a string-keyed dictionary or for one local id, lists planned and
 * recorded items or fetches one of each, and checks an Event for clashes with planned items. It
 * also requests a record (single or series) or a delete, and exposes Sync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data
{
    public interface IRecordingManager
    {
        Task<Dictionary<string, RecordingState>> GetRecordingStates();
        Task<RecordingState> GetRecordingState(string localId);

        Task<List<RpData>> GetPlanned();
        Task<RpData> GetPlanned(string localId);
        Task<RemoteClashResult> EventClashesWithPlanned(Event evt);

        Task<List<RpData>> GetRecorded();
        Task<RpData> GetRecorded(string localId);

        Task RequestRecord(Event evt, bool recordSeries);
        Task RequestDelete(RpData rpData);
        Task Sync();
    }
}
