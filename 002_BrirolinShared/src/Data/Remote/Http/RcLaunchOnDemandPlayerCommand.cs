/*
 * Tells a device to open on-demand content by POSTing a content_link XML document to
 * "<base>apps/freetime", built from a DeepLinkPlayerRow. The call is fire-and-forget: the reply
 * body is read but nothing about it is returned or raised. Errors are reported to App Center and
 * swallowed, so the caller cannot tell success from failure. The base URI must end with a slash.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Shared.Data.Remote.Http
{
    public class RcLaunchOnDemandPlayerCommand : IRcHttpLaunchOnDemandPlayerCommand
    {
        /// <summary>
        /// {0} takes the player's StbType, {1} its AppId and {2} its HTML-encoded StbUri. Only the
        /// URI is encoded before being inserted.
        /// </summary>
        private const string LaunchFormat = "<?xml version=\"1.0\" ?><content_link type=\"{0}\" serviceid=\"{1}\">{2}</content_link>";

        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public RcLaunchOnDemandPlayerCommand(IRemoteControlDeviceRepository repository, IHttpClientProvider clientProvider, 
            INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory)
        {
            _repository = repository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public async Task ExecuteAsync(string baseUri, DeepLinkPlayerRow player)
        {
            using (_backgroundableTask.Start())
            {
                var requestUri = baseUri + "apps/freetime";
                // HtmlEncode escapes characters that XML reserves, so a URI containing "a=1&b=2"
                // is sent as "a=1&amp;b=2" inside the element text.
                var encodedStbUri = WebUtility.HtmlEncode(player.StbUri);
                // The body is built before the activity indicator and stopwatch start, so only the
                // network exchange is timed.
                var content = new StringContent(string.Format(LaunchFormat, player.StbType, player.AppId, encodedStbUri), Encoding.UTF8, "application/xml");

                using (_activityIndicator.Start())
                {
                    using (_stopWatchFactory.Start(nameof(RcLaunchOnDemandPlayerCommand)))
                    {
                        try
                        {
                            using (var response = await _clientProvider.GetRemoteControlClient()
                                .PostAsync(requestUri, content).ConfigureAwait(false))
                            {
                                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                                {
                                    using (var sr = new StreamReader(stream))
                                    {
                                        // read just this so we know we completed the command, otherwise, we don't care about the result
                                        var responseBody = sr.ReadToEnd();
                                        var isSuccessful = !string.IsNullOrEmpty(responseBody);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure, including a network error, ends here and is not
                            // rethrown.
                            Crashes.TrackError(ex);
                        }
                    }
                }
            }
        }
    }
}
