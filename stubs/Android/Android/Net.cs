// Stand-in for Android.Net, Android.Net.Http and Android.Net.Wifi: the stand-in phone is on Wi-Fi
// while it has a network (Platform.Online).
using System;
using Java.IO;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        class StringUri : Uri
        {
            readonly string _text;

            public StringUri(string text)
            {
                _text = text;
            }

            public override string ToString() => _text;
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Fixed as connected over Wi-Fi, whereas Android reports the actual link and its type.
        /// </summary>
        public bool IsConnected => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => AndroidStandIn.Platform.Online ? new NetworkInfo() : null;
    }
}

namespace Android.Net.Http
{
    /// <summary>The HTTP cache is left to .NET; install only records the place.</summary>
    public sealed class HttpResponseCache : Java.Net.ResponseCache
    {
        public static HttpResponseCache Installed { get; private set; }

        /// <summary>
        /// maxSize is ignored and Flush does nothing, unlike Android's cache, which is bounded in
        /// size and writes buffered data to disk.
        /// </summary>
        public static HttpResponseCache Install(File directory, long maxSize)
        {
            System.IO.Directory.CreateDirectory(directory.AbsolutePath);
            return Installed = new HttpResponseCache();
        }

        public void Flush()
        {
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiInfo : Java.Lang.Object
    {
    }

    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo => AndroidStandIn.Platform.Online ? new WifiInfo() : null;
    }
}
