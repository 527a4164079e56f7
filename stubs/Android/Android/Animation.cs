// Stand-in for Android.Animation: animators run to their end value at once (on the next loop turn).
using System;
using Android.Runtime;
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
        public override Animator SetDuration(long duration) => this;

        public override void SetInterpolator(ITimeInterpolator value)
        {
        }

        public override void Start()
        {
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

        public class EndTransitionEventArgs : EventArgs
        {
        }
    }
}
