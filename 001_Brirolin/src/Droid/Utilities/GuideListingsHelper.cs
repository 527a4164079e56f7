/*
 * Builds the page list for the guide pager. Split-screen mode gets three pages with a combined
 * now/next page, and other layouts get four pages with separate now and next pages.
 * CreatePagerListings must run before FindByType or GetIndexForPage, because both read PagerItems,
 * which stays null until then. Lookups match on both fragment type and day offset and return -1
 * when no page matches.
 */
using System.Linq;
using Android.Content.Res;
using Brirolin.Droid.PagerAdapters;
using Brirolin.Droid.Utilities;

namespace Brirolin.Droid.Utilities
{
    public class GuideListingsHelper
    {
        private readonly bool _splitScreen;

        public PagerItem[] PagerItems { get; private set; }

        public GuideListingsHelper(bool splitScreen)
        {
            _splitScreen = splitScreen;
        }

        public PagerItem[] CreatePagerListings()
        {
            PagerItems = _splitScreen ? SetupPagerLandscape() : SetupPagerPortrait();

            return PagerItems;
        }

        private PagerItem[] SetupPagerLandscape()
        {
            return new[]
            {
                new PagerItem(Resource.String.title_cast_earlier, EventFragmentType.Earlier),
                new PagerItem(Resource.String.label_nowNext, EventFragmentType.NowNext),
                new PagerItem(Resource.String.title_cast_later, EventFragmentType.Later)
            };
        }

        private PagerItem[] SetupPagerPortrait()
        {
            return new[]
            {
                new PagerItem(Resource.String.title_cast_earlier, EventFragmentType.Earlier),
                new PagerItem(Resource.String.title_cast_now, EventFragmentType.Now),
                new PagerItem(Resource.String.title_cast_next, EventFragmentType.Next),
                new PagerItem(Resource.String.title_cast_later, EventFragmentType.Later)
            };
        }

        public PagerItem FindByType(EventFragmentType type, int day = 0)
        {
            // Returns null when no page has this type with the given day offset.
            return PagerItems.FirstOrDefault(p => p.Type == type && p.DayOffset == day);
        }

        public int GetIndexForPage(EventFragmentType type, int day = 0)
        {
            var item = FindByType(type, day);
            return GetIndexForPage(item);
        }

        public int GetIndexForPage(PagerItem item)
        {
            if (item == null) return -1;

            // In portrait the Next page is at index 2, so a match returns 2. In landscape there is
            // no Next page and the lookup above already yields -1.
            var page = System.Array.IndexOf(PagerItems, item);
            return page;
        }
    }
}
