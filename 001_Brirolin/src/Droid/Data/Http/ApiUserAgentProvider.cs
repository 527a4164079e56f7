using Brirolin.Shared.Interfaces;


namespace Brirolin.Droid.Data.Http
{
    /// <summary>
    /// Builds a fixed user agent. For example, it returns "Cynotix/2.1.0,Android/4.0" whatever app
    /// or OS version is actually installed.
    /// </summary>
    public class ApiUserAgentProvider : IApiUserAgentProvider
    {
        const string App = "Cynotix";
        const string AppVersion = "2.1.0";
        const string Platform = "Android";
        const string OsVersion = "4.0";
        public string Get()
        {
            return $"{App}/{AppVersion},{Platform}/{OsVersion}";
        }
    }
}
