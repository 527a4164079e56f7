/*
 * Loads the header and body typefaces lazily from asset paths supplied by the build config fonts
 * and caches each in a static field. SetTypeFace applies a typeface to a TextView while keeping
 * the view's current style, such as bold or italic. SetHeaderTypeface walks a view tree
 * recursively and applies the header face to every TextView it finds. LoadStyledTitle returns a
 * resource string wrapped in a TitleSpan.
 */
using Android.App;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Brirolin.Droid.Extensions;
using Brirolin.Shared.Interfaces;
using System;

namespace Brirolin.Droid.Utilities
{
    [Obsolete("Use 'fontFamily' property on views instead.")]
    public static class FontHelper
    {
        /// <summary>
        /// The font paths are read once, when the type is first initialized, from the application
        /// context.
        /// </summary>
        private static readonly IFonts Fonts = Application
            .Context
            .WithBuildConfig()
            .Fonts;

        static Typeface _header;
        static Typeface _body;
        public static Typeface Header
        {
            // The first access reads the asset file; later accesses reuse the cached Typeface.
            get { return _header ?? (_header = Typeface.CreateFromAsset(Application.Context.Assets, Fonts.Header)); }
        }
        public static Typeface Body
        {
            get { return _body ?? (_body = Typeface.CreateFromAsset(Application.Context.Assets, Fonts.Body)); }
        }

        public static void SetTypeFace(Typeface t, TextView v)
        {
            if (t != null && null != v)
            {
                try
                {
                    // The current style is kept, and a view with no typeface falls back to Normal.
                    var style = v.Typeface?.Style ?? TypefaceStyle.Normal;
                    v.SetTypeface(t, style);
                }
                catch (System.Exception)
                {
                    // Failures are only logged, so the view keeps its previous typeface.
                    Log.Info("FontHelper", "Failed to load or set font: " + t);
                }
            }
        }

        public static ICharSequence LoadStyledTitle(int resId)
        {
            var raw = Application.Context.GetString(resId);
            var t = new SpannableString(raw);
            t.SetSpan(new TitleSpan(), 0, t.Length(), SpanTypes.ExclusiveInclusive);
            return t;
        }

        public static void SetHeaderTypeface(ViewGroup viewgroup)
        {
            for (int i = 0; i < viewgroup.ChildCount; i++)
            {
                var child = viewgroup.GetChildAt(i);
                // Subclasses of TextView, such as Button and EditText, match here and get the
                // header face. Their children are not searched.
                var textview = child as TextView;
                if (null != textview)
                {
                    SetTypeFace(Header, textview);
                }
                else if (child is ViewGroup)
                {
                    SetHeaderTypeface((ViewGroup)child);
                }
            }

        }




    }
}
