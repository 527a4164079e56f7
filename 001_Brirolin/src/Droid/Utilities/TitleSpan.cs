/*
 * Text span that measures and draws its text in the header typeface with subpixel positioning,
 * sharing one typeface across all instances.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace Brirolin.Droid.Utilities
{
    public class TitleSpan : MetricAffectingSpan
    {
        private static Typeface _klavika;

        public TitleSpan()
        {
            LoadTypeface();
        }

        /// <summary>
        /// Caches FontHelper.Header in the static field on first construction so later spans skip
        /// the lookup.
        /// </summary>
        private static void LoadTypeface()
        {
            if (_klavika == null)
            {
                _klavika = FontHelper.Header;
            }
        }


        public override void UpdateMeasureState(TextPaint p)
        {
            p.SetTypeface(_klavika);
            p.Flags |= PaintFlags.SubpixelText;
        }

        public override void UpdateDrawState(TextPaint p)
        {
            p.SetTypeface(_klavika);
            p.Flags |= PaintFlags.SubpixelText;
        }
    }
}
