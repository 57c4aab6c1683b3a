// Stand-in for Xamarin.Android.Support.Core.UI (Android.Support.V4.View): ViewPager shows its adapter's current page; the device turns pages (IPageable).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    using View = global::Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        internal abstract View PageView(ViewGroup container, int position);
    }

    [Register("android/support/v4/view/ViewPager")]
    public class ViewPager : ViewGroup, global::Android.Host.IPageable
    {
        PagerAdapter adapter;
        View shown;
        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PagerAdapter Adapter { get => adapter; set { adapter = value; CurrentItem = 0; Populate(); } }
        /// <summary>
        /// CurrentItem has a private setter in this stub, while Android's ViewPager lets code set
        /// it directly to move to that page.
        /// </summary>
        public int CurrentItem { get; private set; }
        public event EventHandler<PageSelectedEventArgs> PageSelected;

        /// <summary>
        /// The smoothScroll argument is ignored and the page changes at once, whereas Android's
        /// ViewPager animates the change when it is true.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0) return;
            item = Math.Max(0, Math.Min(item, adapter.Count - 1));
            var changed = item != CurrentItem;
            CurrentItem = item;
            Populate();
            if (changed) PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        void Populate()
        {
            var v = adapter == null || adapter.Count == 0 ? null : adapter.PageView(this, CurrentItem);
            if (v == shown) return;
            if (shown != null) RemoveView(shown);
            shown = v;
            if (v != null) AddView(v);
        }

        int global::Android.Host.IPageable.PageCount => adapter?.Count ?? 0;
        void global::Android.Host.IPageable.SetPage(int n) => SetCurrentItem(n, true);

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }
}
