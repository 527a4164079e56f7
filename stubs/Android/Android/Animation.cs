// Stand-in for Android.Animation: animators run to their end value at once (on the next loop turn).
using System;
using Android.Runtime;
using Android.Views;
using AndroidStandIn;

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject
    {
    }

    public abstract class Animator : Java.Lang.Object
    {
        public event EventHandler AnimationEnd;
        public abstract Animator SetDuration(long duration);
        public abstract void SetInterpolator(ITimeInterpolator value);

        public virtual void Start()
        {
            Platform.Post(() => AnimationEnd?.Invoke(this, EventArgs.Empty));
        }
    }

    public class ValueAnimator : Animator
    {
        float[] _values;

        public Java.Lang.Object AnimatedValue => new Java.Lang.Object { Value = _values.Length > 0 ? _values[_values.Length - 1] : 0f };
        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { _values = values };
        /// <summary>
        /// The duration is ignored here, so the animator finishes on the next loop turn; Android's
        /// ValueAnimator runs over the given duration, 300 ms by default.
        /// </summary>
        public override Animator SetDuration(long duration) => this;

        public override void SetInterpolator(ITimeInterpolator value)
        {
        }

        public override void Start()
        {
            // Only one Update fires here, with AnimatedValue already at the last value; Android
            // calls update listeners on each frame with the interpolated value.
            Platform.Post(() => Update?.Invoke(this, new AnimatorUpdateEventArgs(this)));
            base.Start();
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }
    }

    public enum LayoutTransitionType
    {
        ChangeAppearing = 0,
        ChangeDisappearing = 1,
        Appearing = 2,
        Disappearing = 3,
    }

    public class LayoutTransition : Java.Lang.Object
    {
        public event EventHandler<EndTransitionEventArgs> EndTransition;

        public void SetDuration(LayoutTransitionType transitionType, long duration)
        {
        }

        public void SetStartDelay(LayoutTransitionType transitionType, long delay)
        {
        }

        /// <summary>A child appeared or went: the change animates to its end at once.</summary>
        internal void Run(ViewGroup container, View view, LayoutTransitionType type)
        {
            Platform.Post(() => EndTransition?.Invoke(this, new EndTransitionEventArgs(this, container, view, type)));
        }

        public class EndTransitionEventArgs : EventArgs
        {
            internal EndTransitionEventArgs(LayoutTransition transition, ViewGroup container, View view, LayoutTransitionType transitionType)
            {
                Transition = transition;
                Container = container;
                View = view;
                TransitionType = transitionType;
            }

            public LayoutTransition Transition { get; }
            public ViewGroup Container { get; }
            public View View { get; }
            public LayoutTransitionType TransitionType { get; }
        }
    }
}
