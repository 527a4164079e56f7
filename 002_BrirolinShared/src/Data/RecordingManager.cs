/*
 * Holds a local view of the planned and recorded recordings for the default paired device,
 * together with the user's record and delete requests that have not yet taken effect. Each request
 * is saved as a pending row and handed to the pending queue. The read methods merge the
 * server-derived rows with pending adds and work out a recording state for each key. Sync replaces
 * the stored rows with the reservation list for the current default device and queues any unsent
 * requests again. A maintenance timer triggers a box sync and a refresh whenever requests that
 * have already been sent are still waiting. Logout clears the stored recordings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Extensions;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data
{
    public class RecordingManager : IRecordingManager
    {
        private readonly IJanRainClient _authenticationClient;
        private readonly IGetReservationListQuery _reservationListQuery;
        private readonly IRcSyncRemoteRecordCommand _syncCommand;
        private readonly IPendingRecordingQueue _pendingRecordingQueue;
        private readonly IRecordingRepository _recordingRepository;
        private readonly IPairingManager _pairingManager;
        private readonly IRemoteControlManager _remoteControlManager;
        private readonly IMessenger _messenger;
        private readonly IAnalytics _analytics;
        private bool _syncInProgress;

        public RecordingManager(
            IJanRainClient authenticationClient,
            IGetReservationListQuery reservationListQuery,
            IRcSyncRemoteRecordCommand syncCommand,
            IPendingRecordingQueue pendingRecordingQueue,
            IRecordingRepository recordingRepository,
            IPairingManager pairingManager,
            IRemoteControlManager remoteControlManager,
            IMessenger messenger,
            IAnalytics analytics
            )
        {
            _authenticationClient = authenticationClient;
            _reservationListQuery = reservationListQuery;
            _syncCommand = syncCommand;
            _pendingRecordingQueue = pendingRecordingQueue;
            _recordingRepository = recordingRepository;
            _pairingManager = pairingManager;
            _remoteControlManager = remoteControlManager;
            _messenger = messenger;
            _analytics = analytics;
            messenger.Subscribe(this, "Logout", () => Clear());
            // The maintenance timer message is handled on a background task so that the messenger
            // callback returns at once.
            messenger.Subscribe(this, "ShortMaintenanceTimerElapsed", ShortMaintenanceTimerElapsed);
        }

        private void ShortMaintenanceTimerElapsed()
        {
            Task.Run(() => SyncRemoteControlBoxIfSentPendingActions());
        }

        private async Task SyncRemoteControlBoxIfSentPendingActions()
        {
            // Only sync with box when it is active and pairing house has not changed
            if (!(_remoteControlManager.IsDefaultDeviceActive && _remoteControlManager.DefaultDeviceId == _pairingManager.DefaultPairedDeviceId))
                return;

            // If no sent pending actions exit
            var anySent = await _recordingRepository.AnySentPending().ConfigureAwait(false);
            if (!anySent) return;

            // The remote sync command runs before the reservation list is reloaded, so that the
            // refresh can show what the box did with the requests that were sent.
            await _syncCommand.Execute().ConfigureAwait(false);
            await Sync().ConfigureAwait(false);
        }

        public async Task RequestDelete(RpData rpData)
        {
            // The key is made by joining metaData's evtId, svcId and startTime, the same way
            // RpDataToRecordingRow does it. This lets a pending row and a recording row for the
            // same showing share one key, which GetRecordingState and GetPlanned(localId) depend
            // on.
            var pending = new PendingRecordingRow
            {
                LocalId = $"{rpData.metaData.evtId}{rpData.metaData.svcId}{rpData.metaData.startTime}",
                EvtId = rpData.EventID,
                SvcId = rpData.SVCID,
                DeviceId = _pairingManager.DefaultPairedDeviceId,
                IsAdd = false,
                IsSeries = false,
                Data = JsonConvert.SerializeObject(rpData)
            };

            // The row is saved before it is queued, so that Sync's EnqueueAllUnsentPending can
            // queue it again if the in-memory queue loses it.
            await _recordingRepository.AddPending(pending).ConfigureAwait(false);
            _pendingRecordingQueue.Enqueue(pending);
        }

        public async Task RequestRecord(Event evt, bool recordSeries)
        {
            // The full Event is kept as JSON in Data because PendingAddToRpData later rebuilds a
            // planned entry from it.
            var pending = new PendingRecordingRow
            {
                LocalId = $"{evt.evtId}{evt.svcId}{evt.startTime}",
                EvtId = evt.evtId,
                SvcId = evt.svcId,
                DeviceId = _pairingManager.DefaultPairedDeviceId,
                IsAdd = true,
                IsSeries = recordSeries,
                Data = JsonConvert.SerializeObject(evt)
            };

            await _recordingRepository.AddPending(pending).ConfigureAwait(false);
            _pendingRecordingQueue.Enqueue(pending);
        }

        public async Task<List<RpData>> GetPlanned()
        {
            try
            {
                var planned = await _recordingRepository.GetPlanned().ConfigureAwait(false);
                var pendingAdds = await _recordingRepository.GetPendingAdds().ConfigureAwait(false);

                // Server-known planned recordings come first, followed by pending adds rebuilt as
                // RpData. Any failure is reported to crash tracking and gives an empty list.
                return planned.Select(r => JsonConvert.DeserializeObject<RpData>(r.RpData))
                    .Concat(pendingAdds.Select(PendingAddToRpData)).ToList();

            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                return new List<RpData>();
            }
        }

        public async Task<RpData> GetPlanned(string localId)
        {
            try
            {
                var recording = await _recordingRepository.GetPlanned(localId).ConfigureAwait(false);
                // A planned row takes priority. A pending row is returned only when it is an add,
                // so a pending delete with no planned row gives null.
                if (recording != null) return JsonConvert.DeserializeObject<RpData>(recording.RpData);

                var pending = await _recordingRepository.GetPending(localId).ConfigureAwait(false);
                return (pending != null && pending.IsAdd) ? PendingAddToRpData(pending) : null;

            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                return null;
            }
        }

        public async Task<List<RpData>> GetRecorded()
        {
            var recorded = await _recordingRepository.GetRecorded().ConfigureAwait(false);
            // There is no try/catch here, unlike GetPlanned, so repository or JSON errors reach
            // the caller.
            return recorded.Select(rr => JsonConvert.DeserializeObject<RpData>(rr.RpData)).ToList();
        }

        public async Task<RpData> GetRecorded(string localId)
        {
            var recording = await _recordingRepository.GetRecorded(localId).ConfigureAwait(false);
            return recording == null ? null : JsonConvert.DeserializeObject<RpData>(recording.RpData);
        }

        public async Task<RecordingState> GetRecordingState(string localId)
        {
            var pending = await _recordingRepository.GetPending(localId).ConfigureAwait(false);
            // A pending request overrides whatever the server rows say.
            if (pending != null) return pending.IsAdd ? RecordingState.RecordPending : RecordingState.DeletePending;

            var rows = await _recordingRepository.GetIsRecorded(localId).ConfigureAwait(false);
            if (rows.Count == 0) return RecordingState.NotRecorded;
            // Two rows stored under one key are read as a recording in progress. Otherwise the
            // first row's IsRecorded flag chooses between Recorded and RecordPlanned.
            if (rows.Count == 2) return RecordingState.RecordInProgress;
            return rows[0].IsRecorded ? RecordingState.Recorded : RecordingState.RecordPlanned;
        }

        public async Task<Dictionary<string, RecordingState>> GetRecordingStates()
        {
            var addsTask = _recordingRepository.GetPendingAdds();
            var rowsTask = _recordingRepository.GetRecordingRowsExcludePendingDeletes();
            // Both repository reads run at the same time, and their results are read only after
            // both have finished.
            await Task.WhenAll(addsTask, rowsTask).ConfigureAwait(false);

            // This uses the same rules as GetRecordingState, but pending deletes never appear here
            // as DeletePending.
            var states = rowsTask.Result.GroupBy(r => r.LocalId)
                .ToDictionary(g => g.Key, g => g.Count() == 2 ? RecordingState.RecordInProgress :
                    g.First().IsRecorded ? RecordingState.Recorded :
                    RecordingState.RecordPlanned);

            foreach (var add in addsTask.Result)
            {
                // Pending adds overwrite any server-derived state for the same key. Adds with no
                // key are skipped.
                if (add.LocalId != null) states[add.LocalId] = RecordingState.RecordPending;
            }

            return states;
        }

        public async Task Sync()
        {
            if (_syncInProgress) return;
            _syncInProgress = true;

            try
            {
                // A logged-out user or a missing pairing empties the local recordings instead of
                // keeping stale data.
                if (!_authenticationClient.IsLoggedIn())
                {
                    await _recordingRepository.Clear();
                    return;
                }

                if (!_pairingManager.IsPaired) {
                    await _recordingRepository.Clear();
                    return;
                }

                // When UpdateOldLocalIds returns true, all stored recordings are dropped and
                // reloaded below, and an analytics event records that this happened.
                if (await _recordingRepository.UpdateOldLocalIds())
                {
                    _analytics.SendEvent("ForceLocalIdUpdate", "Local Db cleared", "tracking");
                    await _recordingRepository.Clear();
                }

                var reservationList = await _reservationListQuery.Execute(_pairingManager.DefaultPairedDeviceId).ConfigureAwait(false);
                // A failed fetch keeps the existing local rows and records an analytics event.
                if (reservationList == null) {
                    _analytics.SendEvent("GetReservationListQuery - error", "GetReservationListQuery - error", "reservationList == null");
                    return;
                }

                // Entries whose EventID is 0 are left out of both lists.
                var recordingsPlanned = reservationList.PlannedList
                    .Planned.Where(rp => rp.EventID != 0)
                    .Select(rp => RpDataToRecordingRow(rp, false));

                var recordingsRecorded = reservationList.RecordedList.Recorded
                    .Where(rp => rp.EventID != 0)
                    .Select(rp => RpDataToRecordingRow(rp, true));

                // Planned entries come before recorded ones, so when the same Index appears in
                // both lists, the planned version is the one kept.
                var recordings = recordingsPlanned.Concat(recordingsRecorded)
                    .GroupBy(r => r.Index).Select(g => g.First()).ToList();


                // save
                await _recordingRepository.Replace(
                    recordings, _pairingManager.DefaultPairedDeviceId).ConfigureAwait(false);

                // Once the replace is done, any requests not yet sent are queued again.
                _pendingRecordingQueue.EnqueueAllUnsentPending();
            }
            catch (Exception e)
            {
                _analytics.SendEvent("GetReservationListQuery - error", "GetReservationListQuery - error", "GetReservationListQuery - error");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
            finally
            {
                _syncInProgress = false;
            }
        }

        private RecordingRow RpDataToRecordingRow(RpData source, bool isRecorded)
        {
            // DeviceId comes from the current default device, so the rows are tied to the device
            // used for the fetch.
            return new RecordingRow
            {
                LocalId = $"{source.metaData.evtId}{source.metaData.svcId}{source.metaData.startTime}",
                Index = source.Index,
                EvtId = source.EventID,
                SvcId = source.SVCID,
                DeviceId = _pairingManager.DefaultPairedDeviceId,
                IsRecorded = isRecorded,
                RpData = JsonConvert.SerializeObject(source)
            };
        }

        /// <summary>
        /// Builds a planned-style entry for a pending add from the Event stored with it. Index
        /// stays null, and Repeat is 4 for a series and 1 for a single recording.
        /// </summary>
        private RpData PendingAddToRpData(PendingRecordingRow source)
        {
            var evt = JsonConvert.DeserializeObject<Event>(source.Data);

            return new RpData
            {
                Index = null,
                Kind = 2,
                Action = RpData.ActionAdd,
                EventID = source.EvtId,
                SVCID = source.SvcId,
                ChannelNumber = source.SvcId,
                Start = evt.startTime,
                Duration = evt.duration,
                Repeat = source.IsSeries ? 4 : 1,
                metaData = evt
            };
        }

        private Task Clear()
        {
            return _recordingRepository.Clear();
        }

        /// <summary>
        /// Loads the default device and the planned list at the same time. The device's tuner count
        /// is given to the clash result, with 0 treated as 2. The method then collects every
        /// planned booking that overlaps the event. When there is a clash and the event has repeat
        /// showings, the earliest showing with no overlap is offered, or null if every showing
        /// clashes.
        /// </summary>
        public async Task<RemoteClashResult> EventClashesWithPlanned(Event evt)
        {
            var deviceTask = _pairingManager.GetDefaultPairedDevice();
            var plannedTask = GetPlanned();

            await Task.WhenAll(deviceTask, plannedTask).ConfigureAwait(false);

            var device = deviceTask.Result;
            var planned = plannedTask.Result;

            var rcr = new RemoteClashResult(device.ActiveTuners == 0 ? 2: device.ActiveTuners);

            var clashingEvents = evt.FindOverlappingBookings(planned);
            rcr.ClashingEvents.AddRange(clashingEvents);
            
            if (rcr.HasClash && evt.showingAgain != null)
            {
                rcr.NextClashFreeShowing =
                    evt.showingAgain.@event.OrderBy(e => e.startTime)
                        .FirstOrDefault(e => !e.FindOverlappingBookings(planned).Any());
            }

            return rcr;
        }
    }
}
