/*
 * Base class for deserialised service responses. Newtonsoft maps the stat, code, error,
 * error_description and request_id keys onto these properties. The invalid_fields key is kept as a
 * raw JObject, so its shape does not need to be fixed in advance.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brirolin.Shared.Models.Janrain
{
    public abstract class BaseJanRainResponse
    {
        [JsonProperty(PropertyName = "stat")]
        public string Stat { get; set; }

        /// <summary>
        /// Code is an int, so it stays 0 when the key is missing from the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        [JsonProperty(PropertyName = "error_description")]
        public string ErrorDescription { get; set; }

        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }

        [JsonProperty(PropertyName = "request_id")]
        public string RequestId { get; set; }

        [JsonProperty(PropertyName = "invalid_fields")]
        public JObject InvalidFields { get; set; }
    }
}
