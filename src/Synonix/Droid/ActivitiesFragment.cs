/*
 * Shows one Appliance in a centered dialog with its icon, its key, its rounded consumption and a
 * list of its activities fed through ApplianceActivityAdapter. The appliance comes in through the
 * constructor and is kept in one field that OnCreateView reads. Android runs OnCreateView before
 * OnStart, so the window feature and the transparent background are requested while the content is
 * built, and the window's position and size are set later in OnStart. The shared GlobalState
 * steers the styling: the user group picks the icon token and the border colour, and the selected
 * time span picks the wording of the consumption line.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Util;
using com.synonix.shared;
using System;

namespace Synonix.Droid
{
    public class ActivitiesFragment : Android.App.DialogFragment
    {
        Appliance appliance;

        /// <summary>
        /// The appliance is stored as given. OnCreateView reads its label, key, consumption,
        /// activities and appearance settings without null checks, so it must not be null.
        /// </summary>
        public ActivitiesFragment(Appliance appliance)
        {
            this.appliance = appliance;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();

            // Customise the dialog here

            var window = Dialog.Window;
            window.SetGravity(GravityFlags.Center); // sets dialog at specified position, in this case centered

            WindowManagerLayoutParams LayoutParams = window.Attributes;
            LayoutParams.DimAmount = 0.6f;  // dialog luminosity 1.0f equal to opacity 0.0 and viceversa

            // Activity is displayed starting off after action bar
            // This helps avoiding shifting
            var activity = this.Activity;
            // The screen size is read into canvasSize so the dialog can start a fixed 150 raw
            // pixels down and be shortened by the same amount. For example, on a display 1920
            // pixels tall the dialog starts at y = 150 and is 1770 pixels high.
            Display display = activity.WindowManager.DefaultDisplay;
            Android.Graphics.Point canvasSize = new Point();
            display.GetSize(canvasSize);
            var margin = 150;
            LayoutParams.Y = margin;
            LayoutParams.Height = canvasSize.Y - margin;
            LayoutParams.Width = ViewGroup.LayoutParams.MatchParent;

            window.Attributes = LayoutParams;
            //(sets actual dialog with values above)
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A window feature must be requested before any content is added to the window, which
            // is why this comes before inflation.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            // The transparent window background lets the layout's own backgrounds show instead of
            // the default dialog frame.
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.fragment_activities, container, false);

            AwesomeRadioButton closeButton = view.FindViewById<AwesomeRadioButton>(Resource.Id.closeButton);
            AwesomeRadioButton deviceIcon = view.FindViewById<AwesomeRadioButton>(Resource.Id.fragment_deviceIcon);
            TextView txtStatus = view.FindViewById<TextView>(Resource.Id.fragment_TextView_Device_Status);
            TextView txtConsumption = view.FindViewById<TextView>(Resource.Id.fragment_TextView_Device_Consumption);

            ListView activitiesList = view.FindViewById<ListView>(Resource.Id.ActivityList);

            // Set the bootstrap button  text
            deviceIcon.TextAlignment = TextAlignment.Center;
            // The icon token is built from appliance.label and resolved against the hosting
            // Activity. The branch below may overwrite it.
            deviceIcon.SetBootstrapText(

                 IconResolver.ResolveMarkdown(Activity, "{disco_" + appliance.label + "}")
            );
            // Users in a JalmefenUserGroup get a different icon, e.g. "{disco_OVEN_JALMEFEN}"
            // replaces "{disco_OVEN}".
            if (GlobalState.GetInstance().userGroup is JalmefenUserGroup)
            {
                deviceIcon.SetBootstrapText(

                    IconResolver.ResolveMarkdown(Activity, "{disco_" + appliance.label + "_JALMEFEN}")
                );
            }

            // The border width comes from the appliance's appearance configuration in dip and is
            // converted to pixels. The corner radius is fixed at 30 dip. The stroke stays
            // transparent unless the user group matches, but it keeps its width either way.
            float borderwidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, appliance.applianceAppearanceConfigurations.buttonBorderWidth, Resources.DisplayMetrics);
            float radius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, Resources.DisplayMetrics);
            GradientDrawable buttonShape = new GradientDrawable();
            buttonShape.SetStroke((int)borderwidth, Color.Transparent);
            if (GlobalState.GetInstance().userGroup is JalmefenUserGroup)
            {
                buttonShape.SetStroke((int)borderwidth, Color.ParseColor(appliance.applianceAppearanceConfigurations.buttonBorderColor));
            }

            // SetCornerRadii takes eight values, an x and a y radius for each of the four corners,
            // so eight equal values round every corner alike.
            float[] cornerRadii = new float[] { radius, radius, radius, radius, radius, radius, radius, radius };
            buttonShape.SetCornerRadii(cornerRadii);
            deviceIcon.Background = buttonShape;

            // Color.ParseColor throws on a string it cannot parse, so iconColor, and
            // buttonBorderColor for that user group, must hold a valid colour string such as
            // "#RRGGBB".
            Color iconTextColor = Color.ParseColor(appliance.applianceAppearanceConfigurations.iconColor);
            deviceIcon.SetTextColor(iconTextColor);

            GradientDrawable closeButtonShape = new GradientDrawable();
            closeButtonShape.SetStroke((int)borderwidth, Color.Transparent);

            closeButton.Background = closeButtonShape;
            closeButton.SetTextColor(Color.Black);

            txtStatus.Text = appliance.key;
            string unit = "kWh";
            string suffix = " im ";

            // Only the DAY span switches the suffix to " am "; every other span keeps " im ".
            if (GlobalState.GetInstance().selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.DAY))
            {
                suffix = " am ";

            }

            // Math.Round keeps two decimals and by default rounds midpoints to even. The line ends
            // with the date text MainActivity currently shows. For example, 3.14159 with DAY
            // selected and date text D gives "3.14 kWh am D".
            txtConsumption.Text = Math.Round(appliance.consumption, 2) + " " + unit + suffix + MainActivity.dateTV.Text;

            Android.Widget.BaseAdapter adapter = new ApplianceActivityAdapter(Activity, appliance.activities);
            activitiesList.Adapter = adapter;


            // Closing only dismisses the dialog; no appliance data is changed.
            closeButton.Click += (sender, e) => { Dismiss(); };

            return view;
        }
    }
}
