/*
 * Moves the remote-control device chosen in the legacy Settings into the remote-control device
 * repository as the default device, then clears the legacy fields. A flag in the settings service
 * makes this run at most once.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Bootstrap
{
    public class DefaultRemoteControlUpgrade
    {
        private const string Key = "DefaultRemoteControlUpgradeComplete";

        private readonly ISettingsService _settings;
        private readonly IDatastore<Settings> _legacySettings;
        private readonly IRemoteControlDeviceRepository _repository;

        public DefaultRemoteControlUpgrade(ISettingsService settings, IDatastore<Settings> legacySettings, IRemoteControlDeviceRepository repository)
        {
            _settings = settings;
            _legacySettings = legacySettings;
            _repository = repository;
        }

        public async Task Execute()
        {
            // ReadBool's result is compared with true, so a flag that was never written counts as
            // not done.
            if (_settings.ReadBool(Key) == true)
            {
                return;
            }

            try
            {
                var settingsObj = _legacySettings.RetrieveData(null);
                var deviceId = settingsObj.ChosenRemoteControlDevice;
                if (string.IsNullOrEmpty(deviceId))
                {
                    return;
                }

                var row = new RemoteControlDeviceRow
                {
                    DeviceId = deviceId,
                    IsDefault = true,
                    LastSeenAtUtc = DateTime.MinValue
                };
                await _repository.AddOrUpdate(row);
                
                // The legacy fields are cleared only after the repository write finishes; if
                // AddOrUpdate throws they keep their values.
                settingsObj.ChosenRemoteControlDevice = null;
                settingsObj.CachedRcDeviceLocation = null;
                
                _legacySettings.StoreData(settingsObj);
            }
            finally
            {
                // Because this runs in finally, the flag is set after a migration, when there is
                // no device to move, and when an exception occurs. The exception still reaches the
                // caller, and the upgrade is not retried.
                _settings.WriteBool(Key, true);
            }
        }
    }
}
