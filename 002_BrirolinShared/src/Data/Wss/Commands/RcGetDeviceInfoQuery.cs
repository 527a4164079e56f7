/*
 * Asks a remote box for its locale over the shared secure socket and reports the answer as an
 * event rather than a return value. The constructor subscribes to the socket's messages, and
 * ExecuteAsync connects and sends the locale request. The reply later reaches
 * OnMessageReceivedFromSocket, which turns it into an RcDeviceInfo for OnDeviceInfoReceived
 * listeners. Callers must subscribe to that event before calling ExecuteAsync to see the result.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
	public class RcGetDeviceInfoQuery : IRcGetDeviceInfoQuery
	{
		readonly INetworkActivityIndicator _activityIndicator;
		readonly IBackgroundableTask _backgroundableTask;
		readonly IStopWatchFactory _stopWatchFactory;
		private readonly ISecureSocket _secureSocket;

		public event EventHandler<RcDeviceInfo> OnDeviceInfoReceived;
		private readonly string LocaleRequest = "{\"method\": \"GET\"," +
													"\"resource\": \"/rc/locale\"}";

		public RcGetDeviceInfoQuery(INetworkActivityIndicator activityIndicator,
			IBackgroundableTask backgroundableTask,
			IStopWatchFactory stopWatchFactory,
			ISecureSocket secureSocket)
		{
			this._activityIndicator = activityIndicator;
			this._backgroundableTask = backgroundableTask;
			this._stopWatchFactory = stopWatchFactory;
			this._secureSocket = secureSocket;

			SuscribeToEvents();
		}

		private void SuscribeToEvents()
		{
			if (_secureSocket != null)
			{
				_secureSocket.OnMessageReceived += OnMessageReceivedFromSocket;
			}
		}

		private void OnMessageReceivedFromSocket(object sender, MessageReceivedEventArgs e)
		{
			Console.WriteLine($"RcGetDeviceInfoQuery:OnMessageReceivedFromSocket - {e.Message} received at {DateTime.Now}");
			// Every socket message reaches every subscriber, so replies are picked out by the
			// "/rc/locale" substring. Malformed JSON throws from DeserializeObject, and this
			// handler has no catch.
			if (!string.IsNullOrWhiteSpace(e.Message) && e.Message.Contains("/rc/locale"))
			{
				var deviceInfoResponse = JsonConvert.DeserializeObject<LocaleResourceResponse>(e.Message);
				// Replies without a locale object are dropped silently and raise no event.
				if (deviceInfoResponse?.Response?.Locale == null)
				{
					return;
				}
				var rcInfo = new RcDeviceInfo
				{
					Id = deviceInfoResponse.Response.Locale.DeviceId,
					Postcode = deviceInfoResponse.Response.Locale.Postcode
				};

				if (rcInfo != null)
				{
					OnDeviceInfoReceived?.Invoke(this, rcInfo);
				}
			}
		}

		public async Task ExecuteAsync(string baseUri)
		{
			baseUri = baseUri.EndsWith("/", StringComparison.Ordinal) ? baseUri : baseUri + "/";
			using (_backgroundableTask.Start())
			{
				using (_activityIndicator.Start())
				using (_stopWatchFactory.Start(nameof(RcGetDeviceInfoQuery), baseUri))
				{
					try
					{
						Console.WriteLine($"RcGetDeviceInfoQuery - Writing message to socket at {DateTime.Now}");
						
						await _secureSocket.ConnectAsync(baseUri);
						await _secureSocket.SendAsync(LocaleRequest);
						Console.WriteLine($"RcGetDeviceInfoQuery - Message writing completed at {DateTime.Now}");
					}
					catch (Exception e)
					{
						// Connection and send failures are reported to crash tracking and
						// swallowed, so the caller's task still completes normally.
						Crashes.TrackError(e);
					}
				}
			}
		}
	}

	public class LocaleResponse
	{
		[JsonProperty("locale")]
		public Locale Locale { get; set; }
		[JsonProperty("resource")]
		public string Resource { get; set; }
	}

	public class LocaleResourceResponse
	{
		[JsonProperty("response")]
		public LocaleResponse Response { get; set; }
	}

	public class Locale
	{
		[JsonProperty("deviceid")]
		public string DeviceId { get; set; }
		[JsonProperty("postcode")]
		public string Postcode { get; set; }
	}
}
