/*
 * Gets a new access token by POSTing the current one, a UTC timestamp and an HMAC-SHA1 signature
 * to the refresh path under the auth file's CynotixId base. The signature is keyed with the
 * refresh secret held in the AuthToken that login or register produced, so Execute needs that
 * token as it was returned. Client id and flow come from JrConfiguration when the auth file has no
 * registration form, otherwise from the auth file. On Code 0 the new access token is paired with
 * the same secret. Failures are tracked and returned as Code int.MaxValue with Stat "error".
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models.Janrain;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Http
{
    public class JrRefreshTokenCommand : JrBaseOperation, IJrRefreshTokenCommand 
    {
        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly JrConfiguration _config;

        public JrRefreshTokenCommand(IAuthRepository authRepository, IHttpClientProvider clientProvider,
                                     INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask,
                                     IStopWatchFactory stopWatchFactory, JrConfiguration config)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _config = config;
        }
        
        public async Task<RefreshResponse> Execute(AuthToken authToken)
        {
            var cynotixId = _authRepository.AuthFile.Paths.CynotixId; 
            if (string.IsNullOrEmpty(cynotixId))
            {
                throw new Exception("'CynotixId' not specified in the auth file.");
            }
            
            var uri = cynotixId + "/oauth/refresh_access_token";

            bool usingDefaultRegisterConfigs = _authRepository.AuthFile.RegistrationForm == null;
            
            var postBody = new StringBuilder();
            Put("access_token", authToken.AccessToken, postBody);

            // The same string is both sent as "date" and signed, so the two must come from this
            // one value. InvariantCulture keeps the layout fixed: year-month-day, a space, then a
            // 24-hour time.
            var dateString = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            Put("date", dateString, postBody);

            // This uses the access token and date that go into the body, so any change to either
            // field must be made in both places.
            var base64BasedSignature = GetBase64SignatureForRefreshWithDate(dateString, authToken.AccessToken, authToken.RefreshToken);
            Put("signature", base64BasedSignature, postBody);

            Put(ClientId, usingDefaultRegisterConfigs ? _config.ClientIdValue : _authRepository.AuthFile.JanrainClientId, postBody);
            Put(Flow, usingDefaultRegisterConfigs ? _config.LoginFlowValue : _authRepository.AuthFile.LoginFlow, postBody);
            Put(Locale, LocaleEnUs, postBody);

            var content = GetBodyAsHttpContent(postBody.ToString());

            var json = string.Empty;

            using (_backgroundableTask.Start())
            using (_activityIndicator.Start())
            using (_stopWatchFactory.Start(nameof(JrRefreshTokenCommand)))
            {
                try
                {
                    using (HttpResponseMessage response = await _clientProvider.GetJanRainClient().PostAsync(uri, content).ConfigureAwait(false))
                    {
                        json = await response.Content.ReadAsStringAsync();
                        // A null parse result, for example from an empty reply, gets Code
                        // int.MaxValue and so never receives an AuthToken.
                        RefreshResponse refreshResult = JsonConvert.DeserializeObject<RefreshResponse>(json) ?? new RefreshResponse { Code = int.MaxValue };
                        refreshResult.RawJson = json;

                        // Only exactly 0 counts as success here. Login and register accept any
                        // code that is not positive.
                        if (refreshResult.Code == 0)
                        {
                            // Only the access token changes. The original refresh secret is
                            // carried into the new AuthToken so the next refresh can be signed the
                            // same way.
                            refreshResult.AuthToken = new AuthToken { AccessToken = refreshResult.AccessToken, RefreshToken = authToken.RefreshToken };
                        }
                        
                        return refreshResult;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    
                    return new RefreshResponse { RawJson = json, Code = int.MaxValue, ErrorDescription = ex.Message, Error = ex.ToString(), Stat = "error" };
                }
            }
        }

        /// <summary>
        /// Signs the text "refresh_access_token", the date and the access token, each followed by a
        /// newline, using the refresh secret as the HMAC-SHA1 key. A 20-byte SHA-1 HMAC always
        /// encodes to 28 base64 characters ending in one '='.
        /// </summary>
        private string GetBase64SignatureForRefreshWithDate(string dateString, string accessToken, string refreshToken)
        {
            var signature = $"refresh_access_token\n{dateString}\n{accessToken}\n";
            // Encoding.ASCII replaces any non-ASCII character with '?', so the secret and the
            // token only sign as intended when they are plain ASCII.
            byte[] key = Encoding.ASCII.GetBytes(refreshToken);
            byte[] data = Encoding.ASCII.GetBytes(signature);
            var algorithm = new HMACSHA1(key);
            algorithm.Initialize();
            byte[] hmsha1 = algorithm.ComputeHash(data);

            return Convert.ToBase64String(hmsha1);
        }
    }
}
