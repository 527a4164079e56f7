/*
 * Detects an app upgrade by comparing the installed version code with one saved in a lazily
 * created GenericDataStore. On first run it saves the current code and reports no upgrade. When
 * the installed code is higher, it records both codes in the static CurrentVersion and
 * PreviousVersion fields, saves the new code and returns true. Those fields stay 0 unless an
 * upgrade was detected in this process.
 */
using Android.Content;
using Android.Content.PM;
using Brirolin.Shared.Interfaces;
using System;

namespace Brirolin.Droid.Services
{
    [Obsolete("This class has been superseded by the UpgradeService and will be removed in a future version")]
    public static class UpdateCheckService
    {
        /// <summary>
        /// The -1 sentinel marks both an AppVersion that was never saved and a failed package
        /// lookup.
        /// </summary>
        private const int NotStored = -1;

        private static IDatastore<AppVersion> _datastore;
        public static int CurrentVersion = 0;
        public static int PreviousVersion = 0;

        private static IDatastore<AppVersion> DataStore
        {
            get { return _datastore ?? (_datastore = new GenericDataStore<AppVersion>()); }
        }

        public static bool IsAppUpgrading(Context c)
        {
            var prevVersion = DataStore.RetrieveData();

            var newVersion = GetVersionCode(c);
            // A failed lookup returns false without touching the stored record.
            if (NotStored == newVersion)
            {
                return false;
            }

            if (null == prevVersion || prevVersion.SavedVersion == NotStored)
            {
                // No previous version saved, this must be first install
                var version = new AppVersion
                {
                    SavedVersion = newVersion
                };
                DataStore.StoreData(version);
            }
            else if (newVersion > prevVersion.SavedVersion)
            {
                // App has been upgraded
                CurrentVersion = newVersion;
                PreviousVersion = prevVersion.SavedVersion;

                prevVersion.SavedVersion = newVersion;
                DataStore.StoreData(prevVersion);

                return true;
            }
            return false;
        }

        private static int GetVersionCode(Context c)
        {
            try
            {
                return c.PackageManager.GetPackageInfo(c.PackageName, PackageInfoFlags.Activities).VersionCode;
            }
            catch (PackageManager.NameNotFoundException)
            {
                return NotStored;
            }
        }

        public class AppVersion
        {
            public int SavedVersion { get; set; }

            public AppVersion()
            {
                SavedVersion = NotStored;
            }
        }
    }
}
