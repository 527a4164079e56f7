/*
 * Enumerations shared across the app: screen sections for zoom, MyTV and search, the sign-in kind,
 * bit flags for filtering saved items, a series-linking repeat value, and sort orders for saved
 * items.
 */
using System;

namespace Brirolin.Shared.Enums
{
    public class SharedEnums
    {
        public enum ZoomSection
        {
            TVGuideEarlier,
            TVGuideLater,
            TVGuideNowNext,
            TVGuideNow,
            TVGuideNext,
            ShowcaseOnDemand,
            ShowcaseOnTV,
            MyTVRecordings,
            MyTVPlanned,
            Search
        }

        public enum MyTVSection
        {
            Recordings,
            Planned
        }

        public enum SearchSections
        {
            OnTV,
            OnDemand
        }

        public enum TraditionalSignInType
        {
            Email,
            Username,
            None
        }

        /// <summary>
        /// PreviewMaxItems, Hd, Unwatched and Series each hold one bit (1, 2, 4, 8), so they can be
        /// combined with | and tested with HasFlag.
        /// </summary>
        [Flags]
        public enum SavedItemFiltering
        {
            None = 0,
            PreviewMaxItems = 1 << 0,
            Hd = 1 << 1,
            Unwatched = 1 << 2,
            Series = 1 << 3,
            // Genre filters of the MyTV sidebar; ids stay below 100 (100 and up are sort ids).
            All = 16,
            News = 32,
            Sports = 48,
            Movies = 64
        };

        /// <summary>
        /// Repeat value of a recording that books the whole series.
        /// </summary>
        public enum SeriesLinking
        {
            SeriesOnly = 4
        }

        /// <summary>
        /// Values run 101 to 104. Latest and Soonest are aliases, so Latest == NewestToOldest (102)
        /// and Soonest == OldestToNewest (101) compare equal.
        /// </summary>
        public enum SavedItemSorting
        {
            OldestToNewest = 101,
            NewestToOldest,
            Alphabetical,
            Longest,
            Latest = NewestToOldest,
            Soonest = OldestToNewest,
        };
    }
}
