/*
 * Runs an asynchronous authentication step and reports its outcome as a boolean.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    public interface IAuthService
    {
        Task<bool> Execute();
    }
}
