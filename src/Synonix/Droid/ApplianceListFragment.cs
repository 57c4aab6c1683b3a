/*
 * Hosts the appliance list screen and owns its data. The static list of ApplianceDetails starts
 * with nine entries, and the static adapter field can be reached from other classes without an
 * instance. OnCreateView inflates the layout, wires the info and add buttons, and creates a new
 * ApplianceListAdapter that reads the static list directly. The info button shows an AlertDialog
 * with a styled custom title. The add button appends a new entry to the list and opens
 * ApplianceDetailsFragment on it. Because both fields are static, they outlive any one fragment
 * instance, and the feedback dialog reads the same list.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Graphics;
using System;
using System.Collections.Generic;
using Android.Util;
using com.synonix.shared;
using Android.Content;

namespace Synonix.Droid
{
    public class ApplianceListFragment : Android.App.Fragment
    {
        /// <summary>
        /// This field is replaced each time OnCreateView runs, so it refers to the adapter of the
        /// most recently created view. AddApplianceBtnClicked uses it, so OnCreateView must have
        /// run first.
        /// </summary>
        public static ApplianceListAdapter applianceListAdapter;
        Button addApplianceBtn;
        /// <summary>
        /// The list is filled once, when the type is first used. Entries set only some fields:
        /// averagePower appears only on the two air-conditioner entries, and the last entry has no
        /// purchaseYear. A position in this list is the same index the adapter and the details
        /// dialogs use.
        /// </summary>
        public static List<ApplianceDetails> appliances = new List<ApplianceDetails>()
        {
            new ApplianceDetails()
            {
                customLabel = "Elon's car",
                category = new ApplianceCategory("ELECTRIC_VEHICLE"),
                location = "Garage",
                brand = "Tesla",
                purchaseYear = 2016
            },

            new ApplianceDetails()
            {
                customLabel = "Microwave",
                category = new ApplianceCategory("MICROWAVE"),
                location = "Kitchen",
                brand = "Siemens",
                purchaseYear = 2017
            },

            new ApplianceDetails()
            {
                customLabel = "Backoven",
                category = new ApplianceCategory("OVEN"),
                location = "Kitchen",
                brand = "Robert Bosch",
                purchaseYear = 2016
            },

            new ApplianceDetails()
            {
                customLabel = "Dishwasher",
                category = new ApplianceCategory("DISHWASHER"),
                location = "Kitchen",
                brand = "Robert Bosch",
                purchaseYear = 2016
            },

            new ApplianceDetails()
            {
                customLabel = "Bed Room A.C.",
                category = new ApplianceCategory("AIR_CONDITIONER"),
                location = "Bedroom 1",
                brand = "Samsung",
                purchaseYear = 2017,
                averagePower = 200
            },

            new ApplianceDetails()
            {
                customLabel = "Living Room A.C.",
                category = new ApplianceCategory("AIR_CONDITIONER"),
                brand = "LG",
                location = "Living room",
                purchaseYear = 2018,
                averagePower = 300
            },

            new ApplianceDetails()
            {
                customLabel = "Food refrigerator",
                category = new ApplianceCategory("REFRIGERATOR"),
                location = "Kitchen",
                brand = "Samsung",
                purchaseYear = 2015
            },

            new ApplianceDetails()
            {
                customLabel = "Drinks refrigerator",
                category = new ApplianceCategory("REFRIGERATOR"),
                location = "Kitchen",
                brand = "Samsung",
                purchaseYear = 2015
            },

            new ApplianceDetails()
            {
                customLabel = "Washing machine",
                category = new ApplianceCategory("WASHING_MACHINE"),
                brand = "OK",
                location = "Bathroom"
            }
        };

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.activity_appliance_list, container, false);
            ListView listView = view.FindViewById<ListView>(Resource.Id.Appliance_ListView);
            Button infoBtn = view.FindViewById<Button>(Resource.Id.info_btn);
            addApplianceBtn = view.FindViewById<Button>(Resource.Id.AddApplianceBtn);
            infoBtn.SetTextColor(Resources.GetColor(Resource.Color.dashboard_title_color));
            addApplianceBtn.SetTextColor(Resources.GetColor(Resource.Color.dashboard_title_color));

            // The buttons come from a freshly inflated layout each time, so hooking the handlers
            // here does not stack them.
            infoBtn.Click += InfoBtnClicked;
            addApplianceBtn.Click += AddApplianceBtnClicked;


            applianceListAdapter = new ApplianceListAdapter(Activity);
            listView.Adapter = applianceListAdapter;

            return view;
        }

        void InfoBtnClicked (object sender, EventArgs e)
        {
            // The colour resource is resolved to its packed int through ContextCompat and wrapped
            // in a Color. It is used for both the stroke and the fill, so the title gets a solid
            // background.
            var color = new Android.Graphics.Color (ContextCompat.GetColor(this.Activity, Resource.Color.info_popup_title_color));
            float borderwidth = TypedValue.ApplyDimension (ComplexUnitType.Dip, 1, Resources.DisplayMetrics);
            // A radius of 0.1 dip leaves the corners effectively square.
            float radius = TypedValue.ApplyDimension (ComplexUnitType.Dip, 0.1f, Resources.DisplayMetrics);

            GradientDrawable buttonShape = new GradientDrawable();
            buttonShape.SetStroke((int) borderwidth, color);
            float[] cornerRadii = new float[] { radius, radius, radius, radius, radius, radius, radius, radius};
            buttonShape.SetCornerRadii(cornerRadii);
            buttonShape.SetColor(color);

            var popUpTitle = new AwesomeRadioButton (this.Activity)
            {
                Background = buttonShape,
                Checked = true
            };

            // SetCancelable(true) lets the back key or a tap outside close the dialog.
            var builder = new Android.App.AlertDialog.Builder(this.Activity)
                                     .SetCustomTitle (popUpTitle)
                                     .SetMessage (Resources.GetString (Resource.String.ApplianceListFragment_InfoMessage))
                                     .SetCancelable (true);

            // Show builds and displays the dialog in one step. The sender is then unchecked so the
            // info button does not keep its checked look.
            builder.Show ();

            ((AwesomeRadioButton) sender).Checked = false;

        }

        /// <summary>
        /// Opens the details dialog for a brand-new appliance, added to the end of the list.
        /// </summary>
        void AddApplianceBtnClicked (object sender, EventArgs e)
        {
            ((AwesomeRadioButton)sender).Checked = false;
            applianceListAdapter.NotifyDataSetChanged();
            // The new entry starts blank except for its category and goes through the same details
            // dialog used for existing rows.
            Android.App.FragmentTransaction transaction = Activity.FragmentManager.BeginTransaction();
            // The blank ApplianceDetails carries the category "GHOST2" as its starting value; it is
            // the one added to the list, so that a saved appliance shows up there.
            var appliance = new ApplianceDetails() { category = new ApplianceCategory("GHOST2") };
            // The entry is appended before the dialog opens, so its index is appliances.Count - 1,
            // which is 9 when the list still holds its nine starting entries.
            appliances.Add(appliance);
            // The dialog receives the Activity's BaseContext and the entry that was just appended.
            ApplianceDetailsFragment fragment = new ApplianceDetailsFragment(Activity.BaseContext, appliance);
            fragment.Show(transaction, "Dialog Fragment");

        }
    }
}
