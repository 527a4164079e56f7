/*
 * Holds the images and the saved-item group for one home-screen My TV tile.
 */
namespace Brirolin.Shared.Models
{
  public class HomeMyTvModel
  {
    public string ChannelImageUrl { get; set; }

    public string PreviewImageUrl { get; set; }

    public GroupedSavedItem Item { get; set; }
  }
}
