/*
 * A live-tab area chart that turns off its base-chart hooks: its path and date format are empty
 * strings, it reports zero increment and day scope, it ignores touches and gestures, and it
 * disables pan and zoom on its axis.
 */
using System;
using System.Xml.Serialization;
using OxyPlot;
using OxyPlot.Xamarin.Android;
using OxyPlot.Series;
using OxyPlot.Axes;
using Android.Views;
using Android.OS;
using Android.Support.V4.App;
using Android.Content;
using Android.Graphics;
using Android.App;
using Android.Graphics.Drawables;
using Android.Widget;
using static Synonix.Droid.CustomisedDrawingView;
using Android.Content.Res;
using com.synonix.shared;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;
using Android.Content.PM;
using static com.synonix.shared.SynonixConstants;
using Java.Security;
using Android.Runtime;

namespace Synonix.Droid
{
    public class LiveChart : AbstractAreaChart
    {
        public bool initializingChart;

        /// <summary>
        /// Returns an empty path.
        /// </summary>
        override public string ConstructUrl()
        {
            return "";
        }

        public override void DismissToolTip(bool onRotation)
        {
        }

        public override void DrawToolTip(bool onRotation)
        {
        }

        public override string GetDateFormat()
        {
            return "";
        }

        /// <summary>
        /// Reports no offset for any date.
        /// </summary>
        public override int GetIncrement(DateTime selectedDate)
        {
            return 0;
        }

        /// <summary>
        /// Reports day scope, though the tab constant is LIVE.
        /// </summary>
        public override TimeRange.Scope GetScope()
        {
            return TimeRange.Scope.Day;
        }

        public override SelectedTimeSpan GetTabConstant()
        {
            return SelectedTimeSpan.LIVE;
        }

        public override bool OnDown(MotionEvent e)
        {
            return false;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return  false;
        }

        public override void OnLongPress(MotionEvent e)
        {
        }

        public override bool OnScale(ScaleGestureDetector detector)
        {
            return false;
        }

        public override bool OnScaleBegin(ScaleGestureDetector detector)
        {
            return false;
        }

        public override void OnScaleEnd(ScaleGestureDetector detector)
        {
        }

        public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public override void OnShowPress(MotionEvent e)
        {
        }

        public override bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }

        override public void SetXAxisLimits()
        {
        }

        /// <summary>
        /// Both flags are off, so OxyPlot ignores drag and pinch on the axis.
        /// </summary>
        override public DateTimeAxis SetPanAndZoomGestures(DateTimeAxis axis)
        {
            axis.IsPanEnabled = axis.IsZoomEnabled = false;
            return axis;
        }

        /// <summary>
        /// Touches are dropped here, so neither tooltips nor gesture re-plots happen.
        /// </summary>
        public override void PlotViewTouched(MotionEvent e)
        {
        }

        /// <summary>
        /// Leaves the time range as it already is.
        /// </summary>
        public override void UpdateTimeRange()
        {
       }
    }
}
