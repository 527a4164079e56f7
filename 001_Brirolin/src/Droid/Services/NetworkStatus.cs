/*
 * Reports true only when an active network exists, is connected and is of type Wifi; with no
 * active network, ActiveNetworkInfo is null and the result is false.
 */
using Android.App;
using Android.Net;

using Brirolin.Shared.Interfaces;

namespace Brirolin.Droid.Services
{
    public class NetworkStatus : INetworkStatus
    {
        public bool IsConnectedOverWiFi()
        {
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            var isConnected = activeConnection?.IsConnected ?? false;
            if (!isConnected)
                return false;

            return (ConnectivityType.Wifi == activeConnection.Type);
        }
    }
}
