/*
 * Builds a fragment for editing facility details: facility type, business type, room and person
 * counts, area, hot water, energy class and last year's consumption. OnCreateView inflates the
 * layout, stores every control in a field, fills the spinners through MetadataAdapter and attaches
 * every handler. The other methods run only after that, through those handlers, and use the stored
 * fields. Choosing a facility type shows or hides the business, room and person rows. The plus and
 * minus buttons change counters that exist only as text in two TextViews, and touching the form
 * hides the soft keyboard for whichever text field has focus.
 */
using System;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Synonix.Droid;
using Android.Graphics;
using System.Collections.Generic;
using Android.Content;
using Android.Views.InputMethods;
using Android.Support.V4.Content;
using static Android.Widget.AdapterView;

namespace Synonix.Droid
{
	/// <summary>
	/// Uses the platform Fragment, so Activity and Resources are available only once it is
	/// attached; all the view fields below are filled in OnCreateView, not in a constructor.
	/// </summary>
	public class MetaFacilityFragment : Fragment
	{
		Spinner facilityType, businessType, energyPerformance, hotWater;
		/// <summary>
		/// Plus and minus buttons for the room and person counters; each click rewrites the
		/// matching TextView and then reapplies the shared background.
		/// </summary>
		AwesomeRadioButton addPerson, deletePerson, addRoom, deleteRoom;
		TextView noOfRoomsTV, noOfPeopleTV;
		EditText areaET, prevYearConsumptionET;
		Android.Graphics.Color primaryColor;

		/// <summary>
		/// Pixel sizes computed in OnCreateView from 1 dp and 5 dp using the display density, so at
		/// a density of 2.0 the radius is 10 px.
		/// </summary>
		float stroke, radius;
		float[] radii;
		/// <summary>
		/// One drawable that EditRadioButton gives to all four counter buttons, so a change to it
		/// shows on each of them; OnCreateView replaces this first instance before use.
		/// </summary>
		GradientDrawable shape = new GradientDrawable();

		bool buildingTypeSet, businessTypeSet, noOfRoomsSet, noOfPeopleSet, areaSet, waterWarmingSet, efficiencySet;

		/// <summary>
		/// Row containers for the form fields; OnCreateView hides the business, room and person
		/// rows until a facility type is chosen.
		/// </summary>
		LinearLayout buildingTypeLayout, businessTypeLayout, noOfRoomsLayout, noOfPeopleLayout, buildingAreaLayout, hotWaterLayout, efficiencyClassLayout, previousYearLayout;

		/// <summary>
		/// A field, not a local: every OnCreateView call clears it and adds the two entries again.
		/// </summary>
		IList<string> businessTypes = new List<string>();

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// attachToRoot is false because the fragment manager adds the returned view to
			// container itself.
			View view = inflater.Inflate(Resource.Layout.MetaEditFacility, container, false);

			LinearLayout scrollViewChildLayout = view.FindViewById<LinearLayout>(Resource.Id.editFacilityInnerLayout);

			facilityType = view.FindViewById<Spinner>(Resource.Id.editfacilityTypeSpinner);
			deleteRoom = view.FindViewById<AwesomeRadioButton>(Resource.Id.editDeleteRoom);
			addRoom = view.FindViewById<AwesomeRadioButton>(Resource.Id.editAddRoom);
			deletePerson = view.FindViewById<AwesomeRadioButton>(Resource.Id.editDeletePerson);
			addPerson = view.FindViewById<AwesomeRadioButton>(Resource.Id.editAddPerson);
			businessType = view.FindViewById<Spinner>(Resource.Id.editBusinessTypeSpinner);
			areaET = view.FindViewById<EditText>(Resource.Id.editArea);
			energyPerformance = view.FindViewById<Spinner>(Resource.Id.editEfficiencySpinner);
			hotWater = view.FindViewById<Spinner>(Resource.Id.editHotWaterSpinner);
			//no-of-rooms-people
			noOfRoomsTV = view.FindViewById<TextView>(Resource.Id.editRoomCountView);
			noOfPeopleTV = view.FindViewById<TextView>(Resource.Id.edit_PersonCountView);
			prevYearConsumptionET = view.FindViewById<EditText>(Resource.Id.editPrevYearConsump);

