/*
 * Records a training interval for one appliance. The user picks an appliance from a spinner
 * listing a prompt, the known appliances and an add entry; picking the add entry creates a new
 * appliance and opens its details dialog. The start button's text holds the state. "Start" records
 * the start time and runs a one-second timer that fills a circular progress indicator. Once 61
 * seconds have passed, the button reappears as "Send", and pressing it records the end time. Reset
 * clears both times and returns to the Start state, and the timer is disposed on send, reset and
 * destroy.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AntonKozyriatskyi.CircularProgressIndicatorLib;
using System;
using System.Collections.Generic;
using System.Timers;

namespace Synonix.Droid
{
    using Shared = com.synonix.shared;

    public class TrainApplianceFragment : Fragment
    {

        /// <summary>
        /// These fields are static, so the labels, the spinner reference and the selection flag are
        /// shared by every instance and survive the fragment being recreated.
        /// </summary>
        public static List<string> applianceLabels = new List<string>();
        public static Spinner applianceSP;
        public static bool isApplianceSelected = false;

        public Button startStopBtn, resetBtn, exitBtn;
        TextView trainingInstructorTV;
        private LinearLayout startResetLL;

        private Color primaryColor, disabledColor;
        private Drawable enabledBg, disabledBg;
        private CircularProgressIndicator circularProgress;
        private System.Timers.Timer timer;

        private bool isStartTimeSet = false, isEndTimeSet = false;
        private DateTime startTime, endTime;
        private MetadataAdapter applianceListAdapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            primaryColor = Resources.GetColor(Resource.Color.colorPrimary);
            disabledColor = Resources.GetColor(Resource.Color.color_grey_900);

            disabledBg = Resources.GetDrawable(Resource.Drawable.circular_button_disabled);
            enabledBg = Resources.GetDrawable(Resource.Drawable.circular_button);

            View view = inflater.Inflate(Resource.Layout.train_appliance, container, false);

            LinearLayout chooseLL = view.FindViewById<LinearLayout>(Resource.Id.layout_choose_1);
            applianceSP = view.FindViewById<Spinner>(Resource.Id.appliancesListSP);
            trainingInstructorTV = view.FindViewById<TextView>(Resource.Id.trainingInstructions);
            startResetLL = view.FindViewById<LinearLayout>(Resource.Id.layout_start_reset);
            circularProgress = view.FindViewById<CircularProgressIndicator>(Resource.Id.circular_progress);

            startStopBtn = view.FindViewById<Button>(Resource.Id.startStopBtn);
            resetBtn = view.FindViewById<Button>(Resource.Id.resetBtn);
            exitBtn = view.FindViewById<Button>(Resource.Id.exitBtn);



            // The labels are filled only while the list is empty: "Please choose", each
            // appliance's customLabel in order, then "Add a new appliance". For example, two
            // appliances give four entries.
            if (applianceLabels.Count.Equals(0))
            {
                applianceLabels.Add("Please choose");
                foreach (var appliance in ApplianceListFragment.appliances)
                {
                    applianceLabels.Add(appliance.customLabel);
                }
                applianceLabels.Add("Add a new appliance");
            }

            applianceListAdapter = new MetadataAdapter(Activity, Android.Resource.Layout.SimpleDropDownItem1Line, applianceLabels);
            applianceSP.Adapter = applianceListAdapter;
            applianceSP.ItemSelected += ApplianceSelected;

            // Adjust size
            trainingInstructorTV.LayoutParameters = AdjustLayoutHeight(trainingInstructorTV.LayoutParameters, 3);
            chooseLL.LayoutParameters = AdjustLayoutHeight(chooseLL.LayoutParameters, 1);
            exitBtn.LayoutParameters = AdjustLayoutHeight(exitBtn.LayoutParameters, 1);

            // Setup circular progress
            circularProgress.Direction = DirectionTypes.Clockwise;
            // The progress text takes the primary colour, and MaxProgress of 60 matches the
            // 60-second minimum. The indicator stays hidden until Start is pressed.
            circularProgress.ProgressColor = Resources.GetColor(Resource.Color.colorPrimary); 
            circularProgress.DotColor = Resources.GetColor(Resource.Color.disabledWhite);
            circularProgress.TextColor = circularProgress.ProgressColor;
            circularProgress.MaxProgress = 60;
            circularProgress.Visibility = ViewStates.Gone;

            // Start is enabled only if an appliance is already selected (read from the static
            // flag), and Reset stays disabled until the first press.
            ToggleCircularButton(startStopBtn, isApplianceSelected);
            ToggleCircularButton(resetBtn, false);

            // These checks keep a second handler from being added to a button that already has
            // one.
            if (!startStopBtn.HasOnClickListeners)
            {
                startStopBtn.Click += StartStopBtnClicked;
            }
            if (!resetBtn.HasOnClickListeners)
            {
                resetBtn.Click += ResetBtnClicked;
            }
            exitBtn.Click += (sender, e) =>
            {
                Activity.StartActivity(typeof(MainActivity));
            };

            return view;
        }

        public override void OnDestroy()
        {
            // Disposing the timer stops further ticks, which would otherwise post work to the
            // activity after the fragment is gone.
            timer?.Dispose();
            base.OnDestroy();
        }


        private void ApplianceSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Neither the prompt nor the add entry is an appliance.
            isApplianceSelected = (!e.Position.Equals(0) && !e.Position.Equals(applianceLabels.Count - 1));
            ToggleCircularButton(startStopBtn, isApplianceSelected);
            // test if add appliance was chosen
            if (applianceLabels[e.Position].Equals("Add a new appliance"))
            {
                AddApplianceClicked(sender, e);
            }
        }

        private void AddApplianceClicked(object sender, EventArgs e)
        {
            // The new appliance added to the shared list is the one the dialog below edits.
            var appliance = new Shared.ApplianceDetails { category = new Shared.ApplianceCategory("GHOST2") };
            ApplianceListFragment.appliances.Add(appliance);
            // The details dialog for the new appliance is shown in a new fragment transaction.
            FragmentTransaction transaction = FragmentManager.BeginTransaction();

            ApplianceDetailsFragment applianceDetailsFragment = new ApplianceDetailsFragment(Activity, appliance);
            applianceDetailsFragment.Show(transaction, "Dialog Fragment");
        }


        /// <summary>
        /// Adjust the height of every layout in this medium page 
        /// </summary>
        /// <param name="layoutParameters"></param>
        /// <returns></returns>
        private ViewGroup.LayoutParams AdjustLayoutHeight(ViewGroup.LayoutParams layoutParameters, int factor = 1)
        {
            LinearLayout.LayoutParams param = (LinearLayout.LayoutParams)layoutParameters;
            // For example, factor 3 with an action bar height of 56 px gives a height of 168 px.
            param.Height = factor * MainActivity.actionBarHeight;
            return layoutParameters;
        }




        /// <summary>
        /// Both Enabled and the background change, so the disabled state is also visible on screen.
        /// </summary>
        public void ToggleCircularButton(Button button, bool enable)
        {
            if (enable)
            {
                button.Enabled = true;
                button.Background = enabledBg;
            } else
            {
                button.Enabled = false;
                button.Background = disabledBg;
            }
        }


        /// <summary>
        /// Toggle Start/Stop Button and track time durations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartStopBtnClicked(object sender, EventArgs e)
        {
            // Any press of the start button makes Reset available.
            ToggleCircularButton(resetBtn, true);
            if (startStopBtn.Text.Equals("Start"))
            {
                startTime = DateTime.Now;
                isStartTimeSet = true;
                StartTimer();

                // The start button stays hidden while recording. Its return to Visible is how the
                // timer tells that the completion step has already run.
                startStopBtn.Visibility = ViewStates.Gone;
                circularProgress.Visibility = ViewStates.Visible;
                circularProgress.LayoutParameters.Width = resetBtn.Width; // make the circular progress bar's size the same as the buttons for the upper part of the UI
                circularProgress.LayoutParameters.Height = resetBtn.Height;
                circularProgress.SetCurrentProgress(0);

                trainingInstructorTV.Text = "Recording in progress. Minimum training time is 60 seconds. Please don't turn ON or OFF other appliances while recording.";
            }
            else if (startStopBtn.Text.Equals("Stop"))
            {
                startStopBtn.Text = "Start";
                timer?.Dispose();

                endTime = DateTime.Now;
                isEndTimeSet = true;

                ToggleCircularButton(startStopBtn, false);
            }
            else if (startStopBtn.Text.Equals("Send"))
            {
                // Sending returns the button to "Start", stops the timer, stores the end time and
                // disables Reset, while Start itself stays enabled.
                startStopBtn.Text = "Start";
                trainingInstructorTV.Text = "Please select an other appliance or press start to record the same appliancee again.";
                timer?.Dispose();

                endTime = DateTime.Now;
                isEndTimeSet = true;

                ToggleCircularButton(resetBtn, false);
            }
        }


        private void StartTimer()
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
            // posts its work through RunOnUiThread. AutoReset repeats the tick every 1000 ms.
            timer = new System.Timers.Timer(1000);
            timer.Elapsed += (sender, e) =>
            {
                Activity.RunOnUiThread(() =>
                {
                    endTime = DateTime.Now;
                    var timeLeft = 61 - endTime.Subtract(startTime).TotalSeconds; // Intensionally let the counter run through the zero 
                    // For example, 30.2 s elapsed leaves 30.8, so the progress shows 30.2. From 61
                    // s on, timeLeft is 0 or less, and since double.Epsilon is the smallest
                    // positive double, the completion test holds exactly then.
                    if (timeLeft > 0)
                    {
                        circularProgress.SetCurrentProgress(endTime.Subtract(startTime).TotalSeconds);
                    }
                    else if (timeLeft < double.Epsilon && startStopBtn.Visibility != ViewStates.Visible)
                    {
                        // when the counter runs into the negative range we are finished, 
                        // to prevent unnecessary execution(s) we check if the start stop button
                        // visibility is <Visible> to know if we have already done that operations

                        circularProgress.SetCurrentProgress(0);
                        circularProgress.Visibility = ViewStates.Gone;
                        startStopBtn.Visibility = ViewStates.Visible;
                        ToggleCircularButton(startStopBtn, true);
                        trainingInstructorTV.Text = "Minimum training time reached. You can now send it.";
                        // The new text sends the next press into the Send branch.
                        startStopBtn.Text = "Send";
                    }
                });
            };
            timer.AutoReset = true;
            timer.Enabled = true;
        }


        private void ResetBtnClicked(object sender, EventArgs e)
        {
            // Reset clears both flags, sets both times to DateTime.MinValue and shows Start
            // enabled again.
            isStartTimeSet = isEndTimeSet = false;
            ToggleCircularButton(resetBtn, false);
            ToggleCircularButton(startStopBtn, true);
            // Once the timer is disposed, the completion step can no longer bring the button back
            // as "Send" after a reset.
            timer?.Dispose();

            circularProgress.SetCurrentProgress(0);
            circularProgress.Visibility = ViewStates.Gone;

            startStopBtn.Visibility = ViewStates.Visible;
            startStopBtn.Text = "Start";

            startTime = endTime = DateTime.MinValue;
        }
    }
}
