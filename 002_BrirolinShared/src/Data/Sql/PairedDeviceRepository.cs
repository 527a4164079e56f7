/*
 * Stores paired devices in the DeviceRow table and picks out the default one. Replace swaps the
 * whole table in one transaction and, in that same transaction, copies device names onto
 * RemoteControlDeviceRow rows with a matching DeviceId. The EXISTS filter leaves remote-control
 * rows that have no matching device untouched, instead of setting their Name to NULL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    public class PairedDeviceRepository : IPairedDeviceRepository
    {
        private readonly ISqliteConnectionProvider _connectionProvider;

        public PairedDeviceRepository(ISqliteConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
        }

        public Task<PairedDeviceRow> GetDefault()
        {
            // Completes with null when no device is flagged default; if several are flagged, no
            // order decides which one is returned.
            return _connectionProvider.Get()
                .Table<PairedDeviceRow>().Where(d => d.IsDefault).FirstOrDefaultAsync();
        }

        public Task<List<PairedDeviceRow>> Get()
        {
            return _connectionProvider.Get()
                .Table<PairedDeviceRow>().ToListAsync();
        }

        public Task Replace(List<PairedDeviceRow> records)
        {
            return _connectionProvider.Get().RunInTransactionAsync(c =>
            {
                c.DeleteAll<PairedDeviceRow>();

                // A null or empty list leaves the table empty after the delete, and the name copy
                // then finds no matches and changes nothing.
                if (records != null && records.Count > 0)
                {
                    c.InsertAll(records, false);
                }

                // When syncing devices with the STB, we want to pick up name changes. Through
                // SQL we can do that easier (and probably faster).
                c.Execute(
                    "UPDATE RemoteControlDeviceRow SET Name=(SELECT p.Name FROM DeviceRow p WHERE RemoteControlDeviceRow.DeviceId=p.DeviceId) WHERE EXISTS(SELECT 1 FROM DeviceRow p WHERE RemoteControlDeviceRow.DeviceId=p.DeviceId)");
            });
        }

        public Task Clear()
        {
            var connection = _connectionProvider.Get();
            // Only DeviceRow is emptied; RemoteControlDeviceRow rows keep their names.
            return connection.DeleteAllAsync<PairedDeviceRow>();
        }
    }

    /// <summary>
    /// Maps to the DeviceRow table, the name used by the SQL in Replace.
    /// </summary>
    [Table("DeviceRow")]
    public class PairedDeviceRow
    {
        [PrimaryKey] public string DeviceId { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public int ActiveTuners { get; set; }
        public string Postcode { get; set; }
    }

    public static class PairedDeviceRowExtensions
    {
        public static string NameOrId(this PairedDeviceRow row)
        {
            // Null, empty or whitespace-only names fall back to DeviceId.
            return string.IsNullOrWhiteSpace(row.Name) ? row.DeviceId : row.Name;
        }
    }
}
