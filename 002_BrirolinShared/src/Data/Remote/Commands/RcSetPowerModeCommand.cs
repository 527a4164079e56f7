/*
 * Turns the default device on or off by routing the on flag to the WSS or HTTP inner command,
 * according to the device's DoesSupportWss flag. The device is looked up afresh on every call,
 * inside a background-task scope.
 */
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Commands
{
    /// <summary>
    /// Wrapper around the HTTP and WSS commands to set the power mode. This wrapper is needed to operate properly with the UI.
    /// </summary>
    public class RcSetPowerModeCommand : IRcSetPowerModeCommand
    {
        private IRcHttpSetPowerModeCommand _httpCommand;
        private IRcWssSetPowerModeCommand _wssCommand;
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IBackgroundableTask _backgroundableTask;

        public RcSetPowerModeCommand(IRemoteControlDeviceRepository repository, IBackgroundableTask backgroundableTask, IRcHttpSetPowerModeCommand httpCommand, IRcWssSetPowerModeCommand wssCommand)
        {
            _repository = repository;
            _backgroundableTask = backgroundableTask;
            _httpCommand = httpCommand;
            _wssCommand = wssCommand;
        }

        /// <summary>
        /// Executes the command to set the power mode
        /// </summary>
        /// <param name="on"></param>
        /// <returns></returns>
        public async Task ExecuteAsync(bool on)
        {
            using (_backgroundableTask.Start())
            {
                var defaultDevice = await _repository.GetDefaultDevice().ConfigureAwait(false);
                // With no default device or no stored address, the call returns without sending
                // anything or signalling failure.
                if (defaultDevice?.LastSeenUri == null)
                {
                    return;
                }

                // Appends "/" only when absent: "dev" becomes "dev/", and "dev/" is kept.
                var fixedUrl = defaultDevice.LastSeenUri.EndsWith("/", System.StringComparison.Ordinal) ? defaultDevice.LastSeenUri : $"{defaultDevice.LastSeenUri}/";

                // Exactly one inner command runs per call. Its outcome is not reported back, since
                // ExecuteAsync returns a plain Task.
                if (defaultDevice.DoesSupportWss)
                {                    
                    await _wssCommand.ExecuteAsync(fixedUrl, on);
                }
                else
                {
                    await _httpCommand.ExecuteAsync(fixedUrl, on);
                }
            }
        }
    }
}
