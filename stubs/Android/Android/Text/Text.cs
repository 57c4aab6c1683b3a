// Stand-in for Android.Text and Android.Text.Style: spannable text with spans, TextUtils.TruncateAt, input types, TextPaint, TypefaceSpan.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;

namespace Android.Text
{
    [Flags] public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    public static partial class TextUtils
    {
        public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3 }
    }

    public partial class TextPaint : Paint { }

    public partial class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string text;
        internal readonly List<(Java.Lang.Object span, int start, int end, SpanTypes flags)> Spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();
        public SpannableString(string source) { text = source ?? ""; }
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > text.Length || start > end) throw new Java.Lang.IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
            Spans.Add((what, start, end, flags));
        }
        public char CharAt(int index) => text[index];
        public int Length() => text.Length;
        public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(text.Substring(start, end - start));
        public override string ToString() => text;
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();
    }
}

namespace Android.Text.Style
{
    public abstract partial class MetricAffectingSpan : Java.Lang.Object
    {
        protected MetricAffectingSpan() { }
        protected MetricAffectingSpan(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public abstract void UpdateMeasureState(TextPaint p);
        public virtual void UpdateDrawState(TextPaint tp) { }
    }

    public partial class TypefaceSpan : MetricAffectingSpan
    {
        public TypefaceSpan(string family) { }
        public TypefaceSpan(Parcel src) { }
        protected TypefaceSpan(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override void UpdateMeasureState(TextPaint paint) { }
        public override void UpdateDrawState(TextPaint ds) { }
    }
}
