/*
 * Switches a device to a channel by POSTing <programme sid="..."/> to
 * "<base>outputs/main/programme". Unlike the other HTTP commands here, it takes no device
 * repository. The reply is read only to wait for completion, and failures are reported to App
 * Center and swallowed. The base URI must end with a slash.
 */
using System;
using System.IO;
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
    public class RcSetChannelCommand : IRcHttpSetChannelCommand
    {
        /// <summary>
        /// For example, a sid of "2002" produces &lt;programme sid="2002" /&gt; after the XML
        /// declaration.
        /// </summary>
        private const string ChannelFormat = "<?xml version=\"1.0\" ?><programme sid=\"{0}\" />";

        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public RcSetChannelCommand(IHttpClientProvider clientProvider,
            INetworkActivityIndicator activityIndicator,
            IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory)
        {
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public async Task ExecuteAsync(string baseUri, string sid)
        {
            using (_backgroundableTask.Start())
            {
                // This endpoint is shared with RcPlayRecordingCommand; only the body differs.
                var requestUri = baseUri + "outputs/main/programme";
                var content = new StringContent(string.Format(ChannelFormat, sid), Encoding.UTF8, "application/xml");

                using (_activityIndicator.Start())
                {
                    using (_stopWatchFactory.Start(nameof(RcSetChannelCommand)))
                    {
                        try
                        {
                            // The response is disposed once its body has been read, and its status
                            // code is not checked.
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
                            // Errors are reported to App Center and not rethrown.
                            Crashes.TrackError(ex);
                        }
                    }
                }
            }
        }
    }
}
