/*
 * Asynchronously exchanges an AuthToken for a RefreshResponse.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models.Janrain;

namespace Brirolin.Shared.Data.Http
{
    public interface IJrRefreshTokenCommand
    {
        Task<RefreshResponse> Execute(AuthToken authToken);
    }
}
