/*
 * Starts playback of a recording by posting to /rc/outputs/main/programme, with sid fixed to "rec"
 * and the recording's cid. ExecuteAsync builds the body, connects the shared secure socket and
 * sends. Errors there are tracked and swallowed, and nothing waits for a reply.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using static Microsoft.AppCenter.Crashes.Crashes;

namespace Brirolin.Shared.Data.Remote.Wss
{
    public class RcPlayRecordingCommand : IRcWssPlayRecordingCommand
    {
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly ISecureSocket _secureSocket;

        /// <summary>
        /// Same resource as RcSetChannelCommand, but here sid is always "rec" and the only slot is
        /// the cid.
        /// </summary>
        private const string PlayRecordingFormat = "{{\"method\": \"POST\",\"resource\": \"/rc/outputs/main/programme\",\"data\": {{\"programme\": {{\"sid\": \"rec\",\"cid\": \"{0}\" }}}}}}";

        public RcPlayRecordingCommand(IRemoteControlDeviceRepository repository, INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory, ISecureSocket secureSocket)
        {
            _repository = repository;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _secureSocket = secureSocket;
        }

        public async Task ExecuteAsync(string baseUri, string cid)
        {
            using (_backgroundableTask.Start())
            {
                // cid goes in unescaped, so "123" yields ..."sid": "rec","cid": "123" }}}; a null
                // cid is formatted as an empty string.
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
                        TrackError(e);
                    }
                }
            }
        }
    }
}
