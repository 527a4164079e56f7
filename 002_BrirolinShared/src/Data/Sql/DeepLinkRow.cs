/*
 * SQLite row tying a channel ID to a URI, app and Action, which DeepLinkRepository compares
 * against the two Action constants.
 */
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    public class DeepLinkRow
    {
        public const string ProgrammeIdToken = "{programme_id}";
        public const string ActionEpisodeInfo = "episode-info";
        public const string ActionSimulcast = "simulcast";

        [Indexed]
        public int ChannelId { get; set; }

        public string Uri { get; set; }

        public string Action { get; set; }

        public string AppId { get; set; }
    }
}
