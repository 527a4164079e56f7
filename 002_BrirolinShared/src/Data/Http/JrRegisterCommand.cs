/*
 * Creates an account by POSTing the client, form, flow and flow-version fields to the native
 * registration path under the auth file's CynotixId base. The user's own fields, produced by
 * IUserRegistrationBuilder, are appended to the end of the body. Like login, each call generates a
 * fresh random secret, and on success pairs it with the returned access token in an AuthToken.
 * Defaults come from JrConfiguration when the auth file has no RegistrationForm. Failures are
 * tracked and returned as Code int.MaxValue, while a missing CynotixId throws.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Models.Janrain;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Http
{
    public class JrRegisterCommand : JrBaseOperation, IJrRegisterCommand
    {
        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly IUserRegistrationBuilder _userRegistrationBuilder;
        private readonly JrConfiguration _config;

        public JrRegisterCommand(IAuthRepository authRepository, IHttpClientProvider clientProvider,
                                 INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask,
                                 IStopWatchFactory stopWatchFactory, IUserRegistrationBuilder userRegistrationBuilder,
                                 JrConfiguration config)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _userRegistrationBuilder = userRegistrationBuilder;
            _config = config;
        }
        
        public async Task<RegisterResponse> Execute(RegistrationFields userData)
        {
            var cynotixId = _authRepository.AuthFile.Paths.CynotixId; 
            if (string.IsNullOrEmpty(cynotixId))
            {
                throw new Exception("'CynotixId' not specified in the auth file.");
            }
            
            var uri = cynotixId + "/oauth/register_native_traditional";
            var refreshToken = GenerateRandomSecret();
            
            var postBody = new StringBuilder();
            // A non-null RegistrationForm makes form, flow and flow version all come from the auth
            // file together, so defaults and auth-file values are never mixed.
            bool usingDefaultRegisterConfigs = _authRepository.AuthFile.RegistrationForm == null;
            Put(ClientId, usingDefaultRegisterConfigs ? _config.ClientIdValue : _authRepository.AuthFile.JanrainClientId, postBody);
            Put(RedirectUri, RedirectUriLocalhost, postBody);
            Put(ResponseType, ResponseTypeToken, postBody);
            Put(Locale, LocaleEnUs, postBody);
            Put(Form, usingDefaultRegisterConfigs ? _config.RegistrationFormValue : _authRepository.AuthFile.RegistrationForm, postBody);
            Put(Flow, usingDefaultRegisterConfigs ? _config.RegistrationFlowValue : _authRepository.AuthFile.RegistrationFlow, postBody);
            Put(FlowVersion, usingDefaultRegisterConfigs ? _config.RegistrationFlowVersionValue : _authRepository.AuthFile.RegistrationFlowVersion, postBody);
            Put(RefreshSecret, refreshToken, postBody);

            // The builder's output is appended as is after a single '&', so it must already use
            // the same key=value layout and encoding that Put writes. An empty result leaves a
            // trailing '&'.
            var registrationBody = _userRegistrationBuilder.BuildRegistrationBody(userData);
            
            postBody.Append('&');
            postBody.Append(registrationBody);

            var content = GetBodyAsHttpContent(postBody.ToString());
            
            var json = string.Empty;

            using (_backgroundableTask.Start())
            using (_activityIndicator.Start())
            using (_stopWatchFactory.Start(nameof(JrRegisterCommand)))
            {
                try
                {
                    using (HttpResponseMessage response = await _clientProvider.GetJanRainClient().PostAsync(uri, content).ConfigureAwait(false))
                    {
                        json = await response.Content.ReadAsStringAsync();
                        // A null parse result gets Code int.MaxValue so it takes the error return
                        // below.
                        RegisterResponse registerResult = JsonConvert.DeserializeObject<RegisterResponse>(json) ?? new RegisterResponse { Code = int.MaxValue };
                        registerResult.RawJson = json;

                        // A positive Code returns the parsed response itself without an AuthToken.
                        // Login, by contrast, copies only the error fields into a new object.
                        if (registerResult.Code > 0)
                        {
                            return registerResult;
                        }

                        // The returned access token is paired with the secret sent in this
                        // request, which is what refresh signatures are keyed with.
                        registerResult.AuthToken = new AuthToken { AccessToken = registerResult.AccessToken, RefreshToken = refreshToken };
                        return registerResult;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);

                    // The catch covers failures while sending the request, reading the body and
                    // parsing it. Whatever JSON was read before the failure is still returned in
                    // RawJson.
                    return new RegisterResponse { Code = int.MaxValue, ErrorDescription = ex.Message, Error = ex.ToString(), RawJson = json };
                }
            }
        }
    }
}
