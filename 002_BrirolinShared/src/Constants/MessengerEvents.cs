/*
 * Names the string events sent through the messenger; for example, JanRainClient.Logout sends
 * LogOut. The sender and its listeners must use the same string.
 */
using System;

namespace Brirolin.Shared.Constants
{
    public sealed class MessengerEvents
    {
        public const string LogOut = "Logout";
        public const string EnvironmentChanged = "EnvironmentChanged";
        public const string SyncComplete = "SyncComplete";
        
        /// <summary>
        /// Code that still uses PairingSyncComplete compiles with a warning pointing to
        /// SyncComplete.
        /// </summary>
        [Obsolete("Use 'SyncComplete' instead.")]
        public const string PairingSyncComplete = "PairingSyncComplete";
        
        public const string DeviceDiscoveryFinished = "DeviceDiscoveryFinished";
        
        public const string DefaultRemoteControlStateChanged = "DefaultRemoteControlStateChanged";
        public const string ShortMaintenanceTimerElapsed = "ShortMaintenanceTimerElapsed";
        public const string LongMaintenanceTimerElapsed = "LongMaintenanceTimerElapsed";
    }
}
