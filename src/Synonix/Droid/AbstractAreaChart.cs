/*
 * Turns consumption series into OxyPlot area series and keeps them current. ExtractDataAndPlot
 * resets the shared Y limits and rebuilds the plot model. It then awaits GetSeriesListOxy, which
 * filters and converts the series on a worker thread, interpolating over the day window first for
 * the day span. The resulting list goes to a callback that attaches it to the view and fixes the X
 * axis. UpdateChart later appends only points newer than appState.lastDataTS to series matched by
 * title, sliding the window in live mode. Both paths add points through AddPointToAreaSeries,
 * which scales values and widens appState's Y limits, and PlotModel_Updated refits the Y axis
 * after each model update.
 */
using Android.Graphics;
using Android.Widget;
using com.synonix.shared;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static com.synonix.shared.SynonixConstants;

namespace Synonix.Droid
{
    public abstract class AbstractAreaChart : AbstractSynonixChart
    {
        /// <summary>
        /// Day-span helper fetched in GetSeriesListOxy; AddPointToAreaSeries writes its
        /// existingXAxisLimits.maxTime, so it must be set before day points are added.
        /// </summary>
        public DayChartUtils dayChartUtils;

        public com.synonix.shared.InterpolationUtils interpolationUtils = com.synonix.shared.InterpolationUtils.GetInstance();

        public int firstTouch;

        /// <summary>
        /// When true, the next plot keeps the current X-axis limits instead of calling
        /// SetXAxisLimits; the plotting callback clears it after every plot.
        /// </summary>
        public bool plottingOnGesture;

        public override async void ExtractDataAndPlot(IList<ConsumptionSeries> consumptionSeries)
        {
            // The Y limits are reset here because AddPointToAreaSeries feeds every new non-voltage
            // value of this plot into them.
            appState.ResetYLimits();

            if (appState.rangeToolTipShown)
                DismissToolTip(false);

            // GetSecondaryAxisNecessity returns false for any input, so false is always passed
            // here.
            SetSecondaryAxisNecessity(GetSecondaryAxisNecessity(consumptionSeries));

            InitializePlotModel();
            // The callback runs after the worker task has finished, resuming on this method's
            // synchronization context, and attaches the series to the model and view from there.
            await GetSeriesListOxy(consumptionSeries, (areaSeriesList) =>
            {
                AddSeriesAndPlot(areaSeriesList);
                
                // Appliance activities are reloaded only on the disaggregation tab's day view, and
                // not while the user pans or zooms.
                if (appState.selectedTab.Equals(SelectedTab.DISAGGREGATION) && appState.selectedTimeSpan.Equals(SelectedTimeSpan.DAY) && !appState.dayPanOrZoom)
                    UpdateApplianceListAndTable();

                // During a gesture the X-axis limits stay where the user panned or zoomed; later
                // loads fix them to the period again.
                if (!plottingOnGesture)
                    SetXAxisLimits();
                plottingOnGesture = false;

                // Cleared last, after the series are attached and the axes are set, to mark the
                // render as finished.
                appState.renderingChart = false;
            });
        }

        private bool GetSecondaryAxisNecessity(IList<ConsumptionSeries> consumptionSeries)
        {
            return false;
        }

