/*
 * Sends one remote-control key press by POSTing <remote><key code="n"/></remote> to
 * "<base>remote". The key code is formatted with the invariant culture, and the reply is read only
 * to wait for completion. Failures are reported to App Center and swallowed. The base URI must end
 * with a slash.
 */
using System;
using System.Globalization;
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
    public class RcSendKeyPressCommand : IRcHttpSendKeyPressCommand
    {
        /// <summary>
        /// For example, a key of 42 produces &lt;remote&gt;&lt;key code="42"/&gt;&lt;/remote&gt;
        /// after the XML declaration.
        /// </summary>
        private const string KeypressFormat = "<?xml version=\"1.0\" ?><remote><key code=\"{0}\"/></remote>";

        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public RcSendKeyPressCommand(IRemoteControlDeviceRepository repository,
            IHttpClientProvider clientProvider, INetworkActivityIndicator activityIndicator,
            IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory)
        {
            _repository = repository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public async Task ExecuteAsync(string baseUri, int key)
        {
            using (_backgroundableTask.Start())
            {
                var requestUri = baseUri + "remote";
                // The invariant culture keeps the number's format fixed whatever the phone's
                // locale is, for example the minus sign of a negative code.
                var content = new StringContent(string.Format(CultureInfo.InvariantCulture, KeypressFormat, key), Encoding.UTF8, "application/xml");

                using (_activityIndicator.Start())
                {
                    using (_stopWatchFactory.Start(nameof(RcSendKeyPressCommand)))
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
                            // Errors are reported to App Center and not rethrown, so the caller
                            // cannot tell whether the key reached the device.
                            Crashes.TrackError(ex);
                        }
                    }
                }
            }
        }
    }
}
