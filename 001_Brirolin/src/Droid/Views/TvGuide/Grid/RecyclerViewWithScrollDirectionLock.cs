/*
 * A RecyclerView that lets only one axis of a diagonal drag reach its own scrolling. It does this
 * by claiming the other axis as consumed in the nested pre-scroll step.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;

namespace Brirolin.Droid.Views.TvGuide.Grid
{
    /// <summary>
    /// Registers a fixed Java class name so layout XML can refer to this view.
    /// </summary>
    [Android.Runtime.Register("brirolin.droid.views.tvguide.grid.RecyclerViewWithScrollDirectionLock")]
    public class RecyclerViewWithScrollDirectionLock : RecyclerView
    {
        public RecyclerViewWithScrollDirectionLock(Context context) : base(context) { }
        public RecyclerViewWithScrollDirectionLock(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerViewWithScrollDirectionLock(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        /// <summary>
        /// JNI constructor, used when the runtime wraps an existing Java instance.
        /// </summary>
        protected RecyclerViewWithScrollDirectionLock(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override bool DispatchNestedPreScroll(int dx, int dy, int[] consumed, int[] offsetInWindow, int type)
        {
            // When either delta is zero the drag is already on one axis, so nothing is claimed and
            // false is returned.
            if (dx == 0 || dy == 0)
                return false;

            var absDx = Math.Abs(dx);
            var absDy = Math.Abs(dy);

            // For example, dx 3 and dy -10 count as vertical: consumed becomes {3, 0} and only the
            // -10 is left to scroll. Equal magnitudes fall to the horizontal branch.
            if (absDx < absDy) // vertical scroll
            {
                consumed[0] = dx;
                consumed[1] = 0;
            }
            else // horizontal scroll
            {
                consumed[0] = 0;
                consumed[1] = dy;
            }

            // Base is not called here, so nested scrolling parents get no pre-scroll for diagonal
            // drags.
            return true;
        }
    }

}
