using System.Collections.Generic;

namespace Brirolin.Shared.Models
{
  /// <summary>
  /// List of players with a refresh timestamp; the list starts empty.
  /// </summary>
  public class PlayerResponse
  {
    public long refreshDateTime { get; set; }

    public List<Player> player { get; set; }

    public PlayerResponse()
    {
      this.player = new List<Player>();
    }
  }

}
