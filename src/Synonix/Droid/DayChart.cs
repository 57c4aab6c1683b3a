/*
 * Shows one day of power data as an area chart and turns pan, pinch and long-press gestures into
 * zoomed re-plots or tooltips. The day is the one holding the selected container's last
 * measurement, or the day before it when disaggregation is shown. Touches are converted to plot
 * coordinates in PlotViewTouched and stored in dayChartUtils.sp. A long press anchors a tooltip
 * there, and later moves and the lift draw it. Any other lift calls UpdateChartOnGesture, which
 * clamps the visible window to the day. If the window changed, it either re-plots the stored raw
 * series or sets onGesture and fetches that window through ConstructUrl. State is shared through
 * inherited fields and through appState, dayChartUtils and interpolationUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using System.Net;
using Android.Content.PM;
using static com.synonix.shared.SynonixConstants;
using Java.Security;
using Android.Runtime;
using Android.Net;

namespace Synonix.Droid
{
	public class DayChart : AbstractAreaChart
    {
        /// <summary>
        /// Set by UpdateChartOnGesture just before a fetch so that the next ConstructUrl requests
        /// the zoomed window; ConstructUrl clears it once it has used it.
        /// </summary>
        private bool onGesture;

		public override void UpdateTimeRange()
		{
			timeRange = CalendarUtils.GetTimeRange(appState.GetSelectedContainer().lastMeasurementTime, TimeRange.Scope.Day);
            if (appState.showDisaggregation)
            {
                // 86400000 ms is one day, so the disaggregation view covers the day before the
                // last measurement's day.
                timeRange = CalendarUtils.GetTimeRange(appState.GetSelectedContainer().lastMeasurementTime - 86400000L, TimeRange.Scope.Day);
            }
		}
        /// <summary>
        /// Only the dates are compared, after the range start is turned into local time: with day
        /// 10 shown, the 12th gives 2 and the 9th gives -1.
        /// </summary>
        public override int GetIncrement(DateTime selectedDate)
        {
            // Whole days from the shown day to the chosen date.
            return (selectedDate.Date - CalendarUtils.ConvertUnixTimeStamp(timeRange.from, false).ToLocalTime().Date).Days;
        }
        public override TimeRange.Scope GetScope()
		{
			return TimeRange.Scope.Day;
		}
		public override SynonixConstants.SelectedTimeSpan GetTabConstant()
		{
			return SynonixConstants.SelectedTimeSpan.DAY;
		}
		public override string GetDateFormat()
		{
			return MainActivity.dayDateFormat;		
		}
		/// <summary>
		/// Returns a relative API path and also stores it in the url field. Half the screen width
		/// sets the number of points, and the interval is the span divided by that number.
		/// </summary>
		public override string ConstructUrl()
		{
			var measurementPointsCount = MainActivity.screenWidth / 2;
            interpolationUtils.measurementCount = measurementPointsCount;

            TimeRange tr;

			if (!onGesture)
			{
				firstTouch = 0;
                // Whole-day case: a 1080-pixel screen gives 540 points and 86400000 / 540 = 160000
                // per point.
                measurementPointsCount = 86400000 / measurementPointsCount;
				tr = new TimeRange(GetTimeRange().from, GetTimeRange().to);
			} else
            {
                // Zoomed case: a two-hour window of 7200000 over 540 points gives 13333, truncated
                // by the int cast.
                measurementPointsCount = (int) ((interpolationUtils.dataTo - interpolationUtils.dataFrom) / measurementPointsCount);
                tr = new TimeRange(interpolationUtils.dataFrom, interpolationUtils.dataTo);

                onGesture = false;
            }

			// The computed interval is kept in appState even when Wi-Fi replaces the requested one
			// below.
			appState.dayMeasurementInterval = measurementPointsCount;
			var interval = appState.dayMeasurementInterval;

			// On Wi-Fi the request uses a fixed 15000 interval instead of the computed one.
			if (MainActivity.GetNetworkInfo().Type.Equals(ConnectivityType.Wifi))
			{
				interval = 15000;
			}
			// Three-phase power applies only to ELECTRICITY containers and takes priority over
			// disaggregation; otherwise plain power is requested, always for the range tr.
			var url =
					appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY")? "getThreePhasePower?containerId=" + appState.GetSelectedContainer().id + "&from=" + tr.from + "&to=" + tr.to + "&interval=" + interval
					: (appState.showDisaggregation? "getDisaggregatedPower?containerId=" + appState.GetSelectedContainer().id + "&from=" + tr.from + "&to=" + tr.to + "&interval=" + interval
                    : "getPower?containerId=" + appState.GetSelectedContainer().id + "&from=" + tr.from + "&to=" + tr.to + "&interval=" + interval);
			return this.url = url;
		}
		public override void OnViewStateRestored(Bundle savedInstanceState)
		{
			base.OnViewStateRestored(savedInstanceState);
		}
		public override DateTimeAxis SetPanAndZoomGestures(DateTimeAxis axis)
		{
			axis.IsZoomEnabled = axis.IsPanEnabled = true;
			return axis;
		}
		public override void SetXAxisLimits()
		{
			// With no gesture pending, the full day becomes both the stored limits and the visible
			// window.
			if (!(appState.dayPanOrZoom))
			{
                dayChartUtils.existingXAxisLimits.minTime = CalendarUtils.ConvertUnixTimeStamp(GetTimeRange().from, false).ToLocalTime();
                dayChartUtils.existingXAxisLimits.maxTime = CalendarUtils.ConvertUnixTimeStamp(GetTimeRange().to, false).ToLocalTime();

				xAxis.AbsoluteMinimum = DateTimeAxis.ToDouble(dayChartUtils.existingXAxisLimits.minTime);
                xAxis.AbsoluteMaximum = DateTimeAxis.ToDouble(dayChartUtils.existingXAxisLimits.maxTime);

                xAxis.Zoom(xAxis.AbsoluteMinimum, xAxis.AbsoluteMaximum);
			} else
			{
				// A gesture set dayPanOrZoom, so this call keeps the current zoom, consumes the
				// flag and only resets the absolute bounds to the day.
				appState.dayPanOrZoom = false;
				xAxis.AbsoluteMinimum = DateTimeAxis.ToDouble(CalendarUtils.ConvertUnixTimeStamp(GetTimeRange().from, false).ToLocalTime());
				xAxis.AbsoluteMaximum = DateTimeAxis.ToDouble(CalendarUtils.ConvertUnixTimeStamp(GetTimeRange().to, false).ToLocalTime());

            }
		}

		public override void PlotViewTouched(MotionEvent e)
		{
			gestureDetector.OnTouchEvent(e);
			scaleGestureDetector.OnTouchEvent(e);
            // The position is scaled by the ratio of view width to model width, and the result
            // becomes the current point that OnLongPress and SetUpToolTipRanges read.
            OxyTouchEventArgs args = OxyPlot.Xamarin.Android.ExtensionMethods.ToTouchEventArgs(e, plotView.Width / plotModel.Width);
			dayChartUtils.sp = new ScreenPoint(args.Position.X, args.Position.Y);

            if (e.Action == MotionEventActions.Down)
            {
                scrollX1 = dayChartUtils.sp.X;
                scrollY1 = dayChartUtils.sp.Y;
            }

            if (e.Action == MotionEventActions.Move)
            {
                scrollX2 = dayChartUtils.sp.X;
                scrollY2 = dayChartUtils.sp.Y;

                // During a long press the tooltip follows the finger, except on the disaggregation
                // tab; false marks it as not final.
                if (longPress && !appState.selectedTab.Equals(SelectedTab.DISAGGREGATION))
                {
                    SetUpToolTipRanges();
                    dayChartUtils.SetUpToolTip(plotView, plotModel, false);
                }
            }

            if (e.Action == MotionEventActions.Up)
            {
                // A lift after a long press draws the final tooltip; any other lift commits the
                // current view through UpdateChartOnGesture.
                if (longPress && !appState.selectedTab.Equals(SelectedTab.DISAGGREGATION))
                {
                    SetUpToolTipRanges();
                    dayChartUtils.SetUpToolTip(plotView, plotModel, true);
                } else {
                	// OnScale clears scaled after a pinch step. In that case the update runs first
                	// and scaled is set again, which lets OnScaleBegin accept the next pinch.
                	if(scaled)
                	{
                    	scrollX1 = scrollX2;
                    	scrollY1 = scrollY2;
                    	UpdateChartOnGesture();
                	} else
                	{
                    	UpdateChartOnGesture();
                        scaled = true;
                	}
                }

                // Cleared on each lift so that the next touch does not keep drawing a tooltip.
                if (longPress)
                {
                    longPress = false;
                }
            }
		}

        private void SetUpToolTipRanges()
        {
            dayChartUtils.pt2 = dayChartUtils.sp;
            // The coordinates are adjusted before the rectangle test and range setup read pt1 and
            // pt2.
            dayChartUtils.ControlTooltipCoordinates(GetPlotModel());

            // A vertical spread of at least 50 plot units makes a rectangle tooltip: pt1.Y 100 and
            // pt2.Y 160 differ by 60.
            dayChartUtils.isRectangle = Math.Abs(dayChartUtils.pt1.Y - dayChartUtils.pt2.Y) >= 50;

            dayChartUtils.SetTimeRanges();
            dayChartUtils.SetValueRanges();
        }

        /// <summary>
        /// Does nothing here; tooltips for this chart are drawn from PlotViewTouched through
        /// SetUpToolTipRanges.
        /// </summary>
        public override void DrawToolTip(bool onRotation)
        {
        }

        public override void DismissToolTip(bool onRotation)
		{
			if(!(dayChartUtils == null))
			{
                Console.WriteLine("\n\n\n dismiss tooTip from dayChart DismissToolTip");
                dayChartUtils.DismissTooltip(onRotation);
			}
		}

		/// <summary>
		/// Each touch-down dismisses any open tooltip.
		/// </summary>
		public override bool OnDown(MotionEvent e)
		{
			Console.WriteLine("\n\n\n dismiss tooTip from dayChart OnDown");
			DismissToolTip(false);
			return false;
		}

		public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			return false;
		}

		public override void OnLongPress(MotionEvent e)
		{
            // Anchors the tooltip start at the last converted touch point.
            dayChartUtils.pt1 = dayChartUtils.sp;
            longPress = true;
		}

		public override bool OnScale(ScaleGestureDetector detector)
		{
			var maxRange = plotModel.PlotArea.Width;
			// Ignored during a long press or before the plot area has any width.
			if (!longPress && maxRange > 0)
			{
				if (!detector.CurrentSpanX.Equals(detector.PreviousSpanX))
				{
					// Converts the finger span from view pixels to plot-area units; a span wider
					// than the plot area is rejected with false.
					var currentSpan = (detector.CurrentSpan * plotModel.PlotArea.Width) / plotView.Width;
					if (currentSpan > plotModel.PlotArea.Width)
					{
						return false;
					}

					// Turns the span into axis units: plot width 1000, visible range 1.0 and span
					// 400 give delta 0.4.
					var delta = currentSpan * (xAxis.ActualMaximum - xAxis.ActualMinimum) / maxRange;

					double min = 0;
					double max = 0;

					// Spreading the fingers narrows the window by delta/2 at each end, so 1.0
					// becomes 0.6; pinching them together widens it to 1.4.
					if (detector.CurrentSpanX > dayChartUtils.existingZoomSpanX)
					{
						min = xAxis.ActualMinimum + delta / 2;
						max = xAxis.ActualMaximum - delta / 2;
					} else
					{
						min = xAxis.ActualMinimum - delta / 2;
						max = xAxis.ActualMaximum + delta / 2;
					}

                    DateTime trmin = DateTimeAxis.ToDateTime(min);
                    DateTime trmax = DateTimeAxis.ToDateTime(max);
                    // min and max are used only for this limit check; this method does not zoom
                    // the axis itself.
                    Double customTimerange = trmax.Subtract(trmin).TotalSeconds;
                    // The smallest allowed window, in seconds, equals the screen width in pixels:
                    // 1080 pixels allow 1080 seconds.
                    Double MIN_TIME_RANGE = MainActivity.screenWidth;
                    if (customTimerange > MIN_TIME_RANGE)
                    {
						// The accepted span becomes the baseline for the next step, and clearing
						// scaled makes the next lift commit the zoom.
						dayChartUtils.existingZoomSpanX = detector.CurrentSpanX;
						scaled = false;
						plotView.InvalidatePlot(false);
                    }
                    else{
                        Console.WriteLine("zoom in limit exceeded = " + trmax.Subtract(trmin).TotalSeconds);
                        }
				}
			}
			return true;
		}

		public override bool OnScaleBegin(ScaleGestureDetector detector)
		{
			// Seeds the baseline so that the first OnScale can tell spreading from pinching.
			// Returning scaled lets a pinch begin only after the previous one was committed on a
			// lift.
			dayChartUtils.existingZoomSpanX = detector.PreviousSpanX;
			return scaled;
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

		
        /// <summary>
        /// Commits the visible window. If it is clamped, changed, not already rendering, long
        /// enough and starts within the day, it re-plots or fetches and returns. Otherwise the
        /// stored limits are restored.
        /// </summary>
        public void UpdateChartOnGesture()
        {
            DateTime fromDate = DateTimeAxis.ToDateTime(xAxis.ActualMinimum);
            DateTime toDate = DateTimeAxis.ToDateTime(xAxis.ActualMaximum);

            // Clamped bounds come back as UTC and are turned into local time, like the axis
            // values.
            if (CalendarUtils.ToUnixTime(fromDate, true) < GetTimeRange().from)
            {
                fromDate = CalendarUtils.ConvertUnixTimeStamp(GetTimeRange().from, false);
                fromDate = DateTime.SpecifyKind(fromDate, DateTimeKind.Utc);
                fromDate = fromDate.ToLocalTime();
            }
            if (CalendarUtils.ToUnixTime(toDate, true) > GetTimeRange().to)
            {
                toDate = CalendarUtils.ConvertUnixTimeStamp(GetTimeRange().to, false);
                toDate = DateTime.SpecifyKind(toDate, DateTimeKind.Utc);
                toDate = toDate.ToLocalTime();
            }

            // TimeZoneInfo.ConvertTimeToUtc below throws for a Utc-kind value paired with the
            // local zone, so both values are forced to Local.
            fromDate = DateTime.SpecifyKind(fromDate, DateTimeKind.Local);
            toDate = DateTime.SpecifyKind(toDate, DateTimeKind.Local);

            if (!fromDate.Equals(dayChartUtils.existingXAxisLimits.minTime) || !toDate.Equals(dayChartUtils.existingXAxisLimits.maxTime))
            {
                // renderingChart is set below, so a gesture made while a plot is still being drawn
                // falls through and restores the previous limits.
                if (!appState.renderingChart)
                {
                    var customTimeRange = toDate.Subtract(fromDate).TotalSeconds;

                    // The threshold is in seconds and uses integer division: 1080 pixels give 270
                    // seconds.
                    if(customTimeRange > Resources.DisplayMetrics.WidthPixels / 4)
                    {
                        if (CalendarUtils.ToUnixTime(fromDate, true) >= GetTimeRange().from && CalendarUtils.ToUnixTime(fromDate, true) <= GetTimeRange().to)
                        {
                            dayChartUtils.existingXAxisLimits.minTime = fromDate;
                            dayChartUtils.existingXAxisLimits.maxTime = toDate;

                            dayChartUtils.existingXAxisLimits.minTime = DateTime.SpecifyKind(dayChartUtils.existingXAxisLimits.minTime, DateTimeKind.Local);
                            dayChartUtils.existingXAxisLimits.maxTime = DateTime.SpecifyKind(dayChartUtils.existingXAxisLimits.maxTime, DateTimeKind.Local);

                            // These Unix times are the window that ConstructUrl requests when
                            // onGesture is set.
                            interpolationUtils.dataFrom = CalendarUtils.ToUnixTime(TimeZoneInfo.ConvertTimeToUtc(dayChartUtils.existingXAxisLimits.minTime, TimeZoneInfo.Local), true);
                            interpolationUtils.dataTo = CalendarUtils.ToUnixTime(TimeZoneInfo.ConvertTimeToUtc(dayChartUtils.existingXAxisLimits.maxTime, TimeZoneInfo.Local), true);

                            var measurementPointsCount = MainActivity.screenWidth / 2;
                            interpolationUtils.measurementCount = measurementPointsCount;

                            // dayPanOrZoom makes the next SetXAxisLimits keep this zoom.
                            appState.dayPanOrZoom = appState.renderingChart = plottingOnGesture = true;

                            if (MainActivity.GetNetworkInfo().Type.Equals(ConnectivityType.Wifi))
                            {
                                // On Wi-Fi the stored raw day series is re-plotted without a
                                // request.
                                ExtractDataAndPlot(appState.rawDaySeries);
                                xAxis.Zoom(DateTimeAxis.ToDouble(fromDate), DateTimeAxis.ToDouble(toDate));
                                plotView.InvalidatePlot(false);
                            } else
                            {
                                // onGesture must be set before ConstructUrl runs. The screen size
                                // is refreshed first because ConstructUrl reads screenWidth.
                                onGesture = true;
                                MainActivity.screenWidth = Resources.DisplayMetrics.WidthPixels;
                                MainActivity.screenHeight = Resources.DisplayMetrics.HeightPixels;
                                var progressDialog = ProgressDialog.Show(MainActivity.appContext, GetString(Resource.String.please_wait), GetString(Resource.String.loading), true);
                                FetchData.GetAsync(URL + API_PATH + ConstructUrl(),
                                delegate (string response)
                                {
                                    try
                                    {
                                        // Parse, validation or processing failures are only
                                        // logged, and the chart keeps its old data.
                                        JsonResponseMeasurements jsonResponseMeasurements = JsonConvert.DeserializeObject<JsonResponseMeasurements>(response);
                                        jsonResponseMeasurements.Validate();

                                        IList<ConsumptionSeries> tempDataSeries = DataProcessing.ProcessAllSeries(jsonResponseMeasurements.result, false);

                                        plottingOnGesture = true;
                                        ExtractDataAndPlot(tempDataSeries);
                                    }
                                    catch (NoDataException e)
                                    {
                                        Console.WriteLine(e);
                                    }
                                    catch (WebException e)
                                    {
                                        Console.WriteLine(e);
                                    }
                                    catch (Exception e)
                                    {
                                        Console.WriteLine(e);
                                    }
                                    finally
                                    {
                                        // Runs after success or failure, so the zoom is applied
                                        // and the progress dialog always closes.
                                        xAxis.Zoom(DateTimeAxis.ToDouble(fromDate), DateTimeAxis.ToDouble(toDate));
                                        plotView.InvalidatePlot(false);
                                        progressDialog.Dismiss();
                                    }
                                });
                            }
                            // Skips the fallback zoom below, which would undo the committed
                            // window.
                            return;
                        }
                    }
                }
			}
            // Fallback: windows longer than the threshold snap back to the stored limits, while
            // shorter ones are left as they are.
            if(toDate.Subtract(fromDate).TotalSeconds > Resources.DisplayMetrics.WidthPixels / 4)
            {
                xAxis.Zoom(DateTimeAxis.ToDouble(dayChartUtils.existingXAxisLimits.minTime), DateTimeAxis.ToDouble(dayChartUtils.existingXAxisLimits.maxTime));
            }
		    plotView.InvalidatePlot(false);

            if (longPress)
            {
                longPress = false;
            }
            
        }
	}
}
