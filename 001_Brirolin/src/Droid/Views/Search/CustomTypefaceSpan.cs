/*
 * Sets a given typeface on the paint for the text this span covers, in both Android callbacks that
 * read paint state.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Support.V7.App;
using Newtonsoft.Json;

namespace Brirolin.Droid.Views.Search
{
    public class CustomTypefaceSpan : Android.Text.Style.MetricAffectingSpan
    {
        private Android.Graphics.Typeface typeface;

        public CustomTypefaceSpan(Android.Graphics.Typeface typeface)
        {
            this.typeface = typeface;
        }

        public override void UpdateDrawState(Android.Text.TextPaint ds)
        {
            applyCustomTypeFace(ds, typeface);
        }

        /// <summary>
        /// Measuring uses its own paint, so the typeface is set here too; without it, widths and
        /// line breaks would use another font than the one drawn.
        /// </summary>
        public override void UpdateMeasureState(Android.Text.TextPaint paint)
        {
            applyCustomTypeFace(paint, typeface);
        }

        private static void applyCustomTypeFace(Android.Graphics.Paint paint, Android.Graphics.Typeface tf)
        {
            paint.SetTypeface(tf);
        }
    }
}
