/*
 * Supplies the API user agent string through one parameterless Get call.
 */
namespace Brirolin.Shared.Interfaces
{
    public interface IApiUserAgentProvider
    {
        string Get();
    }
}
