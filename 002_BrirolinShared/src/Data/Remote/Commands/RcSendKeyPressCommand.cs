/*
 * Sends a key code, passed through unchanged, to the default device over WSS or HTTP. The
 * transport is chosen per call from the repository's default device record.
 */
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Commands
{
    /// <summary>
    /// Wrapper to simplify calls using the different versions of Key press
    /// </summary>
    public class RcSendKeyPressCommand : IRcSendKeyPressCommand
    {
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IRcHttpSendKeyPressCommand _httpCommand;
        private readonly IRcWssSendKeyPressCommand _wssCommand;

        public RcSendKeyPressCommand(IRemoteControlDeviceRepository repository, IBackgroundableTask backgroundableTask, IRcHttpSendKeyPressCommand httpCommand, IRcWssSendKeyPressCommand wssCommand)
        {
            _repository = repository;
            _backgroundableTask = backgroundableTask;
            _httpCommand = httpCommand;
            _wssCommand = wssCommand;
        }

        public async Task ExecuteAsync(int key)
        {
            // The scope spans both the repository lookup and the send.
            using (_backgroundableTask.Start())
            {
                var defaultDevice = await _repository.GetDefaultDevice().ConfigureAwait(false);
                // Without a default device or a stored address, the key press is dropped silently.
                if (defaultDevice?.LastSeenUri == null)
                {
                    return;
                }

                var wss = defaultDevice.DoesSupportWss;
                // Normalizes to one trailing slash: "dev" becomes "dev/", and "dev/" stays as is.
                var fixedUrl = defaultDevice.LastSeenUri.EndsWith("/", System.StringComparison.Ordinal) ? defaultDevice.LastSeenUri : $"{defaultDevice.LastSeenUri}/";

                if (wss)
                {
                    await _wssCommand.ExecuteAsync(fixedUrl, key);
                    // Stops the key from also being sent over HTTP.
                    return;
                }

                await _httpCommand.ExecuteAsync(fixedUrl, key);
            }
        }
    }
}
