/*
 * Minimal HTTP client contract: GET, POST with or without a body, and adding headers, with each
 * request returning an IHttpResponse.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    public interface IHttpClient
    {
        Task<IHttpResponse> Get(string url);

        Task<IHttpResponse> Post(string url);

        Task<IHttpResponse> Post(string url, string body);

        void AddHeader(string key, string val);
    }
}
