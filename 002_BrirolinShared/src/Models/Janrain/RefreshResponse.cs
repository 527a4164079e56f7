/*
 * Maps capture_user and access_token from the refresh response JSON. The JsonIgnore members
 * AuthToken, RawJson and RequestBody are skipped by Newtonsoft in both directions and are left for
 * calling code to set.
 */
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.Janrain
{
    public class RefreshResponse : BaseJanRainResponse
    {
        [JsonProperty(PropertyName = "capture_user")]
        public Entity CaptureUser { get; set; }

        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonIgnore]
        public AuthToken AuthToken { get; set; }

        [JsonIgnore]
        public string RawJson { get; set; }

        [JsonIgnore]
        public string RequestBody { get; set; }
    }
}
