/*
 * Loads the channel list for the user's region from the auth file's ChList path and flattens its
 * genre groups into one list. Channels of the "Adult" genre are kept only when the
 * ShowAdultChannels setting is true, and the region supplies the last two URL segments. A missing
 * base URL, a non-200 reply or any exception gives null, with exceptions sent to Crashes. A reply
 * without regions gives an empty list.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
	public class GetChannelsQuery : IGetChannelsQuery
	{
		private const string Format = "json";
		private const string GenreAdult = "Adult";
		private readonly IAuthRepository _authRepository;
		private readonly IHttpClientProvider _clientProvider;
		private readonly INetworkActivityIndicator _activityIndicator;
		private readonly IBackgroundableTask _backgroundableTask;
		private readonly IStopWatchFactory _stopWatchFactory;
		private readonly ISettingsService _settingsService;
		private readonly IRegionManager _regionManager;

		public GetChannelsQuery(
			IAuthRepository authRepository,
			IHttpClientProvider clientProvider,
			INetworkActivityIndicator activityIndicator,
			IBackgroundableTask backgroundableTask,
			IStopWatchFactory stopWatchFactory,
			ISettingsService settingsService,
			IRegionManager regionManager)
		{
			_authRepository = authRepository;
			_clientProvider = clientProvider;
			_activityIndicator = activityIndicator;
			_backgroundableTask = backgroundableTask;
			_stopWatchFactory = stopWatchFactory;
			_settingsService = settingsService;
			_regionManager = regionManager;
		}

		public async Task<List<Channel>> Execute()
		{
			try
			{
				var baseUrl = _authRepository.AuthFile.Paths.ChList;
				if (string.IsNullOrEmpty(baseUrl))
					return null;

				var region = _regionManager.GetRegion();
				// ReadBool returns a nullable value; an unset setting counts as false, which hides
				// adult channels.
				var includeAdultChannels = _settingsService.ReadBool("ShowAdultChannels") ?? false;
				var url = $"{baseUrl}/channels/{Format}/chlist/{region.BatId}/{region.RegionId}";

				// Created before the request so that a reply without regions returns an empty list
				// rather than null.
				var result = new List<Channel>();

				using (_backgroundableTask.Start())
				using (_activityIndicator.Start())
				using (_stopWatchFactory.Start(nameof(GetChannelsQuery)))
				{
					var client = _clientProvider.GetApiClient();
					using (var response = await client.GetAsync(url).ConfigureAwait(false))
					{
						if (response.StatusCode != HttpStatusCode.OK)
							return null;

						var content = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
						using (var sr = new System.IO.StreamReader(content))
						using (var reader = new JsonTextReader(sr))
						{
							var serializer = new JsonSerializer();
							var data = serializer.Deserialize<ChannelListResponse>(reader);
							// If the body deserializes to null, reading regions throws and the
							// catch turns that into null.
							if (data.regions == null)
								return result;

							foreach (var genre in data.regions.Genre)
							{
								// The comparison is ordinal and case-sensitive, so only a genre
								// named exactly "Adult" is filtered; channels keep the reply's
								// genre order.
								if (genre.name != GenreAdult || includeAdultChannels == true)
									result.AddRange(genre.channels);
							}
						}
					}
				}

				// NOTE: Can't use a HashSet to remove duplicates because no way to control the GetHashCode method
				return result;
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
				return null;
			}
		}
	}
}
