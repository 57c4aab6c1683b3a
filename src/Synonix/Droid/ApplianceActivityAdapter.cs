/*
 * Fills each row of a list of appliance activities with a time label, an energy amount and, when a
 * tariff exists, a price, and opens a feedback dialog when a row is tapped. GetView reads the
 * selected time span from the shared GlobalState and the scale factor of
 * MainActivity.currentChart, so the rows follow the unit the chart currently uses.
 * GetTimeRangeText picks the label format from the same time span. Each row's Tag holds its list
 * position so that one shared click handler can find the activity behind any row.
 */
using System;

using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using com.synonix.shared;
using OxyPlot;
using OxyPlot.Series;

using System.Collections.Generic;
using System.Globalization;

namespace Synonix.Droid
{
    public class ApplianceActivityAdapter : BaseAdapter<ApplianceActivity>
    {
        Activity activity;
        public IList<ApplianceActivity> applianceActivities;
        readonly CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture(MainActivity.appContext.GetString(Resource.String.cultureInfo));
        GlobalState appState = GlobalState.GetInstance();

        /// <summary>
        /// Equals 10^-10, so a raw energy value of 25,000,000,000 becomes 2.5 kWh in GetView.
        /// </summary>
        private readonly double longToEnergykWhFactor = Math.Pow(10.0, -12 + 2);
        private readonly double energyMWhtokWhFactor = Math.Pow(10.0, 3);

        public ApplianceActivityAdapter(Activity activity, IList<ApplianceActivity> applianceActivities) : base()
        {
            this.activity = activity;
            this.applianceActivities = applianceActivities;
        }

        public override int Count
        {
            get
            {
                return applianceActivities.Count;
            }
        }

        public override ApplianceActivity this[int position]
        {
            get
            {
                return applianceActivities[position];
            }
        }

        public override long GetItemId(int position)
        {
            // Item ids come from the activity's own id, not from its position in the list.
            return applianceActivities[position].activityId;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.disco_device_stream_list_item, parent, false);
            // Recycled rows are rebound here, so Tag always points at the activity now shown, and
            // the click handler below reads it.
            view.Tag = position;

            // Always added a click listener
            if (!view.HasOnClickListeners)
            {
                view.Click += View_Click;
            }

            TextView date = view.FindViewById<TextView>(Resource.Id.dateTextView);
            TextView usageText = view.FindViewById<TextView>(Resource.Id.deviceStreamUsageTextView); //energy
            TextView priceText = view.FindViewById<TextView>(Resource.Id.deviceStreamPriceTextView); //cost

            date.Text = GetTimeRangeText(applianceActivities[position]);
            double energyUsageValue = applianceActivities[position].energy * longToEnergykWhFactor;
            // Rounding to two places happens before scaling and pricing, so both the shown energy
            // and the price use the rounded kWh value.
            energyUsageValue = Math.Round(energyUsageValue, 2);

            // dynamic unit and scaling for disaggregation on day-chart
            if (!appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.YEAR))
                usageText.Text = "\t";

            int chartScaleFactor = MainActivity.currentChart.GetScaleFactor();
            string unit = "kWh";
            // The day view always shows kWh, and a chart factor of -3 switches to MWh. For
            // example, 1234.56 kWh at -3 is scaled by 10^-3 and shown as 1.23 MWh.
            if (chartScaleFactor.Equals(0) || appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.DAY))
            {
                chartScaleFactor = 0;
            }
            else if (chartScaleFactor.Equals(-3))
            {
                unit = "MWh";
            }

            usageText.Text = "\t" + Math.Round(energyUsageValue * Math.Pow(10, chartScaleFactor), 2).ToString() + " " + unit;

            Tariff tariff = appState.GetSelectedContainer().tariff;
            if (tariff != null)
            {
                // The price is the rounded kWh times the tariff's price per kWh, rounded to cents.
                // For example, 2.5 kWh at 0.30 gives 0.75.
                var tmpPrice = Math.Round((double) (energyUsageValue * tariff.pricePerKWh), 2);
                double roundedDownPrice = Math.Round(0.009, 2);


                // A price that rounds to zero would read as 0 €, so it is shown as a "less than"
                // value instead. Math.Round(0.009, 2) yields the 0.01 used there.
                priceText.Text = Math.Abs(tmpPrice) > 0 ? "   " + tmpPrice.ToString() + " €" : "  <" + roundedDownPrice.ToString() + " €";
            }
            else
            {
                priceText.Visibility = ViewStates.Gone;
            }

            return view;
        }

        private void View_Click(object sender, EventArgs e)
        {
            FragmentTransaction fragmentTransaction = activity.FragmentManager.BeginTransaction();
            // The position that GetView stored in Tag selects the activity the feedback dialog
            // opens for.
            FeedbackFragment dialogFragment = new FeedbackFragment(applianceActivities[(int)(sender as View).Tag]);
            dialogFragment.Show(fragmentTransaction, "Dialog Fragment");
        }

        private string GetTimeRangeText(ApplianceActivity applianceActivity)
        {
            string tmpResult = "";
            // convert timestamps in Date Time
            DateTime tmpBeginDateTime = CalendarUtils.ConvertUnixTimeStamp(applianceActivity.beginTime, false);
            tmpBeginDateTime = tmpBeginDateTime.ToLocalTime();

            // The day view shows a start-to-end clock range. The month view shows the day and
            // short month, such as 1 Jul. Any other span shows the full month name, and the last
            // two use cultureInfo.
            if (appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.DAY))
            {
                DateTime tmpEndDateTime = CalendarUtils.ConvertUnixTimeStamp(applianceActivity.endTime, false);
                tmpResult = GetTimeFromDateTime(tmpBeginDateTime) + " - " + GetTimeFromDateTime(tmpEndDateTime);

            }
            else if (appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.MONTH))
            {
                // date format like 1. Jul
                tmpResult = tmpBeginDateTime.ToString("d MMM", cultureInfo);
            }
            else
            {
                tmpResult = tmpBeginDateTime.ToString("MMMM", cultureInfo);
            }
            return tmpResult;
        }

        private string GetTimeFromDateTime(DateTime dateTime)
        {
            // The de-DE short time pattern gives a 24-hour value such as 14:05. Converting to
            // local time here also covers the end time, which the caller passes without converting
            // it.
            dateTime = dateTime.ToLocalTime();
            return dateTime.ToString("t", CultureInfo.CreateSpecificCulture("de-DE"));
        }
    }
}
