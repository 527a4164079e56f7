/*
 * Holds a trailer's availability window strings, its media-available flag and its media link.
 */
namespace Brirolin.Shared.Models
{
    public class Trailer
    {
        public string availabilityStart { get; set; }
        public string availabilityEnd { get; set; }
        public bool mediaAvailable { get; set; }
        public MediaLink media_link { get; set; }
    }
}
