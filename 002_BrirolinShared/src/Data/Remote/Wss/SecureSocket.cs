/*
 * Keeps one WebSocket connection to the box that all SecureSocket instances share, because the
 * client, the connected flag and both Rx subscriptions are static. ConnectAsync builds and
 * connects a client only when none exists, and reuses an open one. On close, error or completion,
 * the status and message subscriptions mark the connection down, raise OnSocketError and cancel
 * the token; each incoming text is raised as OnMessageReceived. A cancelled token lets the next
 * ConnectAsync dispose the stale client and reconnect.
 */
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Remote.Models;
using System;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using IWebsocketClientLite.PCL;
using WebsocketClientLite.PCL;

namespace Brirolin.Shared.Data.Remote.Wss
{
    public class SecureSocket : ISecureSocket, IDisposable
    {
        /// <summary>
        /// Being static, these are seen by every instance; socketConnected becomes true only after
        /// a connect completes, and false in any close, error or completion callback.
        /// </summary>
        static MessageWebSocketRx websocketClient = null;
        static bool socketConnected = false;
        static IDisposable disposableMessageReceiver;
        static IDisposable disposableWebsocketStatus;
        /// <summary>
        /// Held per instance, unlike the client, so only the instance that opened the connection
        /// holds the token its callbacks cancel.
        /// </summary>
        CancellationTokenSource requestTokenSource;
        public event EventHandler<MessageReceivedEventArgs> OnMessageReceived;
        public event EventHandler<SocketErrorEventArgs> OnSocketError;

        public async Task ConnectAsync(string wssUrl)
        {
            Console.WriteLine("SecureSocket - trying to connect to " + wssUrl);
            // A client whose connection dropped, shown by this instance's cancelled token, is
            // disposed so the next check builds a new one. While connected, or without a cancelled
            // token, the existing client is left alone.
            if (websocketClient != null && !socketConnected && requestTokenSource != null && requestTokenSource.IsCancellationRequested)
            {
                Dispose();
            }
            if (websocketClient == null && !socketConnected)
            {
                Console.WriteLine($"SecureSocket - No existing connection. Trying to establish connection at {DateTime.Now}");
                requestTokenSource = new CancellationTokenSource();
                try
                {
                    await StartWebSocketAsyncWithRetry(wssUrl, requestTokenSource);
                }
                catch
                {
                    // On a failed connect, the half-built client and subscriptions are released
                    // and the error is rethrown. socketConnected stays false, so the next call
                    // starts over.
                    Dispose();
                    throw;
                }
                Console.WriteLine($"SecureSocket - Request sent to establish connection");
            }
        }

        public async Task DisconnectAsync()
        {
            await DisconnectSocketAsync();
            // Cancelling after the disconnect lets a later ConnectAsync dispose the old client
            // once the connection is marked down.
            if (requestTokenSource != null)
            {
                requestTokenSource.Cancel();
            }
        }

        public async Task SendAsync(string messageToSent)
        {
            Console.WriteLine($"SecureSocket: SendAsync - Sending message {messageToSent} at {DateTime.Now}");
            Console.WriteLine($"Is socket client null: {websocketClient != null}");
            Console.WriteLine($"Is socket connected: {socketConnected}");
            // When not connected, the message is dropped with only a log line and no exception, so
            // the callers' catch blocks never see it.
            if (!string.IsNullOrWhiteSpace(messageToSent) && websocketClient != null && socketConnected)
            {
                Console.WriteLine($"SecureSocket: SendAsync - Socket connected and sending message {messageToSent} at {DateTime.Now}");
                await websocketClient.SendTextAsync(messageToSent);
            }
            else
            {
                Console.WriteLine($"SecureSocket: SendAsync - Socket not connected and cannot send message {messageToSent} at {DateTime.Now}");
            }
        }


        public void Dispose()
        {
            if (websocketClient != null)
            {
                websocketClient.Dispose();
                websocketClient = null;
            }
            disposableMessageReceiver?.Dispose();
            disposableWebsocketStatus?.Dispose();
        }

