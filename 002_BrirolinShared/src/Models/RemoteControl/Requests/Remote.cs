/*
 * Wraps a single RemoteKey under the key JSON property. It forms the middle layer of the key-press
 * payload, between KeyPressCommand and the code value.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.RemoteControl.Requests
{
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "Remote")]
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "Brirolin.Shared.Models.RemoteControl.Requests.RemoteKey")]
    [SuppressMessage("Microsoft.Maintainability", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Remote")]
    public class Remote
    {
        [JsonProperty("key")] public RemoteKey Key { get; set; }
    }
}
