/*
 * Switches the default remote-control device to a channel by posting a programme selection with
 * the given service id to /rc/outputs/main/programme. It uses the shared secure socket and follows
 * the same device lookup, connect and send steps as the other commands.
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
	public class RcSetChannelCommand : IRcSetChannelCommand
	{
		readonly IRemoteControlDeviceRepository _repository;
		readonly INetworkActivityIndicator _activityIndicator;
		readonly IBackgroundableTask _backgroundableTask;
		readonly IStopWatchFactory _stopWatchFactory;
		private readonly ISecureSocket _secureSocket;

		/// <summary>
		/// With sid "101" the body is {"method": "POST","resource":
		/// "/rc/outputs/main/programme","data": {"programme": {"sid": "101" }}}. The doubled braces
		/// become literal braces after string.Format.
		/// </summary>
		private const string ChannelFormat = "{{\"method\": \"POST\"," +
													"\"resource\": \"/rc/outputs/main/programme\"," +
													"\"data\": " +
														"{{\"programme\": " +
															"{{\"sid\": \"{0}\" }}}}}}";

		public RcSetChannelCommand(IRemoteControlDeviceRepository repository,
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

		public async Task ExecuteAsync(string sid)
		{
			using (_backgroundableTask.Start())
			{
				var currentDevice = await _repository
					.GetDefaultDevice()
					.ConfigureAwait(false);

				// Returns quietly when no default device or last seen URI is stored.
				if (currentDevice?.LastSeenUri == null)
				{
					return;
				}

				var baseUri = currentDevice.LastSeenUri;
				baseUri = baseUri.EndsWith("/", StringComparison.Ordinal) ? baseUri : baseUri + "/";

				var body = string.Format(ChannelFormat, sid);

				using (_activityIndicator.Start())
				using (_stopWatchFactory.Start(nameof(RcSetChannelCommand)))
				{
					try
					{
						await _secureSocket.ConnectAsync(baseUri);
						await _secureSocket.SendAsync(body);
					}
					catch (Exception e)
					{
						// Errors are tracked and swallowed, so the returned task completes
						// normally.
						Crashes.TrackError(e);
					}
				}
			}
		}
	}
}