			// These buttons are kept as locals because they are only needed to attach click
			// handlers.
			Button facilityInfoButton = view.FindViewById<Button>(Resource.Id.editFacilityInfoButton);
			Button hotWaterInfoButton = view.FindViewById<Button>(Resource.Id.editHotWaterInfoButton);
			Button EfficiencyInfoButton = view.FindViewById<Button>(Resource.Id.editEfficiencyInfoButton);
			Button prevConsumptionInfoButton = view.FindViewById<Button>(Resource.Id.editPrevConsumptionInfoButton);

			buildingTypeLayout = view.FindViewById<LinearLayout>(Resource.Id.editBuildingTypeLayout);
			businessTypeLayout = view.FindViewById<LinearLayout>(Resource.Id.editBusinessTypeLayout);
			noOfRoomsLayout = view.FindViewById<LinearLayout>(Resource.Id.editNoOfRoomsLayout);
			noOfPeopleLayout = view.FindViewById<LinearLayout>(Resource.Id.editNoOfPeopleLayout);
			buildingAreaLayout = view.FindViewById<LinearLayout>(Resource.Id.editAreaLayout);
			hotWaterLayout = view.FindViewById<LinearLayout>(Resource.Id.editHotWaterLayout);
			efficiencyClassLayout = view.FindViewById<LinearLayout>(Resource.Id.editEfficiencySpinnerLayout);
			previousYearLayout = view.FindViewById<LinearLayout>(Resource.Id.editPrevYearConsumptionLayout);

			// AdjustLayoutHeight returns the params it is given, so each layout keeps its own.
			buildingTypeLayout.LayoutParameters = AdjustLayoutHeight(buildingTypeLayout.LayoutParameters);
			businessTypeLayout.LayoutParameters = AdjustLayoutHeight(businessTypeLayout.LayoutParameters);
			buildingAreaLayout.LayoutParameters = AdjustLayoutHeight(buildingAreaLayout.LayoutParameters);
			hotWaterLayout.LayoutParameters = AdjustLayoutHeight(hotWaterLayout.LayoutParameters);
			efficiencyClassLayout.LayoutParameters = AdjustLayoutHeight(efficiencyClassLayout.LayoutParameters);
			previousYearLayout.LayoutParameters = AdjustLayoutHeight(previousYearLayout.LayoutParameters);

			//Facility Type Spinner
			string optionalString = Resources.GetString(Resource.String.optional);
			// Position 0 is the optional placeholder, which MetadataAdapter disables and shows
			// blank in the drop-down; FacilityTypeSelected matches the selected text against the
			// other two resource strings.
			IList<string> facilityTypes = new List<string>() {
				optionalString,
				Resources.GetString(Resource.String.buildingId),
				Resources.GetString(Resource.String.businessId)
			};
			// The layout id reaches only the ArrayAdapter base; MetadataAdapter builds both the
			// closed view and the drop-down rows itself.
			facilityType.Adapter = new MetadataAdapter(Activity, Android.Resource.Layout.SimpleSpinnerItem, facilityTypes);

			// If the spinner reports its starting position 0, the handler leaves the rows as they
			// are, because the placeholder text matches neither type.
			facilityType.ItemSelected += FacilityTypeSelected;

			//Business Type Spinner
			businessTypes.Clear();
			businessTypes.Add(optionalString);
			businessTypes.Add(Resources.GetString(Resource.String.privateCompanyId));
			businessType.Adapter = new MetadataAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, businessTypes);
			businessType.ItemSelected += BusinessTypeSelected;

			//Hot Water Spinner
			string set = Resources.GetString(Resource.String.setAs);
			string energy_consumptions = Resources.GetString(Resource.String.energyConsumptionId);
			string bis = Resources.GetString(Resource.String.belowId);
			string toKey = Resources.GetString(Resource.String.toKeyId);
			// One space before the unit in every entry, as in A+: "50 kWh/(m²a)".
			string energy_consump_unit = "kWh/(m²a)";

