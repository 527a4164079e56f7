/*
 * Generic envelope for remote control POST bodies, made of method and resource strings plus a data
 * payload. Each subclass overrides the abstract Data property to supply the payload's type and
 * storage.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.RemoteControl.Requests
{
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Resource")]
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "Brirolin.Shared.Models.RemoteControl.Requests.Power")]
    public abstract class BasePostRequest<T>
    {
        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("resource")]
        public string Resource { get; set; }

        [JsonProperty("data")]
        public abstract T Data { get; set; }
    }
}
