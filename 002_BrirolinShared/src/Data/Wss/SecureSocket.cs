/*
 * Holds one process-wide WebSocket connection to a set-top box and relays its text messages as
 * events. The client, connection flag and subscriptions are static, so every SecureSocket instance
 * shares them. The events are per instance, and only the instance whose ConnectAsync opened the
 * connection fires them. ConnectAsync opens a connection only when none exists, and SendAsync
 * writes only while connected. Status changes, receive errors and completion each clear the
 * connected flag and raise OnSocketError.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using WebsocketClientLite.PCL;
using IWebsocketClientLite.PCL;
using System.Net.Http;

namespace Brirolin.Shared.Data.Wss
{
	public class MessageReceivedEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class SecureSocket : ISecureSocket, IDisposable
	{
		public event EventHandler<MessageReceivedEventArgs> OnMessageReceived;
		public event EventHandler<SocketErrorEventArgs> OnSocketError;

		/// <summary>
		/// This field is static, so a connection opened through one instance is reused by all
		/// others, whatever URL they later pass to ConnectAsync.
		/// </summary>
		static MessageWebSocketRx websocketClient;
		static bool socketConnected = false;
		static IDisposable disposableMessageReceiver;
		static IDisposable disposableWebsocketStatus;

		CancellationTokenSource requestTokenSource;

		public async Task ConnectAsync(string wssUrl)
		{
			Console.WriteLine("SecureSocket - trying to connect to " + wssUrl);
			// Both checks must pass. After the server drops the link the flag goes false but the
			// client stays set, so no new connection is made until DisconnectAsync or Dispose
			// clears the client.
			if (websocketClient == null && !socketConnected)
			{
				Console.WriteLine($"SecureSocket - No existing connection. Trying to establish connection at {DateTime.Now}");
				requestTokenSource = new CancellationTokenSource();
				
				await StartWebSocketAsyncWithRetry(wssUrl, requestTokenSource);
				Console.WriteLine("SecureSocket - Request sent to establish connection");
			}
		}

		public async Task DisconnectAsync()
		{
			await DisconnectSocketAsync();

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
			
			// Blank messages and sends while not connected are only logged. No exception is thrown
			// and nothing is queued.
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
		
		private async Task StartWebSocketAsyncWithRetry(string wssUrl, CancellationTokenSource outerCancellationTokenSource)
		{
			await StartWebSocketAsync(wssUrl, outerCancellationTokenSource);
		}

		private async Task StartWebSocketAsync(string wssUrl, CancellationTokenSource innerCancellationTokenSource)
		{
			TcpClient tcpClient = new TcpClient();
			// Linger on with a zero timeout makes closing the TCP socket drop it at once instead
			// of waiting for unsent data.
			tcpClient.LingerState = new LingerOption(true, 0);
			websocketClient = new MessageWebSocketRx(tcpClient)
			{
				IgnoreServerCertificateErrors = true,
				Headers = new Dictionary<string, string>
				{
					{ "User-Agent", "freetimerc/3.0 CynotixApp/3.2 iphone4/6.1.3 (apple; Jane Doe's iphone4)" }
				},
				TlsProtocolType = SslProtocols.Tls12
			};

			Console.WriteLine("Start communicating with STB");

			// A Disconnected, Faulted or Close status, a stream error and stream completion all
			// end in the same state. The socket is marked not connected, OnSocketError is raised
			// and the token source is cancelled.
			disposableWebsocketStatus = websocketClient.ConnectionStatusObservable.Subscribe(
				s =>
				{
					Console.WriteLine($"SecureSocket - Connection status at {DateTime.Now} : {s}");
					if (s == ConnectionStatus.Disconnected ||
						s == ConnectionStatus.Faulted ||
						s == ConnectionStatus.Close)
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
				}
			);

			disposableMessageReceiver = websocketClient.MessageReceiverObservable.Subscribe(
				msg =>
				{
					Console.WriteLine("Reply from test server: " + msg);
					OnMessageReceived?.Invoke(this, new MessageReceivedEventArgs { Message = msg });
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

				}
			);

			try
			{
				// On failure the client and subscriptions are disposed and the exception is
				// rethrown, so the next ConnectAsync can try again. socketConnected is set only
				// after a successful connect.
				await websocketClient.ConnectAsync(new Uri(wssUrl), TimeSpan.Zero);
			}
			catch
			{
				Dispose();
				throw;
			}
			
			socketConnected = true;
		}

		/// <summary>
		/// Disconnects before disposing the client. It then resets the flag and drops both
		/// subscriptions, even when no client existed.
		/// </summary>
		private static async Task DisconnectSocketAsync()
		{
			if (websocketClient != null)
			{
				await websocketClient.DisconnectAsync();
				websocketClient.Dispose();
				websocketClient = null;
			}
			socketConnected = false;

			disposableMessageReceiver?.Dispose();
			disposableWebsocketStatus?.Dispose();
		}
	}

}
