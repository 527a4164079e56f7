/*
 * Hands out a SQLiteAsyncConnection from the sqlite-net library.
 */
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    public interface ISqliteConnectionProvider
    {
        SQLiteAsyncConnection Get();
    }
}
