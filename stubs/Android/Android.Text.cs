// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;

namespace Android.Text
{
    public class TextPaint : Android.Graphics.Paint
    {
    }

    public abstract class Layout : Java.Lang.Object
    {
        public sealed class Alignment : Java.Lang.Object
        {
            public static readonly Alignment AlignNormal = new Alignment();
        }
    }

    /// <summary>Text laid out to a width; there are no fonts here, so it has no height.</summary>
    public class StaticLayout : Layout
    {
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
        {
            Width = width;
        }

        public int Width { get; }
        public int Height => 0;
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 0x1,
        ClassNumber = 0x2,
        ClassPhone = 0x3,
        TextVariationEmailAddress = 0x20,
        TextVariationPersonName = 0x60,
        TextVariationPostalAddress = 0x70,
        TextFlagCapSentences = 0x4000,
        TextFlagCapWords = 0x2000,
        TextFlagAutoCorrect = 0x8000,
        TextFlagAutoComplete = 0x10000,
        TextFlagMultiLine = 0x20000,
        TextFlagImeMultiLine = 0x40000,
        TextFlagNoSuggestions = 0x80000,
        NumberFlagDecimal = 0x2000,
    }

    [Flags]
    public enum SpanTypes
    {
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }

    public interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    public interface IInputFilter : Android.Runtime.IJavaObject
    {
        /// <summary>What replaces source[start, end) put at dest[dstart, dend), or null to keep it as it is.</summary>
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Upper-cases what is put in.</summary>
    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            string text = source.ToString().Substring(start, end - start);
            return text == text.ToUpperInvariant() ? null : new Java.Lang.String(text.ToUpperInvariant());
        }
    }

    /// <summary>Keeps the text at most max characters long: what is put in is cut to the room left.</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        readonly int max;

        public InputFilterLengthFilter(int max)
        {
            this.max = max;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = max - (dest.Length() - (dend - dstart));
            if (keep >= end - start)
            {
                return null;
            }
            return new Java.Lang.String(keep <= 0 ? "" : source.ToString().Substring(start, keep));
        }
    }

    /// <summary>Characters and the spans (objects marking ranges of them) laid over them, as Android keeps them.</summary>
    public abstract class SpannedBase : Java.Lang.Object, ISpannable
    {
        protected sealed class Span
        {
            public Java.Lang.Object What;
            public int Start;
            public int End;
            public SpanTypes Flags;
        }

        protected System.Text.StringBuilder text;
        protected readonly List<Span> spans = new List<Span>();

        protected SpannedBase(string text)
        {
            this.text = new System.Text.StringBuilder(text ?? "");
        }

        public int Length() => text.Length;

        public char CharAt(int index) => text[index];

        public override string ToString() => text.ToString();

        /// <summary>Sets (or moves) the span; the same object marks one range only.</summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end < start || end > text.Length)
            {
                throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
            }
            spans.RemoveAll(s => s.What == what);
            spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
        }

        /// <summary>
        /// The spans of the type that overlap [start, end]. As on Android, a span that only touches the range at its
        /// edge is left out unless the span or the range is empty.
        /// </summary>
        public Java.Lang.Object[] GetSpans(int start, int end, Class type)
        {
            return spans.Where(s => Of(s, type) && s.Start <= end && s.End >= start
                && !(s.Start != s.End && start != end && (s.Start == end || s.End == start)))
                .Select(s => s.What).ToArray();
        }

        public int GetSpanStart(Java.Lang.Object tag) => spans.FirstOrDefault(s => s.What == tag)?.Start ?? -1;

        public int GetSpanEnd(Java.Lang.Object tag) => spans.FirstOrDefault(s => s.What == tag)?.End ?? -1;

        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => spans.FirstOrDefault(s => s.What == tag)?.Flags ?? 0;

        /// <summary>The first place after start, and before limit, where a span of the type begins or ends; else limit.</summary>
        public int NextSpanTransition(int start, int limit, Class type)
        {
            foreach (Span s in spans.Where(s => Of(s, type)))
            {
                if (s.Start > start && s.Start < limit)
                {
                    limit = s.Start;
                }
                if (s.End > start && s.End < limit)
                {
                    limit = s.End;
                }
            }
            return limit;
        }

        static bool Of(Span span, Class type) => type == null || type.Type.IsInstanceOfType(span.What);
    }

    public class SpannableString : SpannedBase
    {
        public SpannableString(string source) : base(source)
        {
        }

        public SpannableString(ICharSequence source) : base(source?.ToString())
        {
        }
    }

    /// <summary>Text that grows: a span whose end is inclusive grows with what is appended at its end.</summary>
    public class SpannableStringBuilder : SpannedBase
    {
        public SpannableStringBuilder() : base("")
        {
        }

        public SpannableStringBuilder(string text) : base(text)
        {
        }

        public SpannableStringBuilder Append(string text)
        {
            int at = this.text.Length;
            this.text.Append(text);
            foreach (Span span in spans.Where(s => s.End == at && (s.Flags == SpanTypes.InclusiveInclusive || s.Flags == SpanTypes.ExclusiveInclusive)))
            {
                span.End = this.text.Length;
            }
            return this;
        }
    }

    public static class TextUtils
    {
        public static void GetChars(ICharSequence s, int start, int end, char[] dest, int destoff)
        {
            s.ToString().CopyTo(start, dest, destoff, end - start);
        }

        /// <summary>Copies the spans of source[start, end) of the type (all for null) onto dest, shifted to destoff.</summary>
        public static void CopySpansFrom(ISpanned source, int start, int end, Class kind, ISpannable dest, int destoff)
        {
            foreach (Java.Lang.Object span in source.GetSpans(start, end, kind))
            {
                int st = System.Math.Max(source.GetSpanStart(span), start);
                int en = System.Math.Min(source.GetSpanEnd(span), end);
                dest.SetSpan(span, st - start + destoff, en - start + destoff, source.GetSpanFlags(span));
            }
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style)
        {
            Style = style;
        }

        public Android.Graphics.TypefaceStyle Style { get; }
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Android.Graphics.Color color)
        {
            ForegroundColor = color;
        }

        public int ForegroundColor { get; }
    }

    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Android.Graphics.Color color)
        {
            BackgroundColor = color;
        }

        public int BackgroundColor { get; }
    }

    public class UnderlineSpan : CharacterStyle
    {
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod : Android.Runtime.IJavaObject
    {
    }

    /// <summary>Shows each character as a dot; the text itself is kept.</summary>
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    /// <summary>Lets through the accepted characters only; with a sign, one sign at the start; with a decimal point, one point.</summary>
    public class DigitsKeyListener : Java.Lang.Object, IInputFilter
    {
        readonly string accepted;
        readonly bool sign;
        readonly bool decimalPoint;

        DigitsKeyListener(string accepted, bool sign, bool decimalPoint)
        {
            this.accepted = accepted;
            this.sign = sign;
            this.decimalPoint = decimalPoint;
        }

        public static DigitsKeyListener GetInstance(bool sign, bool decimalPoint)
        {
            return new DigitsKeyListener("0123456789" + (sign ? "-+" : "") + (decimalPoint ? "." : ""), sign, decimalPoint);
        }

        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted, false, false);

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            string put = source.ToString().Substring(start, end - start);
            string kept = dest.ToString().Remove(dstart, dend - dstart);
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            bool hasPoint = kept.Contains('.');
            foreach (char c in put)
            {
                if (accepted.IndexOf(c) < 0
                    || (sign && (c == '-' || c == '+') && (dstart + result.Length > 0 || kept.StartsWith("-") || kept.StartsWith("+")))
                    || (decimalPoint && c == '.' && hasPoint))
                {
                    continue;
                }
                hasPoint |= c == '.';
                result.Append(c);
            }
            return result.Length == put.Length ? null : new Java.Lang.String(result.ToString());
        }
    }
}
