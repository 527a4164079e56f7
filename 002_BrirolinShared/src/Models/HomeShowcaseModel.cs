/*
 * Holds the images, time text, film flag and event for one home-screen showcase tile.
 */
namespace Brirolin.Shared.Models
{
  public class HomeShowcaseModel
  {
    public string ChannelImageUrl { get; set; }

    public string PreviewImageUrl { get; set; }

    public string PickImageUrl { get; set; }

    public string Time { get; set; }

    public bool IsFilm { get; set; }

    public ShowcaseEvent Event { get; set; }
  }
}