        /// <summary>
        /// Filters and converts the series on a background task, then calls callBack with the list.
        /// Exceptions inside the task are only logged, so the callback can receive a partial or
        /// empty list.
        /// </summary>
        public async Task GetSeriesListOxy(IList<ConsumptionSeries> consumptionSeriesList, Action<List<AreaSeries>> callBack)
        {
            var areaSeriesList = new List<AreaSeries>();

            await Task.Run(() =>
            {
                try
                {
                    if (appState.selectedTimeSpan.Equals(SelectedTimeSpan.DAY))
                    {
                        this.dayChartUtils = DayChartUtils.GetInstance(MainActivity.appContext);

                        // A pan or zoom keeps the interpolation window it already has; otherwise
                        // the window is reset to the current time range.
                        if (!appState.dayPanOrZoom)
                        {
                            this.interpolationUtils.dataFrom = GetTimeRange().from;
                            this.interpolationUtils.dataTo = GetTimeRange().to;
                        }

                        // The day list is interpolated using the window length divided by 1000;
                        // for example, a window of 86,400,000 gives 86,400.
                        dayChartUtils.dayInterpolatedSeriesList = new Interpolation().InterpolateConsumptionSeries(dayChartUtils.dayInterpolatedSeriesList, ((this.interpolationUtils.dataTo - this.interpolationUtils.dataFrom) / 1000), interpolationUtils);

                        // From here the day span plots the interpolated list, not the argument.
                        consumptionSeriesList = dayChartUtils.dayInterpolatedSeriesList;
                    }

                    foreach (var consumptionSeriesItem in consumptionSeriesList)
                    {
                        bool show = true;

                        if (consumptionSeriesItem.type.Equals("VOLTAGE"))
                            show = false;
                        
                        string measurementType = appState.GetSelectedContainer().measurementType;

                        if (measurementType.Equals("GAS") || measurementType.Equals("WATER"))
                        {
                            if (appState.showThreePhase)
                            {
                                // Don't show VOLUME_FLOW requests in 3 phase chart.
                                if (consumptionSeriesItem.type.Equals("VOLUME_FLOW"))
                                    show = false;
                            }
                            else
                            {
                                // Don't show POWER requests in gas & water charts.
                                if (consumptionSeriesItem.type.Equals("POWER"))
                                    show = false;
                            }
                        }

                        // Receive only wanted series data from current response.
                        if (!show)
                            continue;

                        // Only these three types become area series; any other type is dropped.
                        if (consumptionSeriesItem.type.Equals("POWER") || consumptionSeriesItem.type.Equals("VOLUME_FLOW") || consumptionSeriesItem.type.Equals("VOLTAGE"))
                        {
                            AreaSeries areaSeries = new AreaSeries();

                            if (consumptionSeriesItem.type.Equals("VOLTAGE"))
                            {
                                areaSeries.YAxisKey = "SecondaryYAxis";
                                areaSeries.LineStyle = LineStyle.LongDash;
                                areaSeries.StrokeThickness = 0.5;
                            }
                            else
                            {
                                areaSeries.YAxisKey = "PrimaryYAxis";
                            }

                            areaSeries.YAxisKey = consumptionSeriesItem.type.Equals("VOLTAGE") ? "SecondaryYAxis" : "PrimaryYAxis";

                            areaSeries.Title = MainActivity.GetSeriesType(consumptionSeriesItem.seriesKey);
                            // The line, the fill and the second colour all take the series colour.
                            areaSeries.Color = areaSeries.Fill = areaSeries.Color2 = GetOxyColor(consumptionSeriesItem.GetSeriesColor());

                            // Three-phase electricity charts draw only outlines, because the fill
                            // is made transparent.
                            if (appState.showThreePhase && measurementType.Equals("ELECTRICITY"))
                            {
                                areaSeries.Fill = OxyColors.Transparent;
                            }

                            // A null algorithm makes OxyPlot join points with straight segments
                            // rather than smoothed curves.
                            areaSeries.InterpolationAlgorithm = null;

                            for (int i = 0; i < consumptionSeriesItem.valuesDecompressed.Count; i++)
                                this.AddPointToAreaSeries(consumptionSeriesItem.valuesDecompressed[i], areaSeries, consumptionSeriesItem.type.Equals("VOLTAGE"));

                            areaSeriesList.Add(areaSeries);
                        }
                    }

                }
                catch (Exception e)
                {
                    // The error is only printed; the series built before it stay in the list.
                    System.Console.WriteLine(e);
                }
            });

            callBack(areaSeriesList);
        }

        public abstract DateTimeAxis SetPanAndZoomGestures(DateTimeAxis axis);

