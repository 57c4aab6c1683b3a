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
        public ContextThemeWrapper(Context context, int themeResId) : base(context) { }
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => ResTable.Inflate(Context, resource, root, attachToRoot);
    }

    public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        View ActionView { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetIcon(int iconRes);
        void SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetActionView(View view);
    }

    public interface IMenu : IJavaObject
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        void RemoveItem(int id);
        void Clear();
        bool HasVisibleItems { get; }
    }

    internal sealed class HostMenuItem : Java.Lang.Object, IMenuItem
    {
        readonly Context ctx;
        public HostMenuItem(Context c) { ctx = c; }
        public int ItemId { get; set; }
        public int GroupId { get; set; }
        public string Title { get; set; }
        public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsChecked { get; set; }
        public ShowAsAction ShowAs { get; set; }
        public View ActionView { get; set; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetTitle(int title) { Title = ctx.GetString(title); return this; }
        public IMenuItem SetIcon(int iconRes) => this;
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAs = actionEnum;
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public override string ToString() => Title;
    }

    internal sealed class HostMenu : Java.Lang.Object, IMenu
    {
        readonly Context ctx;
        internal readonly List<HostMenuItem> Items = new List<HostMenuItem>();
        public HostMenu(Context c) { ctx = c; }
        public int Size() => Items.Count;
        public IMenuItem GetItem(int index) => Items[index];
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new HostMenuItem(ctx) { GroupId = groupId, ItemId = itemId, Title = title }; Items.Add(i); return i; }
        public void RemoveItem(int id) => Items.RemoveAll(i => i.ItemId == id);
        public void Clear() => Items.Clear();
        public bool HasVisibleItems => Items.Any(i => i.IsVisible);
        public View FindActionView(int id) => Items.Select(i => i.ActionView?.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        readonly Context ctx;
        public MenuInflater(Context context) { ctx = context; }
        public void Inflate(int menuRes, IMenu menu) => Add(ResTable.LoadXml("menu", menuRes), (HostMenu)menu, 0, true);
        void Add(XElement x, HostMenu menu, int group, bool visible)
        {
            foreach (var e in x.Elements())
            {
                var a = new XmlAttributeSet(e);
                if (e.Name.LocalName == "group") { Add(e, menu, ResTable.RefId(a.Get("id")), visible && a.Get("visible") != "false"); continue; }
                if (e.Name.LocalName != "item") continue;
                var item = new HostMenuItem(ctx) { ItemId = ResTable.RefId(a.Get("id")), GroupId = group, Title = a.GetText("title"), IsVisible = visible && a.Get("visible") != "false",
                    IsEnabled = a.Get("enabled") != "false", IsChecked = a.Get("checked") == "true" };
                var show = a.Get("showAsAction") ?? "";
                item.ShowAs = (show.Contains("always") ? ShowAsAction.Always : show.Contains("ifRoom") ? ShowAsAction.IfRoom : ShowAsAction.Never) | (show.Contains("withText") ? ShowAsAction.WithText : 0);
                var layout = a.Get("actionLayout"); if (layout != null) item.ActionView = new LayoutInflater(ctx).Inflate(ResTable.RefId(layout), null);
                var cls = a.Get("actionViewClass"); if (cls != null) item.ActionView = ResTable.Create(cls, ctx, null);
                menu.Items.Add(item);
                var sub = e.Element(e.Name.Namespace + "menu"); if (sub != null) Add(sub, menu, group, false);
            }
        }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255 }

    public sealed partial class MotionEvent : Java.Lang.Object
    {
        float x, y;
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };
        public static MotionEvent Obtain(MotionEvent o) => Obtain(o.DownTime, o.EventTime, o.Action, o.x, o.y, 0);
        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public int PointerCount => 1;
        public float RawX => x;
        public float RawY => y;
        public float GetX() => x;
        public float GetY() => y;
        public float GetX(int pointerIndex) => x;
        public float GetY(int pointerIndex) => y;
        public int GetPointerId(int pointerIndex) => 0;
        public void SetLocation(float x, float y) { this.x = x; this.y = y; }
        public void OffsetLocation(float deltaX, float deltaY) { x += deltaX; y += deltaY; }
        public void Recycle() { }
    }

    public enum WindowFeatures { OptionsPanel = 0, NoTitle = 1, Progress = 2, ActionBar = 8 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, DimBehind = 2 }
    [Flags] public enum SoftInput { StateHidden = 2, AdjustResize = 16, AdjustPan = 32 }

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
        public bool RequestFeature(WindowFeatures featureId) => true;
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;
        public void SetSoftInputMode(SoftInput mode) { }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public View CurrentFocus => null;
    }

    public interface IWindowManager : IJavaObject { Display DefaultDisplay { get; } }
    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager { public Display DefaultDisplay => new Display(); }
    public partial class WindowManagerBadTokenException : Java.Lang.RuntimeException { public WindowManagerBadTokenException(string m) : base(m) { } }

    public partial class Display : Java.Lang.Object
    {
        DisplayMetrics M => Android.Content.Res.Resources.Instance.DisplayMetrics;
        public void GetSize(Point outSize) { outSize.X = M.WidthPixels; outSize.Y = M.HeightPixels; }
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(M);
        public int Width => M.WidthPixels;
        public int Height => M.HeightPixels;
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
        const float Slop = 24;
        public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }
        public GestureDetector(IOnGestureListener listener) { this.listener = listener; }
        public bool IsLongpressEnabled { get; set; } = true;
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    down = MotionEvent.Obtain(e); last = down; longPressed = moved = false;
                    Host.Host.Loop.Remove(token);
                    Host.Host.Loop.Post(() => { if (!moved) listener.OnShowPress(down); }, 100, token);
                    if (IsLongpressEnabled) Host.Host.Loop.Post(() => { if (!moved) { longPressed = true; listener.OnLongPress(down); } }, 500, token);
                    return listener.OnDown(e);
                case MotionEventActions.Move:
                    if (down == null || longPressed) return false;
                    if (!moved && Math.Abs(e.GetX() - down.GetX()) < Slop && Math.Abs(e.GetY() - down.GetY()) < Slop) return false;
                    moved = true; Host.Host.Loop.Remove(token);
                    var r = listener.OnScroll(down, e, last.GetX() - e.GetX(), last.GetY() - e.GetY());
                    last = MotionEvent.Obtain(e);
                    return r;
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

    // A single finger never scales; the spans stay at zero.
    public partial class ScaleGestureDetector : Java.Lang.Object
    {
        public interface IOnScaleGestureListener : IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }
        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { }
        public bool IsInProgress => false;
        public float ScaleFactor => 1f;
        public float CurrentSpan => 0f;
        public float CurrentSpanX => 0f;
        public float CurrentSpanY => 0f;
        public float PreviousSpan => 0f;
        public float PreviousSpanX => 0f;
        public float FocusX => 0f;
        public float FocusY => 0f;
        public bool OnTouchEvent(MotionEvent e) => false;
    }
}

namespace Android.Views
{
    public partial class KeyEvent : Java.Lang.Object { }
}
