/*
 * Defines a region identified by a BatId and RegionId pair, plus a RegionManager that picks the
 * active region from up to five optional sources and falls back to a shared default. UniqueId is
 * the SQLite primary key, built by concatenating the two ids. The default region uses the fixed
 * ids "280" and "50".
 */
using System;
using Brirolin.Shared.Extensions;
using SQLite;

namespace Brirolin.Shared.Models
{
    public class Region
    {
        public const string DefaultPostcode = "DefaultPostcode";
        public const string DefaultName = "DefaultName";
        public const string DefaultRegionId = "50";
        public const string DefaultBatId = "280";

        public string Name { get; set; }
        public string BatId { get; set; }
        public string RegionId { get; set; }
        public string Postcode { get; set; }

        /// <summary>
        /// Concatenation of BatId and RegionId => The local PK
        /// </summary>
        [PrimaryKey]
        public string UniqueId
        {
            // Plain string concatenation. For example, BatId "280" and RegionId "50" give "28050";
            // a null id contributes nothing.
            get => BatId + RegionId;
            // The setter exists so the SQLite mapper can treat UniqueId as a column. Values
            // written to it are discarded because the key is always derived.
            set { }
        }

        public Region()
        {
            refreshDateTime = DateTime.UtcNow.AddDays(7).ToUnixTimestampSeconds(); //initialise to 7 days in future
        }

        public static Region CreateDefault()
        {
            return new Region() { BatId = DefaultBatId, RegionId = DefaultRegionId, Name = DefaultName, Postcode = DefaultPostcode };
        }

        public bool IsDefault()
        {
            // Compares the ids only; name and postcode are ignored. Equals is called on the
            // constants, so a null BatId or RegionId just yields false.
            return DefaultBatId.Equals(BatId) && DefaultRegionId.Equals(RegionId);
        }

        public bool IsNotInitialised()
        {
            // True only when both ids are null or empty. A region with either id set counts as
            // initialised.
            return string.IsNullOrEmpty(BatId) && string.IsNullOrEmpty(RegionId);
        }

        public long refreshDateTime { get; set; }

        public bool IsMatchingRegion(Region other)
        {
            // When other is non-null, this region's RegionId and BatId must be non-null, because
            // Equals is called on them directly.
            return other != null && (RegionId.Equals(other.RegionId) && BatId.Equals(other.BatId));
        }
    }

    public class RegionManager
    {
        // Static default region, returned when no other region is set
        private static readonly Region DefaultRegion = Region.CreateDefault();

        public Region ForcedRegion { get; set; }

        public Region Manual { get; set; }

        public Region LocalBox { get; set; }

        public Region PairedBox { get; set; }

        public Region Fsid { get; set; }

        /// <summary>
        /// Returns the first non-null source in priority order: ForcedRegion, Manual, LocalBox,
        /// PairedBox, Fsid, then the default. For example, with only PairedBox and Fsid set,
        /// PairedBox is returned.
        /// </summary>
        public Region CurrentRegion()
        {
            if (ForcedRegion != null)
            {
                return ForcedRegion;
            }

            if (Manual != null)
            {
                return Manual;
            }

            if (LocalBox != null)
            {
                return LocalBox;
            }

            if (PairedBox != null)
            {
                return PairedBox;
            }

            if (Fsid != null)
            {
                return Fsid;
            }

            // Every manager returns the same static instance here, so any change a caller makes to
            // it is seen through all RegionManager objects.
            return RegionManager.DefaultRegion;
        }
    }
}
