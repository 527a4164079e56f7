/*
 * Adds a fixed horizontal gap after every RecyclerView item except the last by setting each item's
 * right offset. The width is held in pixels; the two static factories convert from
 * density-independent units or from a dimension resource before calling the constructor.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace Brirolin.Droid.Controls
{
    public class HoriztontalSpaceDecoration : RecyclerView.ItemDecoration
    {

        readonly int _widthPx;

        public HoriztontalSpaceDecoration(int widthPx)
        {
            this._widthPx = widthPx;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);

            // The adapter position is compared with state.ItemCount - 1. For example, with 5
            // items, position 4 gets no right gap.
            var currentPosition = parent.GetChildViewHolder(view).AdapterPosition;
            var lastPosition = state.ItemCount - 1;

            if (currentPosition != lastPosition)
            {
                outRect.Right = _widthPx;
            }
        }

        public static HoriztontalSpaceDecoration InDip(Context context, int widthDip)
        {
            // For example, density 2.0 and 8 dip gives 16 px; the cast drops any fraction.
            var widthPx = (int)(context.Resources.DisplayMetrics.Density * widthDip);
            return new HoriztontalSpaceDecoration(widthPx);
        }

        public static HoriztontalSpaceDecoration InDimen(Context context, int resId)
        {
            var widthPx = context.Resources.GetDimensionPixelSize(resId);
            return new HoriztontalSpaceDecoration(widthPx);
        }

    }
}
