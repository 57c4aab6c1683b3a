/*
 * Draws a range-selection overlay on the current day chart and fetches the energy or cost totals
 * for the selected time span. A single shared instance turns drag points pt1 and pt2 into the time
 * and value windows kept in the global app state, after ControlTooltipCoordinates clamps them to
 * the plot. SetUpToolTip then sorts and clamps those windows and calls ShowToolTipAndDisplayInfo,
 * which converts them back to pixel positions for a popup. When a swipe ends on a non-empty range,
 * a power request for that span runs and its totals update the main activity's consumption or cost
 * views. DismissTooltip hides the popup and, outside rotation, clears those views.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Net;
using com.synonix.shared;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Xamarin.Android;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace Synonix.Droid
{
	public class DayChartUtils
	{
		/// <summary>
		/// Shared instance, built by GetInstance and cleared by Reset.
		/// </summary>
		public static DayChartUtils dayChartUtils = null;
		/// <summary>
		/// Static popup holding the tooltip layout; each construction replaces it, so
		/// IsTooltipShown and DismissTooltip act on the most recently built one.
		/// </summary>
		public static PopupWindow tipWindow;
		public Dictionary<string,double> totalEnergiesAndCosts;
		/// <summary>
		/// Drag end points in plot-model screen coordinates; ControlTooltipCoordinates clamps them,
		/// and SetTimeRanges and SetValueRanges read them.
		/// </summary>
		public ScreenPoint sp,pt1,pt2;
		/// <summary>
		/// True selects a box bounded in both time and value, false a full-height time band; it
		/// also picks which totals calculation SetTotalEnergyAndCost uses.
		/// </summary>
		public bool isRectangle;

		/// <summary>
		/// Request bounds for the power query, set by SetTimeExtractionRanges and read by
		/// FetchDataAndUpdateInfo.
		/// </summary>
		private long fromTime, toTime;
		/// <summary>
		/// X positions of the range ends; SetTimeExtractionRanges writes them in plot-model units
		/// and ShowToolTipAndDisplayInfo rescales them in place to view pixels.
		/// </summary>
		private double x1, x2;
		private LayoutInflater inflater;
		private View contentView;
		public LinearLayout layoutRangeCost;
		public TextView timeRangeSelected;
		public IList<ConsumptionSeries> dayInterpolatedSeriesList = new List<ConsumptionSeries>();
		public TextView tooltipTV;
		public RelativeLayout.LayoutParams toolTipTvParams;
		public TimeRangeDateTime existingXAxisLimits = new TimeRangeDateTime();
		private GlobalState appState = GlobalState.GetInstance ();
		private DateTime fromDate,toDate;
		public double existingZoomSpanX;


		/// <summary>
		/// The context must be the MainActivity, because the casts before FindViewById throw
		/// InvalidCastException otherwise; the tooltip layout is inflated once here and reused for
		/// every showing.
		/// </summary>
		private DayChartUtils(Context ctx)
		{
			tipWindow = new PopupWindow(ctx);
			inflater = (LayoutInflater)ctx.GetSystemService(Context.LayoutInflaterService);
			contentView = inflater.Inflate(Resource.Layout.tooltip, null);

			timeRangeSelected = (TextView) ((MainActivity)ctx).FindViewById(Resource.Id.timeRangeSelected);
			tooltipTV = contentView.FindViewById<TextView>(Resource.Id.tooltiptext);
			layoutRangeCost = (LinearLayout)((MainActivity)ctx).FindViewById (Resource.Id.layout_range_cost);
			toolTipTvParams = (RelativeLayout.LayoutParams)tooltipTV.LayoutParameters;

		}

		/// <summary>
		/// Only the first context is used; later calls return the existing instance whatever
		/// context they pass, until Reset clears it.
		/// </summary>
		public static DayChartUtils GetInstance(Context ctx)
		{
			if (dayChartUtils == null)
			{
				dayChartUtils = new DayChartUtils(ctx);	
			}
			return dayChartUtils;
		}

		public void ControlTooltipCoordinates(PlotModel plotModel)
		{
			var plotArea = plotModel.PlotArea;
			// Screen X of the last point of the first series, which must be an AreaSeries with at
			// least one point or the cast or index throws; ends right of the data are pulled back
			// to it.
			var lastPointX = ((AreaSeries)plotModel.Series [0]).Transform ((((AreaSeries)plotModel.Series [0]).Points[((AreaSeries)plotModel.Series [0]).Points.Count-1])).X;
			// Each end is clamped on its own, X between the plot-area left edge and the last data
			// point, Y between the plot-area top and bottom; for example pt1.X 12 with the plot
			// area starting at 40 becomes 40, with Y unchanged.
			if (pt1.X < plotArea.Left)
			{
				pt1 = new ScreenPoint(plotArea.Left, pt1.Y);

			}
			else if(pt1.X>lastPointX)
			{
				pt1 = new ScreenPoint(lastPointX, pt1.Y);

			}
			if (pt2.X < plotArea.Left)
			{
				pt2 = new ScreenPoint(plotArea.Left, pt2.Y);
			}
			else if(pt2.X>lastPointX)
			{
				pt2 = new ScreenPoint(lastPointX, pt2.Y);

			}
			if (pt1.Y < plotArea.Top)
			{
				pt1 = new ScreenPoint(pt1.X, plotArea.Top);
			}
			else if (pt1.Y > plotArea.Bottom)
			{
				pt1 = new ScreenPoint(pt1.X, plotArea.Bottom);
			}

			if (pt2.Y < plotArea.Top)
			{
				pt2 = new ScreenPoint(pt2.X, plotArea.Top);
			}
			else if (pt2.Y > plotArea.Bottom)
			{
				pt2 = new ScreenPoint(pt2.X, plotArea.Bottom);
			}
		}

		/// <summary>
		/// Swaps the value bounds so From is not above To, since a drag can produce them in reverse
		/// order.
		/// </summary>
		public void SortValueWindow()
		{
			if (appState.valueWindowFrom > appState.valueWindowTo)
			{
				double temp = appState.valueWindowFrom;
				appState.valueWindowFrom = appState.valueWindowTo;
				appState.valueWindowTo = temp;
			}
		}

		/// <summary>
		/// Same swap for the time bounds, so a right-to-left drag still gives From at most To.
		/// </summary>
		public void SortTimeWindow()
		{
			if (appState.timeWindowFrom > appState.timeWindowTo)
			{
				long temp = appState.timeWindowFrom;
				appState.timeWindowFrom = appState.timeWindowTo;
				appState.timeWindowTo = temp;
			}
		}

		/// <summary>
		/// Places the popup over the selected range; onRotation redraws it after a layout change
		/// without touching the texts or fetching, and only swipeEnd triggers the data request.
		/// </summary>
		public void ShowToolTipAndDisplayInfo(View anchor, bool swipeEnd , bool onRotation=false)
		{
			appState.rangeToolTipShown = true;
			// Recomputes x1 and x2 in plot-model units first; the scaling below overwrites them,
			// so without this call already scaled values would be scaled again.
			SetTimeExtractionRanges ();
			int[] location = new int[2];
			anchor.GetLocationOnScreen(location);
			if (!onRotation)
			{
				layoutRangeCost.Visibility = ViewStates.Visible;
				tooltipTV.Visibility = ViewStates.Visible;
				// A zero-length window neither labels nor fetches; it is dismissed at the end of
				// this method.
				if (swipeEnd && !appState.timeWindowFrom.Equals (appState.timeWindowTo))
				{
					MainActivity.containerViewsAndData.SetCostViewsVisibility ();
					// Label is both ends as hours and minutes, for example 09:05 and 10:30 give
					// "09:05 - 10:30".
					timeRangeSelected.Text = String.Format ("{0:HH}", (fromDate)) + ":" + String.Format ("{0:mm}", (fromDate)) + " - " + String.Format ("{0:HH}", (toDate)) + ":" + String.Format ("{0:mm}", (toDate));
					Console.WriteLine (timeRangeSelected.Text);
					FetchDataAndUpdateInfo ();
				}
			}
			var plotModel = MainActivity.currentChart.GetPlotModel ();
			var plotView = MainActivity.currentChart.GetPlotView ();
			double y1,y2;
			var plotArea = plotModel.PlotArea;

			var yAxis = (LinearAxis)plotModel.DefaultYAxis;
			y1 = yAxis.Transform (appState.valueWindowFrom);
			y2 = yAxis.Transform (appState.valueWindowTo);
			// Converts plot-model coordinates to view pixels by the ratio of view size to model
			// size; for example x1 200 with view width 1080 and model width 360 gives 600.
			x1 = (x1 * plotView.Width) / (plotModel.Width);
			x2 = ((x2 * plotView.Width) / (plotModel.Width));
			y1 = (y1 * plotView.Height) / (plotModel.Height);
			y2 = (y2 * plotView.Height) / (plotModel.Height);
			
			tipWindow.Height = anchor.Height;
			tipWindow.Width = anchor.Width;
			// With touches disabled on the popup they go to the window behind it, so dragging on
			// the chart keeps working.
			tipWindow.Touchable = false;

			contentView.RequestLayout();
			tipWindow.ContentView = contentView;

			tipWindow.SetBackgroundDrawable(new BitmapDrawable() );
			// Width is the pixel distance between the two ends, so the text view spans the
			// selected time range starting at x1.
			toolTipTvParams.Width = (int)Math.Abs (x1 - x2);
			tooltipTV.SetX ((float)x1);
			if (!isRectangle)
			{
				if ((onRotation && !isRectangle) || !onRotation)
				{
					// Band mode ignores the value window: height runs from the axis' actual
					// minimum to its data maximum, and the top is offset by the cost layout's Y
					// minus the axis screen-minimum Y.
					y1 = yAxis.Transform(yAxis.ActualMinimum) * plotView.Height / plotModel.Height;
					y2 = yAxis.Transform(yAxis.DataMaximum) * plotView.Height / plotModel.Height;
					toolTipTvParams.Height =(int) Math.Abs(y2 - y1);
					float dayLayoutY = layoutRangeCost.GetY ();
					tooltipTV.SetY ((float)((y2 + (dayLayoutY ) - yAxis.ScreenMin.Y )));
				}
			} 
			else 
			{
				// Box mode uses the value window, padded by three times the axis screen-minimum Y,
				// moved up by that same amount and down by the cost layout's height.
				toolTipTvParams.Height = (int) (Math.Abs (y2 - y1)+ (3 * yAxis.ScreenMin.Y));
				tooltipTV.SetY ((float)((y2 + (layoutRangeCost.Height ) - (3*yAxis.ScreenMin.Y))));
			}
			// Positioned at the anchor's top-left screen point, moved right by the plot area's
			// left edge.
			tipWindow.ShowAtLocation(anchor, GravityFlags.NoGravity, (int) (location [0]+plotArea.Left), (location [1]));
			tooltipTV.RequestLayout ();

			// Reassigning the edited parameters applies the new width and height.
			tooltipTV.LayoutParameters = toolTipTvParams;
			// An empty window is shown and then dismissed at once with a full reset, including the
			// range label and rangeToolTipShown.
			if (appState.timeWindowFrom.Equals (appState.timeWindowTo))
			{
				Console.WriteLine ("\n\n\n dismiss tooTip as time window from equals to to");
				DismissTooltip(false);
			}
		}

		/// <summary>
		/// An end equal to the container's measurement bound captured at selection is drawn at that
		/// bound shifted by the local UTC offset, and its request time uses the false flag; any
		/// other end uses the window value and the true flag.
		/// </summary>
		public void SetTimeExtractionRanges()
		{
			var chartX = (DateTimeAxis)MainActivity.currentChart.GetXAxis();
			if (appState.timeWindowFrom != appState.containerFromAtSelection)
			{
				fromDate = (CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowFrom, false));
				x1 = chartX.Transform(DateTimeAxis.ToDouble(fromDate));
				fromTime = CalendarUtils.ToUnixTime (CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowFrom, false), true);
			}
			else
			{
				fromDate = GetLocalDateTime (appState.containerFromAtSelection);
				x1 = chartX.Transform(DateTimeAxis.ToDouble(fromDate));
				fromTime = CalendarUtils.ToUnixTime (CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowFrom, false), false);

			}

			if (appState.timeWindowTo != appState.containerToAtSelection)
			{
				toDate = (CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowTo, false));
				x2 = chartX.Transform(DateTimeAxis.ToDouble(toDate));
				toTime = CalendarUtils.ToUnixTime (CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowTo, false), true);
			}
			else
			{
				toDate = GetLocalDateTime(appState.containerToAtSelection);
				x2 = chartX.Transform(DateTimeAxis.ToDouble(toDate));
				toTime = CalendarUtils.ToUnixTime (CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowTo, false), false);

			}

		}

		/// <summary>
		/// Turns the drag X positions back into timestamps. pt1 and pt2 should be clamped by
		/// ControlTooltipCoordinates first.
		/// </summary>
		public void SetTimeRanges()
		{
			var chartX = (DateTimeAxis)MainActivity.currentChart.GetXAxis();
			appState.timeWindowFrom = CalendarUtils.ToUnixTime(DateTimeAxis.ToDateTime(chartX.InverseTransform(pt1.X)),false);
			appState.timeWindowTo = CalendarUtils.ToUnixTime (DateTimeAxis.ToDateTime (chartX.InverseTransform (pt2.X)), false);

		}

		public void SetValueRanges()
		{
			var chartY = MainActivity.currentChart.GetYAxis();
			appState.valueWindowFrom = chartY.InverseTransform(pt1.Y);
			appState.valueWindowTo = chartY.InverseTransform(pt2.Y);
		}

		/// <summary>
		/// Reads the timestamp, measures its milliseconds since 1970-01-01, adds the current time
		/// zone's UTC offset at that moment and converts back; at UTC+2 the count grows by
		/// 7,200,000, so the result reads two hours later.
		/// </summary>
		public DateTime GetLocalDateTime(long unixTime)
		{
			DateTime dateTime = CalendarUtils.ConvertUnixTimeStamp(unixTime,false);
			DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0);
			dateTime = CalendarUtils.ConvertUnixTimeStamp(Convert.ToInt64((dateTime - unixStart).TotalMilliseconds + TimeZone.CurrentTimeZone.GetUtcOffset (dateTime).TotalMilliseconds),false);
			return dateTime;
		}

		/// <summary>
		/// The three-phase endpoint is used only when three-phase display is on and the container
		/// measures neither GAS nor WATER; both requests cover fromTime to toTime.
		/// </summary>
		private void FetchDataAndUpdateInfo()
		{
			string url = SynonixConstants.URL + SynonixConstants.API_PATH + "getPower?containerId=" + appState.GetSelectedContainer().id + "&from=" + fromTime + "&to=" + toTime + "&interval=65321";
			if (appState.showThreePhase && !appState.GetSelectedContainer().measurementType.Equals("GAS") && !appState.GetSelectedContainer().measurementType.Equals("WATER"))
				url = SynonixConstants.URL + SynonixConstants.API_PATH + "getThreePhasePower?containerId=" + appState.GetSelectedContainer().id + "&from=" + fromTime + "&to=" + toTime + "&interval=65321";
			// Failures of any kind, whether no data, network errors or failed validation, are only
			// logged, and the shown totals stay as they were.
			FetchData.GetAsync(url, (response) =>
				{
					try
					{
						var jsonResponseMeasurements = JsonConvert.DeserializeObject <JsonResponseMeasurements>(response);
						jsonResponseMeasurements.Validate();

						IList<ConsumptionSeries> consumptionSeries = DataProcessing.ProcessAllSeries(jsonResponseMeasurements.result, false);
						SetTotalEnergyAndCost(ref consumptionSeries);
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
						Console.WriteLine(e.Message);
					}
				});
		}

		/// <summary>
		/// Band mode totals the series up to the window end, box mode uses the container views' own
		/// calculation, and either result goes to totalEnergiesAndCosts; the views are then filled
		/// from the current chart's totals, as usage or cost depending on showUsage.
		/// </summary>
		private void SetTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries)
		{
			DateTime nextTimeAfterSelection = CalendarUtils.ConvertUnixTimeStamp(appState.timeWindowTo,false);

			if (!isRectangle) {
				totalEnergiesAndCosts = DataProcessing.GetTotalEnergyAndCost( ref consumptionSeries, nextTimeAfterSelection);
			}
			else 
			{
				totalEnergiesAndCosts = MainActivity.containerViewsAndData.CalculateTotalEnergyAndCost (ref consumptionSeries);
					}

			try
			{
				if (appState.showUsage)
					MainActivity.containerViewsAndData.UpdateConsumptionInfo(MainActivity.currentChart.GetTotalEnergyAndCost());
				else
					MainActivity.containerViewsAndData.UpdateCostInfo(MainActivity.currentChart.GetTotalEnergyAndCost());
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}

		public bool IsTooltipShown(){
			if (tipWindow != null && tipWindow.IsShowing)
				return true;
			return false;
		}

		/// <summary>
		/// Does nothing when the popup is not showing; with onRotation the popup closes but texts,
		/// cost layout and rangeToolTipShown stay, so the range can be redrawn after the layout
		/// change.
		/// </summary>
		public void DismissTooltip(bool onRotation=false)
		{
			if (tipWindow != null && tipWindow.IsShowing)
			{
				tipWindow.Dismiss ();
				if (!onRotation)
				{
					MainActivity.containerViewsAndData.ResetAllTextViews (true);
					timeRangeSelected.Text = "";
					layoutRangeCost.Visibility = ViewStates.Gone;
					appState.rangeToolTipShown = false;

				}
			}
		}

		/// <summary>
		/// Sorts both windows, clamps time to the container's measurement bounds and the axis data
		/// range, clamps values to the axis data range, and sorts again because clamping can
		/// reverse a pair.
		/// </summary>
		public void SetUpToolTip(View plotView, PlotModel plotModel, bool showInfo)
		{
			SortTimeWindow ();
			SortValueWindow ();

			// These locals shadow the fields of the same name and only drive the clamps and the
			// final check here.
			long fromTime = CalendarUtils.ToUnixTime(CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowFrom, false),true);
			long toTime = CalendarUtils.ToUnixTime(CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowTo, false),true);

			var xAxis = (DateTimeAxis)plotModel.DefaultXAxis;
			var yAxis = (LinearAxis)plotModel.DefaultYAxis;
			// Records the container's measurement bounds so SetTimeExtractionRanges can tell
			// whether an end sits on one of them.
			appState.containerToAtSelection = appState.GetSelectedContainer().lastMeasurementTime;
			appState.containerFromAtSelection = appState.GetSelectedContainer().firstMeasurementTime;
			// A start before the first measurement moves the start to the local first-measurement time.
			if (fromTime < appState.GetSelectedContainer().firstMeasurementTime)
			{
				appState.timeWindowFrom = CalendarUtils.ToUnixTime(GetLocalDateTime(appState.containerFromAtSelection), false);
			}

			if (appState.timeWindowFrom < CalendarUtils.ToUnixTime(DateTimeAxis.ToDateTime(xAxis.DataMinimum), false))
			{
				appState.timeWindowFrom = CalendarUtils.ToUnixTime(DateTimeAxis.ToDateTime(xAxis.DataMinimum), false);
			}

			if (toTime > appState.GetSelectedContainer().lastMeasurementTime)
			{
				appState.timeWindowTo = CalendarUtils.ToUnixTime(GetLocalDateTime(appState.containerToAtSelection), false);
			}

			if (appState.timeWindowTo > CalendarUtils.ToUnixTime(DateTimeAxis.ToDateTime(xAxis.DataMaximum), false))
			{
				appState.timeWindowTo = CalendarUtils.ToUnixTime(DateTimeAxis.ToDateTime(xAxis.DataMaximum), false);
			}
			SortTimeWindow();

			// Example: valueWindowTo 12.0 with a data maximum of 9.5 becomes 9.5.
			if (appState.valueWindowFrom < yAxis.DataMinimum)
			{
				appState.valueWindowFrom = yAxis.DataMinimum;
			}

			if (appState.valueWindowTo > yAxis.DataMaximum)
			{
				appState.valueWindowTo = yAxis.DataMaximum;
			}

			SortValueWindow();
			fromTime = CalendarUtils.ToUnixTime(CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowFrom, false),true);
			toTime = CalendarUtils.ToUnixTime(CalendarUtils.ConvertUnixTimeStamp (appState.timeWindowTo, false),true);
			// Draws only when the start lies before the last measurement and the end does not pass
			// it; otherwise nothing is shown and the windows stay clamped.
			if ( fromTime< appState.GetSelectedContainer().lastMeasurementTime && toTime <= appState.GetSelectedContainer().lastMeasurementTime)
			{
				ShowToolTipAndDisplayInfo (plotView, showInfo, false);
			}
		}

		/// <summary>
		/// Clears the shared instance so the next GetInstance builds fresh views from its context;
		/// the popup itself is left as it is.
		/// </summary>
		public void Reset()
		{
			dayChartUtils = null;
		}
	}

}
