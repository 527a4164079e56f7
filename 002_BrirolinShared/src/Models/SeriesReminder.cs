/*
 * Ties a series id to a channel name and a numeric channel id.
 */
namespace Brirolin.Shared.Models
{
    public class SeriesReminder
    {
        public string SeriesId { get; set; }
        public string ChannelName { get; set; }
        public int ChannelId { get; set; }
    }
}
