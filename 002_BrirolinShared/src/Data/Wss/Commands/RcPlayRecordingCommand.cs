/*
 * Asks the default remote-control device to play a recording over the shared secure socket. It
 * posts a programme selection to /rc/outputs/main/programme with service id "rec" and the given
 * content id.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
	public class RcPlayRecordingCommand : IRcPlayRecordingCommand
	{
		readonly IRemoteControlDeviceRepository _repository;
		readonly INetworkActivityIndicator _activityIndicator;
		readonly IBackgroundableTask _backgroundableTask;
		readonly IStopWatchFactory _stopWatchFactory;
		private readonly ISecureSocket _secureSocket;

		/// <summary>
		/// With cid "123" the formatted body is {"method": "POST","resource":
		/// "/rc/outputs/main/programme","data": {"programme": {"sid": "rec","cid": "123" }}}. The
		/// doubled braces become single literal braces.
		/// </summary>
		private const string PlayRecordingFormat = "{{\"method\": \"POST\"," +
													"\"resource\": \"/rc/outputs/main/programme\"," +
													"\"data\": " +
														"{{\"programme\": " +
															"{{\"sid\": \"rec\"," +
															"\"cid\": \"{0}\" }}}}}}";

		public RcPlayRecordingCommand(IRemoteControlDeviceRepository repository,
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

		public async Task ExecuteAsync(string cid)
		{
			using (_backgroundableTask.Start())
			{
				var currentDevice = await _repository
					.GetDefaultDevice()
					.ConfigureAwait(false);

				// With no default device or no last seen URI, the command is dropped without
				// error.
				if (currentDevice?.LastSeenUri == null)
				{
					return;
				}

				var baseUri = currentDevice.LastSeenUri;
				baseUri = baseUri.EndsWith("/", StringComparison.Ordinal) ? baseUri : baseUri + "/";

				var body = string.Format(PlayRecordingFormat, cid);

				using (_activityIndicator.Start())
				using (_stopWatchFactory.Start(nameof(RcPlayRecordingCommand)))
				{
					try
					{
						await _secureSocket.ConnectAsync(baseUri);
						await _secureSocket.SendAsync(body);
					}
					catch (Exception e)
					{
						// Connect and send failures are tracked and swallowed, including a failed
						// connection rethrown by the socket.
						Crashes.TrackError(e);
					}
				}
			}
		}

	}
}
