using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Commands
{
    /// <summary>
    /// Wrapper around the HTTP and WSS commands to launch a recording. This wrapper is needed to operate properly with the UI.
    /// </summary>
    public class RcPlayRecordingCommand : IRcPlayRecordingCommand
    {
        private readonly IRcHttpPlayRecordingCommand _httpCommand;
        private readonly IRcWssPlayRecordingCommand _wssCommand;
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IBackgroundableTask _backgroundableTask;

        public RcPlayRecordingCommand(IRemoteControlDeviceRepository repository, IBackgroundableTask backgroundableTask, IRcHttpPlayRecordingCommand httpCommand, IRcWssPlayRecordingCommand wssCommand)
        {
            _repository = repository;
            _backgroundableTask = backgroundableTask;
            _httpCommand = httpCommand;
            _wssCommand = wssCommand;
        }

        /// <summary>
        /// Executes the command to play a recording by content id (CID)
        /// </summary>
        /// <param name="cid"></param>
        /// <returns></returns>
        public async Task ExecuteAsync(string cid)
        {
            using (_backgroundableTask.Start())
            {
                var defaultDevice = await _repository.GetDefaultDevice().ConfigureAwait(false);
                if (defaultDevice?.LastSeenUri == null)
                {
                    return;
                }

                var fixedUrl = defaultDevice.LastSeenUri.EndsWith("/", System.StringComparison.Ordinal) ? defaultDevice.LastSeenUri : $"{defaultDevice.LastSeenUri}/";

                // Transport follows the stored device capability, not a caller choice.
                if (defaultDevice.DoesSupportWss)
                {                    
                    await _wssCommand.ExecuteAsync(fixedUrl, cid);
                }
                else
                {
                    await _httpCommand.ExecuteAsync(fixedUrl, cid);
                }
            }
        }
    }
}
