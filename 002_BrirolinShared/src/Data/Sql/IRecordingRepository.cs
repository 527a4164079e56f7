/*
 * Keeps recording rows, replaced as a whole list per device id, alongside pending recording rows
 * that are added, updated, and found by sequence or local id. Planned and recorded results come as
 * lists or singly, and unsent or sent pending rows can be queried separately.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Sql
{
    public interface IRecordingRepository
    {
        Task<bool> UpdateOldLocalIds();
        Task<List<IsRecordedResult>> GetIsRecorded(string localId);
        Task<List<IsRecordedResult>> GetRecordingRowsExcludePendingDeletes();

        Task<List<RpDataResult>> GetPlanned();
        Task<RpDataResult> GetPlanned(string localId);
        Task<List<RpDataResult>> GetRecorded();
        Task<RpDataResult> GetRecorded(string localId);

        Task AddPending(PendingRecordingRow row);
        Task UpdatePending(PendingRecordingRow row);
        /// <summary>
        /// GetPending is overloaded by parameter type: an int selects the sequence lookup and a
        /// string the local-id lookup, so a numeric string still goes to the string overload.
        /// </summary>
        Task<PendingRecordingRow> GetPending(int sequence);
        Task<PendingRecordingRow> GetPending(string localId);
        Task<List<PendingRecordingRow>> GetPendingAdds();

        Task<List<PendingRecordingRow>> GetUnsentPending();
        Task<bool> AnySentPending();

        Task Replace(IList<RecordingRow> records, string deviceId);
        Task Clear();
    }
}
