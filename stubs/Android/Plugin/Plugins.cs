// Stand-in for the Xam.Plugin.Connectivity, Plugin.CurrentActivity and Xam.Plugin.DeviceInfo
// packages: connectivity follows the device's network (Platform.Online) and is raised as it
// changes; the current activity follows the lifecycle.
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Plugin.Connectivity.Abstractions;
using Plugin.CurrentActivity;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop,
        Wimax,
        Other,
        Bluetooth
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity : IDisposable
    {
        IEnumerable<ulong> Bandwidths { get; }

        IEnumerable<ConnectionType> ConnectionTypes { get; }

        bool IsConnected { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new LoopbackConnectivity();

        sealed class LoopbackConnectivity : IConnectivity
        {
            public LoopbackConnectivity()
            {
                AndroidStandIn.Platform.NetworkChanged += online => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = online });
            }

            public IEnumerable<ulong> Bandwidths => new ulong[0];

            /// <summary>
            /// Reports WiFi whenever connected and nothing else, and Bandwidths is always empty;
            /// the real plugin reports the actual connection types and their bandwidths.
            /// </summary>
            public IEnumerable<ConnectionType> ConnectionTypes => IsConnected ? new[] { ConnectionType.WiFi } : new ConnectionType[0];

            public bool IsConnected => AndroidStandIn.Platform.Online;

            public event ConnectivityChangedEventHandler ConnectivityChanged;

            public void Dispose()
            {
            }
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; set; } = new CurrentActivityImplementation();

        sealed class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
        {
            public Activity Activity { get; set; }

            public void Init(Application application)
            {
                application.RegisterActivityLifecycleCallbacks(this);
            }

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
            {
                Activity = activity;
            }

            public void OnActivityResumed(Activity activity)
            {
                Activity = activity;
            }

            public void OnActivityDestroyed(Activity activity)
            {
                if (Activity == activity)
                {
                    Activity = null;
                }
            }

            public void OnActivityPaused(Activity activity)
            {
            }

            public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
            {
            }

            public void OnActivityStarted(Activity activity)
            {
            }

            public void OnActivityStopped(Activity activity)
            {
            }
        }
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Idiom
    {
        Unknown,
        Phone,
        Tablet,
        Desktop,
        TV,
        Watch,
        Car
    }

    public enum Platform
    {
        Unknown,
        iOS,
        Android,
        WindowsPhone,
        Windows
    }

    public interface IDeviceInfo
    {
        string AppVersion { get; }

        string DeviceName { get; }

        Idiom Idiom { get; }

        string Manufacturer { get; }

        string Model { get; }

        Platform Platform { get; }

        string Version { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new HostDeviceInfo();

        sealed class HostDeviceInfo : IDeviceInfo
        {
            public string AppVersion => AndroidStandIn.Platform.AppAssembly?.GetName().Version?.ToString() ?? "1.0";

            public string DeviceName => Environment.MachineName;

            /// <summary>
            /// Always Phone; the real plugin tells tablets and other idioms apart.
            /// </summary>
            public Idiom Idiom => Idiom.Phone;

            /// <summary>
            /// A fixed value where the real plugin reports the device's manufacturer; DeviceName
            /// and Model here describe the host machine rather than the device.
            /// </summary>
            public string Manufacturer => "Stand-in";

            public string Model => System.Runtime.InteropServices.RuntimeInformation.OSDescription;

            public Platform Platform => Platform.Android;

            public string Version => ((int)Build.VERSION.SdkInt).ToString();
        }
    }
}
