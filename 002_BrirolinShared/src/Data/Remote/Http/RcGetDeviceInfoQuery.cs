/*
 * Asks a device for its identity by GETting "<base>/locale" and reading the XML reply into
 * LocaleResponse. The result is reported through OnDeviceInfoReceived, not returned: the event
 * carries the device id and postcode, or null when the request or parsing fails. Each call is
 * wrapped in a background-task scope, the network activity indicator and a stopwatch tagged with
 * the request URI.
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
using Brirolin.Shared.Data.Remote.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Shared.Data.Remote.Http
{
    public class RcGetDeviceInfoQuery : IRcHttpGetDeviceInfoQuery
    {
        /// <summary>
        /// Created once and shared by every call; the XML mapping for LocaleResponse is only built
        /// at type initialisation.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(LocaleResponse));
        /// <summary>
        /// DTDs in the reply are skipped and no external resources are resolved while parsing.
        /// </summary>
        private static readonly XmlReaderSettings ReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public RcGetDeviceInfoQuery(IHttpClientProvider clientProvider, INetworkActivityIndicator activityIndicator,
            IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory)
        {
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public event EventHandler<RcDeviceInfo> OnDeviceInfoReceived;

        public async Task ExecuteAsync(string baseUri)
        {
            baseUri = baseUri.EndsWith("/", StringComparison.Ordinal) ? baseUri : baseUri + "/";
            var requestUri = baseUri + "locale";

            // The scopes are disposed in reverse order: stopwatch first, then the activity
            // indicator, then the background task.
            using (_backgroundableTask.Start())
            {
                using (_activityIndicator.Start())
                {
                    using (_stopWatchFactory.Start(nameof(RcGetDeviceInfoQuery), requestUri))
                    {
                        try
                        {
                            using (var response = await _clientProvider.GetRemoteControlClient().GetAsync(requestUri)
                                .ConfigureAwait(false))
                            {
                                // A status other than 200 raises the event with null, telling
                                // subscribers the info could not be read.
                                if (response.StatusCode != HttpStatusCode.OK)
                                {
                                    OnDeviceInfoReceived?.Invoke(this, null);
                                }

                                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                                {
                                    // A missing locale element gives a null Id and Postcode
                                    // through the null-conditional chain. SupportsWss is always
                                    // false for results from this query.
                                    var localeResponse = (LocaleResponse)Serializer.Deserialize(XmlReader.Create(stream, ReaderSettings));
                                    var deviceInfo = new RcDeviceInfo
                                    {
                                        Id = localeResponse?.Locale?.DeviceId, Postcode = localeResponse?.Locale?.Postcode, SupportsWss = false
                                    };
                                    OnDeviceInfoReceived?.Invoke(this, deviceInfo);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Network and parse failures are reported to App Center, and
                            // subscribers receive null instead of an exception.
                            Crashes.TrackError(ex);
                            OnDeviceInfoReceived?.Invoke(this, null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a reply shaped like
    /// &lt;response&gt;&lt;locale&gt;&lt;deviceid/&gt;&lt;postcode/&gt;&lt;/locale&gt;&lt;/response&gt;.
    /// </summary>
    [XmlRoot("response")]
    public class LocaleResponse
    {
        [XmlElement("locale")]
        public Locale Locale { get; set; }
    }

    public class Locale
    {
        [XmlElement("deviceid")]
        public string DeviceId { get; set; }
        [XmlElement("postcode")]
        public string Postcode { get; set; }
    }
}
