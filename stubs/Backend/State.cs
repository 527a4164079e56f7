// Stand-in for the storage behind the sign-in and remote-record services: registered users, issued
// tokens, accounts with their paired boxes and the bookings, kept in the JSON file named by --state
// or BRIROLIN_BACKEND_STATE (read at start, written on every change; no setting keeps them in memory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Brirolin.Backend
{
    public class BackendState
    {
        public List<UserData> Users { get; set; } = new List<UserData>();
        public Dictionary<string, TokenData> Tokens { get; set; } = new Dictionary<string, TokenData>();
        public Dictionary<string, AccountData> Accounts { get; set; } = new Dictionary<string, AccountData>();
        public Dictionary<string, List<BookingData>> Bookings { get; set; } = new Dictionary<string, List<BookingData>>();
        public int NextIndex { get; set; } = 1;

        [JsonIgnore]
        public string FilePath { get; private set; }

        public static BackendState Load(string path)
        {
            var state = path != null && File.Exists(path) ? JsonSerializer.Deserialize<BackendState>(File.ReadAllText(path)) : new BackendState();
            state.FilePath = path;
            return state;
        }

        /// <summary>Writes the state out; callers hold the lock on it.</summary>
        public void Save()
        {
            if (FilePath == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath + ".tmp", JsonSerializer.Serialize(this));
            File.Move(FilePath + ".tmp", FilePath, true);
        }
    }

    public class TokenData
    {
        public string Email { get; set; }
        public string Secret { get; set; }
        public DateTimeOffset Expires { get; set; }
    }

    public class AccountData
    {
        public List<PairedDevice> Devices { get; set; } = new List<PairedDevice>();
        public int DefaultId { get; set; }
    }

    public class PairedDevice
    {
        public int Id { get; set; }
        public PairingData Box { get; set; }
    }

    public class BookingData
    {
        public int SvcId { get; set; }
        public int EvtId { get; set; }
        public string Index { get; set; }
        public int Repeat { get; set; }
        public int ChannelNumber { get; set; }

        [JsonIgnore]
        public Showing Showing { get; set; }
    }
}
