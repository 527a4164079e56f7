/*
 * SQLite row describing one deep-link player app, keyed by AppId and listed by DeepLinkRepository
 * in ascending SortIndex order.
 */
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    public class DeepLinkPlayerRow
    {
        [PrimaryKey]
        public string AppId { get; set; }

        public int SortIndex { get; set; }

        public string Name { get; set; }

        public string Synopsis { get; set; }

        public string Image { get; set; }

        public string StbType { get; set; }

        public string StbUri { get; set; }

        public string LocalScheme { get; set; }

        public string LocalStore { get; set; }

        public bool LogoCached { get; set; }
    }
}
