using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Interfaces;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Fetches the auth file of the current environment and stores it. When the fetch fails, the
    /// stored file (if any) still counts as success, so the app starts offline.
    /// </summary>
    public class AuthService : IAuthService
    {
        private readonly IGetAuthFileQuery _getAuthFileQuery;
        private readonly IAuthRepository _authRepository;

        public AuthService(IGetAuthFileQuery getAuthFileQuery, IAuthRepository authRepository)
        {
            _getAuthFileQuery = getAuthFileQuery;
            _authRepository = authRepository;
        }

        public async Task<bool> Execute()
        {
            var authFile = await _getAuthFileQuery.Execute().ConfigureAwait(false);
            if (authFile == null)
            {
                return _authRepository.AuthFile != null;
            }

            _authRepository.StoreAuthFile(authFile);
            return true;
        }
    }
}
