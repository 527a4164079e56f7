using Android.Graphics.Drawables;

namespace Brirolin.Droid.Controls.Animations
{
    /// <summary>
    /// Rounded-rectangle background whose fill colour and corner radius the CornerRadius and
    /// Recolor transitions animate between the collapsed and expanded calendar.
    /// </summary>
    public class MorphDrawable : Drawable
    {
        public int Color { get; set; }

        public float CornerRadius { get; set; }

        public MorphDrawable(int color, float cornerRadius)
        {
            Color = color;
            CornerRadius = cornerRadius;
        }
    }
}
