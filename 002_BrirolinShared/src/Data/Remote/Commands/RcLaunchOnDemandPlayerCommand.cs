/*
 * Sends a deep-link player to the default device, picking the WSS or HTTP inner command from the
 * device's DoesSupportWss flag. Each call reads the default device from the repository, so a
 * change of device takes effect on the next call.
 */
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Commands
{
    /// <summary>
    /// Wrapper to simplify calls for launching on demand for different urls
    /// </summary>
    public class RcLaunchOnDemandPlayerCommand : IRcLaunchOnDemandPlayerCommand
    {
        private IRcHttpLaunchOnDemandPlayerCommand _httpCommand;
        private IRcWssLaunchOnDemandPlayerCommand _wssCommand;
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IBackgroundableTask _backgroundableTask;

        public RcLaunchOnDemandPlayerCommand(IRemoteControlDeviceRepository repository, IBackgroundableTask backgroundableTask, IRcHttpLaunchOnDemandPlayerCommand httpCommand, IRcWssLaunchOnDemandPlayerCommand wssCommand)
        {
            _repository = repository;
            _backgroundableTask = backgroundableTask;
            _httpCommand = httpCommand;
            _wssCommand = wssCommand;
        }

        /// <summary>
        /// Executes the commands to launch an on demand player
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public async Task ExecuteAsync(DeepLinkPlayerRow player)
        {
            using (_backgroundableTask.Start())
            {
                var defaultDevice = await _repository.GetDefaultDevice().ConfigureAwait(false);
                // With no default device or no stored address, the call ends silently: the player
                // is not sent and nothing is reported.
                if (defaultDevice?.LastSeenUri == null)
                {
                    return;
                }

                bool isWss = defaultDevice.DoesSupportWss;
                // A trailing slash is added only if missing, so "dev" and "dev/" both become
                // "dev/".
                var fixedUrl = defaultDevice.LastSeenUri.EndsWith("/", System.StringComparison.Ordinal) ? defaultDevice.LastSeenUri : $"{defaultDevice.LastSeenUri}/";

                if (isWss)
                {
                    await _wssCommand.ExecuteAsync(fixedUrl, player);
                    // Returning here keeps the HTTP command from also being sent.
                    return;
                }

                await _httpCommand.ExecuteAsync(fixedUrl, player);
            }
        }
    }
}
