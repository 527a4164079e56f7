/*
 * Queries the box's power state over the shared secure socket and reports it through an event
 * carrying a nullable bool. The constructor subscribes to socket messages, and ExecuteAsync
 * connects and sends a fixed GET for /rc/power. The matching reply is parsed later in
 * OnMessageReceivedFromSocket. Errors while connecting or sending are tracked and swallowed.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Remote.Models;
using Brirolin.Shared.Models.RemoteControl.Response;
using Brirolin.Shared.Utilities;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using static Microsoft.AppCenter.Crashes.Crashes;


namespace Brirolin.Shared.Data.Remote.Wss
{
    public class RcGetPowerStatusQuery : IRcWssGetPowerStatusQuery
    {
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly ISecureSocket _secureSocket;

        private const string On = "on";
        private const string PowerStatusQuery = "{\"method\": \"GET\",\"resource\": \"/rc/power\"}";

        public event EventHandler<bool?> OnPowerStateInfoReceived;

        public RcGetPowerStatusQuery(INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory, ISecureSocket secureSocket)
        {
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _secureSocket = secureSocket;
            SuscribeToEvents();
        }

        public async Task ExecuteAsync(string baseUri)
        {
            // Unlike the device-info query, this passes the address on unchanged, with no trailing
            // slash added.
            using (_backgroundableTask.Start())
            using (_activityIndicator.Start())
            using (_stopWatchFactory.Start(nameof(RcGetPowerStatusQuery)))
            {
                try
                {
                    Console.WriteLine($"RcGetPowerStatusQuery - Writing message to socket at {DateTime.Now}");
                    await _secureSocket.ConnectAsync(baseUri);
                    await _secureSocket.SendAsync(PowerStatusQuery);
                    Console.WriteLine($"RcGetPowerStatusQuery - Message writing completed at {DateTime.Now}");
                }
                catch (Exception e)
                {
                    TrackError(e);
                }
            }
        }
        private void SuscribeToEvents()
        {
            if (_secureSocket != null)
            {
                _secureSocket.OnMessageReceived += OnMessageReceivedFromSocket;
            }
        }

        private void OnMessageReceivedFromSocket(object sender, MessageReceivedEventArgs e)
        {
            Console.WriteLine($"RcGetPowerStatusQuery:OnMessageReceivedFromSocket - {e.Message} received at {DateTime.Now}");
            // Replies to other resources arrive on the same socket, so only messages that mention
            // /rc/power are handled here.
            if (!string.IsNullOrWhiteSpace(e.Message) && e.Message.Contains("/rc/power"))
            {
                var powerResponse = JsonConvert.DeserializeObject<RemotePowerResponse>(e.Message)?.PowerResponse;
                // A missing response or power section still raises the event, but with null, which
                // differs from the false sent for a known state other than on.
                if (powerResponse == null || powerResponse.Power == null)
                {
                    OnPowerStateInfoReceived?.Invoke(this, null);
                }
                else
                {
                    // string.Equals is ordinal and case-sensitive, so "on" gives true, while "ON",
                    // "standby" or a null state give false.
                    OnPowerStateInfoReceived?.Invoke(this, On.Equals(powerResponse.Power.PowerState));

                }
            }
        }
    }
}
