/*
 * Detects an app upgrade and runs the upgrade steps due for it. Initialize must run first: it
 * performs a one-time legacy migration, loads the milestones from the platform implementation,
 * reads the stored previous version and the current version code, and decides IsUpgrade, storing
 * the new version. PerformUpgradeMilestones then uses that state to run, in version order, each
 * milestone newer than the previous version whose rules all pass. Without Initialize, IsUpgrade
 * stays false and no milestone runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Services
{
    public class UpgradeService : IUpgradeService
    {
        private const string AppVersionKey = "AppVersion";
        private const string AppVersionMigratedKey = "AppVersionMigrated";
        /// <summary>
        /// Value stored under AppVersionMigratedKey once the legacy migration has been attempted.
        /// </summary>
        private const string AppMigrated = "done";
        private readonly ISettingsService _settingsService;
        private readonly IUpgradeServicePlatformImplementation _platformImplementation;
        private List<Milestone> _milestones = new List<Milestone>();
        
        public bool IsUpgrade { get; private set; }
        /// <summary>
        /// -1 means the version is unknown.
        /// </summary>
        public int CurrentVersion { get; private set; } = -1;
        public int PreviousVersion { get; private set; } = -1;
        public List<Milestone> MilestonesInThisUpgrade { get; private set; } = new List<Milestone>();

        public UpgradeService(ISettingsService settingsService, IUpgradeServicePlatformImplementation platformImplementation)
        {
            _settingsService = settingsService;
            _platformImplementation = platformImplementation;
        }

        public void Initialize()
        {
            MigrateLegacyVersions();

            _milestones = _platformImplementation.Versions;
            // A missing stored version reads as -1, which PerformUpgradeCheck treats as a first
            // install.
            PreviousVersion = _settingsService.ReadInt(AppVersionKey) ?? -1;
            CurrentVersion = _platformImplementation.GetVersionCode();
            IsUpgrade = PerformUpgradeCheck();
        }

        public IEnumerable<Milestone> PerformUpgradeMilestones()
        {
            if (!IsUpgrade)
            {
                return Enumerable.Empty<Milestone>();
            }

            var performedMilestones = new List<Milestone>();

            // Example: previous version 5 and milestones 4, 6 and 8 run 6, then 8.
            var milestones = _milestones
                .Where(m => m.Version > PreviousVersion)
                .OrderBy(m => m.Version);

            foreach (var milestone in milestones)
            {
                // All returns true for an empty rule list, so a milestone with no rules always
                // runs. An exception from PerformUpgrade is not caught and stops the remaining
                // milestones.
                if (milestone.Rules.All(rule => rule()))
                {
                    milestone.PerformUpgrade();
                    performedMilestones.Add(milestone);
                }
            }

            // Only the milestones actually performed are returned.
            return performedMilestones;
        }

        private void MigrateLegacyVersions()
        {
            var migrationStatus = _settingsService.Read(AppVersionMigratedKey);

            if (AppMigrated.Equals(migrationStatus))
            {
                return;
            }

            try
            {
                _platformImplementation.MigrateLegacyVersionCode();
            }
            catch (Exception ex)
            {
                // We don't want this to destroy the app so just log it.
                Console.WriteLine($"Failed to migrate existing data {ex}");
            }
            finally
            {
                // Written in finally, so the migration is tried at most once even when it throws.
                _settingsService.Write(AppVersionMigratedKey, AppMigrated);
            }
        }

        private bool PerformUpgradeCheck()
        {
            // An unknown current version is never an upgrade, and nothing is stored.
            if (CurrentVersion == -1)
            {
                return false;
            }

            if (PreviousVersion == -1)
            {
                // First run with no stored version: record the current one, but it is not an
                // upgrade.
                _settingsService.WriteInt(AppVersionKey, CurrentVersion);
                return false;
            }

            if (CurrentVersion > PreviousVersion)
            {
                // The new version is stored here, before any milestone runs, so an interrupted
                // milestone run is not repeated on the next launch.
                _settingsService.WriteInt(AppVersionKey, CurrentVersion);
                return true;
            }

            // An equal or lower current version is not an upgrade, and the stored version is left
            // as it was.
            return false;
        }
    }
}
