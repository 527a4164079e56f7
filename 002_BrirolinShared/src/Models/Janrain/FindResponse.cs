/*
 * Adds a result count and a list of id/uuid pairs to the common response fields. Results stays
 * null when the JSON has no results key, while ResultCount then defaults to 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.Janrain
{
    public class FindResponse : BaseJanRainResponse
    {
        [JsonProperty(PropertyName = "result_count")]
        public int ResultCount { get; set; }

        [JsonProperty(PropertyName = "results")]
        public List<Result> Results { get; set; }

        public class Result
        {
            [JsonProperty(PropertyName = "id")]
            public int Id { get; set; }

            [JsonProperty(PropertyName = "uuid")]
            public string Uuid { get; set; }
        }
    }
}
