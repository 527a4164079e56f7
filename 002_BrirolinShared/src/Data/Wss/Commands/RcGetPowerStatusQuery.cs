/*
 * Queries the default remote-control device's power state over the shared secure socket.
 * ExecuteAsync looks up the default device in the repository, connects to its last seen URI and
 * sends a GET for /rc/power. The answer arrives separately through the socket message handler
 * subscribed in the constructor, which raises OnPowerStateInfoReceived with true, false or null.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Models.RemoteControl.Requests;
using Brirolin.Shared.Models.RemoteControl.Response;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
	public class RcGetPowerStatusQuery : IRcGetPowerStatusQuery
	{
		readonly IRemoteControlDeviceRepository _repository;
		readonly INetworkActivityIndicator _activityIndicator;
		readonly IBackgroundableTask _backgroundableTask;
		readonly IStopWatchFactory _stopWatchFactory;
		private readonly ISecureSocket _secureSocket;
		private const string On = "on";

		public event EventHandler<bool?> OnPowerStateInfoReceived;
		private const string PowerStatusQuery = "{\"method\": \"GET\"," +
													"\"resource\": \"/rc/power\"}";

		public RcGetPowerStatusQuery(IRemoteControlDeviceRepository repository,
			INetworkActivityIndicator activityIndicator,
			IBackgroundableTask backgroundableTask,
			IStopWatchFactory stopWatchFactory,
			ISecureSocket secureSocket)
		{
			this._repository = repository;
			this._activityIndicator = activityIndicator;
			this._backgroundableTask = backgroundableTask;
			this._stopWatchFactory = stopWatchFactory;
			this._secureSocket = secureSocket;

			SuscribeToEvents();
		}

		public async Task ExecuteAsync()
		{
			using (_backgroundableTask.Start())
			{
				var currentDevice = await _repository
					.GetDefaultDevice()
					.ConfigureAwait(false);

				// With no default device or no known URI, nothing is sent and no event is raised.
				if (currentDevice?.LastSeenUri == null)
				{
					return;
				}

				var baseUri = currentDevice.LastSeenUri;
				baseUri = baseUri.EndsWith("/", StringComparison.Ordinal) ? baseUri : baseUri + "/";

				using (_activityIndicator.Start())
				using (_stopWatchFactory.Start(nameof(RcGetPowerStatusQuery)))
				{
					try
					{
						Console.WriteLine($"RcGetPowerStatusQuery - Writing message to socket at {DateTime.Now}");
						await _secureSocket.ConnectAsync(baseUri);
						await _secureSocket.SendAsync(PowerStatusQuery);
						Console.WriteLine($"RcGetPowerStatusQuery - Message writing completed at {DateTime.Now}");
						return;
					}
					catch (Exception e)
					{
						// Failures are tracked and swallowed, and OnPowerStateInfoReceived is not
						// raised for them.
						Crashes.TrackError(e);
						return;
					}
				}
			}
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
			Console.WriteLine($"RcGetPowerStatusQuery:OnMessageReceivedFromSocket - {e.Message} received at {DateTime.Now}");

			// Replies are filtered by the "/rc/power" substring because the socket delivers every
			// reply to every subscriber.
			if (!string.IsNullOrWhiteSpace(e.Message) && e.Message.Contains("/rc/power"))
			{
				var powerStatusResponse = JsonConvert.DeserializeObject<RemotePowerResponse>(e.Message);

				PowerResponse powerResponse = powerStatusResponse?.PowerResponse;
				// A power reply lacking the response or power object is still reported, as null,
				// so listeners can tell "unknown" from "off".
				if (powerResponse == null || powerResponse.Power == null)
				{
					OnPowerStateInfoReceived?.Invoke(this, null);
					return;
				}

				// This is an exact ordinal match: "on" gives true, while "standby" or "ON" gives
				// false.
				OnPowerStateInfoReceived?.Invoke(this, On.Equals(powerResponse.Power.PowerState));
			}
		}
	}
}
