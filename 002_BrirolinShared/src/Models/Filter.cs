using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models
{
  /// <summary>
  /// A showcase filter: id 1 is Top Picks, id 0 the synthetic "All" filter.
  /// </summary>
  public class Filter
  {
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("events")]
    public List<FilterEventLocator> Events { get; set; }
  }
}