			IList<string> hotwaterTypes = new List<string>() {
				Resources.GetString(Resource.String.optional),
				Resources.GetString(Resource.String.warmWaterId),
				Resources.GetString(Resource.String.noWarmWaterId)
			};
			hotWater.Adapter = new MetadataAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, hotwaterTypes);
			//Hot Water Spinner end

			//Energy Perfromance Spinner
			IList<string> energyPerformances = new List<string>() {
				Resources.GetString(Resource.String.optional),
				"A+ " + set + " " + energy_consumptions + " 30 kWh/(m²a)",
				"A " + set + " 30 " + toKey + " " + energy_consumptions + " 50 " + energy_consump_unit,
				"B " + set + " 50 " + toKey + " " + energy_consumptions + " 75 " + energy_consump_unit,
				"C " + set + " 75 " + toKey + " " + energy_consumptions + " 100 " + energy_consump_unit,
				"D " + set + " 100 " + toKey + " " + energy_consumptions + " 130 " + energy_consump_unit,
				"E " + set + " 130 " + toKey + " " + energy_consumptions + " 160 " + energy_consump_unit,
				"F " + set + " 160 " + toKey + " " + energy_consumptions + " 200 " + energy_consump_unit,
				"G " + set + " 200 " + toKey + " " + energy_consumptions + " 250 " + energy_consump_unit,
				"H " + set + " " + bis + " 250 " + energy_consump_unit
			};

			// Each entry starts with a two-character class label, "A+" or a letter plus a space
			// such as "B ". MetadataAdapter.GetView keeps only that label for this spinner, so the
			// closed spinner shows the class and the drop-down shows the full range text.
			energyPerformance.Adapter = new MetadataAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, energyPerformances);
			energyPerformance.ItemSelected += EnergyPerformanceSelected;
			//Energy Perfromance Spinner end

			businessTypeLayout.Visibility = ViewStates.Gone;
			// Like the business row above, these stay hidden until FacilityTypeSelected handles a
			// type.
			noOfRoomsLayout.Visibility = ViewStates.Gone;
			noOfPeopleLayout.Visibility = ViewStates.Gone;

			//round corner button
			primaryColor = Resources.GetColor(Resource.Color.primary);
			// Converts dp to pixels for the current screen; at density 3.0 the stroke is 3 px and
			// the radius is 15 px.
			stroke = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Activity.Resources.DisplayMetrics);
			radius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Activity.Resources.DisplayMetrics);

			shape = new GradientDrawable();
			// Eight values give an x and a y radius for each of the four corners; all are equal,
			// so every corner is rounded the same way.
			radii = new float[] { radius, radius, radius, radius, radius, radius, radius, radius };
			shape.SetCornerRadii(radii);
			// The cast truncates the stroke width; the stroke is transparent, so only the grey
			// fill shows.
			shape.SetStroke((int)stroke, Color.Transparent);
			shape.SetColor(Color.ParseColor("#e0e0e0"));

			// Must run after shape and primaryColor are set just above, because EditRadioButton
			// reads both fields.
			EditRadioButton(addRoom);
			EditRadioButton(deleteRoom);
			EditRadioButton(addPerson);
			EditRadioButton(deletePerson);

			facilityInfoButton.Click += FacilityInfoClicked;
			hotWaterInfoButton.Click += HotWaterInfoClicked;
			EfficiencyInfoButton.Click += EfficiencyInfoClicked;
			prevConsumptionInfoButton.Click += PrevConsumptionInfoClicked;

			addRoom.Click += AddRoomClicked;
			deleteRoom.Click += DeleteRoomClicked;

			addPerson.Click += AddPersonClicked;
			deletePerson.Click += DeletePersonClicked;

			//hide keboard
			scrollViewChildLayout.Touch += ScrollViewChildLLTouched;

			return view;
		}

		/// <summary>
		/// Shows the facility help text in a dialog, then clears the sender's checked state so the
		/// info control does not stay selected; the next three handlers do the same with their own
		/// texts.
		/// </summary>
		private void FacilityInfoClicked(object sender, System.EventArgs e)
		{
			ShowContextualDialog(Resources.GetString(Resource.String.detailedFeceraInfoString));
			((AwesomeRadioButton)sender).Checked = false;	
		}

		private void HotWaterInfoClicked(object sender, System.EventArgs e)
		{
			ShowContextualDialog(Resources.GetString(Resource.String.detailedHotWaterInfoString));
			((AwesomeRadioButton)sender).Checked = false;
		}

		private void EfficiencyInfoClicked(object sender, System.EventArgs e)
		{
			ShowContextualDialog(Resources.GetString(Resource.String.detailedClasificationInfoString));
			((AwesomeRadioButton)sender).Checked = false;
		}

		private void PrevConsumptionInfoClicked(object sender, System.EventArgs e)
		{
			ShowContextualDialog(Resources.GetString(Resource.String.detailedConsumptionInfoString));
			((AwesomeRadioButton)sender).Checked = false;
		}

		/// <summary>
		/// Builds a new dialog each time, with a freshly created checked AwesomeRadioButton as the
		/// title, styled by GetRadioButtonBackground, and info as the message; SetCancelable(true)
		/// lets the back key dismiss it.
		/// </summary>
		private void ShowContextualDialog(string info)
		{
			AwesomeRadioButton radio = new AwesomeRadioButton(Activity);	
			radio.Background = GetRadioButtonBackground();
			radio.Checked = true;

			AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
			builder.SetCustomTitle(radio);
			builder.SetMessage(info);
			builder.SetCancelable(true);
			builder.Show();

		}

		/// <summary>
		/// Returns a new drawable on each call, filled and stroked with the accent colour, with a
		/// 0.1 dp corner radius, so the corners look almost square; unlike the shape field, it is
		/// never shared between views.
		/// </summary>
		private GradientDrawable GetRadioButtonBackground()
		{
			Color orange = new Color(ContextCompat.GetColor(Activity, Resource.Color.accent));

			float stroke = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Resources.DisplayMetrics);
			float radius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 0.1f, Resources.DisplayMetrics);

			GradientDrawable shape = new GradientDrawable();
			shape.SetStroke((int)stroke, orange);
			float[] radii = new float[] { radius, radius, radius, radius, radius, radius, radius, radius };
			shape.SetCornerRadii(radii);
			shape.SetColor(orange);

			return shape;
		}

		/// <summary>
		/// Hides the keyboard for whichever of the two text fields has focus, checking the area
		/// field first; a touch while neither has focus does nothing.
		/// </summary>
		private void ScrollViewChildLLTouched(object sender, View.TouchEventArgs e)
		{
			if (areaET.HasFocus){
				HideKeyboard(areaET);
			}else if (prevYearConsumptionET.HasFocus){
				HideKeyboard(prevYearConsumptionET);
			}
		}

		/// <summary>
		/// Only the business and building entries change visibility. Business shows the
		/// business-type and room rows and hides people; building shows the room and people rows
		/// and hides business type.
		/// </summary>
		private void FacilityTypeSelected(object sender, ItemSelectedEventArgs e)
		{
			// SelectedView can be null before the spinner has laid out its selection; the cast to
			// TextView works because MetadataAdapter.GetView returns a TextView.
			if (((Spinner)sender).SelectedView != null){

				string facilityTypeString = ((TextView)((Spinner)sender).SelectedView).Text;

				// Compares display text with localized resource strings, so the match follows the
				// current language rather than the item position.
				if (facilityTypeString.Equals(Resources.GetString(Resource.String.businessId))){
					businessTypeLayout.Visibility = ViewStates.Visible;
					noOfRoomsLayout.Visibility = ViewStates.Visible;
					noOfPeopleLayout.Visibility = ViewStates.Gone;
				} else if (facilityTypeString.Equals(Resources.GetString(Resource.String.buildingId))){
					businessTypeLayout.Visibility = ViewStates.Gone;
					noOfRoomsLayout.Visibility = ViewStates.Visible;
					noOfPeopleLayout.Visibility = ViewStates.Visible;
				}

				// Runs after the visibility change, so only rows that are now visible go through
				// AdjustLayoutHeight.
				SetFieldHeight();
			}
		}

		private void SetFieldHeight()
		{
			if (businessTypeLayout.Visibility.Equals(ViewStates.Visible)){
				businessTypeLayout.LayoutParameters = AdjustLayoutHeight(businessTypeLayout.LayoutParameters);
			}

			if (noOfRoomsLayout.Visibility.Equals(ViewStates.Visible)){
				noOfRoomsLayout.LayoutParameters = AdjustLayoutHeight(noOfRoomsLayout.LayoutParameters);
			}

			if (noOfPeopleLayout.Visibility.Equals(ViewStates.Visible)){
				noOfPeopleLayout.LayoutParameters = AdjustLayoutHeight(noOfPeopleLayout.LayoutParameters);
			}
		}

		/// <summary>
		/// The cast requires the rows to sit directly inside a LinearLayout; any other params type
		/// makes it throw.
		/// </summary>
		private ViewGroup.LayoutParams AdjustLayoutHeight(ViewGroup.LayoutParams layoutParameters)
		{
			LinearLayout.LayoutParams lp = (LinearLayout.LayoutParams)layoutParameters;
			return layoutParameters;
		}

		private void BusinessTypeSelected(object sender, ItemSelectedEventArgs e)
		{
		}

		private void EnergyPerformanceSelected(object sender, ItemSelectedEventArgs e)
		{
		}

		/// <summary>
		/// The count exists only as the TextView text; it is parsed, incremented and written back,
		/// so the text must always be a whole number, e.g. "4" becomes "5".
		/// </summary>
		private void AddRoomClicked(object sender, System.EventArgs e)
		{
			int roomCount = Convert.ToInt32(noOfRoomsTV.Text);
			noOfRoomsTV.Text = (++roomCount).ToString();

			// Reapplies the shared background and primary text colour after the click.
			EditRadioButton(addRoom);
		}

		/// <summary>
		/// Keeps a floor of 1: a count of 1 or lower is written back unchanged, so "1" stays "1"
		/// while "3" becomes "2".
		/// </summary>
		private void DeleteRoomClicked(object sender, System.EventArgs e)
		{
			int roomCount = Convert.ToInt32(noOfRoomsTV.Text);
			noOfRoomsTV.Text = (roomCount <= 1) ? noOfRoomsTV.Text : (--roomCount).ToString();

			EditRadioButton(deleteRoom);
		}

		//----show num of person----
		private void AddPersonClicked(object sender, System.EventArgs e)
		{
			int peopleCount = Convert.ToInt32(noOfPeopleTV.Text);
			noOfPeopleTV.Text = (++peopleCount).ToString();

			EditRadioButton(addPerson);
		}

		/// <summary>
		/// Same floor of 1 as the room counter.
		/// </summary>
		private void DeletePersonClicked(object sender, System.EventArgs e)
		{
			int peopleCount = Convert.ToInt32(noOfPeopleTV.Text);
			noOfPeopleTV.Text = (peopleCount <= 1) ? noOfPeopleTV.Text : (--peopleCount).ToString();

			EditRadioButton(deletePerson);
		}
		//----show num of person end----

		private void EditRadioButton(AwesomeRadioButton button)
		{
			// Sets the shared rounded grey shape and the primaryColor text; this runs at setup and
			// again after every counter click.
			button.Background = shape;
			button.SetTextColor(primaryColor);
		}

		private void HideKeyboard(View view)
		{
			// Asks the system input method service to hide the keyboard for the view's window;
			// Activity must still be attached here.
			InputMethodManager inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
			inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
		}
	}
}
