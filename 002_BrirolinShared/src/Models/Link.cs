/*
 * JSON models for programme links: an optional on-demand link, a list of local app links, and a
 * media url with its MIME type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models
{
  public class Link
  {
    [JsonProperty(PropertyName = "ondemand_link")]
    public OnDemandLink OnDemand { get; set; }

    [JsonProperty(PropertyName = "localapp_link")]
    public List<LocalAppLink> LocalApp { get; set; }

  }

  public class OnDemandLink
  {
    /// <summary>
    /// Known values that Type may carry. Type itself is a plain string and is not checked against
    /// them.
    /// </summary>
    public const string Ctv = "CTV";
    public const string Html = "HTML";
    public const string Hbbtv = "HBBTV";
    public const string Mheg = "MHEG";

    [JsonProperty(PropertyName = "type")]
    public string Type { get; set; }
    [JsonProperty(PropertyName = "serviceid")]
    public string ServiceId { get; set; }
    [JsonProperty(PropertyName = "text")]
    public string Text { get; set; }

  }

  public class LocalAppLink
  {
    /// <summary>
    /// Known values for LocalAppLink.Type, which is not checked against them.
    /// </summary>
    public const string Store = "STORE";
    public const string Local = "LOCAL";

    [JsonProperty(PropertyName = "type")]
    public string Type { get; set; }
    [JsonProperty(PropertyName = "uri")]
    public string Uri { get; set; }
    [JsonProperty(PropertyName = "deepLink")]
    public bool DeepLink { get; set; }
  }

  public class MediaLink
  {
    public string url { get; set; }
    public string mimeType { get; set; }
  }

}
