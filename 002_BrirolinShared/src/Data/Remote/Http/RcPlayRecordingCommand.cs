/*
 * Starts playback of a recording by POSTing a programme element to the device's
 * "<base>outputs/main/programme" endpoint, with sid fixed to "rec" and the recording id as cid.
 * Nothing is returned, and failures are only reported to App Center. The base URI must end with a
 * slash.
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
    public class RcPlayRecordingCommand : IRcHttpPlayRecordingCommand
    {
        /// <summary>
        /// For example, a cid of "abc" produces &lt;programme sid="rec" cid="abc" /&gt; after the
        /// XML declaration.
        /// </summary>
        private const string PlayRecordingFormat = "<?xml version=\"1.0\" ?><programme sid=\"rec\" cid=\"{0}\" />";

        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public RcPlayRecordingCommand(IRemoteControlDeviceRepository repository,
            IHttpClientProvider clientProvider, INetworkActivityIndicator activityIndicator,
            IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory)
        {
            _repository = repository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public async Task ExecuteAsync(string baseUri, string cid)
        {
            using (_backgroundableTask.Start())
            {
                // This is the same endpoint RcSetChannelCommand uses; the fixed "rec" sid and the
                // cid attribute are what make this request play a recording.
                var requestUri = baseUri + "outputs/main/programme";
                var content = new StringContent(string.Format(PlayRecordingFormat, cid), Encoding.UTF8, "application/xml");

                using (_activityIndicator.Start())
                {
                    using (_stopWatchFactory.Start(nameof(RcPlayRecordingCommand)))
                    {
                        try
                        {
                            // The reply is read only to wait for the command to finish; its
                            // content is not used afterwards.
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
                            // Errors are reported to App Center and not rethrown, so the caller
                            // sees a completed task either way.
                            Crashes.TrackError(ex);
                        }
                    }
                }
            }
        }
    }
}