        public override void InitializeXAxis()
        {
            DateTimeAxis axis = new DateTimeAxis();
            axis = this.SetPanAndZoomGestures(axis);
            // The chained assignment zeroes both paddings of the X axis and the minimum padding of
            // the Y axis, so plotted data reaches the axis edges; yAxis must already exist here.
            axis.MaximumPadding = this.yAxis.MinimumPadding = axis.MinimumPadding = 0;

            this.xAxis = axis;
        }

        public void AddSeriesAndPlot(List<AreaSeries> areaSeriesList)
        {
            foreach (AreaSeries series in areaSeriesList)
            {
                // Series are appended to the current plotModel without removing any it already
                // holds.
                this.plotModel.Series.Add(series);
            }

            plotView.Visibility = Android.Views.ViewStates.Visible;
            plotView.Model = plotModel;
            // InvalidatePlot(true) makes the view update its data from the model before it
            // redraws.
            plotView.InvalidatePlot(true);

            // Subscribing here lets PlotModel_Updated refit the axes after each model update.
            plotModel.Updated +=PlotModel_Updated;
        }

        private void PlotModel_Updated(object sender, EventArgs e)
        {
            // During a day pan or zoom the X limits are reapplied, but only once a Y maximum other
            // than 0 has been recorded.
            if (appState.dayPanOrZoom)
            {
                if (this.appState.yMax != 0)
                    SetXAxisLimits();
            }

            // The Y axis runs from the tracked minimum, or from 0 for absolute charts, up to the
            // largest value in the Y axis data.
            double minY = this.appState.yMin;

            if (appState.absoluteChart)
                minY = 0;

            this.AdjustYAxisRange(minY, this.yAxis.DataMaximum);
        }

        /// <summary>
        /// Appends new readings to the existing series instead of rebuilding the model; the filter
        /// below matches the one in GetSeriesListOxy.
        /// </summary>
        public override void UpdateChart(IList<ConsumptionSeries> consumptionSeries)
        {
            foreach (var consumptionSeriesItem in consumptionSeries)
            {
                bool show = true;

                if (consumptionSeriesItem.type.Equals("VOLTAGE"))
                    show = false;

                string measurementType = appState.GetSelectedContainer().measurementType;

                if (measurementType.Equals("GAS") || measurementType.Equals("WATER"))
                {
                    if (appState.showThreePhase)
                    {
                        if (consumptionSeriesItem.type.Equals("VOLUME_FLOW"))
                            show = false;
                    }
                    else
                    {
                        if (consumptionSeriesItem.type.Equals("POWER"))
                            show = false;
                    }
                }
                // Receive only wanted series data from current response.
                if (!show)
                    continue;

                foreach (AreaSeries series in plotModel.Series)
                {
                    // Filter out only correct data points from consumptionSeries list for all containers.
                    if (series.Title.Equals(MainActivity.GetSeriesType(consumptionSeriesItem.seriesKey)))
                    {
                        foreach (Value item in consumptionSeriesItem.valuesDecompressed)
                        {
                            // Only readings newer than appState.lastDataTS are added, so points
                            // already plotted are not repeated.
                            if (item.x > appState.lastDataTS)
                            {
                                // Live view keeps a fixed-length window: each new point drops the
                                // oldest one, so a series with 60 points still has 60 after any
                                // number of appends. The series must already hold at least one
                                // point.
                                if (appState.selectedTimeSpan.Equals(SelectedTimeSpan.LIVE))
                                {
                                    series.Points.RemoveAt(0);

                                    if (consumptionSeriesItem.type.Equals("VOLTAGE"))
                                        series.Points2.RemoveAt(0);
                                }

                                AddPointToAreaSeries(item, series, consumptionSeriesItem.type.Equals("VOLTAGE"));
                            }
                        }
                    }
                }
            }

            // The plot is redrawn once after all appends rather than once per point.
            plotModel.InvalidatePlot(true);
            appState.renderingChart = false;
        }

        public abstract void SetXAxisLimits();

