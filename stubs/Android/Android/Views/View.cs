// Stand-in for Android.Views.View and ViewGroup: state, events, touch dispatch, id lookup and a simple layout for sizes and positions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterHorizontal = 1, CenterVertical = 16, Center = 17, Start = 8388611, End = 8388613, FillHorizontal = 7, FillVertical = 112, Fill = 119 }

    public interface IViewParent : IJavaObject { }

    public partial class View : Java.Lang.Object
    {
        static View focused;
        ViewStates visibility;
        bool enabled = true;
        internal bool IsDecor;
        float? x, y;
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { ApplyViewAttrs(attrs); }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) { }

        internal void ApplyViewAttrs(IAttributeSet attrs)
        {
            if (!(attrs is XmlAttributeSet a)) return;
            var id = a.Get("id"); if (id != null) Id = ResTable.RefId(id);
            var vis = a.Get("visibility"); if (vis != null) visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public virtual int Id { get; set; }
        public virtual ViewStates Visibility { get => visibility; set { visibility = value; } }
        public virtual bool Enabled { get => enabled; set => enabled = value; }
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public Drawable Background { get; set; }
        /// <summary>
        /// Padding is always 0 in this stub, unlike Android, which takes it from the XML padding
        /// attributes and from SetPadding.
        /// </summary>
        public int PaddingLeft { get; }
        public int PaddingTop { get; }
        public int PaddingRight { get; }
        public int PaddingBottom { get; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public View RootView { get { var v = this; while (v.Parent is View p) v = p; return v; } }
        public bool IsShown { get { for (View v = this; v != null; v = v.Parent as View) { if (v.visibility != ViewStates.Visible) return false; if (v.IsDecor) return true; } return false; } }
        public bool HasFocus => focused == this;
        public bool HasOnClickListeners => click != null;
        public bool IsInEditMode => false;

        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        public void SetX(float v) => x = v;
        public void SetY(float v) => y = v;
        public float GetX() => x ?? Left;
        public float GetY() => y ?? Top;
        /// <summary>
        /// Does nothing in this stub, unlike Android, which schedules a redraw. Sizes and positions
        /// here are worked out afresh on each read.
        /// </summary>
        public void Invalidate() { }
        /// <summary>
        /// Ignores both arguments in this stub, unlike Android, which scrolls the view's content to
        /// that offset.
        /// </summary>
        public void ScrollTo(int x, int y) { }
        /// <summary>
        /// Always null in this stub, unlike Android, which gives the window's token once the view
        /// is attached.
        /// </summary>
        public Android.OS.IBinder WindowToken => null;
        /// <summary>
        /// Does nothing in this stub, unlike Android, which schedules a new measure and layout
        /// pass.
        /// </summary>
        public void RequestLayout() { }
        public bool Post(Action action) { Host.Host.Loop.Post(action, 0, null); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Host.Host.Loop.Post(action, delayMillis, null); return true; }
        public virtual void OnFinishInflate() { }

        // --- focus ---
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        /// <summary>
        /// Always succeeds in this stub, ignoring Focusable and visibility, unlike Android, which
        /// returns false when the view cannot take focus.
        /// </summary>
        public bool RequestFocus()
        {
            if (focused == this) return true;
            var old = focused; focused = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }
        public void ClearFocus() { if (focused != this) return; focused = null; FocusChange?.Invoke(this, new FocusChangeEventArgs(false)); }
        // a window that goes away takes its focus with it, without focus events (focus is per window on Android)
        internal static void DropFocusIn(View root) { for (var v = focused; v != null; v = v.Parent as View) if (v == root) { focused = null; return; } }

        // --- click and touch ---
        EventHandler click;
        public event EventHandler Click { add { click += value; Clickable = true; } remove { click -= value; } }
        public event EventHandler<TouchEventArgs> Touch;
        public virtual bool PerformClick()
        {
            if (click == null) return false;
            click(this, EventArgs.Empty);
            return true;
        }
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null && enabled)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable) return false;
            if (e.Action == MotionEventActions.Up && enabled) PerformClick();
            return true;
        }

        // --- lookup ---
        public View FindViewById(int id) => id == 0 || id == -1 ? null : FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
        internal IEnumerable<View> Walk() { yield return this; if (this is ViewGroup g) foreach (var c in g.Children) foreach (var d in c.Walk()) yield return d; }

        // --- layout (a simple measure: explicit sizes, match_parent, wrap_content, LinearLayout weights) ---
        internal virtual int WrapWidth => 0;
        internal virtual int WrapHeight => 0;
        public int Width => (int)(Right - Left);
        public int Height => (int)(Bottom - Top);
        public int Left => (Parent as ViewGroup)?.ChildBox(this).l ?? 0;
        public int Top => (Parent as ViewGroup)?.ChildBox(this).t ?? 0;
        public int Right => Parent is ViewGroup g ? g.ChildBox(this).r : RootSize(true);
        public int Bottom => Parent is ViewGroup g ? g.ChildBox(this).b : RootSize(false);
        int RootSize(bool w) { var dm = Resources.DisplayMetrics; return IsDecor ? (w ? dm.WidthPixels : dm.HeightPixels) : (w ? Measure1(true, dm.WidthPixels) : Measure1(false, dm.HeightPixels)); }
        internal int Measure1(bool w, int avail)
        {
            var lp = LayoutParameters; int s = lp == null ? -2 : w ? lp.Width : lp.Height;
            if (s >= 0) return s;
            if (s == -1) return avail;
            return Math.Min(avail, w ? WrapWidth : WrapHeight);
        }
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var dm = Resources.DisplayMetrics;
            MeasuredWidth = MeasureSpecSize(widthMeasureSpec, WrapWidth, dm.WidthPixels);
            MeasuredHeight = MeasureSpecSize(heightMeasureSpec, WrapHeight, dm.HeightPixels);
        }
        static int MeasureSpecSize(int spec, int wrap, int screen)
        {
            int mode = (int)((uint)spec >> 30), size = spec & 0x3fffffff;
            if (spec < 0 && spec >= -2) return spec == -1 ? screen : wrap;
            return mode == 1 ? size : mode == 2 ? Math.Min(size, wrap) : wrap;
        }
        public void GetLocationOnScreen(int[] location)
        {
            float lx = 0, ly = 0;
            for (View v = this; v != null; v = v.Parent as View) { lx += v.GetX(); ly += v.GetY(); }
            location[0] = (int)lx; location[1] = (int)ly;
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public partial class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public int ChildCount => Children.Count;
        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;
        public void AddView(View child) => AddView(child, -1);
        public void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, -1); }
        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (child.LayoutParameters == null || !CheckLayoutParams(child.LayoutParameters)) child.LayoutParameters = GenerateLayoutParams(child.LayoutParameters);
            child.Parent = this;
            if (index < 0 || index > Children.Count) Children.Add(child); else Children.Insert(index, child);
        }
        public virtual void RemoveView(View child) { if (Children.Remove(child)) child.Parent = null; }
        public virtual void RemoveAllViews() { foreach (var c in Children) c.Parent = null; Children.Clear(); }
        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var c in Children) { var v = c.FindViewTraversal(id); if (v != null) return v; }
            return null;
        }

        // layout params of this group's type, from XML attributes or from other params
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);
        internal virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p == null ? new MarginLayoutParams(-2, -2) : p is MarginLayoutParams m ? new MarginLayoutParams(m) : new MarginLayoutParams(p);
        internal virtual bool CheckLayoutParams(LayoutParams p) => p is MarginLayoutParams;

        internal virtual (int l, int t, int r, int b) ChildBox(View child)
        {
            var m = child.LayoutParameters as MarginLayoutParams;
            int ml = m?.LeftMargin ?? 0, mt = m?.TopMargin ?? 0, mr = m?.RightMargin ?? 0, mb = m?.BottomMargin ?? 0;
            int w = child.Measure1(true, Math.Max(0, Width - PaddingLeft - PaddingRight - ml - mr));
            int h = child.Measure1(false, Math.Max(0, Height - PaddingTop - PaddingBottom - mt - mb));
            return (PaddingLeft + ml, PaddingTop + mt, PaddingLeft + ml + w, PaddingTop + mt + h);
        }
        internal override int WrapWidth => PaddingLeft + PaddingRight + (Children.Where(c => c.Visibility != ViewStates.Gone).Select(c => c.Measure1(true, Resources.DisplayMetrics.WidthPixels) + Margins(c, true)).DefaultIfEmpty(0).Max());
        internal override int WrapHeight => PaddingTop + PaddingBottom + (Children.Where(c => c.Visibility != ViewStates.Gone).Select(c => c.Measure1(false, Resources.DisplayMetrics.HeightPixels) + Margins(c, false)).DefaultIfEmpty(0).Max());
        internal static int Margins(View c, bool w) => c.LayoutParameters is MarginLayoutParams m ? (w ? m.LeftMargin + m.RightMargin : m.TopMargin + m.BottomMargin) : 0;

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
            public LayoutParams(Context c, IAttributeSet attrs)
            {
                var a = attrs as XmlAttributeSet;
                Width = ResTable.LayoutSize(a?.Get("layout_width")); Height = ResTable.LayoutSize(a?.Get("layout_height"));
            }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public MarginLayoutParams(MarginLayoutParams source) : base(source) { SetMargins(source.LeftMargin, source.TopMargin, source.RightMargin, source.BottomMargin); }
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public partial class InflateException : Java.Lang.RuntimeException { public InflateException(string message) : base(message) { } }
}
