/*
 * Tells the default paired device to start an on-demand item by POSTing an XML content_link to
 * "apps/freetime" under the device's last seen address. GenerateBody looks up the player deep link
 * for the item's sid to get the STB type and service id. It places the HTML-encoded media location
 * in the element text. With no device or address nothing is sent. A null item or missing deep link
 * still sends a POST, with an empty body. Errors are tracked and swallowed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Shared.Data.Http
{
    public class RcWatchOnDemandCommand : IRcWatchOnDemandCommand
    {
        /// <summary>
        /// {0} is the deep link's STB type, {1} is the item's sid as invariant text, and {2} is the
        /// encoded media location.
        /// </summary>
        private const string LaunchFormat = @"<?xml version=""1.0"" ?><content_link type=""{0}"" serviceid=""{1}"">{2}</content_link>";

        private readonly IDeepLinkRepository _deepLinkRepository;
        private readonly IRemoteControlDeviceRepository _remoteControlRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        
        public RcWatchOnDemandCommand(IDeepLinkRepository deepLinkRepository, IRemoteControlDeviceRepository remoteControlRepository,
                                      IHttpClientProvider clientProvider, INetworkActivityIndicator activityIndicator, 
                                      IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory)
        {
            _deepLinkRepository = deepLinkRepository;
            _remoteControlRepository = remoteControlRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public async Task Execute(Tstv info)
        {
            // This scope encloses the device lookup and the deep-link read inside GenerateBody,
            // not just the HTTP call.
            using (_backgroundableTask.Start())
            {
                var deviceRow = await _remoteControlRepository.GetDefaultDevice().ConfigureAwait(false);
                if (deviceRow?.LastSeenUri == null)
                {
                    return;
                }
            
                var endpoint = deviceRow.LastSeenUri.EndsWith("/", StringComparison.Ordinal) ? deviceRow.LastSeenUri : deviceRow.LastSeenUri + "/";
                var uri = endpoint + "apps/freetime";

                // GenerateBody returns an empty string for a null item and null when no deep link
                // exists. The ?? below turns both into an empty body, so the device is still sent
                // a request.
                var body = await GenerateBody(info).ConfigureAwait(false);
                var content = new StringContent(body ?? string.Empty, Encoding.UTF8, "application/xml");
                
                using (_activityIndicator.Start())
                using (_stopWatchFactory.Start(nameof(RcWatchOnDemandCommand)))
                {
                    try
                    {
                        using (HttpResponseMessage response = await _clientProvider.GetRemoteControlClient().PostAsync(uri, content).ConfigureAwait(false))
	                    using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            var json = reader.ReadToEnd();
                            if (string.IsNullOrEmpty(json)) { return; }
                        }    
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }                        
                }
            }
        }

        /// <summary>
        /// Builds the launch XML for one item. It returns an empty string when there is no item and
        /// null when the repository has no player for the item's sid.
        /// </summary>
        private async Task<string> GenerateBody(Tstv eventInfo)
        {
            if (eventInfo == null) 
            {
                return string.Empty;
            }

            // The same invariant-culture text is used for the repository lookup and for the
            // serviceid attribute, so both always carry the same id.
            var appId = eventInfo.sid.ToString(CultureInfo.InvariantCulture);
            var deepLink = await _deepLinkRepository.GetPlayer(appId).ConfigureAwait(false);
            if (deepLink == null) 
            {          
                return null;
            }

            // Unlike the media location, this value is inserted into the attribute without
            // encoding, so it must not contain XML special characters.
            var stbType = deepLink.StbType;

            // The media location is HTML-encoded so that characters such as '&' survive inside the XML body.
            string encodedUri = WebUtility.HtmlEncode(eventInfo.mediaLocation);
            
            return string.Format(LaunchFormat, stbType, appId, encodedUri);
        }
    }
}
