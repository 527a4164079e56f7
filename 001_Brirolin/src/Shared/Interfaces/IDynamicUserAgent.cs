/*
 * User-agent contract marked obsolete as a whole; UserAgentShared and AcceptLanguages also carry
 * their own obsolete markers, and UserAgent carries none.
 */
namespace Brirolin.Shared.Interfaces
{
    [System.Obsolete("Use 'IApiUserAgentProvider' instead.")]
    public interface IDynamicUserAgent
    {
        string UserAgent { get; }

        [System.Obsolete("Use 'UserAgent' instead.")]
        string[] UserAgentShared { get; }

        [System.Obsolete("Not required by the API, will be removed soon.")]
        string AcceptLanguages { get; }
    }
}
