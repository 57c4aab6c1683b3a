/*
 * Shows the appliance activities recorded for the selected container on one day. The bar layouts
 * are first sized to the action bar height. The day is then derived from the container's last
 * measurement time, and an asynchronous request fetches that day's activities. Its callback sorts
 * them and binds them to the list through an ActivitiesAdapter, and the exit button returns to
 * MainActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Synonix.Droid
{
    using Shared = com.synonix.shared;

    public class ActivityFeedbackFragment : Fragment
    {

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.activity_feedback, container, false);

            Button addActivityBtn = view.FindViewById<Button>(Resource.Id.addActivityBtn);
            Button saveBtn = view.FindViewById<Button>(Resource.Id.saveBtn);
            Button exitBtn = view.FindViewById<Button>(Resource.Id.exitBtnFB2);
            ListView activitiesList = view.FindViewById<ListView>(Resource.Id.activitiesList);
            LinearLayout layout1 = view.FindViewById<LinearLayout>(Resource.Id.layout_contribute_gd_1);
            LinearLayout layout2 = view.FindViewById<LinearLayout>(Resource.Id.layout_buttons);


            // Adjust size
            layout1.LayoutParameters = AdjustLayoutHeight(layout1.LayoutParameters);
            layout2.LayoutParameters = AdjustLayoutHeight(layout2.LayoutParameters);

            // The selected container comes from the GlobalState singleton, which is read again
            // when the request URL is built.
            Shared.Container selectedContainer = Shared.GlobalState.GetInstance().GetSelectedContainer();
            DateTime lastMeasurementTime = Shared.CalendarUtils.ConvertUnixTimeStamp(selectedContainer.lastMeasurementTime, true);

            // If the last measurement falls on today's date, the previous day is used instead; for
            // example, a measurement made today at 10:00 gives the range for yesterday.
            if (lastMeasurementTime.Date.Equals(DateTime.Today))
            {
                lastMeasurementTime = lastMeasurementTime.AddDays(-1);
            }

            // The day scope gives the from and to bounds of that day, and both are sent as query
            // parameters.
            Shared.TimeRange timeRange = Shared.CalendarUtils.GetTimeRange(lastMeasurementTime, Shared.TimeRange.Scope.Day, true);

            Shared.FetchData.GetAsync(Shared.SynonixConstants.URL + Shared.SynonixConstants.API_PATH + "getActivities?containerId=" + Shared.GlobalState.GetInstance().GetSelectedContainer().id + "&from=" + timeRange.from + "&to=" + timeRange.to, response =>
            {
                // Any exception from deserializing, sorting or creating the adapter is written to
                // the console, and the list is then left without an adapter.
                try
                {
                    List<Shared.ApplianceActivity> applianceActivities = new List<Shared.ApplianceActivity>(JsonConvert.DeserializeObject<Shared.JsonResponseApplianceActivities>(response).result);
                    // List.Sort uses ApplianceActivity's default comparer, so the order shown
                    // comes from that type's own comparison.
                    applianceActivities.Sort();
                    activitiesList.Adapter = new ActivitiesAdapter(applianceActivities, Activity);
                }
                catch (Exception e)
                {
                    Console.Write(e);
                }
            });



            addActivityBtn.Click += AddActivityClicked;
            saveBtn.Click += saveClicked;
            exitBtn.Click += (sender, e) =>
            {
                Activity.StartActivity(typeof(MainActivity));
            };

            return view;
        }

        private void AddActivityClicked(object sender, EventArgs e)
        {
        }

        private void saveClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adjust the height of every layout in this medium page 
        /// </summary>
        /// <param name="layoutParameters"></param>
        /// <returns></returns>
        private ViewGroup.LayoutParams AdjustLayoutHeight(ViewGroup.LayoutParams layoutParameters)
        {
            // The cast requires the view's parent to be a LinearLayout. The height is set on the
            // same object that is returned, and assigning it back to LayoutParameters makes the
            // view lay out again with the new height.
            LinearLayout.LayoutParams param = (LinearLayout.LayoutParams)layoutParameters;
            param.Height = MainActivity.actionBarHeight;
            return layoutParameters;
        }
    }
}
