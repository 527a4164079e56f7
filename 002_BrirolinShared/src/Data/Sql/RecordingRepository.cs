/*
 * Two tables are tied together by LocalId: RecordingRow holds each device's list as last synced,
 * and PendingRecordingRow holds the queued requests in Sequence order. Reads hide rows that have a
 * pending delete and hide pending adds that are already listed. Replace is where a sync lands and
 * prunes the queue. UpdateOldLocalIds must run before these LocalId matches are relied on for
 * older data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Models;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// Stores the box's planned and recorded items per device, and the record and delete requests
    /// queued for the box. A sent request is dropped once a sync of its device shows its outcome.
    /// </summary>
    public class RecordingRepository : IRecordingRepository
    {
        private readonly ISqliteConnectionProvider _connectionProvider;

        public RecordingRepository(ISqliteConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
        }

        /// <summary>
        /// Rebuilds each LocalId from the stored JSON ("{evtId}{svcId}{startTime}") and saves the
        /// rows whose id was in another form.
        /// </summary>
        public async Task<bool> UpdateOldLocalIds()
        {
            var connection = _connectionProvider.Get();
            var rows = await connection.Table<RecordingRow>().ToListAsync().ConfigureAwait(false);
            var pending = await connection.Table<PendingRecordingRow>().ToListAsync().ConfigureAwait(false);

            var rowsChanged = false;
            foreach (var row in rows)
            {
                // The id comes from the event in the stored RpData's metaData; a row without one
                // keeps its current id.
                var localId = LocalIdOf(JsonConvert.DeserializeObject<RpData>(row.RpData)?.metaData);
                if (localId != null && localId != row.LocalId)
                {
                    row.LocalId = localId;
                    rowsChanged = true;
                }
            }

            var changedPending = new List<PendingRecordingRow>();
            foreach (var row in pending)
            {
                // Add requests store an Event's JSON, delete requests store RpData, so each is
                // parsed by its kind.
                var evt = row.IsAdd
                    ? JsonConvert.DeserializeObject<Event>(row.Data)
                    : JsonConvert.DeserializeObject<RpData>(row.Data)?.metaData;
                var localId = LocalIdOf(evt);
                if (localId != null && localId != row.LocalId)
                {
                    row.LocalId = localId;
                    changedPending.Add(row);
                }
            }

            // Nothing is written when every id is already current.
            if (!rowsChanged && changedPending.Count == 0)
                return false;

            // Recording rows have no key, so they are written back as a whole.
            await connection.RunInTransactionAsync(c =>
            {
                if (rowsChanged)
                {
                    // Delete and reinsert run in one transaction, so a failure leaves the old rows
                    // in place.
                    c.DeleteAll<RecordingRow>();
                    c.InsertAll(rows, false);
                }
                // Pending rows do have a key, so only the changed ones are updated.
                c.UpdateAll(changedPending, false);
            }).ConfigureAwait(false);
            return true;
        }

        public async Task<List<IsRecordedResult>> GetIsRecorded(string localId)
        {
            var rows = await _connectionProvider.Get()
                .Table<RecordingRow>().Where(r => r.LocalId == localId).ToListAsync().ConfigureAwait(false);
            return rows.Select(ToIsRecorded).ToList();
        }

        public async Task<List<IsRecordedResult>> GetRecordingRowsExcludePendingDeletes()
        {
            var rows = await _connectionProvider.Get().Table<RecordingRow>().ToListAsync().ConfigureAwait(false);
            return (await ExcludePendingDeletes(rows).ConfigureAwait(false)).Select(ToIsRecorded).ToList();
        }

        private async Task<IEnumerable<RecordingRow>> ExcludePendingDeletes(List<RecordingRow> rows)
        {
            var deletes = await _connectionProvider.Get()
                .Table<PendingRecordingRow>().Where(p => !p.IsAdd).ToListAsync().ConfigureAwait(false);
            // Deletes from any device count, so a row is hidden while any delete request for its
            // LocalId remains.
            var deletedIds = new HashSet<string>(deletes.Select(p => p.LocalId));
            return rows.Where(r => !deletedIds.Contains(r.LocalId));
        }

        public Task<List<RpDataResult>> GetPlanned()
        {
            return GetRpData(false);
        }

        public Task<RpDataResult> GetPlanned(string localId)
        {
            return GetRpData(false, localId);
        }

        public Task<List<RpDataResult>> GetRecorded()
        {
            return GetRpData(true);
        }

        public Task<RpDataResult> GetRecorded(string localId)
        {
            return GetRpData(true, localId);
        }

        /// <summary>
        /// Inserting fills in the row's new Sequence.
        /// </summary>
        public Task AddPending(PendingRecordingRow row)
        {
            return _connectionProvider.Get().InsertAsync(row);
        }

        public Task UpdatePending(PendingRecordingRow row)
        {
            // Finds the row by its key, the Sequence filled in by AddPending.
            return _connectionProvider.Get().UpdateAsync(row);
        }

        public Task<PendingRecordingRow> GetPending(int sequence)
        {
            return _connectionProvider.Get()
                .Table<PendingRecordingRow>().Where(p => p.Sequence == sequence).FirstOrDefaultAsync();
        }

        /// <summary>
        /// The latest request for the event wins.
        /// </summary>
        public Task<PendingRecordingRow> GetPending(string localId)
        {
            // Several requests can share a LocalId, for example an add followed by a delete; the
            // highest Sequence is returned.
            return _connectionProvider.Get()
                .Table<PendingRecordingRow>().Where(p => p.LocalId == localId)
                .OrderByDescending(p => p.Sequence).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Adds not yet seen in the box's list, oldest first.
        /// </summary>
        public async Task<List<PendingRecordingRow>> GetPendingAdds()
        {
            var connection = _connectionProvider.Get();
            var adds = await connection.Table<PendingRecordingRow>().Where(p => p.IsAdd)
                .OrderBy(p => p.Sequence).ToListAsync().ConfigureAwait(false);
            var rows = await connection.Table<RecordingRow>().ToListAsync().ConfigureAwait(false);
            var storedIds = new HashSet<string>(rows.Select(r => r.LocalId));
            // Example: an add for id X disappears from this list once any device's synced rows
            // contain X, even before Replace removes it from the queue.
            return adds.Where(p => !storedIds.Contains(p.LocalId)).ToList();
        }

        public Task<List<PendingRecordingRow>> GetUnsentPending()
        {
            return _connectionProvider.Get()
                .Table<PendingRecordingRow>().Where(p => !p.HasBeenSent).OrderBy(p => p.Sequence).ToListAsync();
        }

        public async Task<bool> AnySentPending()
        {
            var count = await _connectionProvider.Get()
                .Table<PendingRecordingRow>().Where(p => p.HasBeenSent).CountAsync().ConfigureAwait(false);
            return count > 0;
        }

        /// <summary>
        /// Swaps the device's rows for the given ones, leaving other devices' rows alone, and drops
        /// that device's sent requests whose outcome the list shows: an add now listed, a delete no
        /// longer listed.
        /// </summary>
        public Task Replace(IList<RecordingRow> records, string deviceId)
        {
            // A null list counts as empty and clears the device's rows.
            var list = records ?? new List<RecordingRow>();
            var listedIds = new HashSet<string>(list.Select(r => r.LocalId));

            return _connectionProvider.Get().RunInTransactionAsync(c =>
            {
                c.Table<RecordingRow>().Delete(r => r.DeviceId == deviceId);
                if (list.Count > 0)
                {
                    c.InsertAll(list, false);
                }

                var confirmed = c.Table<PendingRecordingRow>()
                    .Where(p => p.DeviceId == deviceId && p.HasBeenSent).ToList()
                    .Where(p => p.IsAdd == listedIds.Contains(p.LocalId));
                foreach (var pending in confirmed)
                {
                    c.Delete(pending);
                }
            });
        }

        public Task Clear()
        {
            return _connectionProvider.Get().RunInTransactionAsync(c =>
            {
                c.DeleteAll<RecordingRow>();
                // Both tables are emptied in one transaction, so neither is left without the
                // other.
                c.DeleteAll<PendingRecordingRow>();
            });
        }

        private async Task<List<RpDataResult>> GetRpData(bool isRecorded)
        {
            var rows = await _connectionProvider.Get()
                .Table<RecordingRow>().Where(r => r.IsRecorded == isRecorded).ToListAsync().ConfigureAwait(false);
            // A recording the user has asked to delete is left out of My TV's lists at once.
            return (await ExcludePendingDeletes(rows).ConfigureAwait(false)).Select(r => new RpDataResult { RpData = r.RpData }).ToList();
        }

        private async Task<RpDataResult> GetRpData(bool isRecorded, string localId)
        {
            var row = await _connectionProvider.Get()
                .Table<RecordingRow>().Where(r => r.IsRecorded == isRecorded && r.LocalId == localId)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            // Null when no row of that kind has the id.
            return row == null ? null : new RpDataResult { RpData = row.RpData };
        }

        private static IsRecordedResult ToIsRecorded(RecordingRow row)
        {
            return new IsRecordedResult { LocalId = row.LocalId, EvtId = row.EvtId, SvcId = row.SvcId, IsRecorded = row.IsRecorded };
        }

        private static string LocalIdOf(Event evt)
        {
            // The id joins the three values without separators; for example evtId 12 and svcId 345
            // give "12345" followed by the start time.
            return evt == null ? null : $"{evt.evtId}{evt.svcId}{evt.startTime}";
        }
    }
}
