/*
 * Connects to a WSS URL, sends strings and disconnects, all asynchronously. Incoming messages and
 * socket errors are raised as events rather than returned from the tasks.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Remote.Models;

namespace Brirolin.Shared.Data.Remote.Interfaces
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
