/*
 * Manages remote-control devices. Discovery is started and stopped explicitly under a settable
 * DeviceDiscoveryMode, one of four including Disabled. Active devices come back as rows, and the
 * default device id, whether it is active, and a G3 flag are read as properties.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;

namespace Brirolin.Shared.Data.Remote
{
    public enum DeviceDiscoveryMode
    {
        Normal,
        Fast,
        Frontloaded,
        Disabled
    }

    public interface IRemoteControlManager
    {
        string DefaultDeviceId { get; }
        bool IsDefaultDeviceActive { get; }
        DeviceDiscoveryMode DiscoveryMode { get; set; }

        void StartDiscovery();
        void StopDiscovery();
        Task<List<RemoteControlDeviceRow>> GetActiveDevices();
        Task SetDefaultDevice(string deviceId);
        bool IsG3Device { get; }
    }
}
