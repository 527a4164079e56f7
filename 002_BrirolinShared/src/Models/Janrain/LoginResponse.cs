/*
 * Maps capture_user and access_token from the login response JSON. AuthToken, RawJson and
 * RequestBody are JsonIgnore, so Newtonsoft neither reads nor writes them, and code outside this
 * class has to fill them.
 */
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.Janrain
{
    public class LoginResponse : BaseJanRainResponse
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
