/*
 * Runs one SSDP discovery pass on the local network and records the remote-control devices it
 * finds. Execute checks for Wi-Fi and then searches once for each URN the matcher supplies, one
 * search at a time. It keeps only replies whose USN matches and builds a base URI for each, ending
 * in "remote" for WSS devices. A uuid that is already stored just gets its last-seen URI and time
 * updated. An unknown uuid goes to the device info query, whose OnDeviceInfoReceived event creates
 * or updates a row keyed by the device's own id, using the static _baseUrl and _uuid this class
 * sets.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Microsoft.AppCenter.Crashes;
using Rssdp;
using Rssdp.Infrastructure;

namespace Brirolin.Shared.Data.Remote.Commands
{
    public class DiscoverDevicesCommand : IDiscoverDevicesCommand
    {
        private static SsdpDeviceLocator _locatorOld;
        private readonly INetworkStatus _networkStatus;
        private readonly IRemoteControlDeviceRepository _deviceRepository;
        private readonly IRcGetDeviceInfoQuery _getDeviceIdQuery;
        private readonly IBuildConfiguration _buildConfiguration;
        /// <summary>
        /// Built from the configured search URL; it supplies the URNs to search for and decides
        /// which USNs belong to remote-control devices, giving back their uuid.
        /// </summary>
        private readonly UsnMatcher _usnMatcher;

        /// <summary>
        /// These are static and are set per found device, and all instances share them. The event
        /// handler copies them before its first await: an HTTP reply comes in while its device's
        /// query runs, so it gets that device; a WSS reply comes later and gets the last one found.
        /// </summary>
        private static string _baseUrl;
        private static string _uuid;
        /// <summary>
        /// Static, so it is shared by all instances. SearhDevicesByUrn sets it for the length of
        /// one search, and SearhForDevices spins on it before starting the next URN.
        /// </summary>
        private static bool isSearching;

        /// <summary>
        /// Each instance attaches its handler to the query's event here. Nothing in this class
        /// detaches it, so the handler stays attached for the instance's lifetime.
        /// </summary>
        public DiscoverDevicesCommand(INetworkStatus networkStatus, IRemoteControlDeviceRepository deviceRepository,
            IRcGetDeviceInfoQuery getDeviceIdQuery, IBuildConfiguration buildConfiguration)
        {
            _networkStatus = networkStatus;
            _deviceRepository = deviceRepository;
            _getDeviceIdQuery = getDeviceIdQuery;
            _buildConfiguration = buildConfiguration;
            _usnMatcher = new UsnMatcher(buildConfiguration.RemoteControlSearchUrl);
            SubscribeToEvents();
        }

        /// <summary>
        /// Returns the UTC time taken before any work, even when Wi-Fi is off and no search runs.
        /// It returns null only when an exception reaches the catch below.
        /// </summary>
        public async Task<DateTime?> Execute()
        {
            try
            {
                System.Console.WriteLine("DiscoverDevicesCommand - Execute()");
                var startUtc = DateTime.UtcNow;
                if (!_networkStatus.IsConnectedOverWiFi())
                {
                    System.Console.WriteLine("DiscoverDevicesCommand - Wi-Fi disconnected...");
                    return startUtc;
                }

                await SearhForDevices().ConfigureAwait(false);
                return startUtc;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("DiscoverDevicesCommand Failed. {0} ", e.Message);
                // Failures are reported to App Center and then swallowed. The static locator is
                // disposed and cleared so it cannot carry into a later call.
                Crashes.TrackError(e);
                _locatorOld?.Dispose();
                _locatorOld = null;
                return null;
            }
        }

        /// <summary>
        /// Each URN gets a fresh socket factory, communications server and locator. All three are
        /// disposed once that URN's search ends, so no socket is shared between URN searches.
        /// </summary>
        private async Task SearhForDevices()
        {
            foreach (var urn in _usnMatcher.Urns)
            {
                // Wait until the previous search for another URN is finished
                // Otherwise, an existing searcher (while still seaerching) may destroy the socket leaving the other searcher dead
                do { }
                while (isSearching);

                var socketFactory = new SocketFactory(null);
                using (var server = new SsdpCommunicationsServer(socketFactory))
                {
                    // UDP is picking up devices that do not reply. So attempt a few times best effort
                    server.UdpSendCount = 2;
                    // With UdpSendCount set to 2, each search request goes out twice, 250 ms
                    // apart.
                    server.UdpSendDelay = TimeSpan.FromMilliseconds(250);
                    using (var locator = new SsdpDeviceLocator(server))
                    {
                        await SearhDevicesByUrn(locator, urn).ConfigureAwait(false);

                        // Spins until the locator reports that it has stopped searching, and only
                        // then lets the using blocks dispose the locator and server.
                        do { }
                        while (locator.IsSearching);
                    }
                }
            }
        }

        /// <summary>
        /// Marks a search as running, collects replies for 5 seconds, then handles each device in
        /// turn. Any exception from the search or from handling a device is swallowed, and the
        /// finally block always clears isSearching so the spin loop in SearhForDevices cannot wait
        /// forever.
        /// </summary>
        private async Task SearhDevicesByUrn(SsdpDeviceLocator locator, string deviceUrn)
        {
            System.Console.WriteLine("Looking for URN " + deviceUrn);
            isSearching = true;

            try
            {
                var foundDevices = (await locator.SearchAsync(deviceUrn, TimeSpan.FromSeconds(5)).ConfigureAwait(false)).ToList();
                System.Console.WriteLine("DiscoverDevicesCommand - Found {0} devices with urn {1}", foundDevices.Count(), deviceUrn);

                foreach (var device in foundDevices)
                {
                    // Devices are awaited one after another, so the static _baseUrl and _uuid hold
                    // this device's values while its lookup and query run.
                    await OnDeviceFound(device, deviceUrn).ConfigureAwait(false);
                }    
            }
            catch (Exception)
            {
            }
            finally
            {
                isSearching = false;
            }
        }

        private async Task OnDeviceFound(DiscoveredSsdpDevice device, string deviceUrn)
        {
            try
            {
                System.Console.WriteLine("DiscoverDevicesCommand - Found device with USN '{0}' and URN '{1}'", device.Usn, deviceUrn);
                // Devices whose USN does not match are skipped; a match also yields the uuid used
                // as the lookup key below.
                if (!_usnMatcher.IsMatch(device.Usn, out var uuid))
                {
                    return;
                }

                // Whether the device speaks WSS is decided by the URN it answered, through the
                // build configuration.
                var supportsWss = _buildConfiguration.DoesDeviceSupportsWss(deviceUrn);
                var baseUri = device.DescriptionLocation.ToString();
                if (string.IsNullOrWhiteSpace(baseUri))
                {
                    return;
                }

                if (supportsWss)
                {
                    baseUri = baseUri.EndsWith("/", StringComparison.Ordinal) ? baseUri : baseUri + "/";
                    baseUri += "remote";
                }

                System.Console.WriteLine("DiscoverDevicesCommand - Found device with uuid '{0}'", uuid);

                // Stored before the repository await so that OnDeviceInfoReceived can pick up this
                // device's URI and uuid.
                _baseUrl = baseUri;
                _uuid = uuid;

                // A known uuid only refreshes its last-seen URI and time; no device info request
                // is sent.
                var device2 = await _deviceRepository.GetByUuid(uuid).ConfigureAwait(false);
                if (device2 != null)
                {
                    System.Console.WriteLine("DiscoverDevicesCommand - Updating existing device '{0}'.", device2.DeviceId);
                    device2.LastSeenUri = baseUri;
                    device2.LastSeenAtUtc = DateTime.UtcNow;
                    await _deviceRepository.AddOrUpdate(device2).ConfigureAwait(false);
                    return;
                }

                // An unknown uuid is passed to the query. Its result comes back through
                // OnDeviceInfoReceived, not through this call.
                await _getDeviceIdQuery.ExecuteAsync(supportsWss, baseUri);
            }
            catch (Exception ex)
            {
                // Reported and swallowed, so the remaining devices in the list are still
                // processed.
                Crashes.TrackError(ex);
            }
        }

        private void SubscribeToEvents()
        {
            _getDeviceIdQuery.OnDeviceInfoReceived += OnDeviceInfoReceived;
        }

        /// <summary>
        /// Stores the device under the id the device reported about itself, not under its uuid. A
        /// device that answers with a new uuid therefore updates its existing row, including
        /// LastSeenUuid, rather than adding a second row.
        /// </summary>
        private async void OnDeviceInfoReceived(object sender, Models.RcDeviceInfo e)
        {
            var info = e;
            var baseUrl = _baseUrl;
            var uuid = _uuid;
            // A null info, or one without an Id, is how the query signals failure; the repository
            // is left untouched in that case.
            if (info == null || info.Id == null)
            {
                System.Console.WriteLine("DiscoverDevicesCommand:OnDeviceInfoReceived - Unable to get actual device id for device with uuid '{0}'. Ignoring...", _uuid);
                return;
            }

            var device = await _deviceRepository.GetByDeviceId(info.Id).ConfigureAwait(false);
            if (device == null)
            {
                device = new RemoteControlDeviceRow {DeviceId = info.Id};
                System.Console.WriteLine("DiscoverDevicesCommand:OnDeviceInfoReceived - Creating new device '{0}'.", info.Id);
            }
            else
            {
                System.Console.WriteLine("DiscoverDevicesCommand:OnDeviceInfoReceived - Updating existing device '{0}'", info.Id);
            }
            device.Postcode = info.Postcode;
            device.LastSeenUri = baseUrl;
            device.LastSeenUuid = uuid;
            device.LastSeenAtUtc = DateTime.UtcNow;
            // Every field is overwritten on each reply, so the row reflects only the latest
            // response.
            device.DoesSupportWss = info.SupportsWss;

            await _deviceRepository.AddOrUpdate(device).ConfigureAwait(false);
        }
    }
}
