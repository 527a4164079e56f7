/*
 * Holds an access token and its refresh token as two plain strings.
 */
namespace Brirolin.Shared.Models.Janrain
{
    public class AuthToken
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