        private async Task StartWebSocketAsyncWithRetry(string wssUrl,
            CancellationTokenSource outerCancellationTokenSource)
        {
            // Makes a single attempt with the given token source, the same one that the callbacks
            // cancel.
            await StartWebSocketAsync(wssUrl, outerCancellationTokenSource);
        }

        private async Task StartWebSocketAsync(string wssUrl, CancellationTokenSource innerCancellationTokenSource)
        {
            var tcpClient = new TcpClient();
            // Linger on with a zero timeout makes closing the TCP client reset the connection at
            // once, instead of waiting to send remaining data.
            tcpClient.LingerState = new LingerOption(true, 0);
            websocketClient = new MessageWebSocketRx(tcpClient)
            {
                IgnoreServerCertificateErrors = true,
                Headers = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "User-Agent", "freetimerc/3.0 CynotixApp/3.2 iphone4/6.1.3 (apple; Sam Example's iphone4)" }
                },
                TlsProtocolType = SslProtocols.Tls12,
            };

            Console.WriteLine("Start communicating with STB");
            // Both subscriptions are made before connecting, so status changes during the
            // handshake are observed.
            disposableWebsocketStatus = websocketClient.ConnectionStatusObservable.Subscribe(
            s =>
            {
                Console.WriteLine($"SecureSocket - Connection status at {DateTime.Now} : {s}");
                if (s == ConnectionStatus.ClosedByServer || s == ConnectionStatus.Closed || s == ConnectionStatus.Aborted)
                {

                    socketConnected = false;
                    OnSocketError?.Invoke(this, new SocketErrorEventArgs { ErrorMessage = "Connection closed by server" });
                    innerCancellationTokenSource.Cancel();
                }

            },
            ex =>
            {
                Console.WriteLine($"SecureSocket - {DateTime.Now} Connection status error: {ex}.");
                socketConnected = false;
                OnSocketError?.Invoke(this, new SocketErrorEventArgs { ErrorMessage = ex.Message });
                innerCancellationTokenSource.Cancel();
            },
            () =>
            {
                Console.WriteLine($"Connection status completed at {DateTime.Now}.");
                socketConnected = false;
                OnSocketError?.Invoke(this, new SocketErrorEventArgs { ErrorMessage = "Connection closed" });
                innerCancellationTokenSource.Cancel();
            });

            disposableMessageReceiver = websocketClient.MessageReceiverObservable.Subscribe(
            msg =>
            {
                Console.WriteLine("Reply from test server: " + msg);
                // The handler captures this instance, so messages on the shared client are raised
                // only on the event of the instance that opened it.
                OnMessageReceived?.Invoke(this, new MessageReceivedEventArgs { Message = msg });
                return;
            },
            ex =>
            {
                Console.WriteLine($"SecureSocket - {DateTime.Now} - Exception in receiving message {ex.Message}");
                OnSocketError?.Invoke(this, new SocketErrorEventArgs { ErrorMessage = "Connection closed by server" });
                socketConnected = false;
                innerCancellationTokenSource.Cancel();
            },
            () =>
            {
                Console.WriteLine($"SecureSocket - {DateTime.Now} Message listener subscription Completed");
                OnSocketError?.Invoke(this, new SocketErrorEventArgs { ErrorMessage = "Connection closed by server" });
                socketConnected = false;
                innerCancellationTokenSource.Cancel();
            });
            // socketConnected is set only after this returns; if it throws, the flag stays false
            // and ConnectAsync disposes the client.
            await websocketClient.ConnectAsync(new Uri(wssUrl), default(TimeSpan));
            socketConnected = true;
        }

        private static async Task DisconnectSocketAsync()
        {
            if (websocketClient == null)
            {
                return;
            }
            // The client stays assigned and the flag is left to the status callbacks, so
            // reconnecting depends on the cancelled token and ConnectAsync's dispose check.
            await websocketClient.DisconnectAsync();
            disposableMessageReceiver.Dispose();
            disposableWebsocketStatus.Dispose();
        }
    }
}
