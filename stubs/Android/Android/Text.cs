// Stand-in for Android.Text, Android.Text.Method and Android.Text.Style: spannable strings keep
// their text and spans; HTML is reduced to its text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Views;

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
    }

    public interface IEditable : ISpannable
    {
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }

    /// <summary>Text with spans; the text is what reads back.</summary>
    public abstract class SpannableStringInternal : Java.Lang.Object, ISpannable
    {
        internal readonly StringBuilder Builder = new StringBuilder();
        internal readonly List<(Java.Lang.Object What, int Start, int End)> Spans = new List<(Java.Lang.Object, int, int)>();

        public int Length() => Builder.Length;
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end));
        public IEnumerator<char> GetEnumerator() => Builder.ToString().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => Builder.ToString();
    }

    public class SpannableString : SpannableStringInternal
    {
        public SpannableString(Java.Lang.ICharSequence source) : this(source?.ToString())
        {
        }

        public SpannableString(string source)
        {
            Builder.Append(source);
        }
    }

    public class SpannableStringBuilder : SpannableStringInternal, IEditable
    {
        public SpannableStringBuilder Append(Java.Lang.ICharSequence text)
        {
            var offset = Builder.Length;
            if (text is SpannableStringInternal spanned)
            {
                foreach (var span in spanned.Spans)
                {
                    Spans.Add((span.What, span.Start + offset, span.End + offset));
                }
            }
            Builder.Append(text?.ToString());
            return this;
        }

        public SpannableStringBuilder Append(string text)
        {
            Builder.Append(text);
            return this;
        }
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            return new SpannableString(WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", "")));
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class TextPaint : Paint
    {
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    public class BaseMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }

    public class ScrollingMovementMethod : BaseMovementMethod
    {
    }

    public class LinkMovementMethod : ScrollingMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    public abstract class ClickableSpan : CharacterStyle
    {
        protected ClickableSpan()
        {
        }

        public abstract void OnClick(View widget);

        public override void UpdateDrawState(TextPaint ds)
        {
        }
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public int ForegroundColor { get; }

        public override void UpdateDrawState(TextPaint tp)
        {
        }
    }

    public class UnderlineSpan : CharacterStyle
    {
        public override void UpdateDrawState(TextPaint tp)
        {
        }
    }

    public abstract class MetricAffectingSpan : CharacterStyle
    {
        protected MetricAffectingSpan()
        {
        }

        public abstract void UpdateMeasureState(TextPaint p);
    }
}
