/*
 * Adds the authorizationCode JSON field to the shared response fields of BaseJanRainResponse.
 */
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.Janrain
{
    public class AuthorizationCodeResponse : BaseJanRainResponse
    {
        [JsonProperty(PropertyName = "authorizationCode")]
        public string AuthorizationCode {get; set;}
    }
}
