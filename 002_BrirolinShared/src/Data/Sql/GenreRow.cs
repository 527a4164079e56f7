/*
 * SQLite genre table whose Sequence is both primary key and list order.
 */
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    public class GenreRow
    {
        [PrimaryKey]
        public int Sequence { get; set; }
        public string Name { get; set; }
    }
}
