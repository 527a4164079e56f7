/*
 * Reads the current velocity of an OverScroller or Scroller. Below API level 14 it returns 0
 * without touching CurrVelocity.
 */
using Android.OS;
using Android.Widget;

namespace Brirolin.Droid.Utilities
{
    public static class OverScrollerCompat
    {
        public static float GetCurrVelocity(OverScroller overScroller)
        {
            if ((int)Build.VERSION.SdkInt < 14)
            {
                return 0f;
            }
            return overScroller.CurrVelocity;
         }

        public static float GetCurrVelocity(Scroller overScroller)
        {
            if ((int)Build.VERSION.SdkInt < 14)
            {
                return 0f;
            }
            return overScroller.CurrVelocity;
        }


    }
}
