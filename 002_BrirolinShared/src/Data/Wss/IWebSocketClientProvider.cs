/*
 * Sends to an endpoint under a base URL and resolves to a string response.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss
{
    public interface IWebSocketClientProvider
    {
        Task<string> SendAndReceiveAsync(string baseUrl, string endpoint);
    }
}
