/*
 * Stores app settings, most of them marked obsolete, together with a list of locally known users
 * and a RegionManager. Region is read-only and JsonIgnore, and it delegates to
 * RegionManager.CurrentRegion, so Newtonsoft writes the manager but not the derived region.
 * RemoveUser and GetLoggedInUser both match users by exact, case-sensitive email comparison.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models
{
    public class Settings
    {
        [JsonIgnore]
        [System.Obsolete("Use IRegionManager instead.")]
        public Region Region
        {
            get
            {
                // Throws NullReferenceException if RegionManager has been set to null after
                // construction.
                return RegionManager.CurrentRegion();
            }
        }

        [System.Obsolete("Use IRegionManager instead.")]
        public RegionManager RegionManager { get; set; }

        [System.Obsolete("Use ISettingsService instead.")]
        public bool LowData { get; set; }

        [System.Obsolete("Use ISettingsService instead.")]
        public bool Vibration { get; set; }

        [System.Obsolete("Use ISettingsService instead.")]
        public bool ShowAdultChannels { get; set; }

        [System.Obsolete("Use ISettingsService instead.")]
        public bool FirstRun { get; set; }

        [System.Obsolete("Use IJanRainClient.SignedInUser instead.")]
        public string CurrentUser { get; set; }

        [System.Obsolete("No longer in use. Use IRemoteControlManager.DefaultDeviceId instead.")]
        public string ChosenRemoteControlDevice { get; set; }

        [System.Obsolete("No longer in use. Use RemoteControlDeviceRow.LastSeenUri instead.")]
        public string CachedRcDeviceLocation { get; set; }

        [System.Obsolete("Use ISettingsService instead.")]
        public bool FirstReminderUse { get; set; }
        public List<User> LocalUsers { get; set; }

        public Settings()
        {
            LocalUsers = new List<User>();
            // A new instance starts with an empty user list and a manager with no sources set, so
            // Region first yields the default region.
            RegionManager = new RegionManager();
        }

        public void RemoveUser(string email)
        {
            if (email == null || LocalUsers == null)
            {
                return;
            }

            // ReSharper disable once PossibleNullReferenceException
            int index = LocalUsers.FindIndex(u => string.Equals(email, u.EmailAddress));
            // FindIndex returns -1 when no user matches. Only the first match is removed, so
            // further entries with the same email stay in the list.
            if (index != -1)
            {
                LocalUsers.RemoveAt(index);
            }
        }

        [System.Obsolete("Use IJanRainClient.SignedInUser instead.")]
        public User GetLoggedInUser()
        {
            if (CurrentUser == null || LocalUsers == null)
            {
                return null;
            }

            // Returns null when no local user has the CurrentUser email.
            return LocalUsers.FirstOrDefault(u => string.Equals(CurrentUser, u.EmailAddress));
        }
    }
}
