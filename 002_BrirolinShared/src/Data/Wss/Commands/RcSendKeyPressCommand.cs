/*
 * Sends one key press to the default remote-control device. It resolves the device's last seen URI
 * from the repository, serialises the key code with SendKeyPressCommand and pushes the text over
 * the shared secure socket.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Models.RemoteControl.Requests;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
	public class RcSendKeyPressCommand : IRcSendKeyPressCommand
	{
		readonly IRemoteControlDeviceRepository _repository;
		readonly INetworkActivityIndicator _activityIndicator;
		readonly IBackgroundableTask _backgroundableTask;
		readonly IStopWatchFactory _stopWatchFactory;
		private readonly ISecureSocket _secureSocket;

		public RcSendKeyPressCommand(IRemoteControlDeviceRepository repository,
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
		}

		public async Task ExecuteAsync(int key)
		{
			using (_backgroundableTask.Start())
			{
				var currentDevice = await _repository
					.GetDefaultDevice()
					.ConfigureAwait(false);

				// Without a default device or URI, the key press is dropped and nothing is
				// tracked.
				if (currentDevice?.LastSeenUri == null)
				{
					return;
				}

				var baseUri = currentDevice.LastSeenUri;
				baseUri = baseUri.EndsWith("/", StringComparison.Ordinal) ? baseUri : baseUri + "/";

				var body = SendKeyPressCommand.ToJsonSerialisedString(key);

				using (_activityIndicator.Start())
				using (_stopWatchFactory.Start(nameof(RcSendKeyPressCommand)))
				{
					try
					{
						await _secureSocket.ConnectAsync(baseUri);
						await _secureSocket.SendAsync(body);
					}
					catch (Exception e)
					{
						// Errors are reported to crash tracking only, and the caller never sees
						// them.
						Crashes.TrackError(e);
					}
				}
			}
		}
	}
}
