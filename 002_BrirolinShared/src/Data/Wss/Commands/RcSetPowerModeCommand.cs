/*
 * Switches the default remote-control device between on and standby by sending a JSON message over
 * a secure socket. It loads the default device, builds a URL from its LastSeenUri, serialises the
 * power state and sends it, all inside a backgroundable task scope. Network errors are reported to
 * App Center Crashes and are not rethrown.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Models.RemoteControl;
using Brirolin.Shared.Models.RemoteControl.Requests;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Shared.Data.Wss.Commands
{
    public class RcSetPowerModeCommand : IRcSetPowerModeCommand
    {
        private const string On = "on";
        private const string Standby = "standby";
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly ISecureSocket _secureSocket;

        public RcSetPowerModeCommand(IRemoteControlDeviceRepository repository,
            INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask,
            IStopWatchFactory stopWatchFactory, ISecureSocket secureSocket)
        {
            _repository = repository;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _secureSocket = secureSocket;
        }

        public async Task ExecuteAsync(bool on)
        {
            using (_backgroundableTask.Start())
            {
                var defaultDevice = await _repository.GetDefaultDevice().ConfigureAwait(false);
                // If there is no default device, or it has no LastSeenUri, the command ends
                // silently without sending anything.
                if (defaultDevice?.LastSeenUri == null)
                {
                    return;
                }

                // A trailing slash is added only when missing, so a URI ending in /rc becomes
                // /rc/, while one already ending in / is used as is.
                var url = defaultDevice.LastSeenUri.EndsWith("/", StringComparison.Ordinal)
                    ? defaultDevice.LastSeenUri
                    : defaultDevice.LastSeenUri + "/";

                var postState = on ? On : Standby;

                var messageToSent = ChangePowerState.ToJsonSerialisedString(postState);

                Console.WriteLine($"RcSetPowerModeCommand: Message to post {messageToSent}");

                // The activity indicator and stopwatch cover only the connect and send, not the
                // repository lookup.
                using (_activityIndicator.Start())
                using (_stopWatchFactory.Start(nameof(RcSetPowerModeCommand)))
                {
                    try
                    {
                        await _secureSocket.ConnectAsync(url);
                        await _secureSocket.SendAsync(messageToSent);
                    }
                    catch (Exception e)
                    {
                        // Errors are tracked and swallowed, so the caller's task completes
                        // normally even when the device cannot be reached.
                        Crashes.TrackError(e);
                    }
                }
            }
        }
    }
}
