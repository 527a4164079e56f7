/*
 * Searches programme events through the EPG search service with a GET. The request uses either the
 * autocomplete or the full search path, the current region's BatId and RegionId, and the lightly
 * escaped query. The JSON reply is deserialized from the stream into Events. Null means the search
 * could not be done: no configured path, a request failure or a non-OK status. An empty list means
 * a blank query or no events in the reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    public class SearchEventsCommand : ISearchEventsCommand
	{
        private const string Format = "json";
        private const string Direction = "both";
        
        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly IRegionManager _regionManager;

	    public SearchEventsCommand(IAuthRepository authRepository, IHttpClientProvider clientProvider,
                                   INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask,
                                   IStopWatchFactory stopWatchFactory, IRegionManager regionManager)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _regionManager = regionManager;
        }

        public async Task<List<Event>> Execute(string query, bool isAutocomplete)
        {
            var epgSearch = _authRepository.AuthFile.Paths.EpgSearch;
            if (string.IsNullOrEmpty(epgSearch))
            {
                // Returning null rather than an empty list lets callers tell a missing
                // configuration apart from a search with no results.
                return null;
            }
            
            // A blank query returns before any region lookup or network call.
            if (string.IsNullOrWhiteSpace(query))
            {
                return new List<Event>();
            }
            
            var region = _regionManager.GetRegion();
            var encodedQuery = CustomEncode(query);

            // For example, with the query "news/sport today" the full search path ends in
            // "/json/search/both/{BatId}/{RegionId}/news%20sport%20today".
            var uri = isAutocomplete ?
                epgSearch + "/" + Format + "/search_autocomp/" + Direction + "/" + region.BatId + "/" + region.RegionId + "/" + encodedQuery :
                epgSearch + "/" + Format + "/search/" + Direction + "/" + region.BatId + "/" + region.RegionId + "/" + encodedQuery;

            using (_backgroundableTask.Start())
            using (_activityIndicator.Start())
            using (_stopWatchFactory.Start(nameof(SearchEventsCommand), "term: {0}", encodedQuery))
            {
				try
				{
					using (HttpResponseMessage response = await _clientProvider.GetApiClient().GetAsync(uri).ConfigureAwait(false))
					{
						// Any status other than 200, including other 2xx codes, is treated as
						// failure.
						if (response.StatusCode != HttpStatusCode.OK)
						{
							return null;
						}

						using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
						using (StreamReader sr = new StreamReader(stream))
						using (JsonTextReader jReader = new JsonTextReader(sr))
						{
							var serializer = new JsonSerializer();
							var result = serializer.Deserialize<Events>(jReader);
							// A missing event array becomes an empty list. A reply that
							// deserializes to null throws here, and the catch then returns null.
							return result.@event ?? new List<Event>();
						}
					}
				}
				catch (Exception ex)
				{
					Crashes.TrackError(ex);

					return null;
				}
            }
        }

	    /// <summary>
	    /// Replaces every '/' and ' ' with %20, so a slash in the query cannot split the path. For
	    /// example, "a/b c" becomes "a%20b%20c". No other character is escaped.
	    /// </summary>
	    private static string CustomEncode(string query)
        {
	        return query.Replace("/", "%20").Replace(" ", "%20");
        }
    }
}
