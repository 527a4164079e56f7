/*
 * Turns the box on or puts it into standby over the shared secure socket. ExecuteAsync maps the
 * flag to a state word, serialises it through ChangePowerState, logs it, then connects and sends.
 * Errors are tracked and swallowed, and the new state is not read back.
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
    public class RcSetPowerModeCommand : IRcWssSetPowerModeCommand
    {
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly ISecureSocket _secureSocket;

        /// <summary>
        /// "on" is the same value that RcGetPowerStatusQuery treats as powered on.
        /// </summary>
        private const string On = "on";
        private const string Standby = "standby";

        public RcSetPowerModeCommand(INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory, ISecureSocket secureSocket)
        {
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _secureSocket = secureSocket;
        }

        public async Task ExecuteAsync(string baseUri, bool on)
        {
            using (_backgroundableTask.Start())
            {
                // true maps to "on" and false to "standby"; no other state can be requested.
                var onState = on ? On : Standby;
                // This is serialised outside the try block, so a failure here reaches the caller
                // untracked.
                var messageToSent =
                    ChangePowerState.ToJsonSerialisedString(onState);
                Console.WriteLine("RcSetPowerModeCommand: Message to post " + messageToSent);

                using (_activityIndicator.Start())
                using (_stopWatchFactory.Start(nameof(RcSetPowerModeCommand)))
                {
                    try
                    {
                        await _secureSocket.ConnectAsync(baseUri);
                        await _secureSocket.SendAsync(messageToSent);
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
