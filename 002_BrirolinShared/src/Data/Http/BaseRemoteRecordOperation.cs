/*
 * Shared base for remote-record calls. It holds the authentication client, the two reply codes
 * that signal a bad token, and a token refresh helper.
 */
using Brirolin.Shared.Interfaces;
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public abstract class BaseRemoteRecordOperation
    {
        protected const int MalformedAccessToken = 11;
        protected const int ExpiredAuthToken = 12;

        protected readonly IJanRainClient _authenticationClient;

        protected BaseRemoteRecordOperation(IJanRainClient authenticationClient)
        {
            _authenticationClient = authenticationClient;
        }

        protected async Task<bool> RefreshAccessToken()
        {
            try
            {
                var oldToken = _authenticationClient.AccessToken;
                var newToken = await _authenticationClient.RefreshAccessToken().ConfigureAwait(false);
                // Returns true only when an ordinally different token comes back. An unchanged
                // token or any exception yields false.
                return !string.Equals(newToken, oldToken, StringComparison.Ordinal);
            }
            catch
            {
                return false;
            }
        }
    }
}
