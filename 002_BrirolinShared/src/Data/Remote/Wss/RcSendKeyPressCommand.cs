/*
 * Sends one key code to the box over the shared secure socket. The JSON body comes from
 * SendKeyPressCommand.ToJsonSerialisedString. ExecuteAsync then connects and sends it, tracking
 * and swallowing connect or send errors, and reads no reply.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Models.RemoteControl.Requests;
using Brirolin.Shared.Utilities;
using System;
using System.Threading.Tasks;
using static Microsoft.AppCenter.Crashes.Crashes;


namespace Brirolin.Shared.Data.Remote.Wss
{
    public class RcSendKeyPressCommand : IRcWssSendKeyPressCommand
    {
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly ISecureSocket _secureSocket;

        public RcSendKeyPressCommand(INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory, ISecureSocket secureSocket)
        {
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _secureSocket = secureSocket;
        }

        public async Task ExecuteAsync(string baseUrl, int key)
        {
            using (_backgroundableTask.Start())
            {
                // This is built before the try block, so an exception from serialising reaches the
                // caller instead of being tracked.
                var body = SendKeyPressCommand.ToJsonSerialisedString(key);

                using (_activityIndicator.Start())
                using (_stopWatchFactory.Start(nameof(RcSendKeyPressCommand)))
                {
                    try
                    {                        
                        // With SecureSocket behind the interface, an already open shared
                        // connection is reused, so repeated key presses do not reconnect.
                        await _secureSocket.ConnectAsync(baseUrl);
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
