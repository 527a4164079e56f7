/*
 * Connects to a WSS URL, sends and disconnects asynchronously. Received messages and socket errors
 * are delivered through events, not task results.
 */
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss
{
    public interface ISecureSocket
    {
        Task ConnectAsync(string wssUrl);

        Task SendAsync(string messageToSent);

        Task DisconnectAsync();

        event EventHandler<MessageReceivedEventArgs> OnMessageReceived;
        event EventHandler<SocketErrorEventArgs> OnSocketError;
    }
}
