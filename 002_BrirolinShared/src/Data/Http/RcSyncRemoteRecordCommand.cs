/*
 * Asks the default paired device to sync its remote recordings by POSTing a fixed XML event to
 * "events" under the device's last seen address. Nothing is sent when there is no default device
 * or no known address. Any failure is sent to crash tracking and swallowed, so callers get no
 * signal of success or failure.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Shared.Data.Http
{
    public class RcSyncRemoteRecordCommand : IRcSyncRemoteRecordCommand
    {
        /// <summary>
        /// This text has no placeholders and string.Format is called on it with no arguments.
        /// Adding a brace here would make that call throw.
        /// </summary>
        private const string EventFormat = @"<?xml version=""1.0"" ?><event cmd=""remoterecordsync"" onscreen=""false"" msg=""Syncing your box"" />";

        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        
        public RcSyncRemoteRecordCommand(IRemoteControlDeviceRepository repository, IHttpClientProvider clientProvider,
                                         INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask,
                                         IStopWatchFactory stopWatchFactory)
        {
            _repository = repository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public async Task Execute()
        {
            using (_backgroundableTask.Start())
            {
                // The background scope is opened before this lookup, so the database read is
                // covered too. The activity indicator and stopwatch wrap only the HTTP call.
                var deviceRow = await _repository.GetDefaultDevice().ConfigureAwait(false);
                if (deviceRow?.LastSeenUri == null)
                {
                    return;
                }

                // A slash is added only when the address lacks one, so bases ending in "x" and in
                // "x/" both become "x/events".
                var endpoint = deviceRow.LastSeenUri.EndsWith("/", StringComparison.Ordinal) ? deviceRow.LastSeenUri : deviceRow.LastSeenUri + "/";
                var uri = endpoint + "events";

                var content = new StringContent(string.Format(EventFormat), Encoding.UTF8, "application/xml");
                
                using (_activityIndicator.Start())
                using (_stopWatchFactory.Start(nameof(RcSyncRemoteRecordCommand)))
                {
                    try
                    {
                        using (HttpResponseMessage response = await _clientProvider.GetRemoteControlClient().PostAsync(uri, content).ConfigureAwait(false))
                        using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            var json = reader.ReadToEnd();
                            if (string.IsNullOrEmpty(json)) { return; }
                        }    
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and not rethrown, so Execute completes normally even
                        // when the device could not be reached.
                        Crashes.TrackError(ex);
                    }
                }
            }
        }
    }
}
