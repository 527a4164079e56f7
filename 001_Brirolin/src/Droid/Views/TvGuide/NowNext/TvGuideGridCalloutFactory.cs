/*
 * Shows a full-screen overlay that covers the activity in a background colour except for a
 * circular hole over a grid button, and animates it in and out. CalloutBackgroundView paints that
 * colour into an offscreen bitmap, optionally adds a ring in a border colour, then erases a disc
 * so whatever lies beneath shows through. TvGuideGridCalloutFactory.Show measures the button on
 * screen, inflates a layout holding that view, and sets the hole's centre and radius. It then
 * places guidelines and scroll padding relative to the hole and adds the layout to the activity's
 * decor view. IsShowing and Close find the overlay by its root id there, and Close removes it only
 * once its out-animation ends. On API 21 and later both directions use a circular reveal centred
 * on the hole, and older versions fade alpha instead.
 */
using System;

using Android.App;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Constraints;
using Android.Support.V4.View.Animation;
using Android.Util;
using Android.Views;
using Android.Widget;

using Brirolin.Droid.Views;

using Java.Lang;

using static Android.Support.V4.View.Animation.FastOutLinearInInterpolator;
using static Android.Views.ViewAnimationUtils;
using static Android.Views.ViewGroup;

namespace Brirolin.Droid.Views.TvGuide.NowNext
{
    /// <summary>
    /// The Register attribute gives the class this Java name, so layout XML can refer to the view
    /// by it.
    /// </summary>
    [Register("brirolin.droid.controls.CalloutBackgroundView")]
    public class CalloutBackgroundView : View
    {
        /// <summary>
        /// Offscreen buffer and a canvas over it, both recreated in OnSizeChanged; drawing through
        /// them lets the Clear-mode paint leave truly transparent pixels that are then composited
        /// onto the view.
        /// </summary>
        private Bitmap _bitmap;
        private Canvas _canvas;
        private Paint _eraser;
        private Paint _border;

        /// <summary>
        /// Each property setter below calls Invalidate, so any change repaints the view on its next
        /// draw pass.
        /// </summary>
        private int _calloutRadius;
        public int CalloutRadius
        {
            get    { return _calloutRadius; }
            set    { _calloutRadius = value; Invalidate(); }
        }

        private int _calloutCenterX;
        public int CalloutCenterX
        {
            get { return _calloutCenterX; }
            set { _calloutCenterX = value; Invalidate(); }
        }

        private int _calloutCenterY;
        public int CalloutCenterY
        {
            get { return _calloutCenterY; }
            set { _calloutCenterY = value; Invalidate(); }
        }

        private Color _calloutBackgroundColor;
        public Color CalloutBackgroundColor
        {
            get { return _calloutBackgroundColor; }
            set { _calloutBackgroundColor = value; Invalidate(); }
        }

        private int _calloutBorderWidth;
        public int CalloutBorderWidth
        {
            get { return _calloutBorderWidth; }
            set { _calloutBorderWidth = value; Invalidate(); }
        }

        private Color _calloutBorderColor;
        public Color CalloutBorderColor
        {
            get { return _calloutBorderColor; }
            set { _calloutBorderColor = value; Invalidate(); }
        }

        #region Constructors

        /// <summary>
        /// Runtime constructor used when wrapping an existing Java instance; it does not call Init.
        /// </summary>
        protected CalloutBackgroundView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public CalloutBackgroundView(Context context) : base(context)
        {
            Init(context, null);
        }

