/*
 * Reads a device's power state by GETting "<base>power" and parsing the XML into PowerResponse.
 * The answer is raised on OnPowerStateInfoReceived: true when the reported state is "on", false
 * for any other state, and null when the request fails. Unlike the device info query, the base URI
 * is joined as given, so it has to end with a slash.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Models.RemoteControl.Response;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Shared.Data.Remote.Http
{
    public class RcGetPowerStatusQuery : IRcHttpGetPowerStatusQuery
    {
        /// <summary>
        /// Compared with string.Equals, which is ordinal and case-sensitive, so "On" or "ON" counts
        /// as not on.
        /// </summary>
        private const string On = "on";

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(PowerResponse));
        /// <summary>
        /// DTDs in the reply are skipped and no external resources are resolved while parsing.
        /// </summary>
        private static readonly XmlReaderSettings ReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
        private readonly IRemoteControlDeviceRepository _repository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public RcGetPowerStatusQuery(IRemoteControlDeviceRepository repository,
            IHttpClientProvider clientProvider, INetworkActivityIndicator activityIndicator,
            IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory)
        {
            _repository = repository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public event EventHandler<bool?> OnPowerStateInfoReceived;

        public async Task ExecuteAsync(string baseUri)
        {
            using (_backgroundableTask.Start())
            {
                var requestUri = baseUri + "power";

                using (_activityIndicator.Start())
                {
                    // The stopwatch is tagged with the class name only, without the URI.
                    using (_stopWatchFactory.Start(nameof(RcGetPowerStatusQuery)))
                    {
                        try
                        {
                            using (var response = await _clientProvider.GetRemoteControlClient()
                                .GetAsync(requestUri).ConfigureAwait(false))
                            {
                                if (response.StatusCode != HttpStatusCode.OK)
                                {
                                    // A status other than 200 raises the event with null.
                                    OnPowerStateInfoReceived?.Invoke(this, null);
                                }

                                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                                {
                                    var powerResponse = (PowerResponse) Serializer.Deserialize(XmlReader.Create(stream, ReaderSettings));
                                    var power = powerResponse?.Power;
                                    // Only the exact string "on" gives true; "standby" or any
                                    // other value gives false.
                                    OnPowerStateInfoReceived?.Invoke(this, On.Equals(power.PowerState));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures are reported to App Center and delivered to subscribers as
                            // null.
                            Crashes.TrackError(ex);
                            OnPowerStateInfoReceived?.Invoke(this, null);
                        }
                    }
                }
            }
        }
    }
}
