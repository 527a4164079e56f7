/*
 * Response contract that exposes an integer Code, a MaxAge value and asynchronous loading of the
 * content as a string.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    public interface IHttpResponse
    {
        Task<string> LoadContentAsync();

        int Code { get; }

        int MaxAge { get; }
    }
}
