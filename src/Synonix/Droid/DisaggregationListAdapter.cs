/*
 * Builds the rows of the appliance breakdown list. Each row shows an appliance icon button, its
 * consumption in the chart's current unit, an optional cost and its percentage share. Tapping the
 * row opens a dialog with that appliance's activities. Tapping the icon toggles whether the
 * appliance is selected, restyles the icon, and shows or hides the matching series in
 * MainActivity.currentChart's plot. The static visibleAppliancesCount is shared across adapter
 * instances and reset by each constructor, and it keeps the user from hiding the last visible
 * appliance.
 */
using System;
using System.Collections.Generic;
using com.synonix.shared;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using OxyPlot.Series;

namespace Synonix.Droid
{
    public class DisaggregationListAdapter : BaseAdapter<Appliance>
    {
        /// <summary>
        /// Counts the appliances whose series are shown. The constructor assumes all of them start
        /// visible, and the icon toggle never lets the count drop below one.
        /// </summary>
        public static int visibleAppliancesCount;
        Activity activity;
        public IList<Appliance> appliances;

        public DisaggregationListAdapter(Activity activity, IList<Appliance> appliances) : base()
        {
            this.activity = activity;
            this.appliances = appliances;
            visibleAppliancesCount = appliances.Count;
        }

        public override Appliance this[int position] { get { return appliances[position]; } }

        public override int Count { get { return appliances.Count; } }

        public override long GetItemId(int position)
        {
            return appliances[position].applianceId;
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.disco_device_list_item, parent, false);
            // The row and icon Tags are reset on every bind because recycled views keep their old
            // handlers, and those handlers look up the appliance by Tag.
            view.Tag = position;

            // Always added a click listener
            if (!view.HasOnClickListeners)
            {
                view.Click += View_Click;
            }

            // widget references
            AwesomeRadioButton deviceRadioButton = view.FindViewById<AwesomeRadioButton>(Resource.Id.deviceRadioButton);
            TextView deviceUsageTextView = view.FindViewById<TextView>(Resource.Id.deviceUsageTextView);
            TextView devicePriceText = view.FindViewById<TextView>(Resource.Id.devicePriceText);
            TextView devicePercentageTextView = view.FindViewById<TextView>(Resource.Id.devicePercentageTextView);

            // change background color, text color and font of appliance icons
            Appliance tmpAppliance = appliances[position];
            // The icon is resolved from markdown built from the label, so a label L becomes
            // {disco_L}. The Jalmefen user group replaces it with the _JALMEFEN variant of the
            // same key.
            deviceRadioButton.SetBootstrapText(IconResolver.ResolveMarkdown(activity, "{disco_" + tmpAppliance.label + "}", false));

            if (GlobalState.GetInstance().userGroup is JalmefenUserGroup)
            {
                deviceRadioButton.SetBootstrapText(IconResolver.ResolveMarkdown(activity, "{disco_" + tmpAppliance.label + "_JALMEFEN}", false));
            }

            deviceRadioButton.Tag = position;


            // dynamic unit and scaling for disaggregation
            int chartScaleFactor = MainActivity.currentChart.GetScaleFactor();
            string unit = "";

            // The day view and a zero factor show kWh, and -3 shows MWh; any other factor leaves
            // the unit empty. Consumption is scaled by 10^factor and rounded to one decimal, so
            // 2345.6 at -3 reads 2.3 MWh.
            if (chartScaleFactor.Equals(0) || GlobalState.GetInstance().selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.DAY))
            {
                unit = "kWh";
                chartScaleFactor = 0;
            }
            else if (chartScaleFactor.Equals(-3))
            {
                unit = "MWh";
            }

            deviceUsageTextView.Text = Math.Round(appliances[position].consumption * Math.Pow(10.0, chartScaleFactor), 1).ToString() + " " + unit;

            if (tmpAppliance.cost.HasValue)
            {
                // This is set back to Visible because a recycled row may have been hidden earlier
                // for an appliance without cost.
                devicePriceText.Visibility = ViewStates.Visible;

                var tmpPrice = Math.Round(tmpAppliance.cost.Value, 2);

                // A cost that rounds to 0.00, such as 0.004 or a tiny negative value, is shown as
                // a dash instead of a number.
                devicePriceText.Text = Math.Abs(tmpPrice) > 0 ? Math.Round(tmpAppliance.cost.Value, 2).ToString() + " €" : " - ";
            }
            else
            {
                devicePriceText.Visibility = ViewStates.Gone;
            }

            devicePercentageTextView.Text = appliances[position].percentage.ToString() + "%";