        public CalloutBackgroundView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public CalloutBackgroundView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context, attrs);
        }

        #endregion Constructors

        private void Init(Context context, IAttributeSet attrs)
        {
            // Turns off the will-not-draw flag so OnDraw is called, and makes the view clickable
            // so it handles touches itself.
            SetWillNotDraw(false);
            Clickable = true;

            _eraser = new Paint();
            // Clear mode sets every pixel this paint covers to fully transparent, which cuts the
            // hole out of the buffer.
            _eraser.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));
            _eraser.AntiAlias = true;

            _border = new Paint();
            _border.AntiAlias = true;
            // The border is a filled disc; it only looks like a ring because the smaller clear
            // disc is drawn over its middle.
            _border.SetStyle(Paint.Style.Fill);

            // Defaults for views created from code: no hole (radius 0), no border, black
            // background.
            if (attrs == null)
            {
                _calloutCenterX = 0;
                _calloutCenterY = 0;
                _calloutRadius = 0;
                _calloutBorderWidth = 0;
                _calloutBorderColor = Color.Transparent;
                _calloutBackgroundColor = Color.Black;
            }
            else
            { 
                // Reads dimensions as whole pixels and colours from XML, using the same defaults
                // as the code path; the typed array is recycled once read.
                var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CalloutBackgroundView, 0, 0);

                _calloutCenterX        = a.GetDimensionPixelSize(Resource.Styleable.CalloutBackgroundView_calloutCenterXOffset, 0);
                _calloutCenterY        = a.GetDimensionPixelSize(Resource.Styleable.CalloutBackgroundView_calloutCenterYOffset, 0);
                _calloutRadius         = a.GetDimensionPixelSize(Resource.Styleable.CalloutBackgroundView_calloutRadius, 0);
                _calloutBorderWidth    = a.GetDimensionPixelSize(Resource.Styleable.CalloutBackgroundView_calloutBorderWidth, 0);

                _calloutBorderColor     = a.GetColor(Resource.Styleable.CalloutBackgroundView_calloutBorderColor, (int)Color.Transparent);
                _calloutBackgroundColor = a.GetColor(Resource.Styleable.CalloutBackgroundView_calloutBackgroundColor, (int)Color.Black);

                a.Recycle();
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // The old bitmap is recycled before a new one matching the new size is made; OnDraw
            // draws into the bitmap and canvas created here.
            _bitmap?.Recycle();
            _bitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
            _canvas = new Canvas(_bitmap);

            base.OnSizeChanged(w, h, oldw, oldh);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            
            // Each frame is repainted from scratch in a fixed order: background, border disc,
            // clear disc. For example, radius 24 and border 2 give a 26 px border disc with a 24
            // px hole, leaving a 2 px ring.
            _bitmap.EraseColor((int)Color.Transparent);
            _canvas.DrawColor(_calloutBackgroundColor);

            if (CalloutBorderWidth > 0 && CalloutBorderColor != Color.Transparent)
            {
                _border.Color = CalloutBorderColor;
                _canvas.DrawCircle(_calloutCenterX, _calloutCenterY, _calloutRadius + _calloutBorderWidth, _border);
            }

            _canvas.DrawCircle(_calloutCenterX, _calloutCenterY, _calloutRadius, _eraser);

            // The finished buffer, hole included, is copied onto the view's canvas at its top-left
            // corner.
            canvas.DrawBitmap(_bitmap, 0, 0, null);
        }
    }

    public static class TvGuideGridCalloutFactory
    {
        /// <summary>
        /// The callout is at least 48 dp wide; 4 dp is an extra left offset used for the button
        /// guideline in Show.
        /// </summary>
        const int CalloutMinimumWidthDp = 48;
        const int ButtonPaddingFixDp    = 4;

        const int InAnimationDurationMs  = 500;
        const int OutAnimationDurationMs = 400; 

        #region Show 
        /// <summary>
        /// Returns without doing anything if the activity or its decor view is missing.
        /// </summary>
        public static void Show(Activity activity, ImageButton gridButton, bool animate = true)
        {
            var decorView = activity?.Window?.DecorView as ViewGroup;
            if (decorView == null) return;

            var gridButtonRect = new Rect();
            // GetDrawingRect gives the button's own size, while GetLocationOnScreen fills the
            // array with the screen X and Y of its top-left corner.
            gridButton.GetDrawingRect(gridButtonRect);

            var gridButtonLocation = new int[2];
            gridButton.GetLocationOnScreen(gridButtonLocation);

            var gridButtonWidthPx   = gridButtonRect.Width();
            var gridButtonCenterXPx = gridButtonWidthPx / 2;

            var calloutCenterX      = gridButtonLocation[0] + gridButtonCenterXPx; 
            var calloutCenterY      = gridButtonLocation[1] + gridButtonCenterXPx;

            // The diameter is the larger of the button width and 48 dp. For a 40 px button at
            // density 2, 48 dp is 96 px, so the diameter is 96 and the radius 48.
            var calloutMinimumWidthPx = System.Math.Max(gridButtonWidthPx, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, CalloutMinimumWidthDp, activity.Resources.DisplayMetrics));
            var calloutMinimumRadiusPx = calloutMinimumWidthPx / 2;

            var li       = LayoutInflater.FromContext(activity);
            var root     = li.Inflate(Resource.Layout.TvGuideGridButtonSelector, null);
            var callout  = root.FindViewById<CalloutBackgroundView>(Resource.Id.calloutBackground);

            callout.CalloutCenterX = calloutCenterX;
            callout.CalloutCenterY = calloutCenterY;
            callout.CalloutRadius  = calloutMinimumRadiusPx;

            // Left edge of the ring: centre minus radius minus border width. With centre 300,
            // radius 48 and border 4 this is 248; at density 2 the 4 dp offset is 8 px, so
            // buttonStart is 240.
            var buttonEdgeLeft      = callout.CalloutCenterX - callout.CalloutRadius - callout.CalloutBorderWidth;
            var buttonPaddingFixPx  = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ButtonPaddingFixDp, activity.Resources.DisplayMetrics);
            var buttonStart         = buttonEdgeLeft - buttonPaddingFixPx;

            var layout          = root.FindViewById<ConstraintLayout>(Resource.Id.tvGuideGridSelectorLayout);
            // The layout's constraints are copied, the two guideline offsets are changed, and
            // ApplyTo writes the result back to the layout.
            var constraintSet   = new ConstraintSet();
            constraintSet.Clone(layout);
            constraintSet.SetGuidelineBegin(Resource.Id.tvGuideGridSelectorGuidelineStart, buttonEdgeLeft);
            constraintSet.SetGuidelineBegin(Resource.Id.tvGuideGridSelectorGuidelineButtonStart, buttonStart);
            constraintSet.ApplyTo(layout);
            
            var scroll = root.FindViewById<ScrollView>(Resource.Id.tvGuideGridSelectorScroll);
            // The top padding starts the scroll content just below the bottom of the ring.
            scroll.SetPadding(0, callout.CalloutCenterY + callout.CalloutRadius + callout.CalloutBorderWidth, 0, 0);

            var rootParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

            ((ViewGroup)activity.Window.DecorView).AddView(root, rootParams);

            // The cancel button runs the same animated Close as any other caller.
            var cancelButton = root.FindViewById<Button>(Resource.Id.tvGuideGrideSelectorCancelButton);
            cancelButton.Click += (sender, e) => { Close(activity); };

            if (!animate)
            {
                root.Visibility = ViewStates.Visible;
                return;
            }

            Animator animator;

            // API 21 is where ViewAnimationUtils.CreateCircularReveal is available; older versions
            // animate alpha from 0 to 1 instead.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                var finalRadius = ComputeFinalRevealRadius(activity, calloutCenterX, calloutCenterY);
                animator = CreateCircularReveal(root, calloutCenterX, calloutCenterY, 0, finalRadius);
            }
            else
            {
                var alphaAnimator = ValueAnimator.OfFloat(0, 1);
                alphaAnimator.Update += (s, e) => root.Alpha = (float)e.Animation.AnimatedValue;                
                animator = alphaAnimator;
            }
                
            animator.SetInterpolator(new LinearOutSlowInInterpolator());
            animator.SetDuration(InAnimationDurationMs);

            // The root is made visible just before the animator starts, so the reveal or fade is
            // seen from its first frame.
            root.Visibility = ViewStates.Visible;
            animator.Start();
        }

        /// <summary>
        /// Returns the distance from the centre to the bottom-right corner of the display. For a
        /// 1080×1920 display and centre (300, 200), that is hypot(780, 1720) ≈ 1888.6.
        /// </summary>
        private static float ComputeFinalRevealRadius(Context context, int centerX, int centerY)
        { 
            var m  = context.Resources.DisplayMetrics;
            var w  = m.WidthPixels - centerX;
            var h  = m.HeightPixels - centerY;
            return (float)Java.Lang.Math.Hypot(w, h);
        }
        #endregion Show

        /// <summary>
        /// True as soon as Show has added the overlay, and stays true until Close's animation ends
        /// and removes it.
        /// </summary>
        public static bool IsShowing(Activity activity)
        {
            var decorView = activity?.Window?.DecorView as ViewGroup;
            var root = decorView?.FindViewById<View>(Resource.Id.tvGuideGridSelectorRoot);
            return root != null;
        }

        #region Close
        public static void Close(Activity activity)
        {
            var decorView  = activity?.Window?.DecorView as ViewGroup;
            var root       = decorView?.FindViewById<View>(Resource.Id.tvGuideGridSelectorRoot);

            if (root == null) return;

            Animator animator;

            // The callout's stored centre is reused, so the overlay shrinks back to the same point
            // it grew from, with the same radius computation as Show.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                var callout       = root.FindViewById<CalloutBackgroundView>(Resource.Id.calloutBackground);
                var calloutCenterX = callout.CalloutCenterX;
                var calloutCenterY = callout.CalloutCenterY;
                var finalRadius    = ComputeFinalRevealRadius(activity, calloutCenterX, calloutCenterY);

                animator = CreateCircularReveal(root, calloutCenterX, calloutCenterY, finalRadius, 0);
            }
            else
            {
                var alphaAnimator = ValueAnimator.OfFloat(1, 0);
                alphaAnimator.Update += (s, e) => root.Alpha = (float)e.Animation.AnimatedValue;
                animator = alphaAnimator;
            }

            // Removal waits for the animation to end, so the overlay stays in the decor view while
            // it animates out.
            animator.AnimationEnd += (sender, e) => { decorView.RemoveView(root); };
            // The exit uses an accelerating curve and runs for 400 ms, shorter than the 500 ms
            // entry.
            animator.SetInterpolator(new FastOutLinearInInterpolator());
            animator.SetDuration(OutAnimationDurationMs);

            animator.Start();
        }
        #endregion Close
    }
}
