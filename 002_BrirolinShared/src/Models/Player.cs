using System.Collections.Generic;

namespace Brirolin.Shared.Models
{
  /// <summary>
  /// A player with name, synopsis, image, link list and store text. The links list starts empty
  /// rather than null.
  /// </summary>
  public class Player
  {
    public string name { get; set; }

    public string synopsis { get; set; }

    public string image { get; set; }

    public List<Link> links { get; set; }

    public string apStore { get; set; }

    public Player()
    {
      this.links = new List<Link>();
    }
  }

}
