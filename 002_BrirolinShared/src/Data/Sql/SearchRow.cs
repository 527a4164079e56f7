using System;
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// A past search term with the time it was last searched.
    /// </summary>
    public class SearchRow
    {
        [PrimaryKey]
        public string Key { get; set; }

        public DateTime SearchedAtUtc { get; set; }
    }
}
