/*
 * Starts App Center with its Analytics and Crashes services and registers a callback that attaches
 * a text log to each crash report. The attachment holds indented JSON of device details from
 * CrossDeviceInfo and connection state from CrossConnectivity, gathered by GetDeviceInfo. That
 * method runs inside the callback, so the values are read when App Center asks for a report's
 * attachments, not when Execute runs.
 */
using Brirolin.Shared.Models;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Newtonsoft.Json;

using Plugin.Connectivity;
using Plugin.DeviceInfo;

using System;

namespace Brirolin.Droid.Bootstrap
{
    /// <summary>
    /// Initialize the App Center service
    /// </summary>
    public class AppCenterInitializer
    {
        private const string AppCenterId = "YOUR_APPCENTER_APP_SECRET";

        /// <summary>
        /// Execute the initialization logic
        /// </summary>
        public void Execute()
        {
            // Initialize AppCenter service
            AppCenter.Start(
                 AppCenterId,
                 typeof(Analytics),
                 typeof(Crashes));

            // Create attachment with device info
            Crashes.GetErrorAttachments = (report) => new ErrorAttachmentLog[]
            {
                ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(GetDeviceInfo(), Formatting.Indented), "cynotixLog.txt")
            };
        }

        /// <summary>
        /// Gets the device info.
        /// </summary>
        private DeviceInfoCrashes GetDeviceInfo()
        {
            // Any exception while reading the plugins is swallowed and the method returns null,
            // which JsonConvert serialises as the text null, so the crash report still gets its
            // attachment.
            try
            {
                var deviceInfo = new DeviceInfoCrashes()
                {
                    DeviceName = CrossDeviceInfo.Current.DeviceName,
                    AppVersion = CrossDeviceInfo.Current.AppVersion,
                    Idom = CrossDeviceInfo.Current.Idiom.ToString(),
                    Version = CrossDeviceInfo.Current.Version,
                    Manufacturer = CrossDeviceInfo.Current.Manufacturer,
                    Platform = CrossDeviceInfo.Current.Platform.ToString(),
                    Model = CrossDeviceInfo.Current.Model,
                    HasInternet = CrossConnectivity.Current.IsConnected
                };

                // Each type is appended with a trailing space, and concatenating onto the
                // initially null property starts from empty, so WiFi and Cellular give "WiFi
                // Cellular ". Bandwidths are joined the same way.
                foreach (var connectionType in CrossConnectivity.Current.ConnectionTypes)
                    deviceInfo.ConnectionType = deviceInfo.ConnectionType + connectionType.ToString() + " ";
                foreach (var bandwidth in CrossConnectivity.Current.Bandwidths)
                    deviceInfo.Bandwith = deviceInfo.Bandwith + bandwidth + " ";

                return deviceInfo;
            }
            catch (Exception)
            {

            }
            return null;

        }
    }
}
