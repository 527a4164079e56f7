using System;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// Opens the app database at IFilePathProvider.DatabasePath once, creating the tables of every
    /// row type the repositories use (existing tables are kept, new columns added), and hands out
    /// that one connection.
    /// </summary>
    public class SqliteConnectionProvider : ISqliteConnectionProvider
    {
        private readonly Lazy<SQLiteAsyncConnection> _connection;

        public SqliteConnectionProvider(IFilePathProvider filePathProvider)
        {
            _connection = new Lazy<SQLiteAsyncConnection>(() => Open(filePathProvider.DatabasePath));
        }

        public SQLiteAsyncConnection Get()
        {
            return _connection.Value;
        }

        private static SQLiteAsyncConnection Open(string path)
        {
            var connection = new SQLiteAsyncConnection(path);
            var sync = connection.GetConnection();
            using (sync.Lock())
            {
                sync.CreateTables(CreateFlags.None, typeof(ChannelRow), typeof(GenreRow), typeof(Event),
                    typeof(DeepLinkRow), typeof(DeepLinkPlayerRow), typeof(PairedDeviceRow),
                    typeof(RemoteControlDeviceRow), typeof(RecordingRow), typeof(PendingRecordingRow));
                sync.CreateTables(CreateFlags.None, typeof(ReminderRow), typeof(ReminderSeriesRow), typeof(SearchRow));
            }
            return connection;
        }
    }
}
