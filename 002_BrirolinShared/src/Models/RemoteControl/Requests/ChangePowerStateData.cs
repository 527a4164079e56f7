/*
 * Wraps the power settings under a power JSON key so they nest inside the request's data object.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Brirolin.Shared.Models.RemoteControl.Requests
{
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "Brirolin.Shared.Models.RemoteControl.Requests.Power")]
    public class ChangePowerStateData
    {
        [JsonProperty("power")]
        public Power Power { get; set; }
    }
}
