/*
 * Abstract Android fragment that builds an OxyPlot chart and leaves its data, x-axis, time range
 * and touch handling to subclasses, while it also serves as the listener for both gesture
 * detectors. Android calls OnCreate first, which creates the detectors. OnCreateView then inflates
 * the layout and calls InitializePlotModel, which needs the subclass's InitializeXAxis to have set
 * xAxis. OnResume refreshes the container index and asks the subclass to update its time range.
 * The y-axis label formatter sets scaleFactor, maxYValue and minYValue while the plot draws, and
 * GetScaleFactor exposes scaleFactor to other code. State is shared with the rest of the app
 * through the GlobalState and LiveAndCostViewRefs singletons.
 */
using Android.Views;
using com.synonix.shared;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Xamarin.Android;
using System;
using System.Collections.Generic;

namespace Synonix.Droid
{
    [Obsolete]
    public abstract class AbstractSynonixChart : Android.App.Fragment, ISynonixChart, ScaleGestureDetector.IOnScaleGestureListener, GestureDetector.IOnGestureListener
    {
        /// <summary>
        /// Stays -1 until OnCreate restores it from saved state, OnResume reads it from appState,
        /// or SetContainerIndex assigns it.
        /// </summary>
        public int containerIndex = -1;

        /// <summary>
        /// Both singletons are fetched once, when the fragment object is constructed.
        /// </summary>
        public GlobalState appState = GlobalState.GetInstance();
        public LiveAndCostViewRefs liveAndCostViewRefs = LiveAndCostViewRefs.getInstance();

        public Dictionary<string, double> totalEnergiesAndCosts;
        public TimeRange timeRange;
        public PlotModel plotModel;
        public PlotView plotView;
        public LinearAxis yAxis, secondYAxis;
        public Axis xAxis;
        public string url;
        public GestureDetector gestureDetector;
        public ScaleGestureDetector scaleGestureDetector;
        public double scrollX1, scrollX2, scrollY1, scrollY2;
        /// <summary>
        /// Only secondaryYAxisNecessity is read by this class's own methods, and only inside
        /// InitializePlotModel, so it must be set before OnCreateView runs to add a second axis.
        /// </summary>
        public bool scaled, longPress, zooming, secondaryYAxisNecessity = false;
        public double scale;
        /// <summary>
        /// Makes the interval adjustment in YAxisTickFormatter run once per plot model;
        /// InitializePlotModel resets it to false.
        /// </summary>
        private bool yAxisIntervalSet = false;
        /// <summary>
        /// The lowest and highest major tick values from the last label call, used to pick the
        /// blank and units labels.
        /// </summary>
        private double yMaxTick, yMinTick;
        public double maxYValue, minYValue;
        /// <summary>
        /// Power-of-ten exponent applied to y labels: 0, -3, -6 or -9, chosen by
        /// CalculateScaleFactor.
        /// </summary>
        public int scaleFactor = 0;
        public string yAxisUnits;

        public abstract void InitializeXAxis();
        public abstract string ConstructUrl();
        public abstract void ExtractDataAndPlot(IList<ConsumptionSeries> consumptionSeries);
        public abstract void UpdateChart(IList<ConsumptionSeries> consumptionSeries);
        public abstract void DrawToolTip(bool onRotation);
        public abstract void DismissToolTip(bool onRotation);
        public abstract SynonixConstants.SelectedTimeSpan GetTabConstant();
        public abstract TimeRange.Scope GetScope();
        public abstract void UpdateTimeRange();
        public abstract int GetIncrement(DateTime selectedDate);
        public abstract string GetDateFormat();

        public abstract void PlotViewTouched(MotionEvent e);
        public abstract string GetYAxisUnits();

        public abstract bool OnScale(ScaleGestureDetector detector);
        public abstract bool OnScaleBegin(ScaleGestureDetector detector);
        public abstract void OnScaleEnd(ScaleGestureDetector detector);
        public abstract bool OnDown(MotionEvent e);
        public abstract bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        public abstract void OnLongPress(MotionEvent e);
        public abstract bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
        public abstract void OnShowPress(MotionEvent e);
        public abstract bool OnSingleTapUp(MotionEvent e);

        /**
         * use the "onCreate()" hook of the fragments to create or "load" objects e.g. GestureDetecters
         */
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // When the fragment is recreated, the index comes from the app-wide selection rather
            // than from the bundle.
            if (savedInstanceState != null)
            {
                containerIndex = appState.selectedContainerIndex;
            }

