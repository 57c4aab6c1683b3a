// Stand-in for Android.Widget's Toast and PopupWindow: toasts go to the device's events, popups are kept as shown windows.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public partial class Toast : Java.Lang.Object
    {
        string text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast { text = context.GetString(resId) };
        public void Show() => Host.Events.Add("toast", text);
    }

    public partial class PopupWindow : Java.Lang.Object
    {
        internal static readonly List<PopupWindow> Shown = new List<PopupWindow>();
        internal Android.App.Activity Owner;
        FrameLayout decor;
        public PopupWindow() { }
        public PopupWindow(Context context) { }
        public PopupWindow(View contentView, int width, int height) : this(contentView, width, height, false) { }
        public PopupWindow(View contentView, int width, int height, bool focusable) { ContentView = contentView; Width = width; Height = height; Focusable = focusable; }
        public View ContentView { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Touchable { get; set; } = true;
        public bool OutsideTouchable { get; set; }
        public bool Focusable { get; set; }
        public bool IsShowing => Shown.Contains(this);
        public event EventHandler DismissEvent;
        /// <summary>
        /// The drawable is ignored here, unlike Android, which draws it behind the popup's content.
        /// </summary>
        public void SetBackgroundDrawable(Drawable background) { }
        /// <summary>
        /// The gravity is ignored here, unlike Android, which places the window from that edge; x
        /// and y become the decor's position directly.
        /// </summary>
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
        {
            if (IsShowing || ContentView == null) return;
            Owner = parent.Context as Android.App.Activity;
            decor = new FrameLayout(parent.Context) { IsDecor = true };
            decor.SetX(x); decor.SetY(y);
            decor.AddView(ContentView, new FrameLayout.LayoutParams(Width, Height));
            Shown.Add(this);
        }
        public void Dismiss()
        {
            if (!Shown.Remove(this)) return;
            decor.RemoveView(ContentView);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
