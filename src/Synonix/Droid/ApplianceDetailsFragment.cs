/*
 * Shows one appliance in a near full-screen dialog where the user can edit its label, category,
 * brand, model, purchase year, average power and efficiency class, and writes the edits back into
 * the same ApplianceDetails object. OnCreateView fills the widgets from the appliance and attaches
 * the handlers. Text fields are checked on the Done key or on a focus change, and spinners are
 * checked on selection. Each check updates shared flags that ToggleSaveButton reads to enable or
 * disable saving. Saving copies widget values into the appliance. Exiting without the four
 * required fields, or confirming deletion, removes the appliance from
 * ApplianceListFragment.appliances.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Support.V4.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using com.synonix.shared;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Support.V4.Content;

namespace Synonix.Droid
{
	public class ApplianceDetailsFragment : DialogFragment
	{
		/// <summary>
		/// The appliance being edited. SaveBtnClicked changes this object in place, and
		/// DeleteAppliance removes it from the shared list by reference.
		/// </summary>
		private ApplianceDetails appliance;
		private Context context;
		/// <summary>
		/// Suggestions for the brand field only. The AutoCompleteTextView still accepts any text,
		/// so a brand does not have to be on this list.
		/// </summary>
		private static string[] brands = { "Audi", "BMW", "Bosch", "Ferrari", "Fiat", "Hyundai", "Kia", "Philips", "Porsche", "Samsung",
			"Sansui", "Seat", "Skoda", "Sony", "Suzuki", "Tesla", "VW"};
		private EditText customLabel, model, avgPower;
		private Spinner category, yearOfPurchase, applianceEfficiencySp;
		private AutoCompleteTextView brand;
		private AwesomeRadioButton editIconBtn, customTitle;
		private Button saveBtn;
		/// <summary>
		/// labelSet, categorySet, brandSet and yearSet track the four required fields. dataChanged
		/// records that some field now differs from the stored appliance. ToggleSaveButton only
		/// does anything once dataChanged is true.
		/// </summary>
		private bool dataChanged, labelSet, categorySet, brandSet, yearSet;
		private Color primaryColor, disabledColor;
		/// <summary>
		/// Last spinner positions that were accepted. Selection handlers compare against them so
		/// that a repeated selection of the same row, including the one fired when the spinner is
		/// first laid out, does not count as an edit.
		/// </summary>
		private int prevCategoryIdx, prevYearIdx;
		private string pleaseChoose;
		/// <summary>
		/// Category keys are shown in the spinner, saved into appliance.category.category and used
		/// to build icon names such as "{disco_OVEN}". OnCreateView inserts the placeholder at
		/// index 0, so every key sits one position after its place in this literal.
		/// </summary>
		private IList<string> categories = new List<string>() { "AIR_CONDITIONER", "BASE_LOAD", "CHARGER", "COFFEE-MACHINE", "DISHWASHER", "DRYER", "ELECTRIC_VEHICLE", "GRINDER",
			"HAIR_DRYER", "IRON", "LIGHT", "MICROWAVE", "OVEN", "RADIATOR", "REFRIGERATOR", "ROUTER", "WASHING_MACHINE",
			"WATER_HEATER", "WATER_HEATING", "OTHERS" };
        private IList<string> efficiencyClasses = new List<string>() { "A+++", "A++", "A+", "A", "B", "C", "D", "E", "F", "G", "Unbekannt" };
		/// <summary>
		/// Filled in OnCreateView with the placeholder at index 0, then years from the current year
		/// down to 1950. The current year is at index 1 and 1950 is at the last index.
		/// </summary>
		private IList<string> years = new List<string>();

		/// <summary>
		/// Keeps the context for the brand adapter and the appliance that every handler reads and
		/// changes.
		/// </summary>
		public ApplianceDetailsFragment (Context context, ApplianceDetails appliance)
		{
			this.context = context;
			this.appliance = appliance;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		/// <summary>
		/// Sizes the window after the dialog exists. It is dimmed behind at 0.6, shifted down 150
		/// pixels, and given a height of the screen height minus those 150 pixels so it still fits.
		/// For a screen 1920 pixels high, the dialog is 1770 high.
		/// </summary>
		public override void OnStart ()
		{
			base.OnStart ();
			Window window = Dialog.Window;
			window.SetGravity (GravityFlags.Center);
			WindowManagerLayoutParams layoutParams = window.Attributes;
			layoutParams.DimAmount = 0.6f;
			Display screenSize = Activity.WindowManager.DefaultDisplay;
			Point size = new Point ();
			screenSize.GetSize (size);
			int topOffset = 150;
			layoutParams.Y = topOffset;
			layoutParams.Height = size.Y - topOffset;
			layoutParams.Width = ViewGroup.LayoutParams.MatchParent;
			window.Attributes = layoutParams;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// RequestFeature must run before the dialog's content is set, so it is called here
			// before the view is inflated and returned.
			Dialog.Window.RequestFeature (WindowFeatures.NoTitle);
			Dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));
			base.OnCreateView (inflater, container, savedInstanceState);
			pleaseChoose = Resources.GetString (Resource.String.text_please_choose);
			primaryColor = Resources.GetColor (Resource.Color.primary_orange);
			disabledColor = Resources.GetColor (Resource.Color.primary_grey_light);
			View rootView = inflater.Inflate (Resource.Layout.appliance_details, container, false);
			LinearLayout scrollViewChildLL = rootView.FindViewById<LinearLayout> (Resource.Id.applianceDetailsLayout);
			AwesomeRadioButton exitBtn = rootView.FindViewById<AwesomeRadioButton> (Resource.Id.applianceDetailsExitBtn);
			saveBtn = rootView.FindViewById<Button> (Resource.Id.saveApplianceDetailsBtn);
			editIconBtn = rootView.FindViewById<AwesomeRadioButton> (Resource.Id.btnEditIcon);
			Button deleteAppliancesBtn = rootView.FindViewById<Button> (Resource.Id.btnDeleteAppliance);
			AwesomeRadioButton effInfoBtn = rootView.FindViewById<AwesomeRadioButton> (Resource.Id.effClassInfoBtn);
			AwesomeRadioButton customLabelInfoBtn = rootView.FindViewById<AwesomeRadioButton> (Resource.Id.customLabelInfoBtn);
			AwesomeRadioButton customTitleHidden = rootView.FindViewById<AwesomeRadioButton> (Resource.Id.customTitleHidden);

			float strokeWidth = TypedValue.ApplyDimension (ComplexUnitType.Dip, 1, Activity.Resources.DisplayMetrics);
			float cornerRadius = TypedValue.ApplyDimension (ComplexUnitType.Dip, 5, Activity.Resources.DisplayMetrics);

			GradientDrawable shape = new GradientDrawable ();
			shape.SetStroke ((int)strokeWidth, Color.Transparent);
			float[] corners = { cornerRadius, cornerRadius, cornerRadius, cornerRadius,
				cornerRadius, cornerRadius, cornerRadius, cornerRadius };
			shape.SetCornerRadii (corners);

			// One rounded shape with a transparent stroke is shared as the background of three
			// buttons. customTitleHidden also gets transparent text, so it takes up space without
			// being visible.
			exitBtn.Background = editIconBtn.Background = customTitleHidden.Background = shape;
			exitBtn.SetTextColor (Color.Black);
			editIconBtn.SetTextColor (Color.Gray);
			customTitleHidden.SetTextColor (Color.Transparent);

			LinearLayout customLabelLayout = rootView.FindViewById<LinearLayout> (Resource.Id.customLabelLayout);
			LinearLayout categoryLayout = rootView.FindViewById<LinearLayout> (Resource.Id.categoryLayout);
			LinearLayout brandLayout = rootView.FindViewById<LinearLayout> (Resource.Id.brandLayout);
			LinearLayout modelLayout = rootView.FindViewById<LinearLayout> (Resource.Id.modelLayout);
			LinearLayout yearOfPurchaseLayout = rootView.FindViewById<LinearLayout> (Resource.Id.yearOfPurchaseLayout);
			LinearLayout avgPowerLayout = rootView.FindViewById<LinearLayout> (Resource.Id.avgPowerLayout);
			LinearLayout applianceEfficiencyLayout = rootView.FindViewById<LinearLayout> (Resource.Id.applianceEfficiencyLayout);

			customLabel = rootView.FindViewById<EditText> (Resource.Id.inputLabel);
			category = rootView.FindViewById<Spinner> (Resource.Id.spCategory);
			brand = rootView.FindViewById<AutoCompleteTextView> (Resource.Id.inputBrand);
			model = rootView.FindViewById<EditText> (Resource.Id.inputModel);
			yearOfPurchase = rootView.FindViewById<Spinner> (Resource.Id.spYearOfPurchase);
			avgPower = rootView.FindViewById<EditText> (Resource.Id.inputapproxPower);
			applianceEfficiencySp = rootView.FindViewById<Spinner> (Resource.Id.applianceEfficiency);

			customLabel.SetTextSize (ComplexUnitType.Sp, MainActivity.largeTextSize);
			brand.SetTextSize (ComplexUnitType.Sp, MainActivity.largeTextSize);
			model.SetTextSize (ComplexUnitType.Sp, MainActivity.largeTextSize);
			avgPower.SetTextSize (ComplexUnitType.Sp, MainActivity.largeTextSize);
			// The icon uses the stored category key inside "{disco_…}" markdown, matching the
			// format CategorySelected builds later.
			if (appliance.category.category != null) {
				editIconBtn.SetBootstrapText (IconResolver.ResolveMarkdown (Activity, "{disco_" + appliance.category.category + "}", false));
			}
			if (appliance.customLabel != null) {
				labelSet = true;
				customLabel.Text = appliance.customLabel;
			}
			// The placeholder goes to index 0, so a stored category found by IndexOf lands at its
			// key position plus one.
			categories.Insert (0, pleaseChoose);
			MetadataAdapter spinnerArrayAdapter = new MetadataAdapter (Activity, Android.Resource.Layout.SimpleDropDownItem1Line,
				categories);
			category.Adapter = spinnerArrayAdapter;
			// prevCategoryIdx is set to the preselected row. When the spinner then fires
			// ItemSelected for that row, no change is flagged. With no stored category,
			// prevCategoryIdx stays 0 and the initial placeholder selection clears categorySet.
			if (appliance.category != null && categories.Contains (appliance.category.category)) {
				categorySet = true;
				prevCategoryIdx = categories.IndexOf (appliance.category.category);
				category.SetSelection (prevCategoryIdx);
			}

			ArrayAdapter<String> adapter = new ArrayAdapter<String> (context, Android.Resource.Layout.SimpleDropDownItem1Line, brands);
			brand.Adapter = adapter;
			if (appliance.brand != null) {
				brandSet = true;
				brand.Text = appliance.brand;
			}
			if (appliance.model != null) {
				model.Text = appliance.model;
			}
			years.Add (pleaseChoose);
			for (int year = DateTime.Now.Year; year >= 1950; year--) {
				years.Add (year.ToString ());
			}
			MetadataAdapter yearsArrayAdapter = new MetadataAdapter (Activity, Android.Resource.Layout.SimpleDropDownItem1Line,
				years);
			yearOfPurchase.Adapter = yearsArrayAdapter;
			// A purchaseYear of 0 means no year is stored, so the spinner stays on the placeholder
			// and yearSet stays false.
			if (!appliance.purchaseYear.Equals (0)) {
				yearSet = true;
				prevYearIdx = years.IndexOf (appliance.purchaseYear.ToString ());
				yearOfPurchase.SetSelection (prevYearIdx);
			}
			if (appliance.averagePower.HasValue) {
				avgPower.Text = appliance.averagePower.ToString ();
			}
			efficiencyClasses.Insert (0, pleaseChoose);
			MetadataAdapter efficiencyArrayAdapter = new MetadataAdapter (Activity, Android.Resource.Layout.SimpleDropDownItem1Line,
				efficiencyClasses);
            applianceEfficiencySp.Adapter = efficiencyArrayAdapter;
			// An empty or null efficiency class leaves the spinner on the placeholder. Efficiency
			// is not one of the required fields, so it never affects the save button.
			if (appliance.efficiencyClass != null && !appliance.efficiencyClass.Equals ("")) {
				applianceEfficiencySp.SetSelection (efficiencyClasses.IndexOf (appliance.efficiencyClass));
			}

			// Gives every field row the same height as the app's action bar, as computed by
			// MainActivity.
			customLabelLayout.LayoutParameters = AdjustLayoutHeight (customLabelLayout.LayoutParameters);
			categoryLayout.LayoutParameters = AdjustLayoutHeight (categoryLayout.LayoutParameters);
			brandLayout.LayoutParameters = AdjustLayoutHeight (brandLayout.LayoutParameters);
			modelLayout.LayoutParameters = AdjustLayoutHeight (modelLayout.LayoutParameters);
			yearOfPurchaseLayout.LayoutParameters = AdjustLayoutHeight (yearOfPurchaseLayout.LayoutParameters);
			avgPowerLayout.LayoutParameters = AdjustLayoutHeight (avgPowerLayout.LayoutParameters);
			applianceEfficiencyLayout.LayoutParameters = AdjustLayoutHeight (applianceEfficiencyLayout.LayoutParameters);

			// Save starts disabled. Only ToggleSaveButton enables it, after some field has
			// changed.
			saveBtn.Enabled = false;
			saveBtn.SetBackgroundColor (disabledColor);
			customLabel.EditorAction += CustomLabelChanged;
			customLabel.FocusChange += CustomLabel_FocusChange;
			category.ItemSelected += CategorySelected;
			category.FocusChange += Category_FocusChange;
			brand.EditorAction += BrandChanged;
			brand.FocusChange += Brand_FocusChange;
			yearOfPurchase.ItemSelected += YearOfPurchaseChanged;
			yearOfPurchase.FocusChange += YearOfPurchase_FocusChange;
			avgPower.EditorAction += AvgPowerEntered;
			avgPower.FocusChange += AvgPower_FocusChange;
			model.EditorAction += ModelEntered;
			model.FocusChange += Model_FocusChange;
			// Click handlers are attached only to buttons that have no listener yet. This keeps
			// one handler per button if the view is built again.
			if (!customLabelInfoBtn.HasOnClickListeners) {
				customLabelInfoBtn.Click += CustomLabelInfoClicked;
			}
			if (!effInfoBtn.HasOnClickListeners) {
				effInfoBtn.Click += EfficiencyInfoClicked;
			}
			if (!saveBtn.HasOnClickListeners) {
				saveBtn.Click += SaveBtnClicked;
			}
			if (!exitBtn.HasOnClickListeners) {
				exitBtn.Click += ExitBtnClicked;
			}
			if (!deleteAppliancesBtn.HasOnClickListeners) {
				deleteAppliancesBtn.Click += DeleteAppliancesBtnClicked;
			}
			return rootView;
		}

		/// <summary>
		/// Builds a fresh blue, filled title view for each alert dialog. A new view is needed every
		/// time because an Android view can have only one parent.
		/// </summary>
		private void SetCustomTitle ()
		{
			customTitle = new AwesomeRadioButton (Activity);
			Color titleColor = new Color (ContextCompat.GetColor (Activity, Resource.Color.primary_blue));
			float strokeWidth = TypedValue.ApplyDimension (ComplexUnitType.Dip, 1, Resources.DisplayMetrics);
			float cornerRadius = TypedValue.ApplyDimension (ComplexUnitType.Dip, 0.1f, Resources.DisplayMetrics);

			GradientDrawable shape = new GradientDrawable ();
			shape.SetStroke ((int)strokeWidth, titleColor);
			float[] corners = { cornerRadius, cornerRadius, cornerRadius, cornerRadius,
				cornerRadius, cornerRadius, cornerRadius, cornerRadius };
			shape.SetCornerRadii (corners);

			shape.SetColor (titleColor);
			customTitle.Background = shape;
			customTitle.Checked = true;
		}

		/// <summary>
		/// Runs every field check at once and hides the keyboard for whichever text field has
		/// focus. If the model field has focus, only the keyboard is hidden and that field is not
		/// checked.
		/// </summary>
		private void ScrollViewChildLLTouched (object sender, View.TouchEventArgs e)
		{
			if (customLabel.HasFocus) {
				CheckCustomLabelText (customLabel);
				HideKeyboard (customLabel);
			} else {
				CheckCustomLabelText (customLabel);
			}
			if (brand.HasFocus) {
				CheckBrandText (brand);
				HideKeyboard (brand);
			} else {
				CheckBrandText (brand);
			}
			if (avgPower.HasFocus) {
				CheckAvgPowerText (avgPower);
				HideKeyboard (avgPower);
			} else {
				CheckAvgPowerText (avgPower);
			}
			if (model.HasFocus) {
				HideKeyboard (model);
			} else {
				CheckModelText (model);
			}
		}

		/// <summary>
		/// FocusChange fires both when focus is gained and when it is lost, so the label is checked
		/// each time.
		/// </summary>
		private void CustomLabel_FocusChange (object sender, View.FocusChangeEventArgs e)
		{
			CheckCustomLabelText (sender);
			HideKeyboard (sender);
		}

		/// <summary>
		/// Only the Done action triggers a check. Other editor actions are ignored.
		/// </summary>
		private void CustomLabelChanged (object sender, TextView.EditorActionEventArgs e)
		{
			if (e.ActionId.Equals (Android.Views.InputMethods.ImeAction.Done)) {
				CheckCustomLabelText (sender);
				HideKeyboard (sender);
			}
		}

		/// <summary>
		/// Non-empty text that differs from the stored label marks the label as set and the data as
		/// changed. Text equal to the stored label changes nothing. Empty text clears labelSet but
		/// leaves dataChanged as it was.
		/// </summary>
		private void CheckCustomLabelText (object sender)
		{
			String customLabelText = ((EditText)sender).Text;
			if (!customLabelText.Equals ("")) {
				if (appliance.customLabel == null || !appliance.customLabel.Equals (customLabelText)) {
					dataChanged = labelSet = true;
					ToggleSaveButton ();
				}
			} else {
				if (customLabelText.Equals ("")) {
					labelSet = false;
					ToggleSaveButton ();
				}
			}
		}

		/// <summary>
		/// The placeholder and OTHERS both show the GHOST2 icon. Any other key shows its own
		/// "{disco_KEY}" icon.
		/// </summary>
		private void CategorySelected (object sender, AdapterView.ItemSelectedEventArgs e)
		{
			string selectedCategoryText = categories [e.Position];
			if (selectedCategoryText.Equals ("OTHERS") || selectedCategoryText.Equals (pleaseChoose)) {
				selectedCategoryText = "GHOST2";
			}
			selectedCategoryText = "{disco_" + selectedCategoryText + "}";
			editIconBtn.SetBootstrapText (IconResolver.ResolveMarkdown (Activity, selectedCategoryText, false));
			// Example: with the stored category at row 5, picking row 3 flags a change and
			// remembers 3. Picking row 3 again is ignored.
			if (!prevCategoryIdx.Equals (e.Position)) {
				dataChanged = categorySet = true;
				prevCategoryIdx = e.Position;
				ToggleSaveButton ();
			}
			// Choosing the placeholder row clears categorySet and dataChanged together.
			if (categories [e.Position].Equals (pleaseChoose)) {
				dataChanged = categorySet = false;
				ToggleSaveButton ();
			}
		}

		/// <summary>
		/// When the category spinner's focus changes, this checks and closes the keyboard for
		/// whichever of the label, brand or power field still holds focus. Only the first match in
		/// that order is handled.
		/// </summary>
		private void Category_FocusChange (object sender, View.FocusChangeEventArgs e)
		{
			if (customLabel.HasFocus) {
				CheckCustomLabelText (customLabel);
				HideKeyboard (customLabel);
			} else if (brand.HasFocus) {
				CheckBrandText (brand);
				HideKeyboard (brand);
			} else if (avgPower.HasFocus) {
				CheckAvgPowerText (avgPower);
				HideKeyboard (avgPower);
			}
		}

		private void Brand_FocusChange (object sender, View.FocusChangeEventArgs e)
		{
			CheckBrandText (sender);
			HideKeyboard (sender);
		}

		private void BrandChanged (object sender, TextView.EditorActionEventArgs e)
		{
			if (e.ActionId.Equals (Android.Views.InputMethods.ImeAction.Done)) {
				CheckBrandText (sender);
				HideKeyboard (sender);
			}
		}

		/// <summary>
		/// Same rules as CheckCustomLabelText. The cast works for the brand field because
		/// AutoCompleteTextView derives from EditText.
		/// </summary>
		private void CheckBrandText (object sender)
		{
			String brandText = ((EditText)sender).Text;
			if (!brandText.Equals ("")) {
				if (appliance.brand == null || !appliance.brand.Equals (brandText)) {
					dataChanged = brandSet = true;
					ToggleSaveButton ();
				}
			} else {
				if (brandText.Equals ("")) {
					brandSet = false;
					ToggleSaveButton ();
				}
			}
		}

		/// <summary>
		/// Position 0 is never accepted, so once a year has been chosen, returning to the
		/// placeholder does not clear yearSet.
		/// </summary>
		private void YearOfPurchaseChanged (object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (!prevYearIdx.Equals (e.Position)) {
				if (!e.Position.Equals (0)) {
					dataChanged = yearSet = true;
					prevYearIdx = e.Position;
					ToggleSaveButton ();
				}
			}
		}

		private void YearOfPurchase_FocusChange (object sender, View.FocusChangeEventArgs e)
		{
		}

		private void AvgPower_FocusChange (object sender, View.FocusChangeEventArgs e)
		{
			CheckAvgPowerText (sender);
			HideKeyboard (sender);
		}

		private void AvgPowerEntered (object sender, TextView.EditorActionEventArgs e)
		{
			if (e.ActionId.Equals (Android.Views.InputMethods.ImeAction.Done)) {
				CheckAvgPowerText (sender);
				HideKeyboard (sender);
			}
		}

		/// <summary>
		/// The text is compared with the stored value's string form. With 1500 stored, "1500" is no
		/// change, but "01500" counts as one. Average power is not required, so only dataChanged is
		/// set and empty text does nothing.
		/// </summary>
		private void CheckAvgPowerText (object sender)
		{
			String avgPowerText = ((EditText)sender).Text;
			if (!avgPowerText.Equals ("")) {
				if (appliance.averagePower == null || !(appliance.averagePower.Value.ToString ().Equals (avgPowerText))) {
					dataChanged = true;
					ToggleSaveButton ();
				}
			}
		}

		private void Model_FocusChange (object sender, View.FocusChangeEventArgs e)
		{
			CheckModelText (sender);
			HideKeyboard (sender);
		}

		private void ModelEntered (object sender, TextView.EditorActionEventArgs e)
		{
			if (e.ActionId.Equals (Android.Views.InputMethods.ImeAction.Done)) {
				CheckModelText (sender);
				HideKeyboard (sender);
			}
		}

		/// <summary>
		/// Same pattern as the power check. Model is optional, so only dataChanged is touched.
		/// </summary>
		private void CheckModelText (object sender)
		{
			String modelText = ((EditText)sender).Text;
			if (!modelText.Equals ("")) {
				if (appliance.model == null || !appliance.model.Equals (modelText)) {
					dataChanged = true;
					ToggleSaveButton ();
				}
			}
		}

		/// <summary>
		/// Casts the sender to EditText to get its window token, so it may only be called with text
		/// fields.
		/// </summary>
		private void HideKeyboard (Object sender)
		{
			var inputManager = (InputMethodManager)Activity.GetSystemService (Context.InputMethodService);
			inputManager.HideSoftInputFromWindow (((EditText)sender).WindowToken,
				HideSoftInputFlags.None);
		}

		/// <summary>
		/// Acts only after a change. The button is enabled when all four required flags are set.
		/// Otherwise it is disabled and a toast names the first missing field, in the order label,
		/// category, brand, year. For example, with label and category set but brand missing, the
		/// brand message is shown even if the year is also missing.
		/// </summary>
		private void ToggleSaveButton ()
		{
			if (dataChanged) {
				if (labelSet && categorySet && yearSet && brandSet) {
					saveBtn.Enabled = true;
					saveBtn.SetBackgroundColor (primaryColor);
				} else {
					string message = "";
					if (!labelSet) {
						message = Activity.GetString (Resource.String.applianceLabelCheck);
					} else if (!categorySet) {
						message = Activity.GetString (Resource.String.applianceCategoryCheck);
					} else if (!brandSet) {
						message = Activity.GetString (Resource.String.applianceBrandCheck);
					} else if (!yearSet) {
						message = Activity.GetString (Resource.String.applianceYearCheck);
					}
					saveBtn.Enabled = false;
					saveBtn.SetBackgroundColor (disabledColor);
					Toast.MakeText (Activity.BaseContext, message, ToastLength.Long).Show ();
				}
			}
		}

		/// <summary>
		/// With all four required fields set, the flags are reset and the appliance stays in the
		/// list. Otherwise the appliance is removed from the list before the dialog closes.
		/// </summary>
		private void ExitBtnClicked (object sender, EventArgs e)
		{
			if (labelSet && categorySet && brandSet && yearSet) {
				dataChanged = labelSet = categorySet = brandSet = yearSet = false;
				Console.WriteLine ("Sufficient data received");
			} else {
				Console.WriteLine ("data insufficient");
				DeleteAppliance ();
			}
			Dismiss ();
		}

		/// <summary>
		/// The button's checked state is cleared after the dialog is shown, so it does not stay
		/// marked.
		/// </summary>
		private void CustomLabelInfoClicked (object sender, EventArgs e)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder (Activity);
			SetCustomTitle ();
			builder.SetCustomTitle (customTitle);
			builder.SetMessage (Resources.GetString (Resource.String.customLabelInfoText));
			builder.SetCancelable (true);
			builder.Show ();
			((AwesomeRadioButton)sender).Checked = false;
		}

		private void EfficiencyInfoClicked (object sender, EventArgs e)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder (Activity);
			SetCustomTitle ();
			builder.SetCustomTitle (customTitle);
			builder.SetMessage (Resources.GetString (Resource.String.effInfoText));
			builder.SetCancelable (true);
			builder.Show ();
			((AwesomeRadioButton)sender).Checked = false;
		}
		/// <summary>
		/// The literal word "customLabel" in the message resource is replaced by the appliance's
		/// label, or by nothing if it has no label. Cancel does nothing. Yes removes the appliance
		/// and closes this dialog.
		/// </summary>
		private void DeleteAppliancesBtnClicked (object sender, EventArgs e)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder (Activity);
			SetCustomTitle ();
			builder.SetCustomTitle (customTitle);
			string message = Resources.GetString (Resource.String.applianceDeleteMessage);
			if (appliance.customLabel != null) {
				message = message.Replace ("customLabel", appliance.customLabel);
			} else {
				message = message.Replace ("customLabel", "");
			}
			builder.SetMessage (message);
			builder.SetNegativeButton (Resource.String.textButtonCancel,
				(cancelBtn, clicked) => {
				});
			builder.SetPositiveButton (Resource.String.text_question_yes,
				(yesBtn, clicked) => {
					DeleteAppliance ();
					Console.WriteLine ("Appliance deleted");
					Dismiss ();
				});
			builder.Show ();
		}

		/// <summary>
		/// Removes this exact object from the static list that ApplianceListFragment holds.
		/// </summary>
		void DeleteAppliance ()
		{
			ApplianceListFragment.appliances.Remove (appliance);
		}

		/// <summary>
		/// Empty text fields and placeholder spinner rows keep the stored values. The category is
		/// always written, from whichever row is selected. Year and power are parsed from strings
		/// with Convert.ToInt32. For example, the year at index 1 becomes the current year as an
		/// int.
		/// </summary>
		private void SaveBtnClicked (object sender, EventArgs e)
		{
			if (!customLabel.Text.Equals ("")) {
				appliance.customLabel = customLabel.Text;
			}
			appliance.category.category = categories [category.SelectedItemPosition];
			if (!brand.Text.Equals ("")) {
				appliance.brand = brand.Text;
			}
			if (!model.Text.Equals ("")) {
				appliance.model = model.Text;
			}
			if (!yearOfPurchase.SelectedItemPosition.Equals (0)) {
				appliance.purchaseYear = Convert.ToInt32 (years [yearOfPurchase.SelectedItemPosition]);
			}
			if (!avgPower.Text.Equals ("")) {
				appliance.averagePower = Convert.ToInt32 (avgPower.Text);
			}
			if (!applianceEfficiencySp.SelectedItemPosition.Equals (0)) {
				appliance.efficiencyClass = efficiencyClasses [applianceEfficiencySp.SelectedItemPosition];
			}
			// Save is disabled again after writing, but dataChanged stays true. Any later check
			// that passes turns it back on.
			saveBtn.Enabled = false;
			saveBtn.SetBackgroundColor (disabledColor);
			AlertDialog.Builder builder = new AlertDialog.Builder (Activity);
			SetCustomTitle ();
			builder.SetCustomTitle (customTitle);
			builder.SetMessage (Resources.GetString (Resource.String.changesWillBeSavedAfterUpload));
			builder.SetCancelable (true);
			builder.Show ();
		}

		/// <summary>
		/// The cast requires that each row's parent be a LinearLayout. The same params object is
		/// changed and returned, and assigning it back to LayoutParameters makes the view lay
		/// itself out again at the new height.
		/// </summary>
		private ViewGroup.LayoutParams AdjustLayoutHeight (ViewGroup.LayoutParams layoutParameters)
		{
			LinearLayout.LayoutParams p = (LinearLayout.LayoutParams)layoutParameters;
			p.Height = MainActivity.actionBarHeight;
			return layoutParameters;
		}
	}
}
