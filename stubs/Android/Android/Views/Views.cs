// Stand-in for the rest of Android.Views: inflaters, options menu, MotionEvent, Window/WindowManager/Display and the gesture detectors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
            }

    public partial class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => ResTable.Inflate(Context, resource, root, attachToRoot);
    }

    public enum WindowFeatures { NoTitle = 1 }

    public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        bool IsVisible { get; }
        View ActionView { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        void SetShowAsAction(ShowAsAction actionEnum);
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
        void RemoveItem(int id);
        void Clear();
    }

    internal sealed class HostMenuItem : Java.Lang.Object, IMenuItem
    {
        readonly Context ctx;
        public HostMenuItem(Context c) { ctx = c; }
        public int ItemId { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        public ShowAsAction ShowAs { get; set; }
        public View ActionView { get; set; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetTitle(int title) { Title = ctx.GetString(title); return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAs = actionEnum;
        public override string ToString() => Title;
    }

    internal sealed class HostMenu : Java.Lang.Object, IMenu
    {
        readonly Context ctx;
        internal readonly List<HostMenuItem> Items = new List<HostMenuItem>();
        public HostMenu(Context c) { ctx = c; }
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public void RemoveItem(int id) => Items.RemoveAll(i => i.ItemId == id);
        public void Clear() => Items.Clear();
        public View FindActionView(int id) => Items.Select(i => i.ActionView?.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        readonly Context ctx;
        public MenuInflater(Context context) { ctx = context; }
        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var e in ResTable.LoadXml("menu", menuRes).Elements().Where(e => e.Name.LocalName == "item"))
            {
                var a = new XmlAttributeSet(e);
                var item = new HostMenuItem(ctx) { ItemId = ResTable.RefId(a.Get("id")), Title = a.GetText("title"), IsVisible = a.Get("visible") != "false" };
                var show = a.Get("showAsAction") ?? "";
                item.ShowAs = show.Contains("always") ? ShowAsAction.Always : show.Contains("ifRoom") ? ShowAsAction.IfRoom : ShowAsAction.Never;
                var layout = a.Get("actionLayout"); if (layout != null) item.ActionView = new LayoutInflater(ctx).Inflate(ResTable.RefId(layout), null);
                ((HostMenu)menu).Items.Add(item);
            }
        }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Pointer2Down = 261, Pointer2Up = 262, Mask = 255 }

    public sealed partial class MotionEvent : Java.Lang.Object
    {
        float[] x, y;
        /// <summary>
        /// This stub ignores downTime, eventTime and metaState, unlike Android, which stores them
        /// on the event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { Action = action, x = new[] { x }, y = new[] { y } };
        // Host: an event of several fingers (the device's two-finger touch).
        internal static MotionEvent Obtain(MotionEventActions action, float[] x, float[] y) => new MotionEvent { Action = action, x = x, y = y };
        public MotionEventActions Action { get; set; }
        public int PointerCount => x.Length;
        public float GetX() => x[0];
        public float GetY() => y[0];
        public float GetX(int pointerIndex) => x[pointerIndex];
        public float GetY(int pointerIndex) => y[pointerIndex];
        /// <summary>
        /// Does nothing in this stub, unlike Android, which returns the event to a pool for reuse.
        /// </summary>
        public void Recycle() { }
    }

    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, DimBehind = 2 }

    public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public float DimAmount { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public GravityFlags Gravity { get; set; }
        public WindowManagerFlags Flags { get; set; }
    }

    public partial class Window : Java.Lang.Object
    {
        internal readonly ViewGroup Content;
        public Window(Context context)
        {
            Context = context;
            DecorView = new Android.Widget.FrameLayout(context) { IsDecor = true };
            Content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            ((ViewGroup)DecorView).AddView(Content, new Android.Widget.FrameLayout.LayoutParams(-1, -1));
        }
        public Context Context { get; }
        public View DecorView { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        /// <summary>
        /// Ignores the feature and always returns true in this stub, unlike Android, which throws
        /// once content has been added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
    }

    public interface IWindowManager : IJavaObject { Display DefaultDisplay { get; } }
    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager { public Display DefaultDisplay => new Display(); }
    public partial class WindowManagerBadTokenException : Java.Lang.RuntimeException { public WindowManagerBadTokenException(string m) : base(m) { } }

    public partial class Display : Java.Lang.Object
    {
        DisplayMetrics M => Android.Content.Res.Resources.Instance.DisplayMetrics;
        public void GetSize(Point outSize) { outSize.X = M.WidthPixels; outSize.Y = M.HeightPixels; }
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(M);
    }

    // One finger only: down, show press (100 ms), long press (500 ms while still), scroll, single tap up.
    public partial class GestureDetector : Java.Lang.Object
    {
        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }
        readonly IOnGestureListener listener;
        MotionEvent down, last; bool longPressed, moved;
        readonly object token = new object();
        /// <summary>
        /// A fixed 24 pixels in this stub, unlike Android's touch slop, which is scaled by screen
        /// density.
        /// </summary>
        const float Slop = 24;
        public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    down = e; last = e; longPressed = moved = false;
                    Host.Host.Loop.Remove(token);
                    Host.Host.Loop.Post(() => { if (!moved) listener.OnShowPress(down); }, 100, token);
                    Host.Host.Loop.Post(() => { if (!moved) { longPressed = true; listener.OnLongPress(down); } }, 500, token);
                    return listener.OnDown(e);
                case MotionEventActions.Move:
                    if (down == null || longPressed) return false;
                    if (!moved && Math.Abs(e.GetX() - down.GetX()) < Slop && Math.Abs(e.GetY() - down.GetY()) < Slop) return false;
                    moved = true; Host.Host.Loop.Remove(token);
                    var r = listener.OnScroll(down, e, last.GetX() - e.GetX(), last.GetY() - e.GetY());
                    last = e;
                    return r;
                // OnFling is never called in this stub, unlike Android, which calls it when a
                // fast-moving finger lifts.
                case MotionEventActions.Up:
                    Host.Host.Loop.Remove(token);
                    var res = !moved && !longPressed && down != null && listener.OnSingleTapUp(e);
                    down = null;
                    return res;
                default:
                    Host.Host.Loop.Remove(token); down = null; return false;
            }
        }
    }

    // Two fingers scale: the second finger down begins, moves scale (spans are the fingers' distance), its lift ends.
    public partial class ScaleGestureDetector : Java.Lang.Object
    {
        public interface IOnScaleGestureListener : IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }
        readonly IOnScaleGestureListener listener;
        bool inProgress;
        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { this.listener = listener; }
        public float CurrentSpan { get; private set; }
        public float CurrentSpanX { get; private set; }
        public float PreviousSpanX { get; private set; }
        public bool OnTouchEvent(MotionEvent e)
        {
            if (e.PointerCount < 2) return false;
            float dx = Math.Abs(e.GetX(1) - e.GetX(0)), dy = e.GetY(1) - e.GetY(0);
            PreviousSpanX = e.Action == MotionEventActions.Move ? CurrentSpanX : dx;
            CurrentSpanX = dx;
            CurrentSpan = (float)Math.Sqrt(dx * dx + dy * dy);
            if (e.Action == MotionEventActions.Pointer2Down) inProgress = listener.OnScaleBegin(this);
            else if (e.Action == MotionEventActions.Move && inProgress) listener.OnScale(this);
            else if (e.Action == MotionEventActions.Pointer2Up && inProgress) { inProgress = false; listener.OnScaleEnd(this); }
            return true;
        }
    }
}

namespace Android.Views
{
    public partial class KeyEvent : Java.Lang.Object { }
}
