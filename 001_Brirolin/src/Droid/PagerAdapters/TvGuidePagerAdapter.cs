using System;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Brirolin.Droid.Controls;
using Brirolin.Droid.Fragments;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Validators;

namespace Brirolin.Droid.PagerAdapters
{
    /// <summary>
    /// Pager adapter for the TV guide pager.
    /// This is a simple <see cref="FragmentPagerAdapter"/> subclass which maintains a fixed set of
    /// fragments object that are returned to the pager when navigating.
    /// </summary>
    public class TvGuidePagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// The spacing between fragment types in GetItemId; day offsets must stay below this or ids
        /// of different types collide.
        /// </summary>
        const int MaxFragments = 100;

        readonly Context _context;
        readonly PagerItem[] _pagerItems;
        readonly Bundle _savedInstanceState;

        public int InitialDayOffset { get; set; }

        public TvGuidePagerAdapter(Context context, Bundle savedInstanceState, FragmentManager fm, PagerItem[] pagerItems)
            : base(fm)
        {
            _context = context;
            _pagerItems = pagerItems;
            _savedInstanceState = savedInstanceState;
        }

        /// <summary>
        /// Return a unique identifier for the item at the given position.        
        /// </summary>
        public override long GetItemId(int position)
        {
            var data = _pagerItems[position];
            // Combines type and day into one id: type 2 with day 3 gives 203.
            return MaxFragments * (int)data.Type + data.DayOffset;
        }

        /// <summary>
        /// Return the number of views available.
        /// </summary>
        
        public override int Count => _pagerItems.Length;

        /// <summary>
        /// Return the Fragment associated with a specified position.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            var type = _pagerItems[position];
            var fragment = CreateFragment(type);
            // Throws if CreateFragment returns null for a type it does not handle.
            fragment.PagerItem = type;
            return fragment;
        }

        /// <summary>
        /// This method may be called by the host, to obtain a title for the stuff
        /// at a given position in the data set. This allows us to provide custom titles.
        /// </summary>
        /// <param name="position">Position. Note that it's zero-based! The first sheet is @ position 0</param>
        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            PagerItem data = _pagerItems[position];

            // A literal TitleString takes precedence over TitleResId.
            if(data.TitleString != null)
                return new Java.Lang.String(data.TitleString);

            return _context.GetTextFormatted(data.TitleResId);
        }

        private BaseEventFragment<Shared.Models.Event> CreateFragment(PagerItem page)
        {
            switch (page.Type)
            {
                case EventFragmentType.Now:
                    return CreateNowNextFragment(EventFragmentType.Now);
                case EventFragmentType.Next:
                    return CreateNowNextFragment(EventFragmentType.Next);
                case EventFragmentType.Later:
                    // Later and Earlier pages start from the adapter's InitialDayOffset plus
                    // the page item's own DayOffset.
                    return CreateLaterFragment(InitialDayOffset + page.DayOffset);
                case EventFragmentType.NowNext:
                    return new DoubleEventFragment();
                case EventFragmentType.Earlier:
                    return CreateEarlierFragment(InitialDayOffset + page.DayOffset);
                default:
                    return null;
            }
        }

        public static NowNextEventFragment CreateNowNextFragment(EventFragmentType listingType)
        {
            var args = new Bundle();
            args.PutInt(NowNextEventFragment.ProgrammeListingType, (int)listingType);

            var fragment = new NowNextEventFragment
            {
                Arguments = args
            };

            return fragment;
        }

        public static LaterEventFragment CreateLaterFragment(int dayOffset)
        {
            var args = new Bundle();
            args.PutInt(LaterEventFragment.DayOffset, dayOffset);

            var fragment = new LaterEventFragment
            {
                Arguments = args
            };

            return fragment;
        }

        public static EarlierEventFragment CreateEarlierFragment(int dayOffset)
        {
            var args = new Bundle();
            // Earlier fragments are handed their day offset under the LaterEventFragment key.
            args.PutInt(LaterEventFragment.DayOffset, dayOffset);
            var fragment = new EarlierEventFragment
            {
                Arguments = args
            };

            return fragment;
        }
    }

    /// <summary>
    /// Describes one page of the TV guide pager. Two items are equal when type and day offset
    /// match, whatever their titles.
    /// </summary>
    public class PagerItem
    {
        public PagerItem(int titleResId, EventFragmentType type)
        {
            TitleResId = titleResId;
            Type = type;
        }

        /// <summary>
        /// Resource holding title to display for this page
        /// </summary>
        public int TitleResId { get; set; }

        /// <summary>
        /// String holding title to display for this page
        /// </summary>
        public string TitleString { get; set; }

        /// <summary>
        /// Offset that will passed as an argument to the event fragment.
        /// Dictates which day the fragment should start at.
        /// </summary>
        public int DayOffset { get; set; }

        public EventFragmentType Type { get; set; }

        public override bool Equals(object obj)
        {
            var item = obj as PagerItem;
            return item != null && Equals(item);
        }

        protected bool Equals(PagerItem other)
        {
            return DayOffset == other.DayOffset && Type == other.Type;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                const int magicNumber = 397;
                // Consistent with Equals, as both use only DayOffset and Type; unchecked lets the
                // multiply wrap on overflow.
                return (DayOffset * magicNumber) ^ (int) Type;
            }
        }

        public override string ToString()
        {
            return $"{Type}, Day = {DayOffset}";
        }
    }
}
