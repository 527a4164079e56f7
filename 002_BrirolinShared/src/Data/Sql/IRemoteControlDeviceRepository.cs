/*
 * Stores remote-control device rows, looked up by uuid, by device id or as the default, listed by
 * a UTC seen-since cutoff, and written through AddOrUpdate.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Sql
{
    public interface IRemoteControlDeviceRepository
    {
        Task<RemoteControlDeviceRow> GetByUuid(string uuid);
        Task<RemoteControlDeviceRow> GetByDeviceId(string deviceId);
        Task<RemoteControlDeviceRow> GetDefaultDevice();
        Task<List<RemoteControlDeviceRow>> GetDevicesSeenSince(DateTime seenSinceUtc);
        Task AddOrUpdate(RemoteControlDeviceRow device);
    }
}
