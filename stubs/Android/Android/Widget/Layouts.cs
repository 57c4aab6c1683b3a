// Stand-in for Android.Widget's layouts and simple views: LinearLayout (with weights), FrameLayout, RelativeLayout, ScrollView, ImageView, ProgressBar, DatePicker.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var a = attrs as XmlAttributeSet;
            // Only the orientation attribute is read from XML here, unlike Android, which also
            // reads attributes such as gravity and weightSum.
            if (a?.Get("orientation") == "vertical") Orientation = Orientation.Vertical;
        }
        /// <summary>
        /// The default style attribute is ignored here; Android applies it when reading the view's
        /// attributes.
        /// </summary>
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Orientation Orientation { get; set; }
        /// <summary>
        /// Empty in this stub, so gravity has no effect on where children go, unlike Android, where
        /// it moves the children inside the layout.
        /// </summary>
        public void SetGravity(GravityFlags gravity) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p == null ? new LayoutParams(-2, -2) : p is MarginLayoutParams m ? new LayoutParams(m) : new LayoutParams(p);
        internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        internal override (int l, int t, int r, int b) ChildBox(View child)
        {
            bool v = Orientation == Orientation.Vertical;
            int inner = v ? Height - PaddingTop - PaddingBottom : Width - PaddingLeft - PaddingRight;
            int cross = v ? Width - PaddingLeft - PaddingRight : Height - PaddingTop - PaddingBottom;
            var kids = Children.Where(c => c.Visibility != ViewStates.Gone).ToList();
            float W(View c) => (c.LayoutParameters as LayoutParams)?.Weight ?? 0;
            int fixedSum = kids.Where(c => W(c) <= 0).Sum(c => c.Measure1(!v, inner) + Margins(c, !v));
            float total = kids.Sum(W);
            int left = Math.Max(0, inner - fixedSum), pos = v ? PaddingTop : PaddingLeft;
            foreach (var c in kids)
            {
                var m = c.LayoutParameters as MarginLayoutParams;
                int before = v ? m?.TopMargin ?? 0 : m?.LeftMargin ?? 0;
                int size = W(c) > 0 ? (int)(left * W(c) / total) + Math.Max(0, v ? c.LayoutParameters.Height : c.LayoutParameters.Width) : c.Measure1(!v, Math.Max(0, inner - (pos - (v ? PaddingTop : PaddingLeft))));
                int cs = c.Measure1(v, Math.Max(0, cross - Margins(c, v)));
                int start = pos + before, cstart = (v ? PaddingLeft + (m?.LeftMargin ?? 0) : PaddingTop + (m?.TopMargin ?? 0));
                if (c == child) return v ? (cstart, start, cstart + cs, start + size) : (start, cstart, start + size, cstart + cs);
                pos = start + size + (v ? m?.BottomMargin ?? 0 : m?.RightMargin ?? 0);
            }
            return (0, 0, 0, 0);
        }
        internal override int WrapHeight => Orientation == Orientation.Vertical
            ? PaddingTop + PaddingBottom + Children.Where(c => c.Visibility != ViewStates.Gone).Sum(c => c.Measure1(false, Resources.DisplayMetrics.HeightPixels) + Margins(c, false)) : base.WrapHeight;
        internal override int WrapWidth => Orientation == Orientation.Horizontal
            ? PaddingLeft + PaddingRight + Children.Where(c => c.Visibility != ViewStates.Gone).Sum(c => c.Measure1(true, Resources.DisplayMetrics.WidthPixels) + Margins(c, true)) : base.WrapWidth;

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            public LayoutParams(MarginLayoutParams source) : base(source) { if (source is LayoutParams l) { Weight = l.Weight; Gravity = l.Gravity; } }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var w = (attrs as XmlAttributeSet)?.Get("layout_weight");
                if (w != null) Weight = float.Parse(w, System.Globalization.CultureInfo.InvariantCulture);
            }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p == null ? new LayoutParams(-1, -1) : p is MarginLayoutParams m ? new LayoutParams(m) : new LayoutParams(p);
        internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            public LayoutParams(MarginLayoutParams p) : base(p) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p == null ? new LayoutParams(-2, -2) : p is MarginLayoutParams m ? new LayoutParams(m) : new LayoutParams(p);
        internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            public LayoutParams(MarginLayoutParams p) : base(p) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
        }
    }

    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal override (int l, int t, int r, int b) ChildBox(View child)
        {
            var b = base.ChildBox(child); var h = child.LayoutParameters.Height;
            return (b.l, b.t, b.r, b.t + (h >= 0 ? h : Math.Max(h == -1 ? b.b - b.t : 0, child.WrapHeight)));
        }
    }

    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public Drawable Drawable { get; private set; }
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        /// <summary>
        /// The wrap size is a fixed 48dp here whatever drawable is set, unlike Android, where it
        /// follows the drawable's intrinsic size.
        /// </summary>
        internal override int WrapWidth => (int)(48 * Resources.DisplayMetrics.Density);
        internal override int WrapHeight => (int)(48 * Resources.DisplayMetrics.Density);
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        /// <summary>
        /// Any value is kept here, unlike Android, which clamps the progress to the bar's range up
        /// to Max.
        /// </summary>
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
        internal override int WrapWidth => (int)(48 * Resources.DisplayMetrics.Density);
        internal override int WrapHeight => (int)(48 * Resources.DisplayMetrics.Density);
    }

    public partial class DatePicker : FrameLayout
    {
        DateTime date = DateTime.Today;
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Year => date.Year;
        public int Month => date.Month - 1;
        public int DayOfMonth => date.Day;
        // Xamarin's DateTime converts the 1-12 month of .NET to Android's 0-11.
        public DateTime DateTime { get => date; set => UpdateDate(value.Year, value.Month - 1, value.Day); }
        // Android's calendar is lenient: month 12 is January of the next year.
        public void UpdateDate(int year, int month, int dayOfMonth) => date = new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1);
    }
}
