/*
 * Builds the HTTP message handler for the shared networking code. It first asks Google Play
 * services to update the device's security provider and then returns an AndroidClientHandler. If
 * that call throws, it still returns one on API level 21 or later, and returns null on older
 * devices.
 */
using Brirolin.Shared.Data.Http;
using System.Net.Http;

namespace Brirolin.Droid.Data.Http
{
    public class MessageHandlerFactory : IMessageHandlerFactory
    {
        public HttpMessageHandler Create()
        {
            try
            {
                // Fix Android bug with TLS
                Android.Gms.Security.ProviderInstaller.InstallIfNeeded(Android.App.Application.Context);
                Android.Util.Log.Info("MessageHandlerFactory", "ProviderInstaller.InstallIfNeeded() success");

                Android.Util.Log.Info("MessageHandlerFactory", "Using 'AndroidClientHandler'");
                return CreateNativeHandler();
            }
            catch
            {
                // Any exception from InstallIfNeeded lands here, such as when Play services is
                // missing or cannot be updated.
                Android.Util.Log.Warn("MessageHandlerFactory", "ProviderInstaller.InstallIfNeeded() fail");
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    Android.Util.Log.Info("MessageHandlerFactory", "Using 'AndroidClientHandler'");
                    return CreateNativeHandler();
                }
                else
                {
                    Android.Util.Log.Info("MessageHandlerFactory", "Using 'HttpClientHandler'");
                    return null;
                }
            }
        }

        /// <summary>
        /// Redirects are not followed, so 3xx responses reach the caller as they are; deflate and
        /// gzip bodies are decompressed by the handler.
        /// </summary>
        private static Xamarin.Android.Net.AndroidClientHandler CreateNativeHandler()
        {
            return new Xamarin.Android.Net.AndroidClientHandler
            {
                AllowAutoRedirect = false,
                AutomaticDecompression = System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.GZip,
            };
        }
    }
}
