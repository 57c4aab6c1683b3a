// Stand-in for Xamarin's ViewPagerIndicator (DK.Ostebaronen.Droid.ViewPagerIndicator): CirclePageIndicator follows its ViewPager's page.
using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    /// <summary>
    /// This stub draws nothing, while the library's indicator paints one circle per page.
    /// </summary>
    public class CirclePageIndicator : View
    {
        ViewPager pager;
        public CirclePageIndicator(Context context) : base(context) { }
        public CirclePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public float Radius { get; set; }
        public bool Centered { get; set; }
        public Color PageColor { get; set; }
        public int CurrentPage { get; private set; }
        public int PageCount => pager?.Adapter?.Count ?? 0;

        public void SetViewPager(ViewPager view)
        {
            if (pager != null) pager.PageSelected -= OnPageSelected;
            pager = view;
            pager.PageSelected += OnPageSelected;
            CurrentPage = pager.CurrentItem;
            Invalidate();
        }

        void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e) { CurrentPage = e.Position; Invalidate(); }
    }
}
