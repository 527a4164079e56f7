/*
 * Adds the user record, read from the result JSON key, to the base response.
 */
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.Janrain
{
    public class ValidateResponse : BaseJanRainResponse
    {
        [JsonProperty(PropertyName = "result")]
        public Entity Result { get; set; }
    }
}
