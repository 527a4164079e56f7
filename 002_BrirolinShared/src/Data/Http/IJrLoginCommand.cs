/*
 * Asynchronously logs in with an email address and password, returning a LoginResponse.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models.Janrain;

namespace Brirolin.Shared.Data.Http
{
    public interface IJrLoginCommand
    {
        Task<LoginResponse> Execute(string emailAddress, string password);
    }
}