            //change border
            this.SetApplianceIconColor(tmpAppliance, deviceRadioButton);

            if (!deviceRadioButton.HasOnClickListeners)
            {
                deviceRadioButton.Click += (sender, e) => {

                    // The icon's current text color tells its state. If it differs from the
                    // appliance's icon color, the icon is gray, so this tap asks to make the
                    // appliance visible.
                    bool newVisibility = !(deviceRadioButton.CurrentTextColor.Equals(Color.ParseColor(appliances[(int)deviceRadioButton.Tag].applianceAppearanceConfigurations.iconColor).ToArgb()));

                    int tmpVisibleAppliancesCount = visibleAppliancesCount;

                    // && binds tighter than ||. A change is allowed while more than one appliance
                    // is visible, or to show another one when only one is visible. A request to
                    // hide the last one is ignored: with a count of 1, a tap on the colored icon
                    // does nothing.
                    if(appliances[(int)deviceRadioButton.Tag].isSelected != newVisibility && tmpVisibleAppliancesCount > 1 || (tmpVisibleAppliancesCount == 1 && newVisibility))
                    {
                        // The count moves with the request first. Then isSelected is flipped,
                        // before the icon and series are updated, so that SetApplianceIconColor
                        // and ChangeSeriesVisibility read the new flag.
                        visibleAppliancesCount = !newVisibility? --tmpVisibleAppliancesCount : ++tmpVisibleAppliancesCount;
                        appliances[(int)deviceRadioButton.Tag].isSelected = !appliances[(int)deviceRadioButton.Tag].isSelected;

                        SetApplianceIconColor(appliances[(int)deviceRadioButton.Tag], deviceRadioButton);
                        ChangeSeriesVisibility(appliances[(int)deviceRadioButton.Tag]);
                        // InvalidatePlot(true) makes OxyPlot update the plot so the changed series
                        // visibility shows up.
                        MainActivity.currentChart.GetPlotView().InvalidatePlot(true);
                    }
                };
            }
            return view;
        }

        private void View_Click(object sender, EventArgs e)
        {
            FragmentTransaction fragmentTransaction = activity.FragmentManager.BeginTransaction();
            // The position stored in the row's Tag picks the appliance whose activities the dialog
            // lists.
            ActivitiesFragment dialogFragment = new ActivitiesFragment(appliances[(int)(sender as View).Tag]);
            dialogFragment.Show(fragmentTransaction, "Dialog Fragment");
        }


        private void SetApplianceIconColor(Appliance appliance, AwesomeRadioButton deviceRadioButton)
        {
            Color borderColor = Color.ParseColor(appliance.applianceAppearanceConfigurations.buttonBorderColor);
            Color grayColor = Color.ParseColor("#9E9E9E");

            // The border width and corner radius are given in dp and converted to pixels with the
            // screen's display metrics.
            float borderWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, appliance.applianceAppearanceConfigurations.buttonBorderWidth, activity.Resources.DisplayMetrics);
            float borderRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, appliance.applianceAppearanceConfigurations.buttonCornerRadius, activity.Resources.DisplayMetrics);

            GradientDrawable drawable = new GradientDrawable();
            drawable.SetStroke((int)borderWidth, borderColor);
            // SetCornerRadii takes an x and a y radius for each of the four corners, so eight
            // equal values give evenly rounded corners.
            float[] radii = { borderRadius, borderRadius, borderRadius, borderRadius, borderRadius, borderRadius, borderRadius, borderRadius };
            drawable.SetCornerRadii(radii);

            if (appliance.isSelected)
            {
                drawable.SetColor(Color.White);
                deviceRadioButton.Background = drawable;
                deviceRadioButton.SetTextColor(Color.ParseColor(appliance.applianceAppearanceConfigurations.iconColor));

            }
            else
            {
                // This second SetStroke replaces the appliance's border color with gray, so an
                // unselected icon has a gray border and gray text on white.
                drawable.SetStroke((int)borderWidth, grayColor);
                drawable.SetColor(Color.White);
                deviceRadioButton.Background = drawable;
                deviceRadioButton.SetTextColor(grayColor);
            }
        }

        private void ChangeSeriesVisibility(Appliance appliance)
        {
            foreach (Series series in MainActivity.currentChart.GetPlotModel().Series)
            {
                // Series are matched by title against the appliance key, and the series with an
                // empty title belongs to the appliance labelled UNKNOWN. Only the first matching
                // series is changed.
                if (series.Title.Equals(appliance.key) || (series.Title.Equals("") && appliance.label.Equals("UNKNOWN")))
                {
                    series.IsVisible = appliance.isSelected;
                    break;
                }
            }
        }
    }

}
