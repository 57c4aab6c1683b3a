/*
 * Builds stacked column charts of consumption data with OxyPlot on Android and shows a
 * cost-and-usage tooltip while the user long-presses and drags across the columns.
 * ExtractDataAndPlot resets the y limits and turns each ConsumptionSeries into a ColumnSeries on a
 * background task through GetSeriesListOxy. It then adds the series to the plot model and, on the
 * disaggregation tab, copies positive column values into the appliance activities. Touch events go
 * to PlotViewTouched, which maps the finger to a column index. The gesture callbacks set the
 * shared longPress flag that decides whether SetChartToolTip runs. Subclasses supply the mapping
 * between dates, column indexes and activity start times.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using com.synonix.shared;
using static com.synonix.shared.CalendarUtils;
using static com.synonix.shared.DataProcessing;
using static com.synonix.shared.SynonixConstants;
using static Synonix.Droid.MainActivity;

namespace Synonix.Droid
{
    /// <summary>
    /// Subclasses define how a date maps to a column (GetCategoryIndex) and back to a start time
    /// (GetActivityStartTime), so both must agree on the same time scope.
    /// </summary>
    public abstract class AbstractColumnChart : AbstractSynonixChart
    {
        /// <summary>
        /// Zero until the first touch after a new plot; PlotViewTouched uses it to fix the axis
        /// limits once.
        /// </summary>
        int firstTouch;
        /// <summary>
        /// Column under the finger, found by rounding the x axis inverse transform of the touch
        /// position.
        /// </summary>
        int index;
        /// <summary>
        /// Column of the previous move event, so the tooltip is rebuilt only when the finger
        /// reaches another column.
        /// </summary>
        int prevIndex;

        OxyTouchEventArgs oxyEvent;

        public IList<ConsumptionSeries> consumptionSeries;

        CostAndUsageToolTip toolTip;

        public abstract long GetActivityStartTime(int categoryIndex);

        public abstract int GetCategoryIndex(DateTime date);

        public abstract int GetDaysInTimePeriod();

        public override void DismissToolTip(bool onRotation)
        {
            if (toolTip != null)
            {
				Console.WriteLine("Chart DismissToolTip");
                longPress = false;
                toolTip.DismissTooltip();
            }
        }

        public override void DrawToolTip(bool onRotation) { }

        /// <summary>
        /// The call order matters: the y limits are reset before GetSeriesListOxy widens them value
        /// by value, and firstTouch is cleared so the next touch locks the axis to the new data's
        /// extent.
        /// </summary>
        public override async void ExtractDataAndPlot(IList<ConsumptionSeries> consumptionSeries)
        {
            appState.ResetYLimits();
            InitializePlotModel();
            this.consumptionSeries = consumptionSeries;

            toolTip = new CostAndUsageToolTip(appContext);
            firstTouch = 0;

            await GetSeriesListOxy(consumptionSeries, (columnSeriesList) =>
            {
                AddSeriesAndPlot(columnSeriesList);

                if (appState.selectedTab.Equals(SelectedTab.DISAGGREGATION))
                {
                    UpdateApplianceListAndTable();
                }

                // Cleared only inside the callback, so it stays set until the series are on
                // screen.
                appState.renderingChart = false;
            });
        }

        /// <summary>
        /// For each appliance, the first series whose title equals its key is used, or the untitled
        /// series for the appliance labelled "UNKNOWN". Every positive column becomes an activity;
        /// items are appended to the existing list.
        /// </summary>
        private void UpdateApplianceListAndTable()
        {
            foreach (var appliance in appState.appliances)
            {
                foreach (ColumnSeries eachSeries in plotModel.Series)
                {
                    if (eachSeries.Title.Equals(appliance.key) ||
                        (eachSeries.Title.Equals("") && appliance.label.Equals("UNKNOWN")))
                    {
                        foreach (var eachItem in eachSeries.Items)
                        {
                            if (eachItem.Value > 0)
                            {
                                var applianceActivity = new ApplianceActivity
                                {
                                    energy = (long)(eachItem.Value * Math.Pow(10, 10)),
                                    beginTime = GetActivityStartTime(eachItem.CategoryIndex)
                                };

                                appliance.activities.Add(applianceActivity);
                            }
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The base price is worked out on the calling thread and the series are built on a
        /// background task. If a series throws, the exception is only logged and callBack still
        /// gets the series finished so far.
        /// </summary>
        public async Task GetSeriesListOxy(IList<ConsumptionSeries> consumptionSeriesList,
            Action<List<ColumnSeries>> callBack)
        {
            var columnSeriesList = new List<ColumnSeries>();
            double basePrice = 0;
            var dateTime = ConvertUnixTimeStamp(GetTimeRange().from, false);
            if (appState.GetSelectedContainer().tariff != null && appState.GetSelectedContainer().tariff.monthlyBasePrice.HasValue)
            {
                basePrice = appState.GetSelectedContainer().tariff.monthlyBasePrice.Value;
                // In month view each column is one day, so the monthly base price is spread per
                // day, e.g. 31 over a 31-day month adds 1.0 per column.
                if (appState.selectedTimeSpan.Equals(SelectedTimeSpan.MONTH))
                {
                    basePrice /= DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
                }
            }

            await Task.Run(() =>
            {
                try
                {
                    foreach (var eachSeries in consumptionSeriesList)
                    {
                        var scaleExponent = -10;
                        // Non-electricity containers carry both a VOLUME and an ENERGY series;
                        // showThreePhase picks ENERGY, otherwise VOLUME is kept and scaled by
                        // 10^-3 (1500 becomes 1.5).
                        if (!appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
                        {
                            if ((appState.showThreePhase && eachSeries.type.Equals("VOLUME")) ||
                                (!appState.showThreePhase && eachSeries.type.Equals("ENERGY")))
                            {
                                continue;
                            }

                            if (eachSeries.type.Equals("VOLUME"))
                            {
                                scaleExponent = -3;
                            }
                        }

                        var columnSeries = new ColumnSeries
                        {
                            Title = GetSeriesType(eachSeries.seriesKey),
                            ColorField = eachSeries.GetSeriesColor()
                        };
                        columnSeries.StrokeColor = columnSeries.NegativeFillColor = GetOxyColor(eachSeries.GetSeriesColor());
                        columnSeries.FillColor = columnSeries.StrokeColor;

                        foreach (var eachValue in eachSeries.valuesDecompressed)
                        {
                            // Timestamps are read as UTC and moved to local time before
                            // GetCategoryIndex, so columns follow the device's local calendar.
                            var dateTimeStamp = ConvertUnixTimeStamp(eachValue.x, false);
                            dateTimeStamp = DateTime.SpecifyKind(dateTimeStamp, DateTimeKind.Utc);
                            dateTimeStamp = dateTimeStamp.ToLocalTime();

                            // Set per value, so a series with no values stays unstacked.
                            columnSeries.IsStacked = true;

                            double value = 0, cost = 0;
                            value = eachValue.y * Math.Pow(10, scaleExponent);
                            // Costs are stored as absolute values; consumption series add the
                            // per-column base price, and FEED series add the absolute
                            // self-consumption reward.
                            cost = FormatDecimal(Math.Abs(eachValue.cost));
                            if (eachSeries.seriesType.Equals("CONSUMPTION") || eachSeries.seriesType.Equals("CONSUMPTION_COLLECTIVE"))
                            {
                                cost += FormatDecimal(basePrice);
                            }
                            else if (eachSeries.seriesType.Equals("FEED"))
                            {
                                cost += FormatDecimal(Math.Abs(eachValue.selfConsumptionReward));
                            }
                            columnSeries.Items.Add(new ExtendedColumnItem(value, cost, GetCategoryIndex(dateTimeStamp)));
                            // Every value widens the shared y limits, which is why
                            // ExtractDataAndPlot resets them first.
                            appState.UpdateYLimits(value);
                        }

                        columnSeriesList.Add(columnSeries);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            });

            callBack(columnSeriesList);
        }

        public override void UpdateTimeRange()
        {
            timeRange = CalendarUtils.GetTimeRange(appState.GetSelectedContainer().lastMeasurementTime, GetScope());
        }

        void AddSeriesAndPlot(List<ColumnSeries> columnSeriesList)
        {
            foreach (var serie in columnSeriesList)
            {
                // Titles holding "Unbekannt", or both "Einspeisung" and "Phase", are plotted but
                // left out of the legend.
                if (serie.Title.Contains("Unbekannt") || (serie.Title.Contains("Einspeisung") && serie.Title.Contains("Phase")))
                {
                    serie.RenderInLegend = false;
                }

                GetPlotModel().Series.Add(serie);
            }

            plotView.Visibility = ViewStates.Visible;
            plotView.Model = plotModel;
            plotView.InvalidatePlot(true);

            // Zoom and pan are enabled only once data is present; MinimumRange of 1 keeps at least
            // one category in view.
            xAxis.IsZoomEnabled = xAxis.IsPanEnabled = true;
            xAxis.MinimumRange = 1;
        }

        public override void PlotViewTouched(MotionEvent e)
        {
            // On the first touch the currently shown range becomes the absolute limit, so panning
            // and zooming cannot leave the plotted data.
            if (firstTouch == 0)
            {
                xAxis.AbsoluteMaximum = xAxis.ActualMaximum;
                xAxis.AbsoluteMinimum = xAxis.ActualMinimum;
                firstTouch++;
            }

            // Android view pixels are scaled to OxyPlot's coordinate space by the ratio of view
            // width to model width.
            oxyEvent = e.ToTouchEventArgs(plotView.Width / plotModel.Width);

            if (oxyEvent.Position.X >= plotModel.PlotArea.Left)
            {
                if (oxyEvent.Position.X <= plotModel.PlotArea.Right)
                {
                    index = (int) Math.Round((xAxis.InverseTransform(oxyEvent.Position.X)));

                    // Both gesture detectors see only touches inside the horizontal plot area, so
                    // long-press and tap state change only there.
                    gestureDetector.OnTouchEvent(e);
                    scaleGestureDetector.OnTouchEvent(e);

                    // A tooltip appears only while dragging after a long press, only when the
                    // column changes, and never on the disaggregation tab.
                    if (e.Action.Equals(MotionEventActions.Move) && longPress && !index.Equals(prevIndex) &&
                        !appState.selectedTab.Equals(SelectedTab.DISAGGREGATION))
                    {
                        SetChartToolTip();
                    }
                    prevIndex = index;
                }
            }
        }

        void SetChartToolTip()
        {
            double yValue = 0;

            // The bound is checked against the first series only; the other series are indexed at
            // the same position.
            if (index >= 0 && plotModel.Series.Count > 0 && index < ((ColumnSeries) plotModel.Series[0]).Items.Count)
            {
                foreach (ColumnSeries series in plotModel.Series)
                {
                    // Only positive parts of the stack are added, so the tooltip anchors at the
                    // top of the positive columns; for 2 and 3 with -1 it sits at 5.
                    if (series.Items[index].Value > 0)
                    {
                        yValue += series.Items[index].Value;
                    }
                }

                // Model coordinates are scaled back to view pixels, the inverse of the scaling in
                // PlotViewTouched.
                var pos = new ScreenPoint
                (xAxis.Transform(index)*
                 plotView.Width / plotModel.Width,
                yAxis.Transform(yValue)*
                plotView.Height / plotModel.Height);

                toolTip.ShowToolTip(plotView, pos, GetToolTipText(index));
            }
        }

        /// <summary>
        /// Returns how many months, or years in year scope, lie between the shown period and the
        /// selected date. A period starting in March and a January date of the next year give 12 +
        /// (1 - 3) = 10.
        /// </summary>
        public override int GetIncrement(DateTime selectedDate)
        {
            var increment = 0;
            var periodStart = ConvertUnixTimeStamp(GetTimeRange().from, false).ToLocalTime();

            // The number of whole months or years from the shown period to the chosen date's one.
            increment = (selectedDate.Year - periodStart.Year) * (GetScope() == TimeRange.Scope.Year ? 1 : 12);
            increment += GetScope() == TimeRange.Scope.Year ? 0 : selectedDate.Month - periodStart.Month;

            return increment;
        }

        public override void UpdateChart(IList<ConsumptionSeries> consumptionSeries) { }

        public string GetToolTipText(int index)
        {
            var toolTipText = $"{((CategoryAxis)xAxis).Labels[index]} {dateTV.Text}\n";

            // Bidirectional containers on the phases tab merge series i and i + 4 for i from 0 to
            // 3 into one line each, adding their values and costs, so eight series are read.
            if (appState.selectedTab.Equals(SynonixConstants.SelectedTab.PHASES) &&
                appState.GetSelectedContainer().solution.Equals("BIDIRECTIONAL"))
            {
                for (int phaseId = 0; phaseId <= 3; phaseId++)
                {
                    string phaseString = plotModel.Series[phaseId].Title.Equals("") ? "Unbekannt" : plotModel.Series[phaseId].Title;
                    double phaseValue;
                    double phaseCost;
                    var columnSeries1 = (ColumnSeries)plotModel.Series[phaseId];
                    var columnSeries2 = (ColumnSeries)plotModel.Series[phaseId + 4];
                    phaseValue = columnSeries1.Items[index].Value + columnSeries2.Items[index].Value;
                    phaseCost = ((ExtendedColumnItem)columnSeries1.Items[index]).cost + ((ExtendedColumnItem)columnSeries2.Items[index]).cost;
                    // Values are rescaled by scaleFactor to match yAxisUnits; costs are shown as
                    // absolute values.
                    toolTipText = $"{toolTipText}{phaseString}: {FormatDecimal(phaseValue * Math.Pow(10, scaleFactor))} {yAxisUnits}, {FormatDecimal(Math.Abs(phaseCost))}€";
                    if (phaseId < 3)
                    {
                        toolTipText = $"{toolTipText}\n";
                    }
                }
            }
            else
            {
                foreach (ColumnSeries series in GetPlotModel().Series)
                {
                    var seriesName = series.Title.Equals("") ? "Unbekannt" : series.Title;
                    toolTipText = $"{toolTipText}{seriesName}: {FormatDecimal(Math.Abs(series.Items[index].Value) * Math.Pow(10, scaleFactor))} {yAxisUnits}, {FormatDecimal(Math.Abs(((ExtendedColumnItem) series.Items[index]).cost))}€";
                    // A newline separates entries, with none after the last series.
                    if (!series.Equals(plotModel.Series[plotModel.Series.Count - 1]))
                    {
                        toolTipText = $"{toolTipText}\n";
                    }
                }
            }
            return toolTipText;
        }

        /// <summary>
        /// Non-electricity data shown without three phases is in cubic metres; otherwise
        /// scaleFactor 0 gives kWh, -3 gives MWh and any other value GWh. The unit button's label
        /// is updated as a side effect.
        /// </summary>
        public override string GetYAxisUnits()
        {
            if (!appState.showThreePhase && !appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                yAxisUnits = "m³";
            }
            else if (scaleFactor.Equals(0))
            {
                yAxisUnits = "kWh";
            }
            else if (scaleFactor.Equals(-3))
            {
                yAxisUnits = "MWh";
            }
            else
            {
                yAxisUnits = "GWh";
            }

            liveAndCostViewRefs.unitsButton.Text = yAxisUnits;

            return yAxisUnits;
        }

        //GESTURE DETECTOR
        public override bool OnDown(MotionEvent e)
        {
            Console.WriteLine("Chart OnDown");
            // A new touch ends any long-press mode, so the next drag shows no tooltip until
            // another long press.
            longPress = false;
            return false;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            Console.WriteLine("Chart OnFling");
            return false;
        }

        public override void OnLongPress(MotionEvent e)
        {
            Console.WriteLine("Chart OnLongPress");
            longPress = true;
            // Resetting to -1 makes the next move inside a column count as a change, so the
            // tooltip appears at once.
            prevIndex = -1;
        }

        public override bool OnScale(ScaleGestureDetector detector)
        {
            Console.WriteLine("Chart OnScale");
            return false;
        }

        public override bool OnScaleBegin(ScaleGestureDetector detector)
        {
            Console.WriteLine("Chart OnScaleBegin");
            return false;
        }

        public override void OnScaleEnd(ScaleGestureDetector detector)
        {
            Console.WriteLine("Chart OnScaleEnd");
        }

        public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            Console.WriteLine("Chart OnScroll");
            return false;
        }

        public override void OnShowPress(MotionEvent e)
        {
            Console.WriteLine("Chart OnShowPress");
        }

        public override bool OnSingleTapUp(MotionEvent e)
        {
            Console.WriteLine("Chart OnSingleTapUp");
            // A tap also ends long-press mode.
            longPress = false;
            return false;
        }
    }

    /// <summary>
    /// Carries the column's cost next to its value so the tooltip can show both for each column.
    /// </summary>
    class ExtendedColumnItem : ColumnItem
    {
        public double cost;

        public ExtendedColumnItem(double value, double cost, int categoryIndex = -1) : base(value, categoryIndex)
        {
            this.cost = cost;
        }
    }
}
