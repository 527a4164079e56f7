/*
 * Asks the box for its device id and postcode over the shared secure socket, and reports the
 * answer through an event rather than a return value. The constructor subscribes to the socket's
 * messages. ExecuteAsync connects and sends a fixed GET for /rc/locale. The reply arrives later in
 * OnMessageReceivedFromSocket, which turns it into an RcDeviceInfo. Connect and send failures are
 * tracked and not rethrown, so a caller learns of success only when OnDeviceInfoReceived fires.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Remote.Models;
using Brirolin.Shared.Utilities;
using static Microsoft.AppCenter.Crashes.Crashes;
using static Newtonsoft.Json.JsonConvert;

namespace Brirolin.Shared.Data.Remote.Wss
{
    public class RcGetDeviceInfoQuery : IRcWssGetDeviceInfoQuery
    {
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly ISecureSocket _secureSocket;

        /// <summary>
        /// The reply is recognised by this same /rc/locale path appearing anywhere in its text.
        /// </summary>
        private readonly string LocaleRequest = "{\"method\": \"GET\",\"resource\": \"/rc/locale\"}";

        public event EventHandler<RcDeviceInfo> OnDeviceInfoReceived;

        public RcGetDeviceInfoQuery(INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory, ISecureSocket secureSocket)
        {
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _secureSocket = secureSocket;
            // Subscribing here catches replies that arrive after ExecuteAsync has returned; with a
            // null socket nothing is subscribed.
            SuscribeToEvents();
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
            Console.WriteLine($"Wss.RcGetDeviceInfoQuery:OnMessageReceivedFromSocket - {e.Message} received at {DateTime.Now}");
            // Every socket message reaches this handler, so a substring test picks out locale
            // replies and ignores the replies to other resources.
            if (!string.IsNullOrWhiteSpace(e.Message) && e.Message.Contains("/rc/locale"))
            {
                var localeData = DeserializeObject<LocaleResourceResponse>(e.Message);
                // A reply that lacks a response or locale section is dropped silently, and no
                // event fires for it.
                if (localeData?.Response?.Locale == null)
                {
                    return;
                }
                var rcDeviceInfo = new RcDeviceInfo
                {
                    Id = localeData.Response.Locale.DeviceId,
                    Postcode = localeData.Response.Locale.Postcode,
                    SupportsWss = true
                };
                if (rcDeviceInfo != null)
                {
                    OnDeviceInfoReceived?.Invoke(this, rcDeviceInfo);
                }
            }
        }

        public async Task ExecuteAsync(string baseUri)
        {
            // Appends a slash when one is missing, e.g. "x" becomes "x/", before the address is
            // used for connecting and for the stopwatch tag.
            baseUri = baseUri.EndsWith("/", StringComparison.Ordinal) ? baseUri : baseUri + "/";

            using (_backgroundableTask.Start())
            using (_activityIndicator.Start())
            using (_stopWatchFactory.Start(nameof(RcGetDeviceInfoQuery), baseUri))
            {
                try
                {
                    Console.WriteLine($"RcGetDeviceInfoQuery - Writing message to socket at {DateTime.Now}");
                    await _secureSocket.ConnectAsync(baseUri);
                    await _secureSocket.SendAsync(LocaleRequest);
                    Console.WriteLine($"RcGetDeviceInfoQuery - Message writing completed at {DateTime.Now}");
                }
                catch (Exception e)
                {
                    TrackError(e);
                }
            }
        }
    }
    public class LocaleResponse
    {
        [Newtonsoft.Json.JsonProperty("locale")]
        public Locale Locale { get; set; }

        [Newtonsoft.Json.JsonProperty("resource")]
        public string Resource { get; set; }
    }
}
