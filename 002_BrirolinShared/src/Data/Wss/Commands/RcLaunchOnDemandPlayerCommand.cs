/*
 * Tells the default remote-control device to open an on-demand player by posting a JSON body to
 * /rc/apps/freetime over the shared secure socket. The device's last seen URI comes from the
 * repository, and without one nothing is sent.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Models;
using Brirolin.Shared.Models.RemoteControl.Requests;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
	public class RcLaunchOnDemandPlayerCommand : IRcLaunchOnDemandPlayerCommand
	{
		readonly IRemoteControlDeviceRepository _repository;
		readonly INetworkActivityIndicator _activityIndicator;
		readonly IBackgroundableTask _backgroundableTask;
		readonly IStopWatchFactory _stopWatchFactory;
		private readonly ISecureSocket _secureSocket;

		/// <summary>
		/// Doubled braces are literal braces under string.Format. With type "x", serviceid "y" and
		/// text "z" the body is {"method": "POST","resource": "/rc/apps/freetime","data":
		/// {"content_link":{"type": "x","serviceid": "y","text": "z"}}}.
		/// </summary>
		private const string LaunchFormat = "{{\"method\": \"POST\"," +
										"\"resource\": \"/rc/apps/freetime\"," +
										"\"data\": " +
											"{{\"content_link\":" +
												"{{\"type\": \"{0}\"," +
												"\"serviceid\": \"{1}\"," +
												"\"text\": \"{2}\"}}}}}}";
				
		public RcLaunchOnDemandPlayerCommand(IRemoteControlDeviceRepository repository,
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

		public async Task ExecuteAsync(DeepLinkPlayerRow player)
		{
			using (_backgroundableTask.Start())
			{
				var currentDevice = await _repository
					.GetDefaultDevice()
					.ConfigureAwait(false);

				if (currentDevice?.LastSeenUri == null)
				{
					return;
				}

				var baseUri = currentDevice.LastSeenUri;
				baseUri = baseUri.EndsWith("/", StringComparison.Ordinal) ? baseUri : baseUri + "/";

				// This is HTML encoding, not JSON escaping, so "a&b" is sent as "a&amp;b". A null
				// player throws here, outside the try.
				var encodedKey = WebUtility.HtmlEncode(player.StbUri);

				var body = string.Format(LaunchFormat, player.StbType, player.AppId, encodedKey);

				
				using (_activityIndicator.Start())
				using (_stopWatchFactory.Start(nameof(RcLaunchOnDemandPlayerCommand)))
				{
					try
					{
						await _secureSocket.ConnectAsync(baseUri);
						await _secureSocket.SendAsync(body);
					}
					catch (Exception e)
					{
						// Errors from connecting or sending are tracked and not rethrown.
						Crashes.TrackError(e);
					}
				}
			}
		}
	}
}