            // A failure here is only printed, so the detector fields stay null and later touch
            // handling in subclasses would see nulls.
            try
            {
                gestureDetector = new GestureDetector(MainActivity.appContext, this);
                scaleGestureDetector = new ScaleGestureDetector(MainActivity.appContext, this);                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /**
         * use the "onCreateView()" hook of the fragments to create or "load" static UI-components e.g. plotModel
         */
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.LandscapePlotView, container, false);
            plotView = view.FindViewById<PlotView>(Resource.Id.landscape_pv_my_chart);
            InitializePlotModel();            
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The index is re-read on every resume so the chart follows the container selected
            // while it was paused.
            containerIndex = appState.selectedContainerIndex;
            UpdateTimeRange();            
        }

        public void SetTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries)
        {
            // timeRange must already be set, because its end timestamp is the reference date for
            // the totals.
            DateTime selectedDate = CalendarUtils.ConvertUnixTimeStamp(timeRange.to, false);
            totalEnergiesAndCosts = DataProcessing.GetTotalEnergyAndCost(ref consumptionSeries, selectedDate);
            // showUsage decides whether the shared container view shows the totals as consumption
            // or as cost.
            if (appState.showUsage)
            {                
                MainActivity.containerViewsAndData.UpdateConsumptionInfo(totalEnergiesAndCosts);
            }
            else
            {                
                MainActivity.containerViewsAndData.UpdateCostInfo(totalEnergiesAndCosts);
            }
        }

        public OxyColor GetOxyColor(string hexValue)
        {
            // The input needs at least six hex characters once '#' is removed, otherwise Substring
            // throws.
            string v = hexValue.Replace("#", "");
            // Doubling a hex pair and dividing by 257 returns the pair's own value; for example
            // "A0" becomes 0xA0A0 = 41120, and 41120 / 257 = 160 = 0xA0.
            int r = Convert.ToInt32(String.Format("{0}{0}", v.Substring(0, 2)), 16)/257;
            r = LimitColor(r);

            int g = Convert.ToInt32(String.Format("{0}{0}", v.Substring(2, 2)), 16)/257;
            g = LimitColor(g);

            int b = Convert.ToInt32(String.Format("{0}{0}", v.Substring(4, 2)), 16)/257;
            b = LimitColor(b);

            return OxyColor.FromRgb((byte)r, (byte)g, (byte)b);
        }

        private int LimitColor(int color)
        {
            if(color > byte.MaxValue)
            {
                color = byte.MaxValue;
            }
            return color;
        }

        public void InitializePlotModel()
        {
            plotModel = new PlotModel();
            // Chart background, plot area and plot border are all set to white.
            plotModel.Background = plotModel.PlotAreaBackground = plotModel.PlotAreaBorderColor = OxyColor.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);                        
            plotModel.LegendTextColor = OxyColor.FromRgb(0, 0, 0);                        
            yAxis = new LinearAxis() { Position = AxisPosition.Left, Key = "PrimaryYAxis" };                                            
            yAxis.IsZoomEnabled = yAxis.IsPanEnabled = false;            

            // The subclass must assign xAxis here, because the lines below dereference it.
            InitializeXAxis();
        
            // Resetting the flag lets the new axis get its one-time interval adjustment on its
            // first labelled render.
            yAxisIntervalSet = false;            
            yAxis.LabelFormatter = new Func<double, string>(YAxisTickFormatter);

            yAxis.AxisTickToLabelDistance = xAxis.AxisTickToLabelDistance = 1;
            yAxis.MinorTickSize = xAxis.MinorTickSize = 0;
            yAxis.MajorTickSize = xAxis.MajorTickSize = 0;
            yAxis.TicklineColor = xAxis.TicklineColor = OxyColor.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);
           
            // The chained assignments colour every line and text element of the axis black; the
            // major gridlines are then changed to grey below.
            yAxis.TitleColor = yAxis.TicklineColor = yAxis.TextColor = yAxis.AxislineColor =
                yAxis.ExtraGridlineColor = yAxis.MinorGridlineColor = yAxis.MajorGridlineColor = OxyColor.FromRgb(0, 0, 0);           

            xAxis.TitleColor = xAxis.TicklineColor = xAxis.TextColor = xAxis.AxislineColor =
                xAxis.ExtraGridlineColor = xAxis.MinorGridlineColor = xAxis.MajorGridlineColor = OxyColor.FromRgb(0, 0, 0);

            yAxis.MajorGridlineStyle = OxyPlot.LineStyle.Solid;
            yAxis.MajorGridlineColor = OxyColor.FromRgb(175, 175, 175);
            plotModel.Axes.Add(xAxis);
            plotModel.Axes.Add(yAxis);
            // The right-hand axis is keyed "SecondaryYAxis" so a series can bind to it through
            // that key.
            if (secondaryYAxisNecessity)
            {
                secondYAxis = new LinearAxis() { Position = AxisPosition.Right, Key = "SecondaryYAxis" };
                secondYAxis.LabelFormatter += SecondYAxisLabelFormatter;
                secondYAxis.IsZoomEnabled = secondYAxis.IsPanEnabled = false;
                secondYAxis.AxisTickToLabelDistance = 1;
                secondYAxis.MajorTickSize = secondYAxis.MinorTickSize = 0;                
                secondYAxis.TicklineColor = OxyColor.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);

                secondYAxis.TitleColor = secondYAxis.TicklineColor = secondYAxis.TextColor = secondYAxis.AxislineColor =
                    secondYAxis.ExtraGridlineColor = secondYAxis.MinorGridlineColor = secondYAxis.MajorGridlineColor = OxyColor.FromRgb(0, 0, 0);

                secondYAxis.MajorGridlineStyle = OxyPlot.LineStyle.Solid;
                // White gridlines on the white background leave only the primary axis's grey grid
                // visible.
                secondYAxis.MajorGridlineColor = OxyColor.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);
                plotModel.Axes.Add(secondYAxis);
            }

            // The &= can only hide the legend, which happens on the disaggregation tab; it never
            // turns on a legend that is already off.
            plotModel.IsLegendVisible &= !appState.selectedTab.Equals(SynonixConstants.SelectedTab.DISAGGREGATION);                        
        }

        /**
         * formats the label for Y-axis
         */
        string YAxisTickFormatter(double d)
        {
            // A major step of zero means OxyPlot has not laid out the axis yet, so the method
            // returns null and no label is made.
            if (yAxis.ActualMajorStep != 0)
            {
                if (!yAxisIntervalSet)
                {                   
                    // The target spacing is one tenth of the axis's screen span, and it replaces
                    // IntervalLength only when IntervalLength is at least 25.
                    double suggestedInterval = (yAxis.ScreenMax.Y - yAxis.ScreenMin.Y) / 10;
                    if (yAxis.IntervalLength >= 25)
                    {
                        yAxis.IntervalLength = suggestedInterval;
                    }
                    yAxisIntervalSet = true;
                }

                IList<double> majorLabelValues = new List<double>();
                IList<double> majorTickValues = new List<double>();
                IList<double> minorTickValues = new List<double>();
                // Tick values are fetched again on every label call, so yMaxTick and yMinTick
                // always match the ticks OxyPlot is labelling.
                yAxis.GetTickValues(out majorLabelValues, out majorTickValues, out minorTickValues);
                yMaxTick = majorTickValues[majorTickValues.Count - 1];
                yMinTick = majorTickValues[0];
                maxYValue = yAxis.ActualMaximum;
                minYValue = yAxis.ActualMinimum;
                // The scale depends on the larger magnitude of the two ends. For example, a range
                // of -300 to 25000 gives 25000, so scaleFactor is -3 and a tick at 20000 is
                // labelled "20".
                CalculateScaleFactor(Math.Max(Math.Abs(maxYValue), Math.Abs(minYValue)));
                // The exact comparison works because d is taken from the same tick list; the top
                // tick shows the units text, the bottom tick is blank, and all other ticks show
                // the scaled value.
                if (!d.Equals(yMaxTick))
                {
                    if (!d.Equals(yMinTick))
                    {
                        return String.Format("{0}", d * Math.Pow(10, scaleFactor));             
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return GetYAxisUnits();
                }                
            }
            return null;
        }

        /**
         * secondary Y-axis label string converter
         */
        string SecondYAxisLabelFormatter(double arg)
        {
            IList<double> majorLabelValues = new List<double>();
            IList<double> majorTickValues = new List<double>();
            IList<double> minorTickValues = new List<double>();
            // This works like the primary formatter but applies no scaling and has no laid-out
            // check, and its top tick always reads "V".
            secondYAxis.GetTickValues(out majorLabelValues, out majorTickValues, out minorTickValues);
            double yMaxTick = majorTickValues[majorTickValues.Count - 1];
            double yMinTick = majorTickValues[0];            

            if (!arg.Equals(yMaxTick))
            {
                if (!arg.Equals(yMinTick))
                {
                    return String.Format("{0}", arg);
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "V";
            }            
        }

        /// <summary>
        /// The bands are below 10^4, up to 10^7, up to 10^10, and above that. A NaN input matches
        /// no branch, so the previous scaleFactor is kept.
        /// </summary>
        private void CalculateScaleFactor(double v)
        {
            if(v < 10000)
            {
                scaleFactor = 0;
            }
            else if(v>=10000 && v < 10000000)
            {
                scaleFactor = -3;
            }
            else if (v >= 10000000 && v < 10000000000)
            {
                scaleFactor = -6;
            }
            else if(v >= 10000000000)
            {
                scaleFactor = -9;
            }
        }

        public void Redraw()
        {            
            // Clears the app-wide rendering flag, then redraws with false so the series data is
            // not refreshed.
            appState.renderingChart = false;
            plotView.InvalidatePlot(false);
        }

        public void AdjustYAxisRange(double yMin, double yMax)
        {
            // set min point as zero, if yMin is positive but subtracting 2% will make it negative
            if (yMin > 0)
            {
                // An absolute chart always starts at zero; otherwise a positive minimum is lowered
                // by 2%, so 50 becomes 49.
                if (appState.absoluteChart || yMin - (yMin * 2 / 100) < 0)
                {
                    yAxis.Minimum = 0;
                }
                else
                {
                    yAxis.Minimum = yMin - (yMin * 2 / 100);
                }                
            }
            else if(yMin < 0)
            {
                // A negative minimum moves 2% further down, so -50 becomes -51.
                yAxis.Minimum = yMin + (yMin * 2 / 100);
            }
            else
            {
                yAxis.Minimum = yMin;
            }
            // A negative yMax is padded upwards too. For example, -100 becomes -98.
            yAxis.Maximum = yMax + (Math.Abs(yMax) * 2) / 100;
            // Zoom is enabled only for this call so the new range is applied, then turned off
            // again so the user cannot zoom the y-axis.
            yAxis.IsZoomEnabled = true;
            yAxis.Zoom(yAxis.Minimum, yAxis.Maximum);
            plotModel.InvalidatePlot(false);
            yAxis.IsZoomEnabled = false;
        }

        public void RedrawChart()
        {            
            appState.renderingChart = false;
        }

        public void CopyTimeRange(TimeRange t)
        {
            timeRange = t;
        }

        public int GetContainerIndex()
        {
            return containerIndex;
        }

        public TimeRange GetTimeRange()
        {
            return timeRange;
        }

        public Dictionary<string, double> GetTotalEnergyAndCost()
        {
            return totalEnergiesAndCosts;
        }

        public PlotView GetPlotView()
        {
            return plotView;
        }

        public PlotModel GetPlotModel()
        {
            return plotModel;
        }

        public int GetPlotHeight()
        {
            // The plot area height in pixels is truncated to an int.
            return (int)plotModel.PlotArea.Height;
        }

        public Axis GetXAxis()
        {
            return xAxis;
        }

        public LinearAxis GetYAxis()
        {
            return yAxis;
        }

        public void SetContainerIndex(int index)
        {
            containerIndex = index;
        }

        public void SetTimeRange(TimeRange timeRange)
        {
            this.timeRange = timeRange;
        }

        public void SetTotalEnergiesAndCost(Dictionary<string, double> totalEnergiesAndCosts)
        {
            this.totalEnergiesAndCosts = totalEnergiesAndCosts;
        }

        public bool GetLongPressState()
        {
            return longPress;
        }

        public bool GetZoomState()
        {
            return zooming;
        }

        public int GetScaleFactor()
        {
            return scaleFactor;
        }

        public void SetSecondaryAxisNecessity(bool necessity)
        {
            // This only takes effect on the next InitializePlotModel call, which builds the
            // secondary axis.
            secondaryYAxisNecessity = necessity;
        }
    }
}
