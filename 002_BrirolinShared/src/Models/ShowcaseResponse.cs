/*
 * Maps the pages and showcase_events JSON arrays. The constructor starts both as empty lists, so a
 * reply that lacks either key leaves an empty list rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models
{
    public class ShowcaseResponse
    {
        [JsonProperty("pages")] public List<Page> Pages { get; set; }

        [JsonProperty("showcase_events")] public List<ShowcaseEvent> Events { get; set; }

        public ShowcaseResponse()
        {
            Pages  = new List<Page>();
            Events = new List<ShowcaseEvent>();
        }
    }
}
