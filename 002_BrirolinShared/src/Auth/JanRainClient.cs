/*
 * Keeps the JanRain sign-in state for the app. The constructor loads a JanRainState from its
 * datastore once, and every later call reads and changes that one in-memory object, writing it
 * back through SaveToDisk after each change. Register and Login resolve their commands through the
 * service locator. On success they record the user and token, persist them, pass the user's
 * postcode to the region manager and copy the user into the legacy Settings store.
 * RefreshAccessToken swaps in a new token under a semaphore, and Logout clears the state and the
 * legacy current user, then notifies listeners.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Brirolin.Shared.Constants;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Models.Janrain;
using Brirolin.Shared.Utilities;

namespace Brirolin.Shared.Auth
{
    public class JanRainClient : IJanRainClient
    {
        private readonly IDatastore<JanRainState> _datastore;
        private readonly IDatastore<Settings> _legacySettingsService;
        private readonly IJrRefreshTokenCommand _refreshCommand;
        private readonly IMessenger _messenger;
        private readonly IAnalytics _analyticsService;
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// Allows one refresh at a time; a caller that arrives during another refresh waits, then
        /// still runs the refresh command itself with whatever token is stored by then.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Counts consecutive failed logins for this instance; it is not persisted, so it starts at
        /// zero with each new client.
        /// </summary>
        private int _loginFailureCount = 0;
        private const int LoginFailureMax = 3;

        private readonly JanRainState _state;
        /// <summary>
        /// Null when nobody is signed in, since Logout sets SignedInUser to null.
        /// </summary>
        public string SignedInUser => _state?.SignedInUser?.Email;

        public string AccessToken
        {
            get
            {
                // Reading the token while logged out throws instead of returning null, so callers
                // should check IsLoggedIn first.
                if (!IsLoggedIn())
                {
                    throw new InvalidOperationException("Not logged in");
                }

                return _state?.AuthToken?.AccessToken;
            }
        }

        public JanRainClient(IDatastore<JanRainState> datastore,
            IDatastore<Settings> legacySettingsService,
            IJrRefreshTokenCommand refreshCommand,
            IMessenger messenger,
            IAnalytics analyticsService,
            IRegionManager regionManager)
        {
            _datastore = datastore;
            _legacySettingsService = legacySettingsService;
            _refreshCommand = refreshCommand;
            _messenger = messenger;
            _analyticsService = analyticsService;
            _regionManager = regionManager;
            // A missing stored state becomes an empty one, so _state is never null after
            // construction and a fresh install reads as logged out.
            _state = _datastore.RetrieveData() ?? new JanRainState();
        }

        public bool IsLoggedIn()
        {
            // Only the presence of a token object is checked, not its expiry.
            return _state?.AuthToken != null;
        }

        public async Task<string> RefreshAccessToken()
        {
            if (!IsLoggedIn())
            {
                throw new InvalidOperationException("Not logged in");
            }

            await _refreshSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // A positive Code means failure; zero or less means the response carries a new
                // token.
                var result = await _refreshCommand.Execute(_state?.AuthToken).ConfigureAwait(false);
                if (result.Code > 0)
                {
                    switch (result.Code)
                    {
                        // A failure with Code int.MaxValue sends no analytics event; any other
                        // positive code is reported with the code as the event value.
                        case int.MaxValue:
                            // network exception, do nothing just let the user try again...
                            break;
                        default:
                            _analyticsService.SendEvent("Monitoring", "JanRain", "TokenRefreshFailure",
                                result.Code);
                            break;
                    }
                }
                else
                {
                    // The new token replaces the old one in memory and is then written to disk.
                    _state.AuthToken = result.AuthToken;
                    SaveToDisk();
                }
            }
            catch (Exception)
            {
                // Nothing else we can do...
            }
            finally
            {
                _refreshSemaphore.Release();
            }

            // Whether the refresh succeeded, failed or threw, the caller gets the token stored at
            // this point, which is the old one after any failure.
            return _state?.AuthToken?.AccessToken;
        }

        public async Task<RegisterResponse> Register(RegistrationFields userData)
        {
            RegisterResponse result;

            try
            {
                // The command is resolved on each call. A positive Code returns the command's
                // response untouched and leaves the stored state as it was.
                result = await ServiceLocator.Container.Resolve<IJrRegisterCommand>().Execute(userData)
                    .ConfigureAwait(false);
                if (result.Code > 0)
                {
                    return result;
                }

                _state.SignedInUser = new SignedInUser
                {
                    Email = result?.CaptureUser?.Email
                };
                _state.AuthToken = result.AuthToken;
                SaveToDisk();
                await _regionManager.SetFsidPostcode(result?.CaptureUser?.PrimaryAddress?.Zip).ConfigureAwait(false);
                UpdateLegacySettingsAfterLogin(result?.CaptureUser);
            }
            catch (Exception ex)
            {
                // Any exception becomes a response with Code int.MaxValue, the message as
                // ErrorDescription and the full exception text as Error, so callers never see the
                // exception itself.
                result = new RegisterResponse
                {
                    Code = int.MaxValue,
                    ErrorDescription = ex.Message,
                    Error = ex.ToString()
                };
            }

            return result;
        }

        public async Task<LoginResponse> Login(string emailAddress, string password)
        {
            LoginResponse result;

            try
            {
                result = await ServiceLocator.Container.Resolve<IJrLoginCommand>().Execute(emailAddress, password)
                    .ConfigureAwait(false);
                if (result.Code > 0)
                {
                    // Example: three failed logins in a row send MultipleLoginAttemptFailure on
                    // the third. The fourth and later failures send nothing more because the check
                    // is equality, and the count only returns to zero after a successful login.
                    _loginFailureCount++;
                    if (LoginFailureMax == _loginFailureCount)
                    {
                        _analyticsService.SendEvent("Monitoring", "JanRain", "MultipleLoginAttemptFailure",
                            result.Code);
                    }

                    return result;
                }

                _loginFailureCount = 0;
                _state.SignedInUser = new SignedInUser
                {
                    Email = result?.CaptureUser?.Email
                };
                _state.AuthToken = result.AuthToken;
                // State is saved before the postcode and legacy settings are updated.
                SaveToDisk();
                await _regionManager.SetFsidPostcode(result?.CaptureUser?.PrimaryAddress?.Zip).ConfigureAwait(false);
                UpdateLegacySettingsAfterLogin(result?.CaptureUser);
            }
            catch (Exception ex)
            {
                result = new LoginResponse
                {
                    Code = int.MaxValue,
                    ErrorDescription = ex.Message,
                    Error = ex.ToString()
                };
            }

            return result;
        }

        public void SaveToDisk()
        {
            _datastore.StoreData(_state);
        }

        public void Logout()
        {
            try
            {
                // Clearing token and user before saving makes IsLoggedIn false and SignedInUser
                // null from here on, including after a restart.
                _state.AuthToken = null;
                _state.SignedInUser = null;
                SaveToDisk();

                _regionManager.SetFsidPostcode(null);

                UpdateLegacySettingsAfterLogout();
                // Listeners are told about the logout last; if any earlier step throws, the catch
                // below swallows it and no notification is sent.
                _messenger.Notify(MessengerEvents.LogOut);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void UpdateLegacySettingsAfterLogin(Entity entity)
        {
            var settings = _legacySettingsService.RetrieveData();

            var user = new User
            {
                FirstName = entity?.GivenName,
                LastName = entity?.FamilyName,
                EmailAddress = entity?.Email,
                Zip = entity?.PrimaryAddress?.Zip
            };

            // CurrentUser is set to the signed-in email even when that email is null, and in that
            // case LocalUsers is left unchanged.
            var email = settings.CurrentUser = entity?.Email;

            if (email != null)
            {
                // Emails match ordinally, so two that differ only in letter case count as
                // different users. An existing match is kept as it is, without its names or zip
                // being updated.
                var userExisted = settings.LocalUsers.Any(u => string.Equals(email, u.EmailAddress, StringComparison.Ordinal));

                if (!userExisted)
                {
                    settings.LocalUsers.Add(user);
                }
            }

            _legacySettingsService.StoreData(settings);
        }

        private void UpdateLegacySettingsAfterLogout()
        {
            // Only CurrentUser is cleared; the user stays in LocalUsers.
            var settings = _legacySettingsService.RetrieveData();
            settings.CurrentUser = null;
            _legacySettingsService.StoreData(settings);
        }
    }
}
