/*
 * Stores cached API responses in one SQLite table keyed by URL. A single static connection is
 * shared by every instance and locked by every method.
 */
using Brirolin.Shared.Interfaces;
using System.Linq;
using Brirolin.Shared.Models;
using SQLite;

namespace Brirolin.Shared.Services
{
    public class SqliteDatastore : IDatastore<ApiResponse>
    {
        private static SQLiteConnection _connection;
        public SqliteDatastore(string path)
        {
            // Only the first construction opens the connection and creates the table; later
            // instances ignore their path and reuse it.
            if (_connection != null)
                return;
            _connection = new SQLiteConnection(path);
            _connection.CreateTable<ApiResponse>();
        }

        public ApiResponse RetrieveData(string url)
        {
            lock (_connection)
            {
                // Returns null when no row has this URL.
                return _connection.Table<ApiResponse>().Where(x => x.Url == url).FirstOrDefault();
            }
        }

        public int StoreData(ApiResponse data)
        {
            lock (_connection)
            {
                return _connection.InsertOrReplace(data);
            }
        }

        public void DeleteEntry(ApiResponse entry)
        {
            lock (_connection)
            {
                _connection.Delete(entry);
            }
        }
    }
}
