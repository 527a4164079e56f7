using Brirolin.Shared.Models;
using Brirolin.Shared.Models.Janrain;
using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    /// <summary>
    /// Janrain sign-in client; AccessToken reports invalid once expired, so check IsLoggedIn or
    /// refresh first.
    /// </summary>
    public interface IJanRainClient
    {
        /// <summary>
        /// Gets the access token - if the access token has expired then return invalid.
        /// </summary>
        /// <value>The access token.</value>
        string AccessToken { get; }
        /// <summary>
        /// Identity of the signed-in user.
        /// </summary>
        string SignedInUser { get; }
        bool IsLoggedIn();
		/// <summary>
		/// Initialize and sign in
		/// </summary>
		Task<string> RefreshAccessToken();
		/// <summary>
		/// Register user with given data
		/// </summary>
		/// <returns>The register.</returns>
		/// <param name="userData">User data.</param>
		Task<RegisterResponse> Register(RegistrationFields userData);
        /// <summary>
        /// Login the specified emailAddress and password.
        /// Throws JanRainException exception
        /// </summary>
        Task<LoginResponse> Login(string emailAddress, string password);
        /// <summary>
        /// Logout user
        /// </summary>
        void Logout();
    }
}
