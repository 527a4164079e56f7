/*
 * Fetches programme-guide events for one or more channel ids over a time window and converts the
 * JSON reply into the app's Event model. Both public entry points reduce their channel ids to a
 * comma-separated string and pass it to GetEvents. GetEvents builds the URL from the EPG v3 base
 * path held by the auth repository, sends a GET through the shared API client, and reads the body
 * into the nested DTO classes below. Each EpgEvent is then mapped by EpgEventToEvent, which calls
 * GetTstv to attach catch-up details. Failures come back as null rather than as exceptions, while
 * a successful reply with no entries gives an empty array.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public class GetEpgEventsQuery : IGetEpgEventsQuery
    {
        private const string Format = "json";
        /// <summary>
        /// Timestamps use the 24-hour clock to the second, with no offset or fractional part.
        /// DateTime values are written as given, so nothing here converts them to UTC.
        /// </summary>
        private const string DateTimeFormatString = "yyyy-MM-ddTHH:mm:ss";

        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public GetEpgEventsQuery(IAuthRepository authRepository,
                                 IHttpClientProvider clientProvider,
                                 INetworkActivityIndicator activityIndicator,
                                 IBackgroundableTask backgroundableTask,
                                 IStopWatchFactory stopWatchFactory)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        /// <summary>
        /// string.Join runs before any async work, so a null sequence throws ArgumentNullException
        /// straight to the caller. An empty sequence yields an empty id segment and a URL
        /// containing "//". Ids {101, 102} become "101,102".
        /// </summary>
        public Task<Event[]> ExecuteMultiple(DateTime startUtc, DateTime endUtc, IEnumerable<int> svcIds)
        {
            var svcIdsParams = string.Join(",", svcIds);
            return GetEvents(startUtc, endUtc, svcIdsParams);
        }

        public Task<Event[]> Execute(DateTime startUtc, DateTime endUtc, int svcId)
        {
            // Invariant culture keeps the number free of culture-specific formatting, so the
            // segment matches what ExecuteMultiple builds for a one-id sequence.
            return GetEvents(startUtc, endUtc, svcId.ToString(CultureInfo.InvariantCulture));
        }

        private async Task<Event[]> GetEvents(DateTime startUtc, DateTime endUtc, string svcIds)
        {
            try
            {
                // Missing auth data or an empty EPG path returns null without sending any request.
                // That is the same result a failed request produces, so callers cannot tell the
                // two apart.
                if (_authRepository.AuthFile is null)
                    return await Task.FromResult<Event[]>(null).ConfigureAwait(false);

                var epgPath = _authRepository.AuthFile.Paths.EpgV3;
                if (string.IsNullOrEmpty(epgPath))
                    return await Task.FromResult<Event[]>(null).ConfigureAwait(false);

                var start = startUtc.ToString(DateTimeFormatString, CultureInfo.InvariantCulture);
                var end = endUtc.ToString(DateTimeFormatString, CultureInfo.InvariantCulture);
                // With base path P and ids "101,102", the URL is P/json/epg/101,102/{start}/{end}.
                var url = $"{epgPath}/{Format}/epg/{svcIds}/{start}/{end}";

                var events = new List<Event>();
                // The three scopes are disposed in reverse order when the block exits, including
                // on the early return for a non-OK status and on any exception.
                using (_backgroundableTask.Start())
                {
                    using (_activityIndicator.Start())
                    {
                        using (_stopWatchFactory.Start(nameof(GetEpgEventsQuery), "channel:{0} start:{1}", svcIds, start))
                        {
                            using (var response = await _clientProvider.GetApiClient().GetAsync(url).ConfigureAwait(false))
                            {
                                // Any status other than 200 counts as failure, including other 2xx
                                // codes, and returns null after the enclosing scopes are disposed.
                                if (response.StatusCode != HttpStatusCode.OK)
                                    return null;

                                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                                using (var streamReader = new System.IO.StreamReader(stream))
                                using (var jsonTextReader = new JsonTextReader(streamReader))
                                {
                                    // The serializer reads tokens from the stream reader directly,
                                    // so no intermediate string of the body is built.
                                    var reader = new JsonSerializer();
                                    var result = reader.Deserialize<GetEpgEventsResult[]>(jsonTextReader);
                                    // A JSON null or an empty top-level array leaves events empty,
                                    // so the method returns an empty array rather than null.
                                    if (result != null && result.Length != 0)
                                    {
                                        // Events from every channel entry are appended in reply
                                        // order. If an entry has a null Events array, Select
                                        // throws, and the catch below turns the whole call into
                                        // null.
                                        foreach (var r in result)
                                            events.AddRange(r.Events.Select(EpgEventToEvent).ToArray());
                                    }
                                }
                            }
                        }
                    }
                }
                return events.ToArray();
            }
            catch (Exception e)
            {
                // Every exception, including network and JSON errors, is reported to App Center
                // and turned into a null return.
                Crashes.TrackError(e);
            }
            return null;
        }

        /// <summary>
        /// Absent series or episode numbers become 0, so downstream code cannot tell 0 from
        /// missing. The other fields are copied unchanged.
        /// </summary>
        private Event EpgEventToEvent(EpgEvent epg)
        {
            return new Event
            {
                name = epg.Name,
                description = epg.ShortSynopsis,
                startTime = epg.StartUnixInSecs,
                duration = epg.DurationSecs,
                evtId = epg.EventId,
                svcId = epg.SvcId,
                image = epg.Image,
                episodeNo = epg.EpisodeNo ?? 0,
                seriesNo = epg.SeriesNo ?? 0,
                hasTstv = epg.HasTstv,
                tstv = GetTstv(epg),
            };
        }

        /// <summary>
        /// Catch-up details are produced only when the event has an on-demand block and one of its
        /// links has a ServiceId equal to the on-demand AppId. The comparison is ordinal and
        /// case-sensitive, and the first matching link wins. For AppId "42" and links with service
        /// ids "7" then "42", the second link's Text becomes mediaLocation and sid is 42.
        /// </summary>
        private Tstv GetTstv(EpgEvent epg)
        {
            try
            {
                if (epg.OnDemand is null)
                    return null;

                var link = epg.Links?.Links?.FirstOrDefault(l => l.ServiceId == epg.OnDemand.AppId);
                if (link is null)
                    return null;

                // A non-numeric AppId makes int.Parse throw FormatException here. The empty catch
                // swallows it without reporting, so the event simply gets no Tstv.
                var svcId = int.Parse(epg.OnDemand.AppId, CultureInfo.InvariantCulture);
                return new Tstv
                {
                    sid = svcId,
                    availabilityStart = epg.OnDemand.AvailabilityStartUnixInSecs.ToString(CultureInfo.InvariantCulture),
                    availabilityEnd = epg.OnDemand.AvailabilityEndUnixInSecs.ToString(CultureInfo.InvariantCulture),
                    mediaLocation = link.Text
                };
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Shape of one element of the reply's top-level array: a channel label and its events.
        /// </summary>
        public class GetEpgEventsResult
        {
            public string Channel { get; set; }
            public EpgEvent[] Events { get; set; }
        }

        /// <summary>
        /// Properties map to snake_case JSON keys through JsonProperty. Value-type properties
        /// absent from the JSON keep their defaults (0 or false), and nullable numbers stay null.
        /// </summary>
        public class EpgEvent
        {
            [JsonProperty("fsat_svc_id")]
            public int SvcId { get; set; }

            [JsonProperty("event_id")]
            public int EventId { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("image")]
            public string Image { get; set; }

            /// <summary>
            /// Held as a long and copied unchanged into Event.startTime.
            /// </summary>
            [JsonProperty("start_time")]
            public long StartUnixInSecs { get; set; }

            [JsonProperty("duration")]
            public int DurationSecs { get; set; }

            [JsonProperty("short_synopsis")]
            public string ShortSynopsis { get; set; }

            [JsonProperty("series_no")]
            public int? SeriesNo { get; set; }

            [JsonProperty("episode_no")]
            public int? EpisodeNo { get; set; }

            [JsonProperty("icons")]
            public EpgEventIcons Icons { get; set; }

            [JsonProperty("links")]
            public EpgEventLinks Links { get; set; }

            [JsonProperty("has_tstv")]
            public bool HasTstv { get; set; }

            [JsonProperty("ondemand")]
            public EpgEventOnDemand OnDemand { get; set; }
        }

        public class EpgEventIcons
        {
            [JsonProperty("guidance_available")]
            public bool GuidanceAvailable { get; set; }

            [JsonProperty("subtitle_available")]
            public bool SubtitlesAvailable { get; set; }

            [JsonProperty("signed_available")]
            public bool SignedAvailable { get; set; }

            [JsonProperty("ad_available")]
            public bool AudioDescriptionAvailable { get; set; }

            [JsonProperty("threed_available")]
            public bool ThreeDAvailable { get; set; }

            [JsonProperty("hd_link_available")]
            public bool HdLinkAvailable { get; set; }

            [JsonProperty("series_available")]
            public bool SeriesAvailable { get; set; }
        }

        /// <summary>
        /// The availability values are read as numbers and turned into invariant-culture strings by
        /// GetTstv.
        /// </summary>
        public class EpgEventOnDemand
        {
            [JsonProperty("app_id")]
            public string AppId { get; set; }

            [JsonProperty("programme_id")]
            public string ProgrammeId { get; set; }

            [JsonProperty("availability_start")]
            public long AvailabilityStartUnixInSecs { get; set; }

            [JsonProperty("availability_end")]
            public long AvailabilityEndUnixInSecs { get; set; }
        }

        /// <summary>
        /// The JSON nests the link array one level down, under a "links" object, hence the double
        /// Links?.Links? access in GetTstv.
        /// </summary>
        public class EpgEventLinks
        {
            [JsonProperty("links")]
            public EpgEventLink[] Links { get; set; }
        }

        public class EpgEventLink
        {
            [JsonProperty("type")]
            public string LinkType { get; set; }

            [JsonProperty("text")]
            public string Text { get; set; }

            [JsonProperty("service_id")]
            public string ServiceId { get; set; }
        }
    }
}
