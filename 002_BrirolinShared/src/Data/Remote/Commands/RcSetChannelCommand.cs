/*
 * Switches the default device to the channel given by sid, over WSS or HTTP according to the
 * device's DoesSupportWss flag. That flag is re-read from the repository on each call.
 */
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Commands
{
    /// <summary>
    /// Wrapper around the HTTP and WSS commands to Set a channel. This wrapper is needed to operate properly with the UI.
    /// </summary>
    public class RcSetChannelCommand : IRcSetChannelCommand
    {
        private readonly IRcHttpSetChannelCommand _httpCommand;
        private readonly IRcWssSetChannelCommand _wssCommand;
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IBackgroundableTask _backgroundableTask;

        public RcSetChannelCommand(IRemoteControlDeviceRepository repository, IBackgroundableTask backgroundableTask, IRcHttpSetChannelCommand httpCommand, IRcWssSetChannelCommand wssCommand)
        {
            _repository = repository;
            _backgroundableTask = backgroundableTask;
            _httpCommand = httpCommand;
            _wssCommand = wssCommand;
        }

        /// <summary>
        /// Executes the command to set a channel
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public async Task ExecuteAsync(string sid)
        {
            // The background-task scope covers both the device lookup and the send, and is
            // disposed on every return path.
            using (_backgroundableTask.Start())
            {
                var defaultDevice = await _repository.GetDefaultDevice().ConfigureAwait(false);
                // A missing device or address ends the call without sending or reporting anything.
                if (defaultDevice?.LastSeenUri == null)
                {
                    return;
                }

                var isWss = defaultDevice.DoesSupportWss;
                // Adds a trailing slash only when missing, so "dev" and "dev/" both give "dev/" as
                // the base for the inner commands.
                var baseUrl = defaultDevice.LastSeenUri.EndsWith("/", System.StringComparison.Ordinal) ? defaultDevice.LastSeenUri : $"{defaultDevice.LastSeenUri}/";

                if (isWss)
                {
                    await _wssCommand.ExecuteAsync(baseUrl, sid);
                    // Prevents the HTTP command from running after the WSS one.
                    return;
                }

                await _httpCommand.ExecuteAsync(baseUrl, sid);
            }
        }
    }
}
