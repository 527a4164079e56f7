/*
 * Switches the box's main output to a channel by posting the channel's sid to
 * /rc/outputs/main/programme over the shared secure socket. Connect and send errors are tracked
 * and swallowed. No reply is read, so success is not reported back.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Utilities;
using System;
using System.Threading.Tasks;
using static Microsoft.AppCenter.Crashes.Crashes;


namespace Brirolin.Shared.Data.Remote.Wss
{
    public class RcSetChannelCommand : IRcWssSetChannelCommand
    {
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly ISecureSocket _secureSocket;

        /// <summary>
        /// Doubled braces are literal for string.Format and {0} is the sid, so "101" gives
        /// ..."programme": {"sid": "101" }}}.
        /// </summary>
        private const string ChannelFormat = "{{\"method\": \"POST\",\"resource\": \"/rc/outputs/main/programme\",\"data\": {{\"programme\": {{\"sid\": \"{0}\" }}}}}}";

        public RcSetChannelCommand(INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory, ISecureSocket secureSocket)
        {
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _secureSocket = secureSocket;
        }

        public async Task ExecuteAsync(string baseUri, string sid)
        {
            using (_backgroundableTask.Start())
            {
                // sid is inserted without JSON escaping and is sent exactly as given.
                var body = string.Format(ChannelFormat, sid);

                using (_activityIndicator.Start())
                using (_stopWatchFactory.Start(nameof(RcSetChannelCommand)))
                {
                    try
                    {
                        // Connecting right before sending lets the command work whether or not an
                        // earlier call left the shared socket open.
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
