/*
 * Shows a month of consumption as a column chart with one category per day. The request asks for
 * daily totals over the month's range, using three-phase, disaggregated or plain consumption.
 * GetCategoryIndex maps a date to its column, and GetActivityStartTime maps a column back to a
 * local Unix time by parsing the day with the date label.
 */
using System;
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
using static com.synonix.shared.SynonixConstants;

namespace Synonix.Droid
{
	public class MonthChart : AbstractColumnChart 
	{
		
		/// <summary>
		/// Three-phase applies only to ELECTRICITY containers and wins over disaggregation.
		/// </summary>
		public override string ConstructUrl()
		{
			TimeRange tr = GetTimeRange();

			if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
			{
				return "getThreePhaseConsumption?containerId=" + appState.GetSelectedContainer().id + "&from=" + tr.from + "&to=" + tr.to + "&frequency=" + "DAILY";
			}
			else if(appState.showDisaggregation)
			{
				return "getDisaggregatedEnergy?containerId=" + appState.GetSelectedContainer().id + "&from=" + tr.from + "&to=" + tr.to + "&frequency=" + "DAILY";
			}
			return "getConsumption?containerId=" + appState.GetSelectedContainer().id + "&from=" + tr.from + "&to=" + tr.to + "&frequency=" + "DAILY";
		}
		
		public override int GetCategoryIndex(DateTime date)
		{
			// Day 1 maps to column 0 and day 31 to column 30.
			return date.Day - 1;
		}
		
		public override string GetDateFormat()
		{
			return MainActivity.monthDateFormat;
		}
	
		public override int GetDaysInTimePeriod()
		{
			// The month of the range start sets the count: February 2024 gives 29.
			DateTime d = CalendarUtils.ConvertUnixTimeStamp(GetTimeRange().from,false);
			return DateTime.DaysInMonth(d.Year, d.Month);
		}
		
		public override TimeRange.Scope GetScope()
		{
			return TimeRange.Scope.Month;
		}
		public override SynonixConstants.SelectedTimeSpan GetTabConstant()
		{
			return SynonixConstants.SelectedTimeSpan.MONTH;
		}
		
		public override void InitializeXAxis()
		{
				// The chained assignment also sets the y axis's minimum padding to 0.
				xAxis =  new CustomisedCategoryAxis() {MaximumPadding = GetYAxis().MinimumPadding = 0, MinimumPadding = 0,IsZoomEnabled = false, IsPanEnabled = false};
		}

		public override long GetActivityStartTime(int categoryIndex)
		{
			// Inverse of GetCategoryIndex: index 4 gives "5", a tab and the date label, which must
			// parse in the current culture. The result is taken as local time before conversion.
			string dateString = (categoryIndex+1).ToString() + "\t" + MainActivity.dateTV.Text;
			DateTime date = DateTime.Parse(dateString);
            date = DateTime.SpecifyKind(date, DateTimeKind.Local);
			return CalendarUtils.ToUnixTime(date, true);
		}
	}
}
