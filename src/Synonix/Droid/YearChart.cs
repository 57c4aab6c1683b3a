/*
 * Shows a year of consumption as a column chart with twelve month categories. The request asks for
 * monthly totals over the year's range, using three-phase, disaggregated or plain consumption. The
 * x axis carries localized month names in calendar order. GetCategoryIndex maps a date to its
 * month column, and GetActivityStartTime parses the first day of a column's month with the date
 * label to get a local Unix time.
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
	public class YearChart : AbstractColumnChart
	{

		/// <summary>
		/// Same endpoint choice as the month chart, but with monthly frequency; three-phase applies
		/// only to ELECTRICITY containers.
		/// </summary>
		public override string ConstructUrl()
		{
			TimeRange tr = GetTimeRange();

			if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
			{
				return "getThreePhaseConsumption?containerId=" + appState.GetSelectedContainer().id + "&from=" + tr.from + "&to=" + tr.to + "&frequency=" + "MONTHLY";
			}
			else if(appState.showDisaggregation)
			{
				return "getDisaggregatedEnergy?containerId=" + appState.GetSelectedContainer().id + "&from=" + tr.from + "&to=" + tr.to + "&frequency=" + "MONTHLY";
			}
			return "getConsumption?containerId=" + appState.GetSelectedContainer().id + "&from=" + tr.from + "&to=" + tr.to + "&frequency=" + "MONTHLY";
		}

		public override int GetCategoryIndex(DateTime date)
		{
			// January maps to 0 and December to 11, matching the order of the labels added in
			// InitializeXAxis.
			return date.Month - 1;
		}
		
		public override string GetDateFormat()
		{
			return MainActivity.yearDateFormat;
		}
		
		/// <summary>
		/// The year of the range start sets the count: a 29-day February, as in 2024, gives 366,
		/// and 2023 gives 365.
		/// </summary>
		public override int GetDaysInTimePeriod()
		{
			DateTime d = CalendarUtils.ConvertUnixTimeStamp(GetTimeRange().from,false);
			int daysOfYear = 365;
			if(DateTime.DaysInMonth(d.Year,2) > 28)
			{
				daysOfYear++;
			}
			return daysOfYear;
		}
		
		public override TimeRange.Scope GetScope()
		{
			return TimeRange.Scope.Year;
		}
		public override SynonixConstants.SelectedTimeSpan GetTabConstant()
		{
			return SynonixConstants.SelectedTimeSpan.YEAR;
		}

		public override void InitializeXAxis()
		{
				// The labels are added January to December, so a category's position equals the
				// month index minus one.
				CategoryAxis axis = new CategoryAxis();
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.January));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.February));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.March));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.April));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.May));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.June));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.July));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.August));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.September));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.October));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.November));
                axis.ActualLabels.Add(MainActivity.appContext.GetString(Resource.String.December));
                axis.IsZoomEnabled = axis.IsPanEnabled = false;
                // Zero padding on both ends keeps the twelve columns at the axis edges; the y
                // axis's minimum padding is zeroed too.
                axis.MaximumPadding = axis.MinimumPadding = GetYAxis().MinimumPadding = 0;
                xAxis = axis;
		}

		public override long GetActivityStartTime(int categoryIndex)
		{
			// Builds the first day, month label and year text, for example "1\tMarch\t<label>", and
			// parses it; the month name must parse in the current culture.
			string dateString =  "1\t" + ((CategoryAxis) xAxis).Labels[categoryIndex] + "\t" + MainActivity.dateTV.Text;
			DateTime date = DateTime.Parse(dateString);
            // The parsed date is treated as local time, so the Unix time is the start of that day
            // in local time.
            date = DateTime.SpecifyKind(date, DateTimeKind.Local);
            return CalendarUtils.ToUnixTime(date, true);
		}

	}
}
