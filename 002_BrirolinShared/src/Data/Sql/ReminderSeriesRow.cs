using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// A reminder for every episode of a series, matched by event name and channel.
    /// </summary>
    public class ReminderSeriesRow
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public string Name { get; set; }

        public int ChannelId { get; set; }

        public string ChannelName { get; set; }
    }
}
