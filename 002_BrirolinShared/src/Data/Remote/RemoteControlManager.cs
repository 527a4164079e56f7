using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brirolin.Shared.Constants;
using Brirolin.Shared.Data.Remote.Commands;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;

namespace Brirolin.Shared.Data.Remote
{
    /// <summary>
    /// Runs discovery rounds in the background, keeps the default box at hand, and tells
    /// listeners when a round has finished and when the default box changes or comes and goes.
    /// A box counts as active while it was seen within the last few minutes.
    /// </summary>
    public class RemoteControlManager : IRemoteControlManager
    {
        private static readonly TimeSpan ActiveWindow = TimeSpan.FromMinutes(3);
        private static readonly TimeSpan NormalInterval = TimeSpan.FromSeconds(60);
        private static readonly TimeSpan FastInterval = TimeSpan.FromSeconds(10);

        private readonly IDiscoverDevicesCommand _discoverDevicesCommand;
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IMessenger _messenger;
        private readonly IRegionManager _regionManager;
        private readonly object _sync = new object();

        private RemoteControlDeviceRow _defaultDevice;
        private DeviceDiscoveryMode _discoveryMode;
        private bool _started;
        private Task _loop;
        private CancellationTokenSource _wake = new CancellationTokenSource();

        public RemoteControlManager(IDiscoverDevicesCommand discoverDevicesCommand, IRemoteControlDeviceRepository repository, IMessenger messenger, IRegionManager regionManager)
        {
            _discoverDevicesCommand = discoverDevicesCommand;
            _repository = repository;
            _messenger = messenger;
            _regionManager = regionManager;
            Task.Run(() => RefreshDefaultDevice(false));
        }

        public string DefaultDeviceId => _defaultDevice?.DeviceId;

        public bool IsDefaultDeviceActive => IsActive(_defaultDevice);

        public bool IsG3Device => _defaultDevice?.DoesSupportWss == true;

        /// <summary>
        /// Fast and Frontloaded search every few seconds, Frontloaded even before StartDiscovery;
        /// Disabled stops searching.
        /// </summary>
        public DeviceDiscoveryMode DiscoveryMode
        {
            get => _discoveryMode;
            set
            {
                _discoveryMode = value;
                if (value == DeviceDiscoveryMode.Frontloaded || value == DeviceDiscoveryMode.Fast)
                    EnsureLoop();
                Wake();
            }
        }

        /// <summary>
        /// Asked for by the maintenance service, so a Disabled mode left by onboarding is lifted.
        /// </summary>
        public void StartDiscovery()
        {
            _started = true;
            if (_discoveryMode == DeviceDiscoveryMode.Disabled)
                _discoveryMode = DeviceDiscoveryMode.Normal;
            EnsureLoop();
            Wake();
        }

        public void StopDiscovery()
        {
            _started = false;
            if (_discoveryMode != DeviceDiscoveryMode.Frontloaded && _discoveryMode != DeviceDiscoveryMode.Fast)
                _discoveryMode = DeviceDiscoveryMode.Disabled;
            Wake();
        }

        public Task<List<RemoteControlDeviceRow>> GetActiveDevices()
        {
            return _repository.GetDevicesSeenSince(DateTime.UtcNow - ActiveWindow);
        }

        /// <summary>
        /// Clears the flag on the old default and sets it on the chosen box.
        /// </summary>
        public async Task SetDefaultDevice(string deviceId)
        {
            var device = await _repository.GetByDeviceId(deviceId).ConfigureAwait(false);
            if (device == null)
                return;

            var current = await _repository.GetDefaultDevice().ConfigureAwait(false);
            if (current != null && current.DeviceId != deviceId)
            {
                current.IsDefault = false;
                await _repository.AddOrUpdate(current).ConfigureAwait(false);
            }

            device.IsDefault = true;
            await _repository.AddOrUpdate(device).ConfigureAwait(false);
            await RefreshDefaultDevice(true).ConfigureAwait(false);
        }

        private void EnsureLoop()
        {
            lock (_sync)
            {
                if (_loop == null || _loop.IsCompleted)
                    _loop = Task.Run(DiscoveryLoop);
            }
        }

        private void Wake()
        {
            lock (_sync)
            {
                _wake.Cancel();
                _wake = new CancellationTokenSource();
            }
        }

        private async Task DiscoveryLoop()
        {
            while (_started || _discoveryMode == DeviceDiscoveryMode.Frontloaded || _discoveryMode == DeviceDiscoveryMode.Fast)
            {
                CancellationToken wake;
                lock (_sync)
                {
                    wake = _wake.Token;
                }

                if (_discoveryMode != DeviceDiscoveryMode.Disabled)
                {
                    await _discoverDevicesCommand.Execute().ConfigureAwait(false);
                    await RefreshDefaultDevice(false).ConfigureAwait(false);
                    _messenger.Notify(MessengerEvents.DeviceDiscoveryFinished);
                }

                var interval = _discoveryMode == DeviceDiscoveryMode.Normal ? NormalInterval : FastInterval;
                try
                {
                    await Task.Delay(interval, wake).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Sends DefaultRemoteControlStateChanged when the default box, or whether it is active,
        /// has changed (or always, when forced). The default box's postcode sets the LocalBox region.
        /// </summary>
        private async Task RefreshDefaultDevice(bool forceNotify)
        {
            var before = _defaultDevice;
            var after = await _repository.GetDefaultDevice().ConfigureAwait(false);
            _defaultDevice = after;
            await _regionManager.SetRemoteControlPostcode(after?.Postcode).ConfigureAwait(false);

            if (forceNotify || before?.DeviceId != after?.DeviceId || IsActive(before) != IsActive(after))
                _messenger.Notify(MessengerEvents.DefaultRemoteControlStateChanged);
        }

        private static bool IsActive(RemoteControlDeviceRow device)
        {
            return device != null && device.LastSeenAtUtc >= DateTime.UtcNow - ActiveWindow;
        }
    }
}
