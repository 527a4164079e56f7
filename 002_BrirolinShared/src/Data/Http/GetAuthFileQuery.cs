/*
 * Downloads the auth file as JSON from the URL in the auth file configuration, using a blocking
 * HttpWebRequest that Execute moves onto the thread pool. A client certificate is attached when
 * the factory supplies one, and the configuration can turn off server certificate checks. A
 * missing configuration throws. Every later failure, including a non-200 or non-JSON reply, yields
 * null, and exceptions are reported to Crashes.
 */
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Http
{
	public class GetAuthFileQuery : IGetAuthFileQuery
	{
		private readonly IAuthFileConfigurationProvider _configProvider;
		private readonly IApiUserAgentProvider _userAgentProvider;
		private readonly INetworkActivityIndicator _activityIndicator;
		private readonly IBackgroundableTask _backgroundableTask;
		private readonly IStopWatchFactory _stopWatchFactory;
		private readonly IAuthFileCertificateFactory _certificateFactory;

		public GetAuthFileQuery(IAuthFileConfigurationProvider configProvider,
			IApiUserAgentProvider userAgentProvider,
			INetworkActivityIndicator activityIndicator,
			IBackgroundableTask backgroundableTask,
			IStopWatchFactory stopWatchFactory,
			IAuthFileCertificateFactory certificateFactory)
		{
			_configProvider = configProvider;
			_userAgentProvider = userAgentProvider;
			_activityIndicator = activityIndicator;
			_backgroundableTask = backgroundableTask;
			_stopWatchFactory = stopWatchFactory;
			_certificateFactory = certificateFactory;
		}

		public Task<AuthFile> Execute()
		{
			// Task.Run keeps the synchronous GetResponse call off the caller's thread.
			return Task.Run(() => DoExecute());
		}

		public AuthFile DoExecute()
		{
			// Don't test for internet connectivity. Android .IsConnected is not reliable.

			var config = _configProvider.Get();
			// This throw sits outside the try, so it faults the returned task instead of becoming
			// null.
			if (config == null)
				throw new Exception("Unable to get configuration");

			using (_backgroundableTask.Start())
			using (_activityIndicator.Start())
			using (_stopWatchFactory.Start(nameof(GetAuthFileQuery), "env:{0}", config.Environment.ToString("G")))
			{
				try
				{
					var request = WebRequest.CreateHttp(config.Url);

					request.Timeout = 7500; // milliseconds
					request.UserAgent = _userAgentProvider.Get();

					// https://www.codeproject.com/Articles/800997/Using-HttpClient-with-Client-Certificates-in-NET
					var cert = _certificateFactory.Create();
					if (cert != null)
						request.ClientCertificates.Add(cert);

					// Returning true accepts any server certificate regardless of policy errors.
					if (config.Untrusted)
						request.ServerCertificateValidationCallback = ((sender, certificate, chain, sslPolicyErrors) => true);

					// HttpWebRequest throws WebException for error statuses, so those land in the
					// catch; the 200 check covers other statuses that do not throw.
					using (var response = (HttpWebResponse)request.GetResponse())
					{
						if (response.StatusCode != HttpStatusCode.OK)
							return null;

						// MediaType drops parameters, so "application/json; charset=utf-8" passes
						// while "text/json" does not.
						var contentType = new ContentType(response.ContentType);
						if (contentType.MediaType != "application/json")
							return null;

						using (var sr = new System.IO.StreamReader(response.GetResponseStream()))
						using (var reader = new JsonTextReader(sr))
						{
							var serializer = new JsonSerializer();
							return serializer.Deserialize<AuthFile>(reader);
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
	}
}
