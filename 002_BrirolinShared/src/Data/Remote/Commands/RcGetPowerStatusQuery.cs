/*
 * Asks the default device for its power state over WSS or HTTP, chosen by the device's
 * DoesSupportWss flag. It re-raises the inner query's answer on its own event. Both inner queries
 * are subscribed in the constructor and detached in Dispose. The answer arrives only by event, as
 * a nullable bool; null is also sent when no device address is stored.
 */
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Commands
{
    /// <summary>
    /// Wraps the HTTP and WSS Rc Get Power Status commands and subscribes to PowerStateInfoReceived events on whichever command is used. This wrapper is needed to operate properly with the UI.
    /// </summary>
    public class RcGetPowerStatusQuery : IRcGetPowerStatusQuery, IDisposable
    {
        /// <summary>
        /// Event to indicate RC power state is received
        /// </summary>
        public event EventHandler<bool?> OnPowerStateInfoReceived;
        private readonly IRcHttpGetPowerStatusQuery _rcHttpPowerStatusQuery;
        private readonly IRcWssGetPowerStatusQuery _rcWssPowerStatusQuery;
        /// <summary>
        /// Supplies the default device, whose LastSeenUri and DoesSupportWss pick the target and
        /// the transport.
        /// </summary>
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IBackgroundableTask _backgroundableTask;
        
        public RcGetPowerStatusQuery(IRemoteControlDeviceRepository repository, IBackgroundableTask backgroundableTask, IRcHttpGetPowerStatusQuery rcHttpGetDeviceInfoQuery, IRcWssGetPowerStatusQuery rcWssGetDeviceInfoQuery)
        {
            _repository = repository;
            _backgroundableTask = backgroundableTask;

            _rcHttpPowerStatusQuery = rcHttpGetDeviceInfoQuery;
            _rcWssPowerStatusQuery = rcWssGetDeviceInfoQuery;
            SuscribeToEvents();
        }

        public async Task ExecuteAsync()
        {
            // The background-task scope stays open across the repository lookup and the inner
            // query's await.
            using (_backgroundableTask.Start())
            {
                var defaultDevice = await _repository.GetDefaultDevice().ConfigureAwait(false);
                // With no default device or no stored address, listeners still get an answer:
                // null, raised before returning.
                if (defaultDevice?.LastSeenUri == null)
                {
                    OnPowerStateInfoReceived?.Invoke(this, null);
                    return;
                }

                // Ensures a single trailing slash for the inner queries: a stored "dev" becomes
                // "dev/", while "dev/" stays unchanged.
                var fixedUrl = defaultDevice.LastSeenUri.EndsWith("/", StringComparison.Ordinal) ? defaultDevice.LastSeenUri : $"{defaultDevice.LastSeenUri}/";

                if (defaultDevice.DoesSupportWss)
                {
                    await _rcWssPowerStatusQuery.ExecuteAsync(fixedUrl);
                }
                else
                {
                    await _rcHttpPowerStatusQuery.ExecuteAsync(fixedUrl);
                }
            }
        }

        private void SuscribeToEvents()
        {
            if (_rcWssPowerStatusQuery != null)
            {
                _rcWssPowerStatusQuery.OnPowerStateInfoReceived += OnPowerStateReceived;
            }

            if (_rcHttpPowerStatusQuery != null)
            {
                _rcHttpPowerStatusQuery.OnPowerStateInfoReceived += OnPowerStateReceived;
            }
        }

        private void OnPowerStateReceived(object sender, bool? e)
        {
            // Re-raised with this wrapper as sender, so handlers cannot tell which transport
            // replied.
            OnPowerStateInfoReceived?.Invoke(this, e);
        }

        public void Dispose()
        {
            if (_rcWssPowerStatusQuery != null)
            {
                _rcWssPowerStatusQuery.OnPowerStateInfoReceived -= OnPowerStateReceived;
            }

            if (_rcHttpPowerStatusQuery != null)
            {
                _rcHttpPowerStatusQuery.OnPowerStateInfoReceived -= OnPowerStateReceived;
            }
        }
    }
}
