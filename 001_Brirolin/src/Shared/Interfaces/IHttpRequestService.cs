/*
 * Creates IHttpClient instances and also offers GET and POST shortcuts that resolve to a string
 * rather than an IHttpResponse.
 */
namespace Brirolin.Shared.Interfaces
{
    public interface IHttpRequestService
    {
        IHttpClient CreateClient();

        System.Threading.Tasks.Task<string> Get(string url);

        System.Threading.Tasks.Task<string> Post(string url);

        System.Threading.Tasks.Task<string> Post(string url, string body);
    }
}
