/*
 * Fetches a device's reservation list of planned, recorded and booking entries from the
 * remote-record service and tidies it before returning it. Execute wraps the private Execute in a
 * retry that refreshes the token once, keyed on response codes 11 and 12. The private Execute
 * POSTs to the rr/getreservationlist endpoint and deserializes the body with null values and
 * unknown members ignored. It then changes the result in a fixed order: series flags are copied
 * from planned to recorded items, entries without metadata are removed, counts are resynced, and
 * planned durations are written into the metadata. Failures go to analytics and crash tracking,
 * and the method returns null.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Http
{
    public class GetReservationListQuery : BaseRemoteRecordOperation, IGetReservationListQuery
    {
        private const string Format = "json";

        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly IAnalytics _analytics;

        public GetReservationListQuery(
            IAuthRepository authRepository,
            IHttpClientProvider clientProvider,
            INetworkActivityIndicator activityIndicator,
            IBackgroundableTask backgroundableTask,
            IStopWatchFactory stopWatchFactory,
            IJanRainClient authenticationClient,
            IAnalytics analytics) : base(authenticationClient)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _analytics = analytics;
        }

        /// <summary>
        /// Sends at most two requests. A code of 11 or 12 on the first triggers one
        /// RefreshAccessToken and a retry; the same codes on the second give null. Null, code -1, a
        /// false status or a failed refresh also give null.
        /// </summary>
        public async Task<RemoteRecordResponse> Execute(string deviceId)
        {
            var attempts = 1;
            while (true)
            {
                var result = await Execute(deviceId, _authenticationClient.AccessToken).ConfigureAwait(false);
                if (result == null || result.code == -1)
                {
                    return null;
                }
                if (result.code != 11 && result.code != 12)
                {
                    if (!result.status)
                    {
                        return null;
                    }
                    return result;
                }
                if (attempts > 1)
                {
                    return null;
                }
                attempts++;
                if (!await RefreshAccessToken().ConfigureAwait(false))
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// There are two catch levels. The inner one covers the HTTP call and parsing. The outer
        /// one covers the auth-file lookup and the post-processing after the scopes close. Each
        /// sends its own analytics label.
        /// </summary>
        private async Task<RemoteRecordResponse> Execute(string deviceId, string authToken)
        {
            try
            {
                var authFilePath = _authRepository.AuthFile.Paths.RemoteRecord;
                if (string.IsNullOrEmpty(authFilePath))
                {
                    return null;
                }
                // The device id and the token are placed into the query string as given, without
                // URL-encoding.
                var uri = $"{authFilePath}/{Format}/rr/getreservationlist?deviceid={deviceId}&auth={authToken}";

                RemoteRecordResponse result = null;
                using (_backgroundableTask.Start())
                {
                    using (_activityIndicator.Start())
                    {
                        using (_stopWatchFactory.Start(nameof(GetReservationListQuery)))
                        {
                            try
                            {
                                using (var response = await _clientProvider.GetApiClient().PostAsync(uri, null).ConfigureAwait(false))
                                {
                                    if (response.StatusCode != HttpStatusCode.OK)
                                    {
                                        return null;
                                    }

                                    var stringResult = await response.Content.ReadAsStringAsync();
                                    // Ignoring missing members lets the response carry fields the
                                    // model lacks. Ignoring nulls leaves the model's defaults in
                                    // place where the JSON holds null.
                                    var jsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore };
                                    result = JsonConvert.DeserializeObject<RemoteRecordResponse>(stringResult, jsonSettings);
                                }

                            }
                            catch (Exception ex)
                            {
                                _analytics.SendEvent("GetReservationListQuery - error", "exception on api call", ex.ToString());
                                Crashes.TrackError(ex);
                                return null;
                            }
                        }
                    }
                }
                // Order matters. RemoveInvalidEntries must run before ApplyDurationFix, which
                // dereferences metaData on every planned item. This step runs first, so its Count
                // checks use the counts as deserialized.
                SeriesLinkWorkaround(result);
                RemoveInvalidEntries(result);
                ApplyDurationFix(result);
                return result;
            }
            catch (Exception ex)
            {
                _analytics.SendEvent("GetReservationListQuery - error", "exception after api call", ex.ToString());
                Crashes.TrackError(ex);
                return null;
            }
        }

        private static void SeriesLinkWorkaround(RemoteRecordResponse reservations)
        {
            // These are the Count fields from the response; RemoveInvalidEntries has not yet
            // resynced them to the list sizes.
            if (reservations.PlannedList.Count <= 0 || reservations.RecordedList.Count <= 0)
            {
                return; // nothing to do
            }

            // If one or more recordings match a series that's also in the upcoming recordings,
            // treat all those recordings as part of that series.
            var seriesScriDs = reservations.PlannedList.Planned
                .Where(p => p.Repeat == RpData.RepeatSeries)
                .Select(p => p.SCRID)
                .Distinct()
                .ToList();
            // Example: a planned item with SCRID 42 and Repeat equal to RpData.RepeatSeries puts
            // 42 in the list. Every recorded item with SCRID 42 is then marked with
            // SeriesTypeId.Series, whatever its own Repeat value was.
            var missingEpisodes = reservations.RecordedList.Recorded
                .Where(recording => seriesScriDs.Contains(recording.SCRID))
                    ;
            foreach (var epToFix in
                missingEpisodes)
            {
                epToFix.Repeat = (int)SeriesTypeId.Series;
            }
        }

        private static void RemoveInvalidEntries(RemoteRecordResponse reservationList)
        {
            // Remove records with missing metadata
            reservationList.PlannedList.Planned.RemoveAll(pl => pl.metaData == null);
            reservationList.RecordedList.Recorded.RemoveAll(pl => pl.metaData == null);
            reservationList.BookingList.RpData.RemoveAll(pl => pl.metaData == null);
            // Counts are recomputed from the lists after removal; for example, 5 planned entries
            // with 2 missing metaData leave Count at 3.
            reservationList.PlannedList.Count = reservationList.PlannedList.Planned.Count;
            reservationList.RecordedList.Count = reservationList.RecordedList.Recorded.Count;
            reservationList.BookingList.Count = reservationList.BookingList.RpData.Count;
        }

        private static void ApplyDurationFix(RemoteRecordResponse reservationList)
        {
            // The "duration" field for each planned recording doesn't match its programme's duration (the one from 
            // "metaData.duration"), even though it seems to be what's being sent as the EPGDurationSecs value
            // in the "recordprogramme" API. 
            
            foreach (var rpData in reservationList.PlannedList.Planned)
            {
                // Duration is in minutes and metaData.duration is in seconds, so 45 becomes 2700.
                // Only planned items are touched, and RemoveInvalidEntries has already removed
                // those with null metaData.
                rpData.metaData.duration = rpData.Duration * 60; //convert to seconds
            }
        }
    }
}
