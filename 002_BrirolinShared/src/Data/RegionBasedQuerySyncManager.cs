/*
 * Base class for channel syncs that depend on the user's current region. Subclasses do the actual
 * work in DoSync, and Sync decides whether a run is needed and records its result. After a
 * successful DoSync, the time and the region are saved in settings under keys that start with the
 * subclass's runtime type name, so each subclass keeps its own record. An environment change
 * removes both keys, which forces the next Sync to run.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using TimeProvider = Brirolin.Shared.Models.TimeProvider;

namespace Brirolin.Shared.Data
{
    public abstract class RegionBasedQuerySyncManager : IChannelSyncManager
    {
        private readonly TimeProvider _timeProvider;
        private readonly ISettingsService _settingsService;
        private readonly IRegionManager _regionManager;
        private readonly IMessenger _messenger;
        private readonly IChannelRepository _channelRepository;
        private readonly string _typeName;
        private readonly string _lastSyncUtcKey;
        private readonly string _lastSyncRegionKey;
        private bool _syncInProgress;

        /// <summary>
        /// Minimum age of the last sync, in hours, before a new sync is needed. Subclasses can
        /// change it.
        /// </summary>
        protected int SyncMinimumHours { get; set; } = 1;

        protected RegionBasedQuerySyncManager(TimeProvider timeProvider, ISettingsService settingsService, IRegionManager regionManager, IMessenger messenger, IChannelRepository channelRepository)
        {
            _timeProvider = timeProvider;
            _settingsService = settingsService;
            _regionManager = regionManager;
            _messenger = messenger;
            _channelRepository = channelRepository;
            _messenger.Subscribe(this, "EnvironmentChanged", Clear);
            // The runtime type name is used, so a subclass named ChannelSync would use the keys
            // "ChannelSyncLastSyncUtc" and "ChannelSyncLastSyncRegion".
            _typeName = GetType().Name;
            _lastSyncUtcKey = _typeName + "LastSyncUtc";
            _lastSyncRegionKey = _typeName + "LastSyncRegion";
        }

        public async Task Sync()
        {
            if (_syncInProgress) return;

            _syncInProgress = true;
            try
            {
                if (!SyncRequired()) return;

                var syncResult = await DoSync().ConfigureAwait(false);
                // When DoSync returns false, nothing is recorded, so the next call checks again
                // and retries.
                if (!syncResult) return;

                _settingsService.WriteDateTime(_lastSyncUtcKey, _timeProvider.UtcNow);
                _settingsService.Write(_lastSyncRegionKey, GetRegion());
            }
            catch (Exception e)
            {
            }
            finally
            {
                _syncInProgress = false;
            }
        }

        private string GetRegion()
        {
            var region = _regionManager.GetRegion();
            // The region is stored as "BatId/RegionId"; for example, 3 and 17 give "3/17".
            return $"{region.BatId}/{region.RegionId}";
        }

        /// <summary>
        /// A sync is needed if no filtered channels are stored, if the saved region is missing or
        /// differs by ordinal comparison, or if the last sync is missing or too old. With a last
        /// sync at 10:00 and SyncMinimumHours of 1, a call at 10:59 skips the sync and a call at
        /// 11:01 runs it.
        /// </summary>
        private bool SyncRequired()
        {
            var existing = _channelRepository.GetFilteredSync();
            if (existing == null || existing.Count == 0) return true;

            var knownRegion = _settingsService.Read(_lastSyncRegionKey);
            var currentRegion = GetRegion();
            if (knownRegion == null || !String.Equals(knownRegion, currentRegion, StringComparison.Ordinal)) return true;

            var lastSync = _settingsService.ReadDateTime(_lastSyncUtcKey);
            if (lastSync == null || lastSync.Value.AddHours(SyncMinimumHours) < _timeProvider.UtcNow) return true;

            return false;
        }

        protected abstract Task<bool> DoSync();

        /// <summary>
        /// Removing the saved region makes SyncRequired return true on the next call. Overrides can
        /// add their own clean-up.
        /// </summary>
        protected virtual void Clear()
        {
            _settingsService.Remove(_lastSyncUtcKey);
            _settingsService.Remove(_lastSyncRegionKey);
        }
    }
}
