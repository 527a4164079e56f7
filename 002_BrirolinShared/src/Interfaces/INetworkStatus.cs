/*
 * Reports only whether the device is connected over WiFi.
 */
namespace Brirolin.Shared.Interfaces
{
    public interface INetworkStatus
    {
        bool IsConnectedOverWiFi();
    }
}
