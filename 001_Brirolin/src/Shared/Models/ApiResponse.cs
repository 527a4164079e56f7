/*
 * Row type for the SQLite response cache, one row per request URL, since Url is the primary key.
 */
using SQLite;

namespace Brirolin.Shared.Models
{
    public class ApiResponse
    {
        [PrimaryKey]
        public string Url { get; set; }
        public string Data { get; set; }
        public long Timestamp { get; set; }
        public long Expires { get; set; }
    }
}
