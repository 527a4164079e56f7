/*
 * Provides three HttpClient getters, one each for API, remote-control and JanRain traffic.
 */
using System.Net.Http;

namespace Brirolin.Shared.Data.Http
{
    public interface IHttpClientProvider
    {
        HttpClient GetApiClient();
        HttpClient GetRemoteControlClient();
        HttpClient GetJanRainClient();
    }
}
