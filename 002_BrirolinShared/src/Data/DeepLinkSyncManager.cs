/*
 * Loads on-demand player deep links and, when the WatchOnDevice toggle is on, channel deep links
 * into the deep-link repository. Sync is limited by two settings markers: the region the last sync
 * ran for and its UTC time, so it runs again only after a region change or once 12 hours have
 * passed. The markers are written only after every step succeeds, so an early return or an
 * exception leaves the next call free to retry. An EnvironmentChanged message removes both markers
 * and clears the repository, which forces a full sync on the next call.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using TimeProvider = Brirolin.Shared.Models.TimeProvider;

namespace Brirolin.Shared.Data
{

    public class DeepLinkSyncManager : IDeepLinkSyncManager
    {

        private const string LastSyncUtcKey = "OnDemandLastSyncUtc3";
        private const string LastSyncRegionKey = "OnDemandLastSyncRegion";
        private const int SyncMinimumHours = 12;

        private readonly IFeatureToggles2 _featureToggles;
        private readonly IDeepLinkRepository _deepLinkRepository;
        private readonly IGetDeepLinkChannelsQuery _channelsQuery;
        private readonly IGetOnDemandPlayersQuery _playersQuery;
        private readonly TimeProvider _timeProvider;
        private readonly ISettingsService _settingsService;
        private readonly IRegionManager _regionManager;
        private readonly IMessenger _messenger;

        /// <summary>
        /// Set for the length of one Sync call so that a second call made while the first is still
        /// awaiting returns straight away instead of running alongside it.
        /// </summary>
        private bool _syncInProgress;

        public DeepLinkSyncManager(IFeatureToggles2 featureToggles, IDeepLinkRepository deepLinkRepository, IGetDeepLinkChannelsQuery channelsQuery, IGetOnDemandPlayersQuery playersQuery, TimeProvider timeProvider, ISettingsService settingsService, IRegionManager regionManager, IMessenger messenger)
        {
            _featureToggles = featureToggles;
            _deepLinkRepository = deepLinkRepository;
            _channelsQuery = channelsQuery;
            _playersQuery = playersQuery;
            _timeProvider = timeProvider;
            _settingsService = settingsService;
            _regionManager = regionManager;
            _messenger = messenger;

            // The task from Clear is discarded, so the handler does not wait for the repository to
            // finish clearing.
            _messenger.Subscribe(this, "EnvironmentChanged", () => { _ = Clear(); });
        }

        public async Task Sync()
        {
            if (_syncInProgress)
                return;
            _syncInProgress = true;

            try
            {
                // A return inside the try still runs the finally block, so the in-progress flag is
                // always reset.
                if (!SyncRequired())
                    return;
                var players = await _playersQuery.Execute().ConfigureAwait(false);
                // A null player list ends the sync before the markers are written, so the next
                // call tries again.
                if (players == null)
                    return;

                // This Select overload passes each player's position as SortIndex before players
                // without an on-demand link are filtered out, so sort indexes can have gaps.
                var playerRows = players.Select(PlayerToDeepLinkPlayerRow).Where(p => p != null).ToList();
                await _deepLinkRepository.Replace(playerRows).ConfigureAwait(false);

                if (_featureToggles.IsEnabled("WatchOnDevice"))
                {
                    var channels = await _channelsQuery.Execute().ConfigureAwait(false);
                    // If the channel query gives null, the players stored above are kept, but no
                    // markers are written and the whole sync runs again next time.
                    if (channels == null)
                        return;

                    var deepLinkEventRows = channels.Select(DeepLinkItemToDeepLinkEventRow).ToList();
                    await _deepLinkRepository.Replace(deepLinkEventRows).ConfigureAwait(false);
                }

                // This line is reached only when every step before it succeeded; exceptions go to
                // the catch block, which leaves both markers unchanged.
                _settingsService.WriteDateTime(LastSyncUtcKey, _timeProvider.UtcNow);
                _settingsService.Write(LastSyncRegionKey, GetRegion());
            }
            catch (Exception)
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
            // The region key joins the two ids with a slash; for example BatId 4 and RegionId 12
            // give "4/12", compared as an exact string in SyncRequired.
            return $"{region.BatId}/{region.RegionId}";
        }

        private bool SyncRequired()
        {
            var lastSyncRegion = _settingsService.Read(LastSyncRegionKey);
            var syncRegion = GetRegion();
            // A missing stored region or any change of region forces a sync, whatever the time
            // since the last one.
            if (lastSyncRegion == null || !StringComparer.Ordinal.Equals(lastSyncRegion, syncRegion))
                return true;

            var lastSyncUtc = _settingsService.ReadDateTime(LastSyncUtcKey);
            // The comparison is strict: after a sync at 08:00 UTC, another is allowed only after
            // 20:00, not at 20:00 itself. A missing timestamp always allows a sync.
            return !lastSyncUtc.HasValue || lastSyncUtc.Value.AddHours(SyncMinimumHours) < _timeProvider.UtcNow;
        }

        private DeepLinkRow DeepLinkItemToDeepLinkEventRow(DeepLinkChannelItem item)
        {
            return new DeepLinkRow
            {
                ChannelId = Convert.ToInt32(item.ChannelId),
                Uri = item.Uri,
                Action = item.Action,
                AppId = item.AppId
            };
        }

        private DeepLinkPlayerRow PlayerToDeepLinkPlayerRow(Player player, int index)
        {
            // The first link that has an on-demand part supplies the service id, type and URI; a
            // player with no such link gives null and is left out.
            var appLink = player.links.Where(l => l.OnDemand != null).Select(l => l.OnDemand).FirstOrDefault();
            if (appLink == null)
                return null;
            // Only the first link with a non-empty LocalApp list is used. Its STORE and LOCAL
            // entries give the store and scheme URIs, and either one is null if that entry is
            // missing.
            var localAppLinks = player.links.Where(l => l.LocalApp != null && l.LocalApp.Count > 0).Select(l => l.LocalApp).FirstOrDefault();
            var localStoreLink = localAppLinks?.FirstOrDefault(l => l.Type == "STORE");
            var localScheme = localAppLinks?.FirstOrDefault(l => l.Type == "LOCAL");

            return new DeepLinkPlayerRow
            {
                AppId = appLink.ServiceId,
                SortIndex = index,
                Name = player.name,
                Synopsis = player.synopsis,
                Image = player.image,
                StbType = appLink.Type,
                StbUri = appLink.Text,
                LocalStore = localStoreLink?.Uri,
                LocalScheme = localScheme?.Uri
            };
        }

        /// <summary>
        /// Removing both markers makes SyncRequired return true on the next call.
        /// </summary>
        private Task Clear()
        {
            _settingsService.Remove(LastSyncUtcKey);
            _settingsService.Remove(LastSyncRegionKey);
            return _deepLinkRepository.Clear();
        }

    }

}
