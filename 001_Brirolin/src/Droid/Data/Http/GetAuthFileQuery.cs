/*
 * Downloads the auth file as JSON over HTTPS on a thread-pool task and deserializes it. DoExecute
 * reads the configuration and tries to update the security provider. It then opens the connection
 * inside background-task, activity-indicator and stopwatch scopes, with an optional client
 * certificate taken from app assets. A missing configuration throws, while a failure during the
 * request is reported to Crashes and the log and gives a null result.
 */
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Brirolin.Shared.Interfaces;
using Java.Net;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Android.Util;
using System.IO;
using Javax.Net.Ssl;
using Android.App;
using Java.Security;
using Android.Gms.Security;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Droid.Data.Http
{
    public class GetAuthFileQuery : IGetAuthFileQuery
	{
		readonly IAuthFileConfigurationProvider _configProvider;
        readonly IApiUserAgentProvider _userAgentProvider;
        readonly INetworkActivityIndicator _activityIndicator;
		readonly IBackgroundableTask _backgroundableTask;
		readonly IStopWatchFactory _stopWatchFactory;

		public GetAuthFileQuery(IAuthFileConfigurationProvider configProvider, IApiUserAgentProvider userAgentProvider, INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory)
		{
			_configProvider = configProvider;
            _userAgentProvider = userAgentProvider;
            _activityIndicator = activityIndicator;
			_backgroundableTask = backgroundableTask;
			_stopWatchFactory = stopWatchFactory;
		}

		public Task<AuthFile> Execute()
		{
			return Task.Run(() => DoExecute());
		}

		AuthFile DoExecute()
		{
			var config = _configProvider.Get();
			// This check sits outside the try, so the exception faults the returned task instead
			// of becoming a null result.
			if (config == null)
			{
				throw new Exception("Unable to get configuration");
			}

            // Runs before the connection opens. If the install fails, only a warning is logged and
            // the request still goes ahead.
            UpdateProviderIfRequired();

			// The three scopes are disposed in reverse order on both the success path and the null
			// path.
			using (_backgroundableTask.Start())
			using (_activityIndicator.Start())
			using (_stopWatchFactory.Start(nameof(GetAuthFileQuery), "env:{0}", config.Environment.ToString("G")))
			{
				try
				{
					URL url = new URL(config.Url);
                    // The cast expects an https URL. Otherwise it throws, and the catch below
                    // turns that into null.
                    HttpsURLConnection httpURLConnection = (HttpsURLConnection)url.OpenConnection();
                    httpURLConnection.UseCaches = false;

                    var sslContext = GetCustomSslContext(config);
                    if (sslContext != null)
                    {
                        httpURLConnection.SSLSocketFactory = sslContext.SocketFactory;
                    }

                    httpURLConnection.SetRequestProperty("User-Agent", _userAgentProvider.Get());

					// Both values are in milliseconds, so connecting and reading each wait up to 5
					// seconds.
					httpURLConnection.ConnectTimeout = 5000;
					httpURLConnection.ReadTimeout = 5000;
					try
					{
						// The response body streams straight into the deserializer without being
						// buffered as a string.
						using (var sr = new StreamReader(httpURLConnection.InputStream))
                        using (var jsonReader = new JsonTextReader(sr))
                        {
                            var serializer = new JsonSerializer();
                            var response = serializer.Deserialize<AuthFile>(jsonReader);
                            return response;
                        }
					}
					finally
					{
                        // Runs whether deserialization succeeds or throws, so the connection is
                        // closed before the outer catch runs.
                        Disconnect(httpURLConnection);
					}
				}
				catch (Exception ex)
				{
					Crashes.TrackError(ex);
					Log.WriteLine(LogPriority.Error, nameof(GetAuthFileQuery), ex.ToString());
					return null;
				}
			}
		}

        void Disconnect(HttpsURLConnection connection)
        {
            try
            {
                connection.Disconnect();
            }
            catch
            {
                //can throw if method disconnect not valide on this object
            }
        }

        void UpdateProviderIfRequired()
        {
            try
            {
                ProviderInstaller.InstallIfNeeded(Application.Context);
                Log.WriteLine(LogPriority.Info, nameof(GetAuthFileQuery), "ProviderInstaller.InstallIfNeeded success.");
            }
            catch
            {
                Log.WriteLine(LogPriority.Warn, nameof(GetAuthFileQuery), "ProviderInstaller.InstallIfNeeded fail.");
            }
        }

        SSLContext GetCustomSslContext(AuthFileConfiguration config)
        {
            IKeyManager[] keyManagers = null;

            if (!string.IsNullOrEmpty(config.CertName))
            {

                // The asset is opened as a PKCS12 store with the configured password, and the same
                // password unlocks its key. A missing asset or a wrong password throws and ends as
                // a null result.
                KeyStore keyStore = KeyStore.GetInstance("PKCS12");
                using (var istr = Application.Context.Assets.Open(config.CertName))
                {
                    keyStore.Load(istr, config.CertPassword.ToCharArray());
                }

                var keyFacInst = KeyManagerFactory.GetInstance("X509");
                keyFacInst.Init(keyStore, config.CertPassword.ToCharArray());

                keyManagers = keyFacInst.GetKeyManagers();
            }
         
            ITrustManager[] trustManagers = null;

            // trustManagers is always null, so the result depends only on whether a certificate
            // name was configured.
            if (keyManagers == null && trustManagers == null)
            {
                return null;
            }

            SSLContext sc = SSLContext.GetInstance("TLS");
            // Null trust managers make the context use the platform's default trust store.
            sc.Init(keyManagers, trustManagers, null);

            return sc;
        }
    }
}
