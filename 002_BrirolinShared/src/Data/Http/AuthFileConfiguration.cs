/*
 * Holds per-environment connection settings read from the auth configuration JSON. Environment is
 * read and written as its enum name string rather than a number.
 */
using Brirolin.Shared.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brirolin.Shared.Data.Http
{
    public class AuthFileConfiguration
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public EnvironmentEnum Environment { get; set; }

        public string Url { get; set; }

        public string CertName { get; set; }

        public string CertPassword { get; set; }

        public bool Untrusted { get; set; }
    }
}
