/*
 * Shows a dialog in one of two modes, chosen by whether an ApplianceActivity was passed in. With
 * an activity, its begin and end times fill the two time boxes and the yes/no segment stays in
 * view. Without one, the label row, the appliance selection row and the container spinner are
 * shown, and the segment and text box are hidden. The spinners are filled from the shared
 * appliance list, the fragment's confidence levels and GlobalState's containers. FeedbackActivity
 * opens the dialog in the mode without an activity and hides its own action bar. Row heights come
 * from MainActivity.actionBarHeight, not from FeedbackActivity's own value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.synonix.shared;
using Info.Hoang8f.Android.Segmented;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Synonix.Droid
{
    public class FeedbackFragment : Android.App.DialogFragment
    {
        LinearLayout categoryLL;
        LinearLayout feedbackLabelLL;

        private ApplianceActivity applianceActivity;
        private IList<string> confidenceLevel;

        /// <summary>
        /// Android needs a public parameterless constructor to recreate a fragment, which makes
        /// this the path used on recreation.
        /// </summary>
        public FeedbackFragment ()
            : base ()
        {
            // "Please choose" sits at index 0 as the spinner's placeholder entry.
            confidenceLevel = new List<string> { "Please choose", "Definitely", "May be" };
        }

        /// <summary>
        /// This constructor chains to this() so the confidence list is set up in both constructors.
        /// </summary>
        public FeedbackFragment (ApplianceActivity applianceActivity) : this ()
        {
            this.applianceActivity = applianceActivity;
        }

        public override void OnStart ()
        {
            base.OnStart ();


            var window = Dialog.Window;
            window.SetGravity (GravityFlags.Center); // sets dialog at specified position, in this case centered
            WindowManagerLayoutParams LayoutParams = window.Attributes;
            LayoutParams.DimAmount = 0.6f;  // dialog luminosity 1.0f equal to opacity 0.0 and viceversa

            // The height follows the content and the width fills the screen.
            LayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
            LayoutParams.Width = ViewGroup.LayoutParams.MatchParent;
            window.Attributes = LayoutParams;
            //(sets actual dialog with values above)

        }
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The window feature is requested before inflation, and the background is cleared so
            // only the layout's own backgrounds show.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            View view = inflater.Inflate (Resource.Layout.activity_feedback, container, false);

            LinearLayout applianceSelectionLL = view.FindViewById<LinearLayout> (Resource.Id.ApplianceSelection);
            LinearLayout editTextTimeRowLL = view.FindViewById<LinearLayout> (Resource.Id.ClipBoard_editTextTimeRowLL);
            LinearLayout clipboardPromptLL = view.FindViewById<LinearLayout> (Resource.Id.ClipBoard_promptLL);
            feedbackLabelLL = view.FindViewById<LinearLayout> (Resource.Id.feedbackLabelLL);

            SegmentedGroup segmented = view.FindViewById<SegmentedGroup> (Resource.Id.segmentPosition);
            LinearLayout EditTextBox = view.FindViewById<LinearLayout> (Resource.Id.EditTextBox);
            Spinner containerSelectionSpinner = view.FindViewById<Spinner> (Resource.Id.containerSelectionSpinner);

            EditText EditTextBoxStartTime = view.FindViewById<EditText> (Resource.Id.ClipBoard_postTagEditText);
            EditText EditTextBoxEndTime = view.FindViewById<EditText> (Resource.Id.ClipBoard_preTagEditText);
            Spinner clipboardSpinner = view.FindViewById<Spinner> (Resource.Id.ApplianceNameSpinner);

            AwesomeRadioButton yesButton = view.FindViewById<AwesomeRadioButton> (Resource.Id.yesButton);
            AwesomeRadioButton noButton = view.FindViewById<AwesomeRadioButton> (Resource.Id.noButton);
            Spinner ConfidenceSpinnerBox = view.FindViewById<Spinner> (Resource.Id.spinner_confidence_column);

            Button NextButton = view.FindViewById<Button> (Resource.Id.ProceedToNext);
            AwesomeRadioButton CancelButton = view.FindViewById<AwesomeRadioButton> (Resource.Id.CancelButton);

            // Index 0 holds the placeholder, so the appliance at list index i appears at spinner
            // position i + 1.
            List<String> spinnerArray = new List<string> ();
            spinnerArray.Add ("Please choose");

            foreach (ApplianceDetails applianceDetails in ApplianceListFragment.appliances) {
                spinnerArray.Add (applianceDetails.customLabel);
            }
            clipboardSpinner.Adapter = new MetadataAdapter (Activity, Android.Resource.Layout.SimpleDropDownItem1Line, spinnerArray);

            // These rows take the fixed height from MainActivity.actionBarHeight.
            // AdjustLayoutHeight casts to LinearLayout.LayoutParams, so each of these views must
            // sit inside a LinearLayout.
            EditTextBox.LayoutParameters = AdjustLayoutHeight (EditTextBox.LayoutParameters);
            segmented.LayoutParameters = AdjustLayoutHeight (segmented.LayoutParameters);
            editTextTimeRowLL.LayoutParameters = AdjustLayoutHeight (editTextTimeRowLL.LayoutParameters);
            feedbackLabelLL.LayoutParameters = AdjustLayoutHeight (feedbackLabelLL.LayoutParameters);
            clipboardPromptLL.LayoutParameters = AdjustLayoutHeight (clipboardPromptLL.LayoutParameters);
            NextButton.LayoutParameters = AdjustLayoutHeight (NextButton.LayoutParameters);

            GlobalState globalState = GlobalState.GetInstance ();

            ContainersAdapter containersAdapter = new ContainersAdapter (Activity, Android.Resource.Layout.SimpleSpinnerItem, globalState.containers);
            containerSelectionSpinner.Adapter = containersAdapter;
            // The spinner preselects the container stored in GlobalState, so
            // selectedContainerIndex must be a valid index into containers.
            containerSelectionSpinner.SetSelection (globalState.selectedContainerIndex);

            // These rows are hidden by default, and the else branch below shows them when no
            // activity was given.
            feedbackLabelLL.Visibility = ViewStates.Gone;
            applianceSelectionLL.Visibility = ViewStates.Gone;
            containerSelectionSpinner.Visibility = ViewStates.Gone;

            if (applianceActivity != null) {
                // A time of 0 counts as unset and leaves its box empty. Otherwise "t", the German
                // short-time pattern, gives 24-hour text such as "14:05".
                if (!applianceActivity.beginTime.Equals (0L)) {
                    DateTime startDate = CalendarUtils.ConvertUnixTimeStamp (applianceActivity.beginTime, true);
                    EditTextBoxStartTime.Text = startDate.ToString ("t", CultureInfo.CreateSpecificCulture ("de-DE"));
                }
                if (!applianceActivity.endTime.Equals (0L)) {
                    DateTime endTime = CalendarUtils.ConvertUnixTimeStamp (applianceActivity.endTime, true);
                    EditTextBoxEndTime.Text = endTime.ToString ("t", CultureInfo.CreateSpecificCulture ("de-DE"));
                }
            } else {
                feedbackLabelLL.Visibility = ViewStates.Visible;
                segmented.Visibility = ViewStates.Gone;
                EditTextBox.Visibility = ViewStates.Gone;
                applianceSelectionLL.Visibility = ViewStates.Visible;
                // These two views get the row height only here because they are visible only in
                // this mode.
                applianceSelectionLL.LayoutParameters = AdjustLayoutHeight (applianceSelectionLL.LayoutParameters);
                containerSelectionSpinner.Visibility = ViewStates.Visible;
                containerSelectionSpinner.LayoutParameters = AdjustLayoutHeight (containerSelectionSpinner.LayoutParameters);
            }

            // Confidence Dropdown
            var dataAdapter = new MetadataAdapter (Activity, Android.Resource.Layout.SimpleDropDownItem1Line, confidenceLevel);
            // The confidence spinner opens on the "Please choose" placeholder.
            ConfidenceSpinnerBox.Adapter = dataAdapter;

            float borderwidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Resources.DisplayMetrics);
            float radius = TypedValue.ApplyDimension (ComplexUnitType.Dip, 5, Resources.DisplayMetrics);
            GradientDrawable buttonShape = new GradientDrawable ();
            buttonShape.SetStroke ((int)borderwidth, Color.Transparent);
            float[] cornerRadii = new float[] { radius, radius, radius, radius, radius, radius, radius, radius };
            buttonShape.SetCornerRadii (cornerRadii);
            // Sets a transparent color
            CancelButton.Background = buttonShape;
            CancelButton.SetTextColor (Color.Black);

            // Cancel only dismisses the dialog; nothing is saved or changed.
            CancelButton.Click += (object sender, EventArgs e) => {
                Dismiss();
                return;
            };

            // The segment choice toggles the label row: yes hides it and no shows it.
            segmented.CheckedChange += ValidateSegmentChanged;


           
            
            return view;
        }

        /// <summary>
        /// The passed object is changed in place and the same object is returned. Callers assign it
        /// back to LayoutParameters so the view lays itself out again with the new height in
        /// pixels.
        /// </summary>
        private ViewGroup.LayoutParams AdjustLayoutHeight (ViewGroup.LayoutParams layoutParameters)
        {
            LinearLayout.LayoutParams Param = (LinearLayout.LayoutParams) layoutParameters;
            Param.Height = MainActivity.actionBarHeight;
            return layoutParameters;
        }
           


        /// <summary>
        /// Ids other than the two buttons leave the label row unchanged.
        /// </summary>
        void ValidateSegmentChanged (Object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            switch (e.CheckedId) {
            case (Resource.Id.yesButton):
                feedbackLabelLL.Visibility = ViewStates.Gone;
                break;
            case (Resource.Id.noButton):
                feedbackLabelLL.Visibility = ViewStates.Visible;
                break;
            }
        }
    }
    /// <summary>
    /// NoHistory keeps this activity off the back stack. Declaring the orientation and screen-size
    /// changes means a rotation does not recreate the activity, so OnCreate does not run again and
    /// reopen the dialog.
    /// </summary>
    [Activity (Label = "", NoHistory = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FeedbackActivity : Activity
    {
        /// <summary>
        /// This value is written here, but AdjustLayoutHeight reads MainActivity.actionBarHeight
        /// instead.
        /// </summary>
        public static int actionBarHeight;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);


            SetContentView(Resource.Layout.activity_feedback_host);

            Android.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
            // The parameterless constructor leaves applianceActivity null, so the dialog opens in
            // its appliance-selection mode.
            FeedbackFragment fragment = new FeedbackFragment();
            fragment.Show(transaction, "Dialog Fragment");

            // Calculate ActionBar height
            TypedValue tv = new TypedValue();
            actionBarHeight = 0;
            // The theme's action-bar size is resolved to pixels and 30 is subtracted. For example,
            // 56 dip at density 3 gives 168 pixels, which becomes 138. If the attribute does not
            // resolve, the value stays 0.
            if (Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, tv, true)) {
                actionBarHeight = TypedValue.ComplexToDimensionPixelSize(tv.Data, Resources.DisplayMetrics) - 30;
            }
            ActionBar.Hide();

        }
    }
}
