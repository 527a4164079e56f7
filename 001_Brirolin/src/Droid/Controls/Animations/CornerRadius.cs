using Android.Support.Transitions;

namespace Brirolin.Droid.Controls.Animations
{
    /// <summary>
    /// Transition of a target's MorphDrawable corner radius; it is added to a TransitionSet beside
    /// ChangeBounds and Recolor.
    /// </summary>
    public class CornerRadius : Transition
    {
    }
}
