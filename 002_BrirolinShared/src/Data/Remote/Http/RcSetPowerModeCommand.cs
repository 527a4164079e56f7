/*
 * Turns a device on or puts it in standby by POSTing a power element to "<base>power", the same
 * path that RcGetPowerStatusQuery reads. The boolean argument picks the state string, and the
 * other two attributes are fixed. The reply is read only to wait for completion, and failures are
 * reported to App Center and swallowed. The base URI must end with a slash.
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
    public class RcSetPowerModeCommand : IRcHttpSetPowerModeCommand
    {
        /// <summary>
        /// Only {0} varies. no-passive-standby="true" and standby-time="60" are sent on every
        /// request, including the request that switches the device on.
        /// </summary>
        private const string PowerFormat = "<?xml version=\"1.0\" ?><power state=\"{0}\" no-passive-standby=\"true\" standby-time=\"60\"/>";
        private const string On = "on";
        private const string Standby = "standby";

        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public RcSetPowerModeCommand(IHttpClientProvider clientProvider,
            INetworkActivityIndicator activityIndicator,IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory)
        {
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public async Task ExecuteAsync(string baseUri, bool on)
        {
            using (_backgroundableTask.Start())
            {
                var requestUri = baseUri + "power";
                // true sends state="on" and false sends state="standby"; there is no third state.
                var state = on ? On : Standby;
                var content = new StringContent(string.Format(PowerFormat, state), Encoding.UTF8, "application/xml");

                using (_activityIndicator.Start())
                {
                    using (_stopWatchFactory.Start(nameof(RcSetPowerModeCommand)))
                    {
                        try
                        {
                            // The status code is not checked; the body is read only to know the
                            // request completed.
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
                            // cannot tell whether the power state changed.
                            Crashes.TrackError(ex);
                        }
                    }
                }
            }
        }
    }
}
