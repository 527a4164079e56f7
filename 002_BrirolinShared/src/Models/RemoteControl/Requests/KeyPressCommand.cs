/*
 * Payload type for key-press requests. It serialises as an object with a remote key holding the
 * key object, which gives data the shape {"remote":{"key":{"code":...}}}.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.RemoteControl.Requests
{
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "KeyPressCommand")]
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "Brirolin.Shared.Models.RemoteControl.Requests.Remote")]
    [SuppressMessage("Microsoft.Maintainability", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "KeyPressCommand")]
    public class KeyPressCommand
    {
        [JsonProperty("remote")]
        public Remote Remote { get; set; }
    }
}
