/*
 * Performs one request-reply exchange over a fresh ClientWebSocket on each call. It connects with
 * a fixed User-Agent header, sends a text frame shaped like an HTTP GET line, and returns the
 * first text reply. The client and cancellation source are fields replaced on every call, so
 * overlapping calls on one instance share them.
 */
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace Brirolin.Shared.Data.Wss
{
	public class WebSocketClientProvider : IWebSocketClientProvider
	{
		ClientWebSocket client;
		CancellationTokenSource cts;

		public async Task<string> SendAndReceiveAsync(string baseUrl, string endpoint)
		{
			client = new ClientWebSocket();
			cts = new CancellationTokenSource();

			await ConnectToServerAsync(baseUrl);
			await SendMessageAsync(endpoint);

			return await ReadMessage();
		}

		private async Task<string> ReadMessage()
		{
			// A single receive reads into a 4096-byte buffer, so a longer text reply comes back
			// cut short to what this one read returned. Close or binary frames yield an empty
			// string.
			var ms = new ArraySegment<byte>(new byte[4096]);
			var res = await client.ReceiveAsync(ms, cts.Token);

			if (res.MessageType != WebSocketMessageType.Text)
			{
				Console.WriteLine("Received some response from socket: CloseStatusDescription- " + res.CloseStatusDescription + "," +
                                  $" count:- {res.Count}, MessageType- {res.MessageType}");
				return string.Empty;
			}

			var receivedBytes = Enumerable.Take(Enumerable.Skip(ms.AsEnumerable(), ms.Offset), res.Count).ToArray();
			var str = Encoding.UTF8.GetString(receivedBytes);
			Console.WriteLine("Received: {0}", str);
			return str;
		}

		private async Task ConnectToServerAsync(string url)
		{
			client.Options.SetRequestHeader("User-Agent", "freetimerc/3.0 CynotixApp/3.2 iphone4/6.1.3 (apple; Jane Doe's iphone4)");
			Console.WriteLine("CLient Connecting to websocket " + url);
        
			await client.ConnectAsync(new Uri(url), cts.Token);
			ClientConnectionState();
		}

		private async Task SendMessageAsync(string message)
		{
			// An endpoint of "/rc/locale" is sent as the text "GET /rc/locale HTTP/1.1".
			string request = $"GET {message} HTTP/1.1";
			byte[] requestBytes = Encoding.UTF8.GetBytes(request);
			ArraySegment<byte> requestBuffer = new ArraySegment<byte>(requestBytes);
			await client.SendAsync(requestBuffer, WebSocketMessageType.Text, true, cts.Token);
		}

		private void ClientConnectionState()
		{
			Console.WriteLine($"Websocket state {client.State}");
		}
	}
}
