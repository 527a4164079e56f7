/*
 * Fetches the events of one service for one day from the auth file's Epg path and returns the
 * event list from the reply. For base URL B, svcId 4 and dayOffset 1, the request goes to
 * B/json/daylist/4/1. A missing base URL, a non-200 reply or any exception gives null, with
 * exceptions reported to Crashes.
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
	public class GetDayListQuery : IGetDayListQuery
	{
		private const string Format = "json";
		private readonly IAuthRepository _authRepository;
		private readonly IHttpClientProvider _clientProvider;
		private readonly INetworkActivityIndicator _activityIndicator;
		private readonly IBackgroundableTask _backgroundableTask;
		private readonly IStopWatchFactory _stopWatchFactory;

		public GetDayListQuery(
			IAuthRepository authRepository,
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

		public async Task<List<Event>> Execute(int svcId, int dayOffset)
		{
			try
			{
				var baseUrl = _authRepository.AuthFile.Paths.Epg;
				if (string.IsNullOrEmpty(baseUrl))
					return null;

				var url = string.Format("{0}/{1}/daylist/{2}/{3}", baseUrl, Format, svcId, dayOffset);

				List<Event> result = null;

				using (_backgroundableTask.Start())
				using (_activityIndicator.Start())
				using (_stopWatchFactory.Start(nameof(GetDayListQuery), "channel:{0} offset:{1}", svcId, dayOffset))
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
							// The null-conditional makes a null body return null instead of
							// throwing; @event is needed because event is a C# keyword.
							result = serializer.Deserialize<Events>(reader)?.@event;
						}
					}
				}

				// May be null when the reply carries no event list.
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
