/*
 * JSON wrapper whose response key holds the PowerResponse, for replies that nest the power data
 * one level deeper.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.RemoteControl.Response
{
    [SuppressMessage("Microsoft.Maintainability", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "Brirolin.Shared.Models.RemoteControl.Response.PowerResponse")]
    public class RemotePowerResponse
    {
        [JsonProperty("response")] public PowerResponse PowerResponse { get; set; }
    }
}
