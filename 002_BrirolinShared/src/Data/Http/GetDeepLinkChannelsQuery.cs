/*
 * Fetches the deep-link channel entries for this build's platform from the auth file's DeepLink
 * path, requesting the simulcast and episode-info actions. The base URL lookup is null-conditional
 * at every step, so a missing repository, auth file or paths section gives null rather than an
 * exception. A non-200 reply or any exception also gives null, and nothing here is reported to
 * Crashes.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
	public class GetDeepLinkChannelsQuery : IGetDeepLinkChannelsQuery
	{
		private readonly string _platform;
		private readonly IAuthRepository _authRepository;
		private readonly IHttpClientProvider _clientProvider;
		private readonly INetworkActivityIndicator _activityIndicator;
		private readonly IBackgroundableTask _backgroundableTask;
		private readonly IStopWatchFactory _stopWatchFactory;

		public GetDeepLinkChannelsQuery(
			IBuildConfiguration buildConfiguration,
			IAuthRepository authRepository,
			IHttpClientProvider clientProvider,
			INetworkActivityIndicator activityIndicator,
			IBackgroundableTask backgroundableTask,
			IStopWatchFactory stopWatchFactory)
		{
			// The platform is read once at construction and reused for every request.
			_platform = buildConfiguration.Platform;
			_authRepository = authRepository;
			_clientProvider = clientProvider;
			_activityIndicator = activityIndicator;
			_backgroundableTask = backgroundableTask;
			_stopWatchFactory = stopWatchFactory;
		}

		public async Task<List<DeepLinkChannelItem>> Execute()
		{
			try
			{
				var baseUrl = _authRepository?.AuthFile?.Paths?.DeepLink;
				if (string.IsNullOrEmpty(baseUrl))
					return null;

				// Only the platforms parameter varies between builds; fields and actions are
				// fixed.
				var url = $"{baseUrl}/channels?fields&actions=simulcast,episode-info&platforms={_platform}";

				using (_backgroundableTask.Start())
				using (_activityIndicator.Start())
				using (_stopWatchFactory.Start(nameof(GetDeepLinkChannelsQuery)))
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
							// The reply body is read as a bare JSON array of channel items.
							return serializer.Deserialize<List<DeepLinkChannelItem>>(reader);
						}
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
