/*
 * Binds a list of appliance activities to list rows. Each row shows the activity's time range and
 * device name, plus an edit button that opens an EditActivityFragment dialog for that item.
 * GetView reuses a recycled row when the ListView passes one in and writes the row's position into
 * the edit button's Tag on every bind. EditClicked reads that Tag back, so one shared handler
 * always finds the item the row currently shows.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Synonix.Droid
{
    using Shared = com.synonix.shared;

    public class ActivitiesAdapter : BaseAdapter<Shared.ApplianceActivity>
    {
        List<Shared.ApplianceActivity> applianceActivities;
        Activity activity;

        public ActivitiesAdapter(List<Shared.ApplianceActivity> applianceActivities, Activity activity)
        {
            this.applianceActivities = applianceActivities;
            this.activity = activity;
        }

        public override Shared.ApplianceActivity this[int position]
        {
            get { return applianceActivities[position]; }
        }

        public override int Count { get { return applianceActivities.Count; } }

        /// <summary>
        /// The row id is the activity's own activityId, not its position in the list.
        /// </summary>
        public override long GetItemId(int position)
        {
            return applianceActivities[position].activityId;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflating against the parent without attaching it gives the row the parent's layout
            // parameters; the ListView adds the row itself.
            View view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.activity_item, parent, false); // not null
            TextView timeTV = view.FindViewById<TextView>(Resource.Id.timeTextView);
            TextView applianceTV = view.FindViewById<TextView>(Resource.Id.applianceTextView);
            AwesomeRadioButton editBtn = view.FindViewById<AwesomeRadioButton>(Resource.Id.awesomeEditButton);

            timeTV.Text = GetTimeRangeText(applianceActivities[position]);
            applianceTV.Text = applianceActivities[position].deviceName;

            // Set radio button size
            float borderWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, activity.Resources.DisplayMetrics); // border size becomes 1 dp
            float cornerRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, activity.Resources.DisplayMetrics);
            // A fresh rounded background is built on each bind: a 1 dp transparent stroke and a 5
            // dp radius. SetCornerRadii takes an x/y pair for each of the four corners, hence
            // eight equal values.
            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetStroke((int)borderWidth, Color.Transparent);
            float[] cornerRadii = { cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius };
            gradientDrawable.SetCornerRadii(cornerRadii);
            editBtn.Background = gradientDrawable;

            // The Tag is rewritten on every bind, so a recycled row's button points at the
            // position it now shows rather than the one it was created for.
            editBtn.Tag = position;
            // Recycled views keep their listener, so this check keeps EditClicked from being added
            // again on each rebind, which would open several dialogs per tap.
            if (!editBtn.HasOnClickListeners)
            {
                editBtn.SetTextColor(activity.Resources.GetColor(Resource.Color.colorPrimary));
                editBtn.Click += EditClicked;
            }

            return view;
        }

        private void EditClicked(object sender, EventArgs e)
        {
            FragmentTransaction transaction = activity.FragmentManager.BeginTransaction();

            // The Tag holds a boxed int, so it is cast back to an index into the same list the
            // adapter displays.
            EditActivityFragment editActivityFragment = new EditActivityFragment(applianceActivities[(int)((View)sender).Tag]);
            editActivityFragment.Show(transaction, "Dialog Fragment");
        }

        /// <summary>
        /// Get a string 
        /// </summary>
        /// <param name="applianceActivity"></param>
        /// <returns></returns>
        private string GetTimeRangeText(Shared.ApplianceActivity applianceActivity)
        {
            // Both timestamps are formatted separately and joined with " - ", giving text such as
            // "08:15 - 09:40".
            DateTime begin = Shared.CalendarUtils.ConvertUnixTimeStamp(applianceActivity.beginTime, false); begin = begin.ToLocalTime();
            DateTime end = Shared.CalendarUtils.ConvertUnixTimeStamp(applianceActivity.endTime, false);
            return GetTimeFromDateTime(begin) + " - " + GetTimeFromDateTime(end);
        }

        private string GetTimeFromDateTime(DateTime dateTime)
        {
            dateTime = dateTime.ToLocalTime();
            // The "t" pattern of de-DE is the 24-hour short time, so 2:05 PM is shown as "14:05".
            return dateTime.ToString("t", CultureInfo.CreateSpecificCulture("de-DE")); // unix timestamp are utc timezone based
        }
    }
}
