/*
 * Keeps track of the user's default paired device and mirrors the server's list of paired devices
 * into a local repository. On construction it subscribes to logout and starts loading any stored
 * default for a logged-in user. Sync fetches the device list, asks the server to pick a default
 * when none of the listed devices is marked as default, and fetches details for the default
 * device. It then replaces the stored rows and pushes the default device's postcode to the region
 * manager. A bool flag stops Sync from running twice at once, and a "PairingSyncComplete" message
 * is sent at the end of each sync that gets past that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data
{
    public class PairingManager : IPairingManager
    {
        private readonly IPairedDeviceRepository _pairedDeviceRepository;
        private readonly IGetPairedDevicesQuery _getPairedDevicesQuery;
        private readonly IGetDeviceInfoQuery _getDeviceInfoQuery;
        private readonly ISetDefaultPairedDeviceCommand _setDefaultDeviceCommand;
        private readonly IJanRainClient _authenticationClient;
        private readonly IRegionManager _regionManager;
        private readonly IMessenger _messenger;
        private bool _syncInProgress;

        public bool IsPaired
        {
            get
            {
                // Pairing is judged only by whether a default id is held in memory, so it reads
                // false until Initialize or Sync sets the id, and again after logout.
                return DefaultPairedDeviceId != null;
            }
        }

        public string DefaultPairedDeviceId { get; private set; }

        public PairingManager(IPairedDeviceRepository pairedDeviceRepository, IGetPairedDevicesQuery getPairedDevicesQuery, IGetDeviceInfoQuery getDeviceInfoQuery, ISetDefaultPairedDeviceCommand setDefaultDeviceCommand, IJanRainClient authenticationClient, IRegionManager regionManager, IMessenger messenger)
        {
            _pairedDeviceRepository = pairedDeviceRepository;
            _getPairedDevicesQuery = getPairedDevicesQuery;
            _getDeviceInfoQuery = getDeviceInfoQuery;
            _setDefaultDeviceCommand = setDefaultDeviceCommand;
            _authenticationClient = authenticationClient;
            _regionManager = regionManager;
            _messenger = messenger;
            // On logout the in-memory id, the stored rows and the region manager's postcode are
            // all reset through Clear.
            messenger.Subscribe(this, "Logout", async () => await Clear());
            // The returned task is not awaited, so the constructor returns before the stored
            // default is read and IsPaired can briefly read false.
            Initialize();
        }

        private async Task Initialize()
        {
            if (!_authenticationClient.IsLoggedIn()) return;

            var defaultDevice = await _pairedDeviceRepository.GetDefault().ConfigureAwait(false);

            if (defaultDevice != null)
            {
                DefaultPairedDeviceId = defaultDevice.DeviceId;
            }
        }

        public async Task Sync()
        {
            // A call made while a sync is running returns here, before the try block, so it sends
            // no completion message.
            if (_syncInProgress) return;
            _syncInProgress = true;

            try
            {
                if (!_authenticationClient.IsLoggedIn()) return;

                GetPairedDevicesResponse pairingInfo;
                int defaultDeviceId;

                // Each pass fetches the list and resolves the default by numeric Id. If no device
                // matches and the first device has an id, the server is asked to make that device
                // the default and the list is fetched again. For example, devices with Ids 5 and 7
                // and a default Id of 0 lead to a request for device 5's DeviceId, and the next
                // fetch is expected to report 5. The loop ends once a default resolves, the
                // request fails or the list is empty.
                while (true)
                {
                    pairingInfo = await _getPairedDevicesQuery.Execute().ConfigureAwait(false);

                    // A null response ends the sync before any rows are written, but the finally
                    // block still sends the completion message.
                    if (pairingInfo == null) return;

                    defaultDeviceId = pairingInfo.DefaultDeviceId;

                    // The match is made on the numeric Id, but the string DeviceId is what gets
                    // stored as the default.
                    DefaultPairedDeviceId = pairingInfo.Devices.FirstOrDefault(d => d.Id == defaultDeviceId)?.DeviceId;

                    if (DefaultPairedDeviceId == null
                        && pairingInfo.Devices != null
                        && pairingInfo.Devices.Count > 0
                        && pairingInfo.Devices[0].DeviceId != null)
                    {
                        var success = await SetDefaultPairedDevice(pairingInfo.Devices[0].DeviceId);
                        if (!success) break;
                    }
                    else
                    {
                        break;
                    }
                }

                // Details such as tuner count and postcode are fetched only for the default
                // device.
                var deviceInfo = DefaultPairedDeviceId == null
                    ? null
                    : await _getDeviceInfoQuery.Execute(DefaultPairedDeviceId).ConfigureAwait(false);

                // Rows are built from the last fetch made by the loop, so they match the default
                // id that was resolved.
                var rows = pairingInfo.Devices.Select(d => DeviceToDeviceRow(d, defaultDeviceId, deviceInfo)).ToList();

                await _pairedDeviceRepository.Replace(rows).ConfigureAwait(false);
                // The postcode is read back from the repository after the replace, so the region
                // manager gets the value stored on the new default row.
                await UpdateRegionManager();
            }
            catch (Exception e)
            {
                // ignore
            }
            finally
            {
                // This runs on early returns and after caught exceptions as well, so listeners
                // always hear when the sync ends.
                SendSyncCompleteMessage();
                _syncInProgress = false;
            }
        }

        private async Task UpdateRegionManager()
        {
            var defaultDevice = await _pairedDeviceRepository.GetDefault();

            var postcode = defaultDevice?.Postcode;

            await _regionManager.SetPairedBoxPostcode(postcode);
        }

        private void SendSyncCompleteMessage()
        {
            _messenger.Notify("PairingSyncComplete");
        }

        /// <summary>
        /// Only the default device's row gets ActiveTuners and Postcode, and only when its details
        /// were fetched. Every other row gets 0 and null.
        /// </summary>
        private PairedDeviceRow DeviceToDeviceRow(GetPairedDevicesDevice source, int defaultDeviceId, GetDeviceInfoResponse defaultDeviceInfo)
        {
            return new PairedDeviceRow
            {
                DeviceId = source.DeviceId,
                Name = source.DeviceName,
                IsDefault = source.Id == defaultDeviceId,
                ActiveTuners = source.Id == defaultDeviceId && defaultDeviceInfo != null ? defaultDeviceInfo.ActiveTuners : 0,
                Postcode = source.Id == defaultDeviceId && defaultDeviceInfo != null ? defaultDeviceInfo.PostCode : null
            };
        }

        /// <summary>
        /// The in-memory id is cleared first so IsPaired turns false at once. The region manager is
        /// then updated from the emptied repository.
        /// </summary>
        private async Task Clear()
        {
            DefaultPairedDeviceId = null;
            await _pairedDeviceRepository.Clear().ConfigureAwait(false);
            await UpdateRegionManager().ConfigureAwait(false);
        }

        public Task<PairedDeviceRow> GetDefaultPairedDevice()
        {
            return _pairedDeviceRepository.GetDefault();
        }

        /// <summary>
        /// This only forwards the server command's result. It does not change DefaultPairedDeviceId
        /// or the stored rows; Sync fetches the list again to pick up the change.
        /// </summary>
        public async Task<bool> SetDefaultPairedDevice(string deviceId)
        {
            var success = await _setDefaultDeviceCommand.Execute(deviceId).ConfigureAwait(false);
            if (!success) return false;
            return true;
        }

        public Task<List<PairedDeviceRow>> GetPairedDevices()
        {
            return _pairedDeviceRepository.Get();
        }
    }
}
