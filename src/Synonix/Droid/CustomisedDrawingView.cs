using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using OxyPlot.Xamarin.Android;

namespace Synonix.Droid
{
    /// <summary>
    /// The charts' plot view (landscape_pv_my_chart in LandscapePlotView): every touch goes to the
    /// current chart's PlotViewTouched and then to the plot's own pan and zoom. While a long-press
    /// selection runs, moves do not pan, so the selection keeps to the axis it started on.
    /// </summary>
    [Register("synonix.droid.CustomisedDrawingView")]
    public class CustomisedDrawingView : PlotView
    {
        public CustomisedDrawingView(Context context) : base(context)
        {
        }

        public CustomisedDrawingView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            MainActivity.currentChart?.PlotViewTouched(e);
            if (e.Action == MotionEventActions.Move && MainActivity.currentChart?.GetLongPressState() == true)
            {
                return true;
            }
            return base.OnTouchEvent(e);
        }
    }
}
