/*
 * Exposes pairing state synchronously and makes paired-device rows, default selection and sync
 * available as async calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;

namespace Brirolin.Shared.Data
{
    public interface IPairingManager
    {
        bool IsPaired { get; }
        string DefaultPairedDeviceId { get; }
        Task<PairedDeviceRow> GetDefaultPairedDevice();
        Task<List<PairedDeviceRow>> GetPairedDevices();
        Task<bool> SetDefaultPairedDevice(string deviceId);
        Task Sync();
    }
}
