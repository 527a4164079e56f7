/*
 * Looks up and saves discovered boxes through the provider's shared connection, one row per device
 * id. A box can be found by the uuid it last answered with, by its device id, by the default flag,
 * or by how recently it was seen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// Stores boxes found on the network; the default one is the row with IsDefault set.
    /// </summary>
    public class RemoteControlDeviceRepository : IRemoteControlDeviceRepository
    {
        private readonly ISqliteConnectionProvider _connectionProvider;

        public RemoteControlDeviceRepository(ISqliteConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
        }

        public Task<RemoteControlDeviceRow> GetByUuid(string uuid)
        {
            return _connectionProvider.Get()
                .Table<RemoteControlDeviceRow>().Where(d => d.LastSeenUuid == uuid).FirstOrDefaultAsync();
        }

        public Task<RemoteControlDeviceRow> GetByDeviceId(string deviceId)
        {
            return _connectionProvider.Get()
                .Table<RemoteControlDeviceRow>().Where(d => d.DeviceId == deviceId).FirstOrDefaultAsync();
        }

        public Task<RemoteControlDeviceRow> GetDefaultDevice()
        {
            // Returns the first row flagged as default, or null when no row is.
            return _connectionProvider.Get()
                .Table<RemoteControlDeviceRow>().Where(d => d.IsDefault).FirstOrDefaultAsync();
        }

        public Task<List<RemoteControlDeviceRow>> GetDevicesSeenSince(DateTime seenSinceUtc)
        {
            // The bound is inclusive: a box seen exactly at seenSinceUtc is listed.
            return _connectionProvider.Get()
                .Table<RemoteControlDeviceRow>().Where(d => d.LastSeenAtUtc >= seenSinceUtc).ToListAsync();
        }

        public Task AddOrUpdate(RemoteControlDeviceRow device)
        {
            // DeviceId is the primary key, so saving a box that is already stored replaces its
            // whole row, including its flags.
            return _connectionProvider.Get().InsertOrReplaceAsync(device);
        }
    }
}