        /// <summary>
        /// Converts one reading to a DataPoint and appends it. For a day view outside a gesture,
        /// each call overwrites the recorded maximum time, so after a loop it holds the time of the
        /// last reading added.
        /// </summary>
        private void AddPointToAreaSeries(Value measurement, AreaSeries series, bool isVoltageSeries)
        {
            if (appState.selectedTimeSpan.Equals(SelectedTimeSpan.DAY) && !appState.dayPanOrZoom)
                dayChartUtils.existingXAxisLimits.maxTime = CalendarUtils.ConvertUnixTimeStamp(measurement.x, false).ToLocalTime();

            // The converted timestamp is marked as UTC and shifted to local time before OxyPlot
            // turns it into its double date value.
            DateTime dateTimeStamp = CalendarUtils.ConvertUnixTimeStamp(measurement.x, false);
            dateTimeStamp = DateTime.SpecifyKind(dateTimeStamp, DateTimeKind.Utc);
            dateTimeStamp = dateTimeStamp.ToLocalTime();

            // Values are scaled by 10^-3, so 2500 becomes 2.5. Unless the container is
            // bidirectional or the chart is three-phase, the sign is dropped, so -2500 also
            // becomes 2.5.
            double valueY = (appState.GetSelectedContainer().solution.Equals("BIDIRECTIONAL") || appState.showThreePhase) ? measurement.y * Math.Pow(10, -3) : Math.Abs(measurement.y) * Math.Pow(10, -3);

            // Voltage values stay out of the Y limits that fit the primary axis.
            if (!isVoltageSeries)
                appState.UpdateYLimits(valueY);

            series.Points.Add(new DataPoint(OxyPlot.Axes.DateTimeAxis.ToDouble(dateTimeStamp), valueY));
            // Voltage points also go into Points2, the area's second boundary, with the same
            // coordinates.
            if (isVoltageSeries)
                series.Points2.Add(new DataPoint(OxyPlot.Axes.DateTimeAxis.ToDouble(dateTimeStamp), valueY));
        }

        public override string GetYAxisUnits()
        {
            // Maps scaleFactor to a unit: 0 gives W, -3 gives kW, -6 gives MW, and any other value
            // gives GW.
            if (scaleFactor.Equals(0))
                yAxisUnits = "W";
            else if (scaleFactor.Equals((-3)))
                yAxisUnits = "kW";
            else if (scaleFactor.Equals((-6)))
                yAxisUnits = "MW";
            else
                yAxisUnits = "GW";

            liveAndCostViewRefs.unitsButton.Text = "kWh";

            // Unless the chart is three-phase or the container measures electricity, both values
            // set above are replaced by flow and volume units.
            if (!(appState.showThreePhase || appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY")))
            {
                yAxisUnits = "m³/h";
                liveAndCostViewRefs.unitsButton.Text = "m³";
            }

            return yAxisUnits;
        }


        /// <summary>
        /// Requests the appliance activities for the selected container over timeRange. When the
        /// response arrives, each appliance's activities are replaced with its sorted list.
        /// </summary>
        private void UpdateApplianceListAndTable()
        {
            string url = SynonixConstants.URL + SynonixConstants.API_PATH + "getActivities?containerId=" + appState.GetSelectedContainer().id + "&from=" + timeRange.from.ToString() + "&to=" + timeRange.to.ToString();

            FetchData.GetAsync(url, (response) =>
            {
                try
                {
                    var result = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonResponseApplianceActivities>(response);

                    var activityMap = DataProcessing.GetActivityMap(result.result);

                
                    foreach (var appliance in appState.appliances)
                    {
                        // Appliances with no entry for their label keep their previous activities.
                        if (!activityMap.ContainsKey(appliance.label))
                            continue;
                        var activities = (List<ApplianceActivity>)activityMap[appliance.label];
                        activities.Sort();
                        appliance.activities = activities;
                    }
                }
                catch (Exception e)
                {
                    // Parsing or sorting errors are printed, leaving the appliances as they were
                    // at the point of failure.
                    Console.Write(e);
                }
            });
        }
    }
}
