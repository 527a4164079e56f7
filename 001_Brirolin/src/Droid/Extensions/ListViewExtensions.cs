/*
 * Saves and restores a list's scroll state as a ScrollPosition holding the first visible item
 * index and the top offset of its view. Restoring is posted to the list with a delay of 100 ms, or
 * 50 ms in the overload that then runs a completion callback, and a null position is ignored.
 */
using Android.Widget;

using Brirolin.Droid.Utilities;

namespace Brirolin.Droid.Extensions
{
    public static class ListViewExtensions
    {
        public static ScrollPosition GetScrollPosition(this AbsListView list)
        {
            var position = new ScrollPosition();
            list.UpdateScrollPosition(position);
            return position;
        }

        public static void UpdateScrollPosition(this AbsListView list, ScrollPosition position)
        {
            var topChild = list.GetChildAt(0);
            // An empty list has no child at index 0, so the offset falls back to 0.
            int top = topChild?.Top ?? 0;
            position.Set(list.FirstVisiblePosition, top);
        }

        public static void SetSelectionFromTop(this ListView list, ScrollPosition position)
        {
            if (position == null)
                return;

            int pos = position.Position;
            int top = position.Top;
            list.PostDelayed(() => list.SetSelectionFromTop(pos, top), 100);
        }

        public static void SetSelectionFromTop(this ListView list, ScrollPosition position, System.Action onScrollComplete)
        {
            if (position == null)
                return;

            int pos = position.Position;
            int top = position.Top;
            list.PostDelayed(() => {
                list.SetSelectionFromTop(pos, top);
                list.Post(onScrollComplete);
            }, 50);
        }

        public static void SmoothScrollToPositionFromTop(this ListView list, ScrollPosition position)
        {
            if (position == null)
                return;

            // The offset is reduced by the list's top padding, so a saved Top of 40 with padding
            // 10 scrolls with offset 30.
            list.SmoothScrollToPositionFromTop(position.Position, position.Top - list.PaddingTop);
        }
    }
}
