using Android.Content;
using Android.Support.V4.View;
using Android.Util;

namespace Brirolin.Droid.Utilities
{
    /// <summary>
    /// ViewPager of the TV guide (inflated from XML) whose swiping can be switched off while the
    /// guide's synchronised lists, fed by the ScrollBroadcaster, are being scrolled.
    /// </summary>
    public class LockableViewPager : ViewPager
    {
        public bool ScrollingLocked { get; set; }

        public ScrollBroadcasterMkTwo ScrollBroadcaster { get; set; }

        public LockableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
