/*
 * Asks the box to open content in an app, using the StbType, AppId and StbUri of a
 * DeepLinkPlayerRow, by posting the resource in LaunchFormat. ExecuteAsync formats the JSON body,
 * connects the shared secure socket and writes the body. Connect or send failures are tracked and
 * swallowed, and no reply is awaited.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using System;
using System.Net;
using System.Threading.Tasks;
using static Microsoft.AppCenter.Crashes.Crashes;

namespace Brirolin.Shared.Data.Remote.Wss
{
    public class RcLaunchOnDemandPlayerCommand : IRcWssLaunchOnDemandPlayerCommand
    {
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly ISecureSocket _secureSocket;

        /// <summary>
        /// Doubled braces are literal braces for string.Format; slots 0, 1 and 2 take StbType,
        /// AppId and the encoded StbUri.
        /// </summary>
        private const string LaunchFormat = "{{\"method\": \"POST\",\"resource\": \"/rc/apps/freetime\",\"data\": {{\"content_link\":{{\"type\": \"{0}\",\"serviceid\": \"{1}\",\"text\": \"{2}\"}}}}}}";

        public RcLaunchOnDemandPlayerCommand(IRemoteControlDeviceRepository repository, INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory, ISecureSocket secureSocket)
        {
            _repository = repository;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _secureSocket = secureSocket;
        }

        public async Task ExecuteAsync(string baseUri, DeepLinkPlayerRow player)
        {
            using (_backgroundableTask.Start())
            {
                // HTML encoding turns characters such as & and " into entities, e.g. a&b becomes
                // a&amp;b, so a quote in the URI cannot end the JSON string. Type and app id are
                // inserted raw.
                var encodedStbUri = WebUtility.HtmlEncode(player.StbUri);
                // This runs before the try block, so a null player throws straight to the caller
                // without being tracked.
                var body = string.Format(LaunchFormat, player.StbType, player.AppId, encodedStbUri);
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
                        TrackError(e);
                    }
                }
            }
        }
    }
}
