/*
 * Subscribes to both inner queries at construction, so listeners on this object see replies from
 * either transport without knowing which one ExecuteAsync picked. Results travel only by event:
 * ExecuteAsync completes when the chosen inner query's task does, and any info arrives through
 * OnDeviceInfoReceived. Dispose detaches both handlers.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Remote.Models;

namespace Brirolin.Shared.Data.Remote.Commands
{
    /// <summary>
    /// Wraps the HTTP and WSS Rc device info commands and subscribes to device info received events on whichever command is used. This wrapper is needed to operate properly with the UI.
    /// </summary>
    public class RcGetDeviceInfoQuery : IRcGetDeviceInfoQuery, IDisposable
    {        
        /// <summary>
        /// Event to indicate RC device info is received
        /// </summary>
        public event EventHandler<RcDeviceInfo> OnDeviceInfoReceived;

        private IRcHttpGetDeviceInfoQuery _rcHttpGetDeviceInfoQuery;
        private IRcWssGetDeviceInfoQuery _rcWssGetDeviceInfoQuery;
        
        public RcGetDeviceInfoQuery(IRcHttpGetDeviceInfoQuery rcHttpGetDeviceInfoQuery,
            IRcWssGetDeviceInfoQuery rcWssGetDeviceInfoQuery)
        {
            _rcHttpGetDeviceInfoQuery = rcHttpGetDeviceInfoQuery;
            _rcWssGetDeviceInfoQuery = rcWssGetDeviceInfoQuery;

            SuscribeToEvents();            
        }

        private void SuscribeToEvents()
        {
            // A null inner query is skipped here and in Dispose rather than throwing.
            if (_rcHttpGetDeviceInfoQuery != null)
            {
                _rcHttpGetDeviceInfoQuery.OnDeviceInfoReceived += OnDeviceInfoReceivedFromStb;
            }
            if (_rcWssGetDeviceInfoQuery != null)
            {
                _rcWssGetDeviceInfoQuery.OnDeviceInfoReceived += OnDeviceInfoReceivedFromStb;
            }
        }

        private void OnDeviceInfoReceivedFromStb(object sender, RcDeviceInfo e)
        {
            System.Console.WriteLine($"RcGetDeviceInfoQuery:OnDeviceInfoReceivedFromStb - received at {DateTime.Now}");
            // The sender becomes this wrapper, not the inner query, so handlers cannot tell HTTP
            // from WSS.
            OnDeviceInfoReceived?.Invoke(this, e);
        }

        public async Task ExecuteAsync(bool isWss, string baseUri)
        {
            System.Console.WriteLine($"RcGetDeviceInfoQuery:ExecuteAsync - Is wss call {isWss} url {baseUri}");
            // isWss comes from the caller; this class never looks at the device itself.
            if (isWss)
            {
                await _rcWssGetDeviceInfoQuery.ExecuteAsync(baseUri);
            }
            else
            {
                await _rcHttpGetDeviceInfoQuery.ExecuteAsync(baseUri);
            }
        }
        
        public void Dispose()
        {
            // Removing the handlers means the inner queries stop referencing this wrapper after
            // disposal.
            if (_rcHttpGetDeviceInfoQuery != null)
            {
                _rcHttpGetDeviceInfoQuery.OnDeviceInfoReceived -= OnDeviceInfoReceivedFromStb;
            }
            if (_rcWssGetDeviceInfoQuery != null)
            {
                _rcWssGetDeviceInfoQuery.OnDeviceInfoReceived -= OnDeviceInfoReceivedFromStb;
            }
        }
    }
}
