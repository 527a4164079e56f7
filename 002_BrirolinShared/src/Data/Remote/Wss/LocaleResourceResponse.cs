/*
 * JSON shape of a locale reply, where response.locale holds deviceid and postcode; the attributes
 * map these fields, with LocaleResponse, for Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Remote.Wss
{
    public class LocaleResourceResponse
    {
        [JsonProperty("response")]
        public LocaleResponse Response { get; set; }
    }

    public class Locale
    {
        [JsonProperty("deviceid")]
        public string DeviceId { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }
    }
}
