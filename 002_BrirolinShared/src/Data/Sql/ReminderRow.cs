using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// A reminder for one event; Event holds the event's JSON.
    /// </summary>
    public class ReminderRow
    {
        [PrimaryKey]
        public string Id { get; set; }

        [Indexed]
        public int EvtId { get; set; }

        public int SvcId { get; set; }

        public string ChannelName { get; set; }

        public int ThemeId { get; set; }

        public int TitleId { get; set; }

        public string Event { get; set; }
    }
}
