/*
 * Logs a user in with an email and password by POSTing a body built with Put to the native login
 * path under the auth file's CynotixId base, then parses the JSON reply into a LoginResponse. Each
 * call generates a fresh random secret and sends it as the refresh secret. On success that secret
 * is paired with the returned access token in an AuthToken, which the refresh command later uses
 * as its signing key. Transport and parse failures are sent to crash tracking and returned as a
 * response with Code int.MaxValue. A missing CynotixId throws instead.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models.Janrain;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Http
{
    public class JrLoginCommand : JrBaseOperation, IJrLoginCommand
    {
        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly JrConfiguration _config;

        public JrLoginCommand(IAuthRepository authRepository, IHttpClientProvider clientProvider,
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

        public async Task<LoginResponse> Execute(string emailAddress, string password)
        {
            // This check runs before any request is built, so callers must handle a thrown
            // exception here as well as error codes in the returned response.
            var cynotixId = _authRepository.AuthFile.Paths.CynotixId; 
            if (string.IsNullOrEmpty(cynotixId))
            {
                throw new Exception("'CynotixId' not specified in the auth file.");
            }
            
            var uri = cynotixId + "/oauth/auth_native_traditional";
            // This secret exists only in the AuthToken returned below, so the caller must keep
            // that token to sign later refresh requests.
            var refreshToken = GenerateRandomSecret();

            var postBody = new StringBuilder();
            // The source is chosen by RegistrationForm even though this is a login. When it is
            // null, client id, form and flow all come from _config. Otherwise they all come from
            // the auth file.
            bool usingDefaultRegisterConfigs = _authRepository.AuthFile.RegistrationForm == null;
            Put(ClientId, usingDefaultRegisterConfigs ? _config.ClientIdValue : _authRepository.AuthFile.JanrainClientId, postBody);
            Put(RedirectUri, RedirectUriLocalhost, postBody);
            Put(ResponseType, ResponseTypeToken, postBody);
            Put(Locale, LocaleEnUs, postBody);
            Put(Form, usingDefaultRegisterConfigs ? _config.LoginFormValue : _authRepository.AuthFile.LoginForm, postBody);
            Put(Flow, usingDefaultRegisterConfigs ? _config.LoginFlowValue : _authRepository.AuthFile.LoginFlow, postBody);
            Put(LoginEmail, emailAddress, postBody);
            Put(LoginPassword, password, postBody);
            Put(RefreshSecret, refreshToken, postBody);
        
            var body = postBody.ToString();
            var content = GetBodyAsHttpContent(body);

            // This is declared outside the try so the catch can still return any body that was
            // read before a later step, such as deserialization, threw.
            var json = string.Empty;

            using (_backgroundableTask.Start())
            using (_activityIndicator.Start())
            using (_stopWatchFactory.Start(nameof(JrLoginCommand)))
            {
                try
                {
                    using (HttpResponseMessage response = await _clientProvider.GetJanRainClient().PostAsync(uri, content).ConfigureAwait(false))
                    {
                        json = await response.Content.ReadAsStringAsync();
                        // A reply that deserializes to null, such as an empty body, is given Code
                        // int.MaxValue so the check below treats it as an error.
                        LoginResponse loginResult = JsonConvert.DeserializeObject<LoginResponse>(json) ?? new LoginResponse { Code = int.MaxValue };
                        loginResult.RawJson = json;
                        loginResult.RequestBody = body;

                        // Any positive Code is an error. Only the error fields are copied into a
                        // new LoginResponse, so no access token or AuthToken is returned. Zero or
                        // negative continues as success.
                        if (loginResult.Code > 0)
                        {
                            return new LoginResponse { RawJson = json, RequestBody = body, Stat = loginResult.Stat, Code = loginResult.Code, Error = loginResult.Error, ErrorDescription = loginResult.ErrorDescription };
                        }

                        loginResult.AuthToken = new AuthToken { AccessToken = loginResult.AccessToken, RefreshToken = refreshToken };
                        return loginResult;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);

                    // The full exception text goes into Error and the message into
                    // ErrorDescription. RequestBody is left unset on this path.
                    return new LoginResponse { RawJson = json, Code = int.MaxValue, ErrorDescription = ex.Message, Error = ex.ToString() };
                }
            }
        }
    }
}
