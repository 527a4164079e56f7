using System;
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// A box found on the network by discovery, keyed by the device id it reports.
    /// </summary>
    public class RemoteControlDeviceRow
    {
        [PrimaryKey]
        public string DeviceId { get; set; }

        public string Name { get; set; }

        public string Postcode { get; set; }

        public string LastSeenUri { get; set; }

        [Indexed]
        public string LastSeenUuid { get; set; }

        public DateTime LastSeenAtUtc { get; set; }

        public bool DoesSupportWss { get; set; }

        public bool IsDefault { get; set; }
    }

    public static class RemoteControlDeviceRowExtensions
    {
        /// <summary>
        /// Falls back to DeviceId when Name is null, empty or whitespace.
        /// </summary>
        public static string NameOrId(this RemoteControlDeviceRow row)
        {
            return string.IsNullOrWhiteSpace(row.Name) ? row.DeviceId : row.Name;
        }
    }
}
