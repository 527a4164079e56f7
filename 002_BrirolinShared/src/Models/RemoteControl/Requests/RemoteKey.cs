/*
 * Holds the key code as a string under the code JSON key.
 */
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.RemoteControl.Requests
{
    public class RemoteKey
    {
        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
