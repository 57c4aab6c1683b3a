/*
 * Dialog that shows one appliance activity for editing. It is created either with an activity
 * (from the edit button in ActivitiesAdapter) or without one. OnCreateView sizes the rows and
 * fills a spinner with a placeholder followed by the labels of ApplianceListFragment.appliances.
 * When an activity is present, it also selects that activity's device and writes its begin and end
 * times as 24-hour short times. OnStart then makes the dialog window centered, full width, as tall
 * as its content, and dims what lies behind it.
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

    public class EditActivityFragment : DialogFragment
    {
        /// <summary>
        /// This is null when the fragment is built through the parameterless constructor; the
        /// spinner then stays on its default item and both time fields stay empty.
        /// </summary>
        private Shared.ApplianceActivity applianceActivity;

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor, in which case no
        /// activity is set.
        /// </summary>
        public EditActivityFragment()
        {
        }

        public EditActivityFragment(Shared.ApplianceActivity applianceActivity)
        {
            this.applianceActivity = applianceActivity;
        }

        public override void OnStart()
        {
            base.OnStart();
            // The dialog window exists by OnStart. Its attributes are changed and then assigned
            // back, which is what applies them to the window.
            Window window = this.Dialog.Window;
            window.SetGravity(GravityFlags.Center);

            WindowManagerLayoutParams windowParams = window.Attributes;
            // DimAmount runs from 0, no dimming, to 1, fully dark, so 0.6 darkens the screen
            // behind the dialog by most of the way.
            windowParams.DimAmount = 0.6f;
            windowParams.Height = WindowManagerLayoutParams.WrapContent;
            windowParams.Width = WindowManagerLayoutParams.MatchParent;
            window.Attributes = windowParams;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // RequestFeature has to run before the dialog's content is set, and this view only
            // becomes that content after it is returned.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            // The transparent window background leaves only the inflated layout's own background
            // visible.
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            View view = inflater.Inflate(Resource.Layout.dialog_activity, container, false);
            LinearLayout layout1 = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutED11);
            LinearLayout layout2 = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutED21);
            LinearLayout layout3 = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutED31);

            EditText beginText = view.FindViewById<EditText>(Resource.Id.editTextBED2);
            EditText endText = view.FindViewById<EditText>(Resource.Id.editTextED4);
            Spinner spinner = view.FindViewById<Spinner>(Resource.Id.spinnerActivityED);
            Button applyButton = view.FindViewById<Button>(Resource.Id.buttonApplyED);
            AwesomeRadioButton closeButton = view.FindViewById<AwesomeRadioButton>(Resource.Id.awesomeCloseButtonActivity);

            // Adjust size
            layout1.LayoutParameters = AdjustLayoutHeight(layout1.LayoutParameters);
            layout2.LayoutParameters = AdjustLayoutHeight(layout2.LayoutParameters);
            layout3.LayoutParameters = AdjustLayoutHeight(layout3.LayoutParameters);
            // The apply button gets the same height as the rows; the cast in AdjustLayoutHeight
            // requires its parent to be a LinearLayout as well.
            applyButton.LayoutParameters = AdjustLayoutHeight(applyButton.LayoutParameters);


            // The placeholder at index 0 shifts every appliance by one, so the appliance at list
            // index 2 appears at spinner position 3.
            List<string> appliancesLabel = new List<string>();
            appliancesLabel.Add(Resources.GetString(Resource.String.placeholderNoAppliance));

            foreach (var appliance in ApplianceListFragment.appliances)
            {
                appliancesLabel.Add(appliance.customLabel);
            }


            spinner.Adapter = new MetadataAdapter(Activity, Android.Resource.Layout.SimpleDropDownItem1Line, appliancesLabel);

            // User has clicked on an activity
            if (applianceActivity != null)
            {
                // The lookup compares the activity's deviceName with the appliances' customLabel
                // strings, so a match needs exactly equal text.
                spinner.SetSelection(appliancesLabel.IndexOf(applianceActivity.deviceName));

                // A timestamp of 0 counts as unset, and its field is left as inflated.
                if (!applianceActivity.beginTime.Equals(0))
                {
                    var ti = Shared.CalendarUtils.ConvertUnixTimeStamp(applianceActivity.beginTime, true);
                    // With de-DE, "t" gives hours and minutes in 24-hour form, for example
                    // "07:30".
                    beginText.Text = ti.ToString("t", CultureInfo.CreateSpecificCulture("de-DE"));
                }
                if (!applianceActivity.endTime.Equals(0))
                {
                    var ti = Shared.CalendarUtils.ConvertUnixTimeStamp(applianceActivity.endTime, true);
                    endText.Text = ti.ToString("t", CultureInfo.CreateSpecificCulture("de-DE"));
                }

            }


            // Set radio button size
            float borderWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Activity.Resources.DisplayMetrics); // border size becomes 1 dp
            float cornerRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Activity.Resources.DisplayMetrics);
            // The close button gets the same rounded background as the edit button in the list
            // rows: a 1 dp transparent stroke and 5 dp corners.
            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetStroke((int)borderWidth, Color.Transparent);
            float[] cornerRadii = { cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius };
            gradientDrawable.SetCornerRadii(cornerRadii);
            closeButton.Background = gradientDrawable;
            closeButton.SetTextColor(Color.Black);


            closeButton.Click += (sender, e) =>
            {
                Dismiss();
            };




            return view;
        }

        /// <summary>
        /// Adjust the height of every layout in this medium page 
        /// </summary>
        /// <param name="layoutParameters">Parameter to adjust</param>
        /// <returns></returns>
        private ViewGroup.LayoutParams AdjustLayoutHeight(ViewGroup.LayoutParams layoutParameters)
        {
            LinearLayout.LayoutParams param = (LinearLayout.LayoutParams)layoutParameters;
            // The cast throws unless the parent is a LinearLayout, and the height becomes exactly
            // one action bar height.
            param.Height = MainActivity.actionBarHeight; // default size 
            return layoutParameters;
        }
    }
}
