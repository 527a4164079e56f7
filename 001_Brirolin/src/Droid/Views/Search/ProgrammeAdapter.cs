/*
 * Feeds a fragment pager from a fixed array of page descriptors: the page count is the array
 * length, and each tab's title is the item's literal TitleString when set, otherwise its string
 * resource looked up through the stored context.
 */
using Android.Content;
using Android.Support.V4.App;
using Java.Lang;
using Brirolin.Droid.PagerAdapters;

namespace Brirolin.Droid.Views.Search
{
    public abstract class ProgrammeAdapter : FragmentStatePagerAdapter
    {
        private readonly Context _context;
        protected readonly PagerItem[] PagerItems;

        public ProgrammeAdapter(Context context, FragmentManager fm, PagerItem[] pagerItems) : base(fm)
        {
            _context = context;
            PagerItems = pagerItems;
        }

        public override int Count => PagerItems.Length;

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            var pagerItem = PagerItems[position];
            // A TitleString assigned at runtime, such as a tab label with a result count, takes
            // precedence over the static resource id.
            if (pagerItem.TitleString == null)
            {
                return _context.GetTextFormatted(pagerItem.TitleResId);
            }

            ICharSequence result = new String(pagerItem.TitleString);
            return result;
        }
    }
}
