using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models
{
  /// <summary>
  /// JSON model of a page: id, title, starting filter, and its filters. The constructor makes
  /// Filters an empty list rather than null.
  /// </summary>
  public class Page
  {
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("startfilter")]
    public int StartFilter { get; set; }

    [JsonProperty("filters")]
    public List<Filter> Filters { get; set; }

    public Page()
    {
      Filters = new List<Filter>();
    }
  }

}
