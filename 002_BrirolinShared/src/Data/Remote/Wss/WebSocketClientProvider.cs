/*
 * Makes one request and reads one reply over a fresh ClientWebSocket per call. SendAndReceiveAsync
 * connects to baseUrl with a custom User-Agent, sends the endpoint wrapped as an HTTP-style GET
 * line, and returns the text of a single receive. Each call replaces the client and token source
 * fields that the helper methods read.
 */
using System;
using System.Linq;
using System.Net.Security;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Remote.Interfaces;

namespace Brirolin.Shared.Data.Remote.Wss
{
    public class WebSocketClientProvider : IWebSocketClientProvider
    {
        private ClientWebSocket client;
        private CancellationTokenSource cts;

        public async Task<string> SendAndReceiveAsync(string baseUrl, string endpoint)
        {
            client = new ClientWebSocket();
            cts = new CancellationTokenSource();
            await ConnectToServerAsync(baseUrl);
            await SendMessageAsync(endpoint);
            return await ReadMessage();
        }

        async Task<string> ReadMessage()
        {
            // A single ReceiveAsync into 4096 bytes, so a longer message returns only its first
            // part; EndOfMessage is not checked.
            var message = new ArraySegment<byte>(new byte[4096]);
            var result = await client.ReceiveAsync(message, cts.Token);

            // A close or binary frame is logged and yields an empty string instead of text.
            if (result.MessageType != WebSocketMessageType.Text)
            {
                Console.WriteLine("Received some response from socket: " +
                                  "CloseStatusDescription- " + result.CloseStatusDescription + "," +
                                  $" count:- {result.Count}, MessageType- {result.MessageType}");
            }
            else
            {
                // Offset is 0 for this new segment, so this takes the first Count bytes, e.g.
                // Count 12 gives bytes 0 to 11, and decodes them as UTF-8.
                var data = message.Skip(message.Offset).Take(result.Count).ToArray();
                var text = Encoding.UTF8.GetString(data);
                Console.WriteLine("Received: {0}", text);
                return text;
            }

            return "";

        }

        bool AcceptAnyServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        // Connect to a WebSocket server
        async Task ConnectToServerAsync(string url)
        {
            // ClientWebSocket options must be set before ConnectAsync; changing them after
            // connecting throws.
            client.Options.SetRequestHeader("User-Agent",
                "freetimerc/3.0 CynotixApp/3.2 iphone4/6.1.3 (apple; Sam Example's iphone4)");
            await client.ConnectAsync(new Uri(url), cts.Token);
            ClientConnectionState();
        }

        void ClientConnectionState()
        {
            Console.WriteLine($"Websocket state {client.State}");
        }

        // Send a message to the WebSocket server
        async Task SendMessageAsync(string message)
        {
            // The endpoint is wrapped as a request line, so "/rc/power" is sent as the text frame
            // "GET /rc/power HTTP/1.1".
            var messageToSend = $"GET {message} HTTP/1.1";
            var buffer = Encoding.UTF8.GetBytes(messageToSend);
            var messageBuffer = new ArraySegment<byte>(buffer);
            await client.SendAsync(messageBuffer, WebSocketMessageType.Text, true, cts.Token);
        }
    }
}
