/*
 * Asynchronously submits RegistrationFields and resolves to a RegisterResponse from the Janrain
 * models.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;
using Brirolin.Shared.Models.Janrain;

namespace Brirolin.Shared.Data.Http
{
    public interface IJrRegisterCommand
    {
        Task<RegisterResponse> Execute(RegistrationFields userData);
    }
}
