/*
 * Named genre holding a service group id and its channels.
 */
using System.Collections.Generic;

namespace Brirolin.Shared.Models
{
  public class Genre
  {
    public string name { get; set; }

    public int servicegroupid { get; set; }
    public List<Channel> channels { get; set; }
  }
}
