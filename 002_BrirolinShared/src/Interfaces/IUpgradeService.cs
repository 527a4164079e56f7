/*
 * Upgrade handling split in two. IUpgradeService reports whether this is an upgrade and performs
 * milestone steps.
 */
using Brirolin.Shared.Models;
using System.Collections.Generic;

namespace Brirolin.Shared.Interfaces
{
    public interface IUpgradeService
    {
        void Initialize();
        bool IsUpgrade { get; }
        IEnumerable<Milestone> PerformUpgradeMilestones();
    }

    /// <summary>
    /// Platform part: supplies the milestone versions and the version code, and migrates the legacy
    /// version code.
    /// </summary>
    public interface IUpgradeServicePlatformImplementation
    {
        List<Milestone> Versions { get; }

        int GetVersionCode();
        void MigrateLegacyVersionCode();
    }
}
