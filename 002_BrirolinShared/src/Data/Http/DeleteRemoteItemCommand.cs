/*
 * Deletes one item from the remote-record service with a POST to the auth file's RemoteRecord
 * path, sending device id, access token and index in the query string. The two-argument Execute
 * calls the three-argument one with the current access token. When the reply reports an invalid or
 * expired token, it refreshes the token through the base class and sends the request again. Each
 * HTTP call runs inside background-task, activity-indicator and stopwatch scopes, and failures
 * come back as null rather than as exceptions.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Http
{
	public class DeleteRemoteItemCommand : BaseRemoteRecordOperation, IDeleteRemoteItemCommand
	{
		private const string Format = "json";
		private readonly IAuthRepository _authRepository;
		private readonly IHttpClientProvider _clientProvider;
		private readonly INetworkActivityIndicator _activityIndicator;
		private readonly IBackgroundableTask _backgroundableTask;
		private readonly IStopWatchFactory _stopWatchFactory;

		public DeleteRemoteItemCommand(
			IAuthRepository authRepository,
			IHttpClientProvider clientProvider,
			INetworkActivityIndicator activityIndicator,
			IBackgroundableTask backgroundableTask,
			IStopWatchFactory stopWatchFactory,
			IJanRainClient authenticationClient) : base(authenticationClient)
		{
			_authRepository = authRepository;
			_clientProvider = clientProvider;
			_activityIndicator = activityIndicator;
			_backgroundableTask = backgroundableTask;
			_stopWatchFactory = stopWatchFactory;
		}

		public async Task<DeleteRemoteItemResult> Execute(string index, string deviceId)
		{
			try
			{
				var result = await Execute(index, deviceId, _authenticationClient.AccessToken).ConfigureAwait(false);
				// A null reply or a missing-arguments code is final, and no token refresh is
				// tried.
				if (result == null || result.Code == (int) ResultCode.MissingArguments)
					return null;

				if (result.Code == (int) ResultCode.InvalidToken || result.Code == (int) ResultCode.ExpiredToken)
				{
					// Trace: retries goes from 0 to 1, the token is refreshed and the request
					// resent; if Status is still false, 1 <= 1 allows a second pass, retries
					// becomes 2 and the loop ends, so at most two refreshes happen.
					const int numRetries = 1;
					var retries = 0;

					do
					{
						retries++;
						var refreshed = await RefreshAccessToken().ConfigureAwait(false);
						if (!refreshed)
							return null;

						result = await Execute(index, deviceId, _authenticationClient.AccessToken).ConfigureAwait(false);
						if (result == null)
							return null;
					}
					while (result.Status == false && retries <= numRetries);
				}

				// Only a reply with Status true reaches the caller; any other code with Status
				// false becomes null.
				if (!result.Status)
					return null;

				return result;
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
				return null;
			}
		}

		public async Task<DeleteRemoteItemResult> Execute(string index, string deviceId, string authToken)
		{
			// Don't test for internet connectivity. Android .IsConnected is not reliable.

			if (string.IsNullOrEmpty(index))
				return null;

			var baseUrl = _authRepository.AuthFile.Paths.RemoteRecord;
			if (string.IsNullOrEmpty(baseUrl))
				return null;

			var url = $"{baseUrl}/{Format}/rr/deleteremoteitem?deviceid={deviceId}&auth={authToken}&index={index}";

			using (_backgroundableTask.Start())
			using (_activityIndicator.Start())
			using (_stopWatchFactory.Start(nameof(DeleteRemoteItemCommand)))
			{
				try
				{
					var client = _clientProvider.GetApiClient();
					using (var response = await client.PostAsync(url, null).ConfigureAwait(false))
					{
						// A non-200 status returns null, so the token codes checked by the caller
						// only ever come from a 200 body.
						if (response.StatusCode != HttpStatusCode.OK)
							return null;

						var content = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
						using (var sr = new System.IO.StreamReader(content))
						using (var reader = new JsonTextReader(sr))
						{
							var serializer = new JsonSerializer();
							return serializer.Deserialize<DeleteRemoteItemResult>(reader);
						}
					}
				}
				catch (Exception)
				{
					// Exceptions here are not reported to Crashes; only those raised outside this
					// try, such as a missing auth file, reach the outer catch when called through
					// the two-argument overload.
					return null;
				}
			}
		}
	}
}
