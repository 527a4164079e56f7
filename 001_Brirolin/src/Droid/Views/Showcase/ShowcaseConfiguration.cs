/*
 * Works out the showcase grid's column count and approximate cell size from the full display width
 * in DisplayMetrics, splitting it into columns of at least 220 dp with a minimum of two.
 */
using Android.Content;

namespace Brirolin.Droid.Views.Showcase
{
    public static class ShowcaseConfiguration
    {
        private const int MinimumColumnCount = 2;
        private const int IdealColumnWidthDp = 220;
        private const float AspectRatio = 1.77f;


        public static int GetShowcaseNumberOfColumns(Context context)
        {
            var availWidthPx = GetAvailableWidthPx(context);
            var availWidthDp = ConvertPxToDp(context, availWidthPx);

            // Integer division truncates. A 1080 px screen at density 3 is 360 dp, and 360 / 220 =
            // 1, which is raised to the minimum of 2; a 1600 dp screen gives 7.
            var cols = System.Math.Max(availWidthDp / IdealColumnWidthDp, MinimumColumnCount);

            return cols;
        }

        public static void GetApproximateShowcaseCellSize(Context context, out int widthPx, out int heightPx)
        {
            var cols = GetShowcaseNumberOfColumns(context);
            var availWidthPx = GetAvailableWidthPx(context);

            widthPx = availWidthPx / cols;
            // With 1080 px and two columns, the width is 540 and the height is 540 / 1.77 = 305
            // after truncation.
            heightPx = (int) (widthPx / AspectRatio);
        }




        private static int ConvertPxToDp(Context context, int pixelValue)
        {
            var dpVal = (int) (pixelValue / context.Resources.DisplayMetrics.Density);
            return dpVal;
        }

        private static int GetAvailableWidthPx(Context context)
        {
            var metrics = context.Resources.DisplayMetrics;
            return metrics.WidthPixels;
        }
    }
}
