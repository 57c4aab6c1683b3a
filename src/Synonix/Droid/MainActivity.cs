/*
 * Hosts the main chart screen. Four action bar tabs (live, day, month, year) swap chart fragments
 * into one container, a segmented control picks the cumulative, phase or disaggregation view, and
 * a spinner picks the container. Each of these choices funnels into
 * GetContainerAndSetSpecificViews, which fetches the container and picks the views for its
 * solution. GetPower then loads the recent power window, and AddLiveData starts a polling loop
 * whose callbacks append points to the shared live and day series. Day, month and year data are
 * loaded by UpdateChart. State is shared through GlobalState and other singletons, and the
 * renderingChart flag makes tab, date and container handlers return early while a render is in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Info.Hoang8f.Android.Segmented;
using System.Net;
using System.IO;
using Android.Support.V4.Content;
using Android.Net;
using Android.Runtime;
using Android.Gms.Common;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Graphics.Drawable;
using Android.Util;
using com.synonix.shared;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Axes;
using Android.Views;
using Firebase.Analytics;
using Newtonsoft.Json.Linq;
using AlertDialog = Android.App.AlertDialog;
using Dialog = Android.App.Dialog;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace Synonix.Droid
{
    /// <summary>
    /// NoHistory removes the activity from the back stack once the user leaves it. Declaring
    /// ScreenSize and Orientation changes makes rotation call OnConfigurationChanged instead of
    /// recreating the activity, so the fields and fetched data below survive turning the device.
    /// </summary>
    [Activity(Label = "", NoHistory = true,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize |
                               Android.Content.PM.ConfigChanges.Orientation)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Process-wide singletons: the chart fragments, the global app state, the menu and
        /// live-reading visibility flags, and the live and cost view references. They are shared
        /// with other classes, so changes made through them here are seen there and outlive this
        /// activity instance.
        /// </summary>
        private ChartObjects fragmentObjects = ChartObjects.getInstance();
        private GlobalState appState = GlobalState.GetInstance();
        private VisibilityOfMenuOptionsAndLiveReadings liveViewStates = VisibilityOfMenuOptionsAndLiveReadings.getInstance();
        private LiveAndCostViewRefs liveAndCostViewRefs = LiveAndCostViewRefs.getInstance();
        public static float largeTextSize;
        public static string cultureInfo;
        public static string dayDateFormat;
        public static string monthDateFormat;
        public static string yearDateFormat;
        /// <summary>
        /// Set to this activity in OnCreate. Static members such as GetSeriesType and
        /// GetNetworkInfo resolve strings and services through it, so they only work after OnCreate
        /// has run once.
        /// </summary>
        public static Context appContext;
        private static readonly string TAG = "MainActivity";
        internal static readonly string CHANNEL_ID = "Synonix_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;
        internal static readonly string CHANNEL_NAME = "FCM Notifications";
        /// <summary>
        /// Index of the container whose data was last loaded successfully, or -1 when none is
        /// loaded or a segment change forces a reload. Tab selection compares it with the selected
        /// index to choose between a full container fetch and a chart-only update. AddLiveData
        /// compares it too, and does not start polling for a container that is no longer selected.
        /// </summary>
        int mSelectedIndex = -1;
        /// <summary>
        /// The view strategy for the current container's solution. SetContainerViewsVisibility
        /// replaces it after each container fetch, and it stays null until the first fetch
        /// succeeds.
        /// </summary>
        public static IContainerSpecificViews containerViewsAndData;
        /// <summary>
        /// The fragment of the selected tab, cast to ISynonixChart in TabSelectedListener. Almost
        /// every data, date and tooltip method in this class works through it.
        /// </summary>
        public static ISynonixChart currentChart;
        /// <summary>
        /// Static alias of dateTextView, filled in GetViewReferencesAndStrings.
        /// </summary>
        public static TextView dateTV;
        public static int screenWidth;
        public static int screenHeight;
        /// <summary>
        /// Set when a segment change triggers a container fetch, so that the response keeps the
        /// chart's current time range instead of calling UpdateTimeRange. The response clears it
        /// again.
        /// </summary>
        private bool segmentChanged;

        /// <summary>
        /// Request codes for the managed dialogs. ShowDialog passes them to OnCreateDialog, and
        /// DismissDialog must use the same code to close the matching dialog.
        /// </summary>
        private const int DATE_DIALOG_ID = 0;
        private const int DIALOG_LOGOUT_MESSAGE = 1;
        private const int DIALOG_INVALID_PERMISSIONS = 2;
        private const int DIALOG_NO_NETWORK = 3;
        private const int DIALOG_REFRESH = 4;
        private const int DIALOG_WEB_CONTAINER = 5;
        private const int DIALOG_WEB_POWER = 6;
        private const int DIALOG_ANALYTICS_OPTOUT = 7;
        private const int DIALOG_ANALYTICS_OPTIN = 8;
        private LinearLayout layoutDate;
        private LinearLayout noDataLayout;
        private LinearLayout layoutRS;
        private Spinner containerSpinner;
        private ImageButton pastButton;
        private ImageButton futureButton;
        private ImageButton noDataRefresh;
        private ImageButton noDataExit;
        private TextView dateTextView;
        private TextView noDataTV;
        private TextView timeTV;
        private DatePickerDialog datePickerDialog;
        /// <summary>
        /// Scratch copy of the current chart's range, used while moving it by an increment or
        /// comparing it with a picked date.
        /// </summary>
        private TimeRange timeRange;
        private ToggleViewsVisibility toggleViewsVisibility;
        private DayChartUtils dayChartUtils;
        private CostAndUsageToolTip costUsageTooltip;
        /// <summary>
        /// The live polling loop started by AddLiveData. It is invalidated before each new
        /// container fetch or a new cycle, so only one cycle from this field runs at a time.
        /// </summary>
        private LiveCycleLoop LiveCycle;
        private ListView disaggregationList;
        private AwesomeRadioButton lastSegment;
        private AwesomeRadioButton firstSegment;
        private AwesomeRadioButton segment1;
        private AwesomeRadioButton segment2;
        private AwesomeRadioButton segment3;
        private ActionBar.Tab liveTab;
        private ActionBar.Tab dayTab;
        private ActionBar.Tab monthTab;
        private ActionBar.Tab yearTab;
        private SegmentedGroup segmentedGroup;
        /// <summary>
        /// Number of segment buttons left visible after SetSegmentButtonsVisibility hides
        /// unsupported ones. Together with firstSegment and lastSegment it tells EditRadioButtons
        /// which outer edges to round.
        /// </summary>
        private int visibleSegments = 3;
        /// <summary>
        /// Height in pixels that OnCreate applies to the top bar layouts. It is public so other
        /// classes can read it.
        /// </summary>
        public static int actionBarHeight;
        /// <summary>
        /// Static reference to this activity's fragment manager, set on a fresh start.
        /// </summary>
        public static FragmentManager mainFragmentManager;
        FirebaseAnalytics firebaseAnalytics;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Font scaling and the activity counter are updated on every create. Views, listeners
            // and tabs are only set up when savedInstanceState is null.
            base.OnCreate(savedInstanceState);
            firebaseAnalytics = FirebaseAnalytics.GetInstance(this.ApplicationContext);
            // OnStop decrements the same counter.
            appState.androidActivityCount++;
            AdjustFontScale(Resources.Configuration);
            if (savedInstanceState == null)
            {
                // Marks the start-up phase. ContainerSpinnerClicked ignores container changes
                // while this flag is set, and the first container response clears it.
                appState.appInitialization = true;
                SetContentView(Resource.Layout.MainActivity);
                this.ActionBar.SetDisplayShowHomeEnabled(false);

                appContext = this;
                mainFragmentManager = FragmentManager;

                // Must run before anything below that touches views, because it fills the view
                // fields and the static date formats.
                GetViewReferencesAndStrings();

                // Chained assignment that sets all three flags to false. A fresh start therefore
                // begins on the cumulative view, with usage rather than cost in the summary.
                fragmentObjects.liveData = appState.showThreePhase = appState.showDisaggregation = false;
                appState.showUsage = true;
                toggleViewsVisibility = new ToggleViewsVisibility(appContext);
                dayChartUtils = DayChartUtils.GetInstance(appContext);
                costUsageTooltip = new CostAndUsageToolTip(appContext);

                var adapter = new ContainersAdapter(this, Android.Resource.Layout.SimpleSpinnerItem, appState.containers);
                containerSpinner.Adapter = adapter;

                // The saved spinner index defaults to -1 when nothing was stored, and that case
                // falls back to the first container. Example: a value of 2 saved by an earlier
                // OnStop selects the third container below, provided at least three containers are
                // loaded.
                var prefs = GetSharedPreferences("LogIn.preferences", FileCreationMode.Private);
                var savedIndex = prefs.GetInt("SpinnerIndex", -1);
                if (savedIndex == -1)
                {
                    appState.selectedContainerIndex = savedIndex = 0;
                }

                if(appState.lastReceivedNotification == null)
                {
                    appState.lastReceivedNotification = new SynonixPushNotification();
                }
                // When the activity is opened from a notification delivered while the app was not
                // running, the message arrives in the intent extras. It is posted again only if
                // its message ID differs from the last handled one and it carries both a title and
                // a body.
                if (Intent.Extras != null && Intent.Extras.GetString("google.message_id") != appState.lastReceivedNotification.uuid
                    && Intent.Extras.GetString("title") != null && Intent.Extras.GetString("body") != null)
                {
                    IDictionary<string, string> data = new Dictionary<string, string>();
                    // Only the five keys the notification uses are copied into the data passed on.
                    // Every other extra is ignored.
                    foreach (string key in Intent.Extras.KeySet())
                    {
                        if (key.Equals("uuid") || key.Equals("startTime")
                                || key.Equals("endTime") || key.Equals("title")
                                || key.Equals("body"))
                        {
                            data.TryAdd(key, Intent.Extras.GetString(key));
                        }
                    }
                    // The ID is recorded before posting, so a second launch with the same extras
                    // fails the check above and posts nothing.
                    appState.lastReceivedNotification.uuid = Intent.Extras.GetString("google.message_id");
                    MyFirebaseMessagingService service = new MyFirebaseMessagingService();
                    //notification received after the app was terminated
                    service.SendNotification(data, 0L);
                }
                // If Play Services are missing and the user cannot resolve the error, this
                // finishes the activity, but the rest of OnCreate still runs.
                IsPlayServicesAvailable();
                CreateNotificationChannel();
                // After the fallback above, savedIndex can no longer be -1, so this effectively
                // checks that the saved index still fits the current container list. An
                // out-of-range index leaves both the spinner and selectedContainerIndex unchanged.
                if (savedIndex != -1 && savedIndex < appState.containers.Count)
                {
                    appState.selectedContainerIndex = savedIndex;
                    containerSpinner.SetSelection(savedIndex);
                }
                // SetTabBar adds the live tab first, and the action bar selects the first added
                // tab at once, so TabSelectedListener runs during OnCreate. Because mSelectedIndex
                // is still -1, it starts the first container fetch. Listeners are attached only
                // after that, so the segment check made in SetSegmentButtonsVisibility does not
                // fire SegmentCheckedChange.
                SetSegmentButtonsVisibility();
                SetTabBar();
                SetListeners();

                // Resolves the theme's action bar height and subtracts 30 pixels. Example: 56 dp
                // on a density-3 screen gives 168 - 30 = 138 px. If the attribute cannot be
                // resolved, the height stays 0 and the four layouts below collapse.
                TypedValue value = new TypedValue();
                actionBarHeight = 0;
                if (Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, value, true))
                    actionBarHeight = TypedValue.ComplexToDimensionPixelSize(value.Data, Resources.DisplayMetrics) - 30;

                // The same height is applied to the main bar, the segment group, the date row and
                // the range summary row so they line up. The segment group also gets a 10 dp
                // margin on every side. Assigning LayoutParameters back is what makes each view
                // pick up the change.
                LinearLayout.LayoutParams linearLayoutParams = (LinearLayout.LayoutParams)FindViewById(Resource.Id.layoutActivityMain).LayoutParameters;
                linearLayoutParams.Height = actionBarHeight;
                FindViewById(Resource.Id.layoutActivityMain).LayoutParameters = linearLayoutParams;

                linearLayoutParams = (LinearLayout.LayoutParams)FindViewById(Resource.Id.viewSegmentGroup).LayoutParameters;
                linearLayoutParams.Height = actionBarHeight;
                float tenDP = TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Resources.DisplayMetrics);
                linearLayoutParams.SetMargins((int)tenDP, (int)tenDP, (int)tenDP, (int)tenDP);
                FindViewById(Resource.Id.viewSegmentGroup).LayoutParameters = linearLayoutParams;

                linearLayoutParams = (LinearLayout.LayoutParams)FindViewById(Resource.Id.layoutDate).LayoutParameters;
                linearLayoutParams.Height = actionBarHeight;
                FindViewById(Resource.Id.layoutDate).LayoutParameters = linearLayoutParams;

                linearLayoutParams = (LinearLayout.LayoutParams)FindViewById(Resource.Id.layoutRS).LayoutParameters;
                linearLayoutParams.Height = actionBarHeight;
                FindViewById(Resource.Id.layoutRS).LayoutParameters = linearLayoutParams;
            }
        }

        //adjust the font scaling to the specific devices space (prevent overlapping UI objects)
        private void AdjustFontScale(Android.Content.Res.Configuration configuration)
        {
            // Besides fixing the font scale, this keeps the screen on for as long as the window is
            // shown.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            // Forcing FontScale to 1 and ScaledDensity to Density makes sp sizes equal dp sizes,
            // so the system font size setting no longer enlarges text. Example: at density 3 a 20
            // sp label is always 60 px.
            configuration.FontScale = 1f;
            DisplayMetrics metrics = Resources.DisplayMetrics;
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            metrics.ScaledDensity = configuration.FontScale * metrics.Density;
            BaseContext.Resources.UpdateConfiguration(configuration, metrics);
        }
        private void GetViewReferencesAndStrings()
        {
            // Caches the culture and date-format strings in static fields and looks up every view
            // this class uses. LiveAndCostViewRefs receives appContext by reference, so appContext
            // must already be set when this runs.
            cultureInfo = GetString(Resource.String.cultureInfo);
            dayDateFormat = GetString(Resource.String.dayDateFormat);
            monthDateFormat = GetString(Resource.String.monthDateFormat);
            yearDateFormat = GetString(Resource.String.yearDateFormat);
            containerSpinner = FindViewById<Spinner>(Resource.Id.Container);
            dateTextView = FindViewById<TextView>(Resource.Id.dateTextView);
            dateTV = dateTextView;
            noDataTV = FindViewById<TextView>(Resource.Id.noDataTV);
            timeTV = FindViewById<TextView>(Resource.Id.timeTV);
            layoutDate = FindViewById<LinearLayout>(Resource.Id.layoutDate);
            pastButton = FindViewById<ImageButton>(Resource.Id.pastButton);
            noDataRefresh = FindViewById<ImageButton>(Resource.Id.noDataRefresh);
            noDataExit = FindViewById<ImageButton>(Resource.Id.noDataExit);
            futureButton = FindViewById<ImageButton>(Resource.Id.futureButton);
            noDataLayout = FindViewById<LinearLayout>(Resource.Id.layoutNoData);
            // The tabs that SetTabBar adds are only displayed in tab navigation mode.
            ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
            layoutRS = FindViewById<LinearLayout>(Resource.Id.layoutRS);
            // Large text size in dp: the pixel dimension divided by density. Example: 54 px at
            // density 3 gives 18.
            largeTextSize = Resources.GetDimension(Resource.Dimension.text_size_large) / Resources.DisplayMetrics.Density;
            liveAndCostViewRefs.GetViewReferences(ref appContext);
            liveAndCostViewRefs.GetStringReferences(ref appContext);
            disaggregationList = FindViewById<ListView>(Resource.Id.chart_disaggregation_loadings);
            segmentedGroup = FindViewById<SegmentedGroup>(Resource.Id.viewSegmentGroup);
            segment1 = FindViewById<AwesomeRadioButton>(Resource.Id.awesomeRadioButton1);
            segment2 = FindViewById<AwesomeRadioButton>(Resource.Id.awesomeRadioButton2);
            segment3 = FindViewById<AwesomeRadioButton>(Resource.Id.awesomeRadioButton3);
        }
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            try
            {
                // Since rotation does not recreate the activity, the summary texts, the time
                // label, the range cost row and any tooltip are cleared here by hand. Before the
                // first container load containerViewsAndData is null, and the resulting exception
                // is only logged.
                base.OnConfigurationChanged(newConfig);
                containerViewsAndData.ResetAllTextViews(true);
                timeTV.Text = "";
                layoutRS.Visibility = ViewStates.Gone;
                appState.rangeToolTipShown = false;
                currentChart.DismissToolTip(true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        public bool IsPlayServicesAvailable()
        {
            // Returns true only when Play Services report success. A user-resolvable error just
            // returns false, and any other error also finishes the activity.
            var googleApiAvailability = GoogleApiAvailability.Instance;
            int resultCode = googleApiAvailability.IsGooglePlayServicesAvailable(this);
            string msg;
            if (resultCode != ConnectionResult.Success)
            {
                if (googleApiAvailability.IsUserResolvableError(resultCode))
                    msg = googleApiAvailability.GetErrorString(resultCode);
                else
                {
                    msg = "Sorry, this device is not supported";
                    Finish();
                }
                return false;
            }
            msg = "Google Play Services is available.";
            return true;
        }
        private void CreateNotificationChannel()
        {
            // Notification channels are new in API 26 (and not a part of the
            // support library). There is no need to create a notification
            // channel on older versions of Android.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID,
                                      CHANNEL_NAME,
                                      NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        private void SetTabBar()
        {
            // Adds the four tabs in a fixed order, so the live tab sits at index 0.
            // SegmentCheckedChange and SetSegmentButtonsVisibility rely on that index when they
            // remove or re-insert it.
            AddTabAndSetListeners(GetString(Resource.String.live), fragmentObjects.live);
            AddTabAndSetListeners(GetString(Resource.String.day), fragmentObjects.day);
            AddTabAndSetListeners(GetString(Resource.String.month), fragmentObjects.month);
            AddTabAndSetListeners(GetString(Resource.String.year), fragmentObjects.year);
        }

        /// <summary>
        /// Add tabs and set listeners programatically.
        /// </summary>
        /// <param name="tabText">Text of the tab.</param>
        /// <param name="fragmentObj">Fragment object of the tab.</param>
        private void AddTabAndSetListeners(String tabText, Android.App.Fragment fragmentObj)
        {
            // The lambdas capture fragmentObj, so each tab always swaps in its own fragment.
            ActionBar.Tab tab = ActionBar.NewTab();
            tab.SetText(tabText);
            tab.TabSelected += delegate (object sender, ActionBar.TabEventArgs e) { TabSelectedListener(e, fragmentObj); };
            tab.TabUnselected += delegate (object sender, ActionBar.TabEventArgs e) { TabUnselectedListener(e, fragmentObj); };
            ActionBar.AddTab(tab);
            // Tabs are recognised by their localized text so references to them can be kept. Those
            // references are used to re-insert the live tab and reselect the others when the
            // disaggregation segment is toggled.
            if (tabText.Equals(GetString(Resource.String.live)))
            {
                liveTab = tab;
            }
            else if (tabText.Equals(GetString(Resource.String.day)))
            {
                dayTab = tab;
            }
            else if (tabText.Equals(GetString(Resource.String.month)))
            {
                monthTab = tab;
            }
            else if(tabText.Equals(GetString(Resource.String.year)))
            {
                yearTab = tab;
            }

        }

        /// <summary>
        /// Listener for the tab selection events.
        /// </summary>
        /// <param name="e">Event (tab's argument).</param>
        /// <param name="fragmentObj">Fragment object of the selected tab.</param>
        private void TabSelectedListener(ActionBar.TabEventArgs e, Android.App.Fragment fragmentObj)
        {
            try
            {
                //return from the tab selected method if other tab selection action is underway, to prevent overlapping/multiple fragment objects
                if (appState.renderingChart)
                {
                    return;
                }
                //dismiss any tooltips, only applicable if the app is rendering a day chart with drillIn mode
                dayChartUtils.DismissTooltip(false);
                // Set before any work, so tab, date and spinner events return early until the
                // chart finishes rendering.
                appState.renderingChart = true;
                currentChart = (ISynonixChart)fragmentObj;
                // The time span has to be set before UpdateDateView and the options menu, since
                // both read it.
                appState.selectedTimeSpan = currentChart.GetTabConstant();
                var fragmentOfATab = FragmentManager.FindFragmentById(Resource.Id.fragmentContainer);
                toggleViewsVisibility.DismissDisaggregationUnavailable();
                // Any fragment still in the container is removed first so only one chart fragment
                // is attached. TabUnselectedListener skips its own removal while a render is
                // running.
                if (fragmentOfATab != null)
                {
                    e.FragmentTransaction.Remove(fragmentOfATab);
                }
                e.FragmentTransaction.Add(Resource.Id.fragmentContainer, fragmentObj);
                // The new chart computes its default range before UpdateDateView formats that
                // range's start date.
                currentChart.UpdateTimeRange();
                UpdateDateView();
                // The menu's items depend on the time span (absolute scale on live and day only).
                InvalidateOptionsMenu();
                // A container other than the one last loaded (or nothing loaded, -1) needs a full
                // fetch and a new live cycle. Otherwise only the chart for the new time span is
                // loaded, through UpdateChart.
                if (mSelectedIndex != appState.selectedContainerIndex)
                {
                    GetContainerAndSetSpecificViews();
                }
                else
                {
                    GetContainerAndSetSpecificViews(false);
                }

                if (appState.release)
                {
                    // Analytics calls throughout this class are made only in release builds. The
                    // screen name joins time span and segment, for example "DAY; PHASES".
                    firebaseAnalytics.SetCurrentScreen(this, AnalyticsKeysAndValues.SCREEN, appState.selectedTimeSpan + "; " + appState.selectedTab);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

        }

        /// <summary>
        /// Update the date to the received timeRange. This method is invoked when a tab is selected
        /// or when the next/previous buttons are clicked.
        /// </summary>
        public void UpdateDateView()
        {
            // For the live span the date row is left untouched. For other spans, the range start
            // (a Unix timestamp) is converted to local time and formatted with the chart's own
            // format and the culture named in resources, so each tab shows its range at its own
            // granularity.
            if (GlobalState.GetInstance().selectedTimeSpan != SynonixConstants.SelectedTimeSpan.LIVE)
            {
                layoutDate.Visibility = ViewStates.Visible;
                dateTextView.Text = CalendarUtils.ConvertUnixTimeStamp(currentChart.GetTimeRange().from, false).ToLocalTime().
                ToString(currentChart.GetDateFormat(), CultureInfo.CreateSpecificCulture(GetString(Resource.String.cultureInfo)));
            }
        }

        /// <summary>
        /// Listener that is invoked when tabs are unselected.
        /// </summary>
        /// <param name="e">Event(tab's argument).</param>
        /// <param name="fragmentObj">Fragment object of the selected tab.</param>
        private void TabUnselectedListener(ActionBar.TabEventArgs e, Android.App.Fragment fragmentObj)
        {
            // While a render is running, the fragment is left for TabSelectedListener to remove
            // from the container. Otherwise the old fragment is detached and the date row is
            // hidden; the next tab shows it again unless that tab is live.
            if (appState.renderingChart)
            {
                return;
            }
            e.FragmentTransaction.Remove(fragmentObj);
            layoutDate.Visibility = ViewStates.Gone;
        }
        private void SetListeners()
        {
            // Attaches every click and selection handler. This must run only once per activity,
            // because each call adds another handler to the same events.
            SetTooltipListeners();
            dateTextView.Click += delegate { DateClicked(); };
            pastButton.Click += delegate { IncrementDateAndUpdate(-1); ; };
            futureButton.Click += delegate { IncrementDateAndUpdate(1); };
            liveAndCostViewRefs.costButton.Click += delegate { CostButtonClicked(); };
            liveAndCostViewRefs.unitsButton.Click += delegate { UnitsButtonClicked(); };
            noDataRefresh.Click += delegate { NoDataRefreshClicked(); };
            noDataExit.Click += delegate { NoDataExitClicked(); };
            containerSpinner.ItemSelected += delegate (object sender, AdapterView.ItemSelectedEventArgs e) { ContainerSpinnerClicked(e); };
            segmentedGroup.CheckedChange += SegmentCheckedChange;
        }
        private void SegmentCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            //return from the segment checked change method if other containers selection action is underway, to prevent overlapping/multiple fragment objects
            if (appState.renderingChart)
            {
                return;
            }

            // Resetting mSelectedIndex to -1 and liveData to false means an AddLiveData call made
            // before the new container response arrives starts no cycle. The running live cycle is
            // stopped straight away.
            mSelectedIndex = -1;
            fragmentObjects.liveData = false;
            if (LiveCycleLoop.getCurrentCycle() != null)
            {
                LiveCycleLoop.getCurrentCycle().invalidateLiveCycle();
            }
            // Every segment change starts from the cumulative flags with absolute scaling off. The
            // cases below then set only the flag for their own view.
            appState.showThreePhase = appState.showDisaggregation = appState.absoluteChart = false;
            segmentChanged = true;
            // Three tabs means the disaggregation segment had removed the live tab, so it is put
            // back at index 0 before the new segment is applied.
            if (ActionBar.TabCount == 3)
            {
                ActionBar.AddTab(liveTab, 0);
            }
            switch (e.CheckedId)
            {
                case Resource.Id.awesomeRadioButton1:
                    appState.selectedTab = SynonixConstants.SelectedTab.CUMULATIVE;
                    GetContainerAndSetSpecificViews();
                    break;
                case Resource.Id.awesomeRadioButton2:
                    appState.showThreePhase = true;
                    appState.selectedTab = SynonixConstants.SelectedTab.PHASES;
                    GetContainerAndSetSpecificViews();
                    break;
                // Disaggregation has no live view, so the live tab at index 0 is removed and the
                // tab for the current span is selected again. The switch maps the span's numeric
                // values 1, 2 and 3 to the day, month and year tabs. Example: a span of 2
                // reselects the month tab, then starts the fetch. When the span value is 0, no
                // fetch is started here.
                case Resource.Id.awesomeRadioButton3:
                    appState.showDisaggregation = true;
                    int selectedTimeSpan = (int)appState.selectedTimeSpan;
                    appState.selectedTab = SynonixConstants.SelectedTab.DISAGGREGATION;
                    ActionBar.RemoveTabAt(0);
                    if (selectedTimeSpan >= 1)
                    {
                        switch (selectedTimeSpan)
                        {
                            case 1:
                                ActionBar.SelectTab(dayTab);
                                break;
                            case 2:
                                ActionBar.SelectTab(monthTab);
                                break;
                            case 3:
                                ActionBar.SelectTab(yearTab);
                                break;
                        }
                        GetContainerAndSetSpecificViews();
                    }

                    break;
            }
            if (appState.release)
            {
                firebaseAnalytics.SetCurrentScreen(this, AnalyticsKeysAndValues.SCREEN, appState.selectedTimeSpan + "; " + appState.selectedTab);
            }
            toggleViewsVisibility.DismissDisaggregationUnavailable();
            // Restyles the segment backgrounds so the newly checked segment is drawn filled.
            EditRadioButtons();
        }
        private void SetTooltipListeners()
        {
            SetTotalTvListeners(liveAndCostViewRefs.totalTV1);
            SetTotalTvListeners(liveAndCostViewRefs.totalTV2);
            SetTotalTvListeners(liveAndCostViewRefs.totalTV3);
        }

        private void SetTotalTvListeners(TextView tv)
        {
            // Each of the three summary totals opens the cost and usage tooltip anchored to the
            // tapped text view. The analytics event records whether units or cost were showing at
            // the time.
            tv.Click += delegate (Object c, EventArgs d)
            {
                if (appState.release)
                {
                    Bundle b = new Bundle();
                    b.PutString(AnalyticsKeysAndValues.SCREEN, appState.selectedTimeSpan + "; " + appState.selectedTab);
                    b.PutString(AnalyticsKeysAndValues.SUMMARY_TYPE, appState.showUsage ? AnalyticsKeysAndValues.UNITS + "; " + AnalyticsKeysAndValues.DETAILS : AnalyticsKeysAndValues.COST + "; " + AnalyticsKeysAndValues.DETAILS);
                    firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.SUMMARY_TOOLTIP, b);
                }
                costUsageTooltip.ShowToolTip(tv, new ScreenPoint(), "");
            };
        }
        private void DateClicked()
        {
            if (appState.release)
            {
                Bundle b = new Bundle();
                b.PutString(AnalyticsKeysAndValues.SCREEN, appState.selectedTimeSpan + "; " + appState.selectedTab);
                b.PutString(AnalyticsKeysAndValues.NAVIGATION_TYPE, AnalyticsKeysAndValues.DATE_PICKER);
                firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.NAVIGATION, b);
            }
            // The first call builds the date dialog through OnCreateDialog. After that,
            // OnPrepareDialog resets its date before every showing.
            ShowDialog(DATE_DIALOG_ID);
        }

        private void IncrementDateAndUpdate(int increment)
        {
            //return from the increment and update method if other increment/date selection action is underway, to prevent overlapping/multiple data updates
            if (appState.renderingChart)
            {
                return;
            }
            // Moves the current chart's range by increment units of its scope (negative goes back)
            // and reloads it. The past and future buttons pass -1 and +1, and OnDateSelected
            // passes a computed count. The date label updates immediately, while the plot, cost
            // rows, summary texts and tooltips stay hidden until UpdateChart's response redraws
            // them.
            appState.renderingChart = true;
            timeRange = currentChart.GetTimeRange();
            timeRange = CalendarUtils.AddToScope(timeRange, currentChart.GetScope(), increment);
            currentChart.CopyTimeRange(timeRange);
            UpdateDateView();
            toggleViewsVisibility.DismissDisaggregationUnavailable();
            currentChart.GetPlotView().Visibility = ViewStates.Gone;
            dayChartUtils.layoutRangeCost.Visibility = liveAndCostViewRefs.costLayout.Visibility = ViewStates.Gone;
            containerViewsAndData.ResetAllTextViews(true);
            currentChart.DismissToolTip(false);
            // Appliances from the previous range are cleared so a disaggregation view does not
            // show old entries while loading.
            if (appState.appliances != null)
            {
                appState.appliances.Clear();
            }
            UpdateChart();
            if (appState.release)
            {
                Bundle b = new Bundle();
                b.PutString(AnalyticsKeysAndValues.SCREEN, appState.selectedTimeSpan + "; " + appState.selectedTab);
                b.PutString(AnalyticsKeysAndValues.NAVIGATION_TYPE, increment > 0 ? AnalyticsKeysAndValues.NEXT : AnalyticsKeysAndValues.PREVIOUS);
                firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.NAVIGATION, b);
            }
        }

        private void CostButtonClicked()
        {
            // The choice is kept in showUsage, which UpdateChart reads to pick the summary after
            // every later load. In the disaggregation view only the flag changes, because the
            // totals are hidden there. A failure to refresh, for example before any chart data
            // exists, is only logged.
            appState.showUsage = false;
            if (!appState.showDisaggregation)
            {
                try
                {
                    containerViewsAndData.UpdateCostInfo(currentChart.GetTotalEnergyAndCost());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                if (appState.release)
                {
                    Bundle b = new Bundle();
                    b.PutString(AnalyticsKeysAndValues.SCREEN, appState.selectedTimeSpan + "; " + appState.selectedTab);
                    b.PutString(AnalyticsKeysAndValues.SUMMARY_TYPE, AnalyticsKeysAndValues.COST);
                    firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.UNITS_AND_COSTS, b);
                }
            }
        }

        private void UnitsButtonClicked()
        {
            // Counterpart of CostButtonClicked: switches to usage mode and shows consumption
            // totals from the current chart.
            appState.showUsage = true;
            if (!appState.showDisaggregation)
            {
                try
                {
                    containerViewsAndData.UpdateConsumptionInfo(currentChart.GetTotalEnergyAndCost());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                if (appState.release)
                {
                    Bundle b = new Bundle();
                    b.PutString(AnalyticsKeysAndValues.SCREEN, appState.selectedTimeSpan + "; " + appState.selectedTab);
                    b.PutString(AnalyticsKeysAndValues.SUMMARY_TYPE, AnalyticsKeysAndValues.UNITS);
                    firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.UNITS_AND_COSTS, b);
                }
            }
        }

        private void NoDataRefreshClicked()
        {
            // Retry from the no-data banner. It reloads the container, which also restarts the
            // live cycle.
            dayChartUtils.DismissTooltip(false);
            GetContainerAndSetSpecificViews();
        }


        private void NoDataExitClicked()
        {
            dayChartUtils.DismissTooltip(false);
            // Closes the banner and stops live polling, so no further live updates or banners
            // appear until the container is loaded again.
            noDataLayout.Visibility = ViewStates.Gone;
            if (LiveCycleLoop.getCurrentCycle() != null)
            {
                LiveCycleLoop.getCurrentCycle().invalidateLiveCycle();
            }
        }

        //Container spinner listener
        private void ContainerSpinnerClicked(AdapterView.ItemSelectedEventArgs e)
        {
            //return from the spinner container clicked method if other increment/date selection action is underway, to prevent overlapping/multiple data updates
            if (appState.renderingChart)
            {
                return;
            }
            // The new index is stored even during start-up, but data is loaded only when it
            // differs from the loaded container and start-up has ended. During start-up, the first
            // tab selection loads the container instead.
            appState.renderingChart = true;
            appState.selectedContainerIndex = e.Position;
            if (mSelectedIndex != appState.selectedContainerIndex && !appState.appInitialization)
            {
                fragmentObjects.liveData = false;
                if (LiveCycleLoop.getCurrentCycle() != null)
                {
                    LiveCycleLoop.getCurrentCycle().invalidateLiveCycle();
                }
                // Without a network a retry dialog is shown. The segment buttons are updated for
                // the new container only when it can be fetched.
                ConnectivityManager connManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                NetworkInfo netInfo = connManager.ActiveNetworkInfo;
                if (netInfo != null && netInfo.IsConnected)
                {
                    SetSegmentButtonsVisibility();
                    GetContainerAndSetSpecificViews();
                }
                else
                {
                    ShowDialog(DIALOG_NO_NETWORK);
                }
                if (appState.release)
                {
                    Bundle b = new Bundle();
                    b.PutString(AnalyticsKeysAndValues.SCREEN, appState.selectedTimeSpan + "; " + appState.selectedTab);
                    b.PutString(AnalyticsKeysAndValues.NAVIGATION_TYPE, AnalyticsKeysAndValues.CONTAINER_PICKER);
                    firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.NAVIGATION, b);
                }
            }
        }
        private void SetSegmentButtonsVisibility()
        {
            // Adapts the three segments to the selected container. Icons depend on the measurement
            // type, segment 2 appears only with three-phase data, and segment 3 appears only when
            // disaggregation is enabled and available. If the checked segment gets hidden, the
            // cumulative segment is checked instead. Example: an electricity container without
            // three-phase but with disaggregation shows segments 1 and 3, with first = 1 and last
            // = 3.
            int checkedRadioButtonId = segmentedGroup.CheckedRadioButtonId;
            // With nothing checked yet (-1), the cumulative segment becomes the default.
            if (checkedRadioButtonId.Equals(-1))
            {
                segment1.Checked = true;
                appState.selectedTab = SynonixConstants.SelectedTab.CUMULATIVE;
            }
            Container container = appState.GetSelectedContainer();
            // Gas containers are marked as three-phase on the shared container object, so segment
            // 2 stays visible, here with its own icon.
            if (container.measurementType.Equals("GAS"))
            {
                container.hasThreePhase = true;
                segment1.SetBootstrapText(IconResolver.ResolveMarkdown(this, "{disco_house-gas}", false));
                segment2.SetBootstrapText(IconResolver.ResolveMarkdown(this, "{disco_house-bulb}", false));
                segment1.SetTextSize(ComplexUnitType.Sp, 25);
                segment2.SetTextSize(ComplexUnitType.Sp, 25);
            }
            else if (container.measurementType.Equals("WATER"))
            {
                segment1.SetBootstrapText(IconResolver.ResolveMarkdown(this, "{disco_faucet}", false));
                segment1.SetTextSize(ComplexUnitType.Sp, 25);
                appState.showThreePhase = false;
            }
            else
            {
                segment1.SetBootstrapText(IconResolver.ResolveMarkdown(this, "{disco_diagram_icon}", false));
                segment2.SetBootstrapText(IconResolver.ResolveMarkdown(this, "{disco_sea-waves}", false));
                segment3.SetBootstrapText(IconResolver.ResolveMarkdown(this, "{disco_light-bulb}", false));
                segment1.SetTextSize(ComplexUnitType.Sp, 20);
                segment2.SetTextSize(ComplexUnitType.Sp, 20);
                segment3.SetTextSize(ComplexUnitType.Sp, 20);
            }
            visibleSegments = 3;
            firstSegment = segment1;
            lastSegment = segment3;
            segment3.Visibility = segment2.Visibility = segment1.Visibility = ViewStates.Visible;
            if (!container.hasThreePhase)
            {
                segment2.Visibility = ViewStates.Gone;
                visibleSegments--;
                checkedRadioButtonId = segmentedGroup.CheckedRadioButtonId;
                if (checkedRadioButtonId.Equals(segment2.Id))
                {
                    segment1.Checked = true;
                    appState.showThreePhase = appState.showDisaggregation = false;
                    appState.selectedTab = SynonixConstants.SelectedTab.CUMULATIVE;
                }
            }
            // Counts down from three visible segments. Two left means only segment 3 was hidden,
            // so segment 2 becomes the last. One left means both were hidden, so segment 1 is both
            // first and last.
            if (!container.disaggregationEnabled || !container.disaggregationDataAvailable)
            {
                checkedRadioButtonId = segmentedGroup.CheckedRadioButtonId;
                if (checkedRadioButtonId.Equals(segment3.Id))
                {
                    segment1.Checked = true;
                    appState.showThreePhase = appState.showDisaggregation = false;
                    appState.selectedTab = SynonixConstants.SelectedTab.CUMULATIVE;
                    // The disaggregation segment had removed the live tab, so it is restored at
                    // index 0 when falling back to cumulative.
                    ActionBar.AddTab(liveTab, 0);
                }
                segment3.Visibility = ViewStates.Gone;
                visibleSegments--;
                if (visibleSegments == 2)
                {
                    lastSegment = segment2;
                }
                else if (visibleSegments == 1)
                {
                    firstSegment = lastSegment = segment1;
                }
            }
            EditRadioButtons();
            // Makes the group measure itself again after the visibility changes.
            segmentedGroup.RequestLayout();
        }
        private void EditRadioButtons()
        {
            // Styles each visible segment as part of one joined button. Each gets a 1 dp border,
            // rounded outer corners and square inner ones, and the checked one is filled with the
            // main color and white text. SetCornerRadii takes four x/y pairs in the order
            // top-left, top-right, bottom-right, bottom-left, so the first segment rounds the
            // outer left pairs and the last rounds the right ones.
            try
            {
                Color mainColor = new Color(ContextCompat.GetColor(this, Resource.Color.segment_button_background));
                Color backgroundColor = new Color(ContextCompat.GetColor(this, Resource.Color.segment_button_background_color));
                float borderWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Resources.DisplayMetrics);
                float sharpCornerRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 0.1f, Resources.DisplayMetrics);
                float oblongCornerRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Resources.DisplayMetrics);
                int count = segmentedGroup.ChildCount;
                for (int i = 0; i < count; i++)
                {
                    RadioButton radioButton = (RadioButton)segmentedGroup.GetChildAt(i);
                    if (radioButton.Visibility.Equals(ViewStates.Visible))
                    {
                        GradientDrawable backGround = new GradientDrawable();
                        backGround.SetStroke((int)borderWidth, mainColor);
                        LinearLayout.LayoutParams layoutParam = (LinearLayout.LayoutParams)radioButton.LayoutParameters;
                        // A single visible segment is rounded on all four corners and needs no
                        // overlap.
                        if (firstSegment.Id.Equals(lastSegment.Id))
                        {
                            float[] outerRadii = new float[] { oblongCornerRadius, oblongCornerRadius, oblongCornerRadius, oblongCornerRadius, oblongCornerRadius, oblongCornerRadius, oblongCornerRadius, oblongCornerRadius };
                            backGround.SetCornerRadii(outerRadii);
                            layoutParam.SetMargins(0, 0, 0, 0);
                        }
                        else if (radioButton.Id.Equals(firstSegment.Id))
                        {
                            float[] outerRadii = new float[] { oblongCornerRadius, oblongCornerRadius, sharpCornerRadius, sharpCornerRadius, sharpCornerRadius, sharpCornerRadius, oblongCornerRadius, oblongCornerRadius };
                            backGround.SetCornerRadii(outerRadii);
                            // A negative right margin of one border width makes neighbours overlap
                            // by their borders, so two adjacent borders draw as one line. The last
                            // segment keeps a zero margin.
                            layoutParam.SetMargins(0, 0, (int)-borderWidth, 0);
                        }
                        else if (radioButton.Id.Equals(lastSegment.Id))
                        {
                            float[] outerRadii = new float[] { sharpCornerRadius, sharpCornerRadius, oblongCornerRadius, oblongCornerRadius, oblongCornerRadius, oblongCornerRadius, sharpCornerRadius, sharpCornerRadius };
                            backGround.SetCornerRadii(outerRadii);
                            layoutParam.SetMargins(0, 0, 0, 0);
                        }
                        else
                        {
                            float[] outerRadii = new float[] { sharpCornerRadius, sharpCornerRadius, sharpCornerRadius, sharpCornerRadius, sharpCornerRadius, sharpCornerRadius, sharpCornerRadius, sharpCornerRadius };
                            backGround.SetCornerRadii(outerRadii);
                            layoutParam.SetMargins(0, 0, (int)-borderWidth, 0);
                        }
                        if (segmentedGroup.CheckedRadioButtonId.Equals(radioButton.Id))
                        {
                            backGround.SetColor(mainColor);
                            radioButton.SetTextColor(Color.White);
                        }
                        else
                        {
                            backGround.SetColor(backgroundColor);
                            radioButton.SetTextColor(mainColor);
                        }
                        radioButton.Background = backGround;
                        radioButton.LayoutParameters = layoutParam;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("error editing segment radio buttons = " + ex);
            }
        }

        /// <summary>
        /// Http request to get the container data.
        /// </summary>
        /// <param name="initializeLiveCycle">Bool variable indicating if we need to initialize live data loop.</param>
        private void GetContainerAndSetSpecificViews(bool initializeLiveCycle = true)
        {
            // Hides the plot, summary rows, banners and tooltips before loading. With
            // initializeLiveCycle set, it stops the live cycle and fetches the container. The
            // response replaces the cached container, derives its tariff and producer label, sets
            // up the views for its solution and calls GetPower, whose response starts a new live
            // cycle. Without the flag, only the current tab's chart is reloaded through
            // UpdateChart.
            if (currentChart?.GetPlotView() != null)
            {
                currentChart.GetPlotView().Visibility = ViewStates.Gone;
            }
            if (containerViewsAndData != null)
            {
                containerViewsAndData.ResetAllTextViews(true);
            }
            toggleViewsVisibility.DismissDisaggregationUnavailable();
            currentChart.DismissToolTip(false);
            liveAndCostViewRefs.costLayout.Visibility = dayChartUtils.layoutRangeCost.Visibility = noDataLayout.Visibility = ViewStates.Gone;
            if (appState.appliances != null)
            {
                appState.appliances.Clear();
            }
            if (initializeLiveCycle)
            {
                // Stops the previous cycle before the fetch so it no longer updates the views of
                // the old container.
                LiveCycle?.invalidateLiveCycle();

                // The container ID comes from the selected list entry, and the response is written
                // back to that same index.
                var url = SynonixConstants.URL + SynonixConstants.API_PATH + "getContainer?containerId=" + appState.GetSelectedContainer().id;
                ConnectivityManager connManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                NetworkInfo netInfo = connManager.ActiveNetworkInfo;
                if (netInfo != null && netInfo.IsConnected)
                {
                    FetchData.GetAsync(url, (response) =>
                    {
                        //reset the initializing app flag as we navigating to another tab if the user selects another container from user groups > 1
                        appState.appInitialization = false;
                        try
                        {
                            JsonResponseContainer jsonResponseContainer =
                                JsonConvert.DeserializeObject<JsonResponseContainer>(response);
                            jsonResponseContainer.Validate();
                            Container container = jsonResponseContainer.result;
                            // mSelectedIndex changes only on success, so after a failed fetch the
                            // next tab selection again does a full fetch.
                            mSelectedIndex = appState.selectedContainerIndex;
                            appState.containers[mSelectedIndex] = container;

                            appState.containers[mSelectedIndex].tariff =
                                new Tariff(container.tariff_monthlyBasePrice, container.tariff_pricePerkWh, container.tariff_secondaryPricePerkWh);

                            // Producer label: hydroelectric for WATER_TURBINE, and solar for any
                            // other producer type, including none.
                            appState.containers[appState.selectedContainerIndex].producerKey = "WATER_TURBINE".Equals(container.producerType) ? GetString(Resource.String.hydroElectricityProducer) : GetString(Resource.String.solarProducer);
                            // Live values at or before this timestamp count as already shown;
                            // GetDataPoints filters on it.
                            appState.lastDataTS = appState.GetSelectedContainer().liveCycleStartTime;
                            // A segment change keeps the user's current date range, while any
                            // other fetch resets the range to the chart's default.
                            if (!segmentChanged)
                            {
                                currentChart.UpdateTimeRange();
                            }
                            else
                            {
                                segmentChanged = false;
                            }

                            appState.UpdateWaitingTimes(ref container);
                            SetContainerViewsVisibility();
                            UpdateDateView();
                            GetPower(appState.GetSelectedContainer());
                        }
                        catch (InvalidPermissionsException pException)
                        {
                            // An InvalidPermissionsException from Validate opens a dialog that
                            // only acknowledges the problem. A WebException offers a retry of this
                            // same fetch. Anything else, such as unparsable JSON, is only logged.
                            Console.WriteLine(pException);
                            ShowDialog(DIALOG_INVALID_PERMISSIONS);
                        }
                        catch (WebException wException)
                        {
                            Console.WriteLine(wException);
                            ShowDialog(DIALOG_WEB_CONTAINER);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                    });
                }
                else
                {
                    ShowDialog(DIALOG_NO_NETWORK);
                }
            }
            else
            {
                UpdateChart();
            }
        }
        /// <summary>
        /// Set views depending on the type of the container.
        /// </summary>
        private void SetContainerViewsVisibility()
        {
            // Chooses the view strategy from the container's solution string. An unlisted solution
            // keeps the previous strategy, or none on the first load. In the disaggregation view
            // all three summary totals are hidden instead of being set by the strategy. The menu
            // options and live readings are then configured, and the options menu is rebuilt to
            // match.
            string solution = appState.GetSelectedContainer().solution;
            if (solution.Equals("STANDARD") || solution.Equals("STANDARD_GAS") || solution.Equals("STANDARD_WATER") || solution.Equals("STANDARD_GAS"))
            {
                containerViewsAndData = new StandardContainerViews();
            }
            else if (solution.Equals("PRODUCTION_CONSUMPTION"))
            {
                containerViewsAndData = new PhotoVoltaicContainerViews();
            }
            else if (solution.Equals("BIDIRECTIONAL"))
            {
                containerViewsAndData = new BidirectionalContainerViews();
            }
            else if (solution.Equals("TWO_TARIFF"))
            {
                containerViewsAndData = new TwoTariffContainerViews();
            }
            else if (solution.Equals("PRODUCTION"))
            {
                containerViewsAndData = new ProductionContainerViews();
            }
            else if (solution.Equals("MICROGRID_CONSUMER"))
            {
                containerViewsAndData = new MicrogridConsumerViews();
            }
            liveAndCostViewRefs.GetViewReferences(ref appContext);
            if (appState.showDisaggregation)
            {
                liveAndCostViewRefs.totalTV2.Visibility = liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.totalTV1.Visibility = ViewStates.Gone;
            }
            else
            {
                containerViewsAndData.SetCostViewsVisibility();
            }
            containerViewsAndData.SetMenuOptionsAndLiveReadingsVisibility(appState.showThreePhase);
            InvalidateOptionsMenu();
        }
        /// <summary>
        /// A http request to get the last measurement of a container.
        /// </summary>
        /// <param name="container">Container object of the current tenant.</param>
        private void GetPower(Container container)
        {
            string url;
            // Loads a window of recent power values ending at the container's last measurement,
            // sized to fill the screen at one point per 4 px. Example: a 1080 px wide screen gives
            // 270 points. With a sleepTime of 5000, the window starts 1,350,000 before
            // lastMeasurementTime and is requested at an interval of 5000.
            int dataPointsPerChart = Resources.DisplayMetrics.WidthPixels / 4;
            long windowStart = container.lastMeasurementTime - (dataPointsPerChart * appState.sleepTime);

            // The three-phase endpoint is used only for electricity containers in the phase view;
            // every other case reads the combined power series.
            if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                url = SynonixConstants.URL + SynonixConstants.API_PATH + "getThreePhasePower?containerId=" + container.id + "&from=" + windowStart + "&to=" + container.lastMeasurementTime + "&interval=" + appState.sleepTime;
            }
            else
            {
                url = SynonixConstants.URL + SynonixConstants.API_PATH + "getPower?containerId=" + container.id + "&from=" + windowStart + "&to=" + container.lastMeasurementTime + "&interval=" + appState.sleepTime;
            }
            ConnectivityManager connManager = (ConnectivityManager)GetSystemService(ConnectivityService);
            NetworkInfo netInfo = connManager.ActiveNetworkInfo;
            if (netInfo != null && netInfo.IsConnected)
            {
                FetchData.GetAsync(url, (response) =>
                {
                    try
                    {
                        JsonResponseMeasurements json = JsonConvert.DeserializeObject<JsonResponseMeasurements>(response);
                        json.Validate();
                        //previewData takes into account the cumulative, phase or disaggregation graphs. It does not consider the aggregated or detailed views.
                        IList<ConsumptionSeries> previewData = DataProcessing.ProcessAllSeries(json.result, false);
                        // The result becomes the shared live series that polling appends to, and
                        // it is plotted first. liveData is set only after plotting, and
                        // AddLiveData then starts polling, whose callbacks do nothing while
                        // liveData is false.
                        appState.liveSeries = previewData;
                        UpdateChart();
                        fragmentObjects.liveData = true;
                        liveAndCostViewRefs.GetViewReferences(ref appContext);
                        AddLiveData();
                    }
                    catch (NoDataException e)
                    {
                        // An empty window is only logged, so no live cycle starts until the user
                        // reloads.
                        Console.WriteLine(e);
                    }
                    catch (WebException wException)
                    {
                        Console.WriteLine(wException);
                        ShowDialog(DIALOG_WEB_POWER);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                });
            }
            else
            {
                ShowDialog(DIALOG_NO_NETWORK);
            }
        }
        /// <summary>
        /// Update the chart for the selected timerange.
        /// </summary>
        private void UpdateChart()
        {
            // For the live span, the stored live series is plotted directly without a request. For
            // other spans, a progress dialog is shown and the chart's own URL for its range is
            // fetched. On success the series are plotted, the totals set and the summary refreshed
            // in units or cost. The progress dialog is dismissed in finally, whatever the outcome.
            screenWidth = Resources.DisplayMetrics.WidthPixels;
            screenHeight = Resources.DisplayMetrics.HeightPixels;
            // Each load starts without a secondary axis, and plotting may turn it on again.
            currentChart.SetSecondaryAxisNecessity(false);
            //url based on live or day data
            if (appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.LIVE)) //live Data
            {
                currentChart.ExtractDataAndPlot(appState.liveSeries);
                liveAndCostViewRefs.GetViewReferences(ref appContext);
            }
            //day, month or year data
            else
            {
                ProgressDialog progressDialog = ProgressDialog.Show(this, GetString(Resource.String.please_wait),
                    GetString(Resource.String.loading), true);
                FetchData.GetAsync(SynonixConstants.URL + SynonixConstants.API_PATH + currentChart.ConstructUrl(), (response) =>
                {
                    try
                    {
                        // Rendering stays flagged while the response is processed, so user actions
                        // keep returning early until the chart is drawn.
                        appState.renderingChart = true;
                        JsonResponseMeasurements json = JsonConvert.DeserializeObject<JsonResponseMeasurements>(response);
                        json.Validate();
                        IList<ConsumptionSeries> rawData =
                            DataProcessing.ProcessAllSeries(json.result, false);

                        if (appState.selectedTab.Equals(SynonixConstants.SelectedTab.DISAGGREGATION))
                        {
                            // An empty result in the disaggregation view means no appliance data
                            // for the range, and a banner is shown instead of a chart.
                            if (rawData.Count == 0)
                            {
                                appState.disaggregationDataAvailable = false;
                            }
                            else
                            {
                                appState.disaggregationDataAvailable = true;
                                appState.appliances = GetApplianceList(rawData);
                            }
                        }

                        //get the data for each containers and the costs
                        Dictionary<string, double> totalEnergyAndCost = DataProcessing.GetTotalEnergyAndCost(ref rawData, CalendarUtils.ConvertUnixTimeStamp(currentChart.GetTimeRange().to, false));
                        // Totals are computed against the range end date before the day series is
                        // stored. The stored day series is what live polling appends to, so the
                        // day chart is not reloaded for each new point.
                        if (appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.DAY))
                        {
                            appState.rawDaySeries = rawData;
                        }

                        //always initialize the drill in mode to false for every new chart
                        appState.dayPanOrZoom = false;

                        if (appState.selectedTab.Equals(SynonixConstants.SelectedTab.DISAGGREGATION))
                        {
                            if (appState.disaggregationDataAvailable)
                            {
                                BaseAdapter disaggregationListAdapter = new DisaggregationListAdapter(this, appState.appliances);
                                disaggregationList.Adapter = disaggregationListAdapter;
                                currentChart.ExtractDataAndPlot(rawData);
                                currentChart.SetTotalEnergiesAndCost(totalEnergyAndCost);
                            }
                            else
                            {
                                toggleViewsVisibility.ShowDisaggregationUnavailable("Werte für diesen Tag stehen aktuell noch nicht zur Verfügung.");
                                // No chart will be drawn, so the rendering flag is cleared here to
                                // let later actions through.
                                appState.renderingChart = false;
                            }
                        }
                        else
                        {
                            currentChart.ExtractDataAndPlot(rawData);
                            currentChart.SetTotalEnergiesAndCost(totalEnergyAndCost);
                            liveAndCostViewRefs.costLayout.Visibility = ViewStates.Visible;
                        }
                        // The summary follows the last Units or Cost choice. It is skipped in the
                        // disaggregation view, where the totals are hidden.
                        if (!appState.showDisaggregation)
                        {
                            if (appState.showUsage)
                            {
                                containerViewsAndData.UpdateConsumptionInfo(currentChart.GetTotalEnergyAndCost());
                            }
                            else
                            {
                                containerViewsAndData.UpdateCostInfo(currentChart.GetTotalEnergyAndCost());
                            }
                        }
                        liveAndCostViewRefs.GetViewReferences(ref appContext);
                    }
                    catch (NoDataException e)
                    {
                        Console.WriteLine(e);
                    }
                    catch (WebException wException)
                    {
                        Console.WriteLine(wException);
                        ShowDialog(DIALOG_WEB_POWER);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                    finally
                    {
                        progressDialog.Dismiss();
                    }
                });
            }
        }

        /// <summary>
        /// Get the appliances list with the labels, icons and other attributes.
        /// </summary>
        /// <param name="consumptionSeries">JsonResponse from  http get method.</param>
        private IList<Appliance> GetApplianceList(IList<ConsumptionSeries> consumptionSeries)
        {
            // Builds the appliance list shown beside the disaggregation chart. Each series becomes
            // an appliance with its label, color, key and the user group's button styling.
            // Appliances with zero consumption are left out, and IDs count only the added ones, so
            // they run 0, 1, 2 without gaps.
            IList<Appliance> appliances = new List<Appliance>();
            double totalConsumption = 0;
            for (int i = 0; i < consumptionSeries.Count; i++)
            {
                if (consumptionSeries[i].extras != null)
                {
                    // The total is taken from the first series that carries extras;
                    // GetValueOrDefault gives 0 when that key is missing.
                    totalConsumption = consumptionSeries[i].extras.GetValueOrDefault("totalConsumption");
                    break;
                }
            }
            long nextApplianceId = 0;
            foreach (ConsumptionSeries cSeries in consumptionSeries)
            {
                // The label is the seriesType with the CONSUMPTION_DEVICE_ prefix removed; a
                // seriesType without the prefix is kept whole.
                Appliance appliance = new Appliance() { applianceId = nextApplianceId, label = cSeries.seriesType.Replace("CONSUMPTION_DEVICE_", ""), color = cSeries.color, key = cSeries.seriesKey };

                appliance.applianceAppearanceConfigurations = appliance.GetApplianceFont(appliance.label);
                appliance.applianceAppearanceConfigurations.buttonBorderColor = appliance.color;
                appliance.applianceAppearanceConfigurations.buttonCornerRadius = appState.userGroup.GetApplianceCornerRadius();
                appliance.applianceAppearanceConfigurations.buttonBorderWidth = appState.userGroup.GetApplianceBorderWidth();
                // For JalmefenUserGroup the border uses the group's primary color instead of the
                // series color.
                if (appState.userGroup is JalmefenUserGroup)
                {
                    appliance.applianceAppearanceConfigurations.buttonBorderColor = appState.userGroup.GetPrimaryColor();
                }
                appliance.consumption = cSeries.total;
                if (!appliance.consumption.Equals(0))
                {
                    appliance.percentage = 100 * cSeries.total / totalConsumption;
                    // Percentages under 10 keep one decimal and larger ones are rounded to whole
                    // numbers. Example: 3.456 becomes Math.Round(34.56)/10 = 3.5, and 23.6 becomes
                    // 24. Math.Round rounds halves to even, so 12.5 becomes 12.
                    appliance.percentage = appliance.percentage < 10 ? Math.Round(appliance.percentage*10)/10 : Math.Round(appliance.percentage);
                    appliance.cost = cSeries.cost;
                    appliances.Add(appliance);
                    nextApplianceId++;
                }
            }
            return appliances;
        }

        /// <summary>
        /// Start the live cycle that updates live data every 5 seconds. If there is no data for a sufficiently long time,
        /// a no data warning message is displayed to the user.
        /// </summary>
        private void AddLiveData()
        {
            // Replaces any running live cycle with a new one that polls the last values of the
            // selected container, using the three-phase endpoint for electricity in the phase
            // view. Each failed callback adds 5000 ms to noDataDuration. Once that total reaches
            // maxWaitingTimeToDisplayAlert, or the last data is at least 86,400,000 ms (24 hours)
            // old, the banner appears. Example: with a threshold of 60000, the twelfth failure in
            // a row shows it.
            var container = appState.GetSelectedContainer();
            LiveCycle?.invalidateLiveCycle();

            //make sure that the user did not change the tab, when the data was being retrieved
            if (mSelectedIndex == appState.selectedContainerIndex && fragmentObjects.liveData)
            {
                if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
                {
                    LiveCycle = LiveCycleLoop.createNewCycle(SynonixConstants.URL + SynonixConstants.API_PATH + "getThreePhaseLast?containerId=" + container.id);
                }
                else
                {
                    LiveCycle = LiveCycleLoop.createNewCycle(SynonixConstants.URL + SynonixConstants.API_PATH + "getLast?containerId=" + container.id);
                }
                LiveCycle.registerCallBack(
                cs =>
                {
                    screenWidth = Resources.DisplayMetrics.WidthPixels;
                    screenHeight = Resources.DisplayMetrics.HeightPixels;
                        // While a live chart is still drawing its first data, the update is
                        // skipped so points are not added to a chart that is not ready.
                        if (!(currentChart is LiveChart) || !((LiveChart)currentChart).initializingChart)
                        {
                            try
                            {
                                //hide no data layout and update live data
                                noDataLayout.Visibility = ViewStates.Gone;
                                cs.Validate();
                                ProcessLiveDataAndUpdate(cs);
                            }
                            catch (NoDataException e)
                            {
                                // An empty response also blanks the live readings before showing
                                // the banner, while other failures only show the banner and keep
                                // the last readings.
                                Console.WriteLine(e);
                                appState.noDataDuration += 5000;
                                long currentTimeStamp =
                                    new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();
                                // Example: if lastDataTS lies 25 hours back, the difference is
                                // 90,000,000 ms, above the 86,400,000 limit, so the first failure
                                // already triggers the banner regardless of noDataDuration.
                                long timeSinceLastDataTS = currentTimeStamp - appState.lastDataTS;

                                //If there is no data for a sufficiently long time after the last data point,
                                //hide the container readings and display the no data layout with the timestamp.
                                if (appState.noDataDuration >= appState.maxWaitingTimeToDisplayAlert || timeSinceLastDataTS >= 86400000L)
                                {
                                    HideLiveReadings();
                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                                appState.noDataDuration += 5000;
                                long currentTimeStamp =
                                    new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();
                                long timeSinceLastDataTS = currentTimeStamp - appState.lastDataTS;

                                //If there is no data for a sufficiently long time after the last data point,
                                //display the no data layout with the timestamp.
                                if (appState.noDataDuration >= appState.maxWaitingTimeToDisplayAlert || timeSinceLastDataTS >= 86400000L)
                                {
                                    noDataLayout.Visibility = ViewStates.Visible;
                                    noDataTV.Text = appContext.GetString(Resource.String.noData) + "\n" +
                                                    CalendarUtils.ConvertUnixTimeStamp(appState.lastDataTS, false)
                                                        .ToLocalTime();
                                }
                            }
                        }

                    });
            }
        }
        /// <summary>
        /// Hide the live reading layout if there is no live reading data for a sufficiently log period on time.
        /// </summary>
        private void HideLiveReadings()
        {
            // Resets the live data fields to their defaults and blanks each live text view that
            // exists and is visible, leaving views hidden for this container untouched. It then
            // shows the no-data banner with the local time of the last data point.
            LiveDataFields.getInstance().ResetDefaults();
            if (liveAndCostViewRefs.productionTV != null)
            {
                if (liveAndCostViewRefs.productionTV.Visibility.Equals(ViewStates.Visible))
                {
                    liveAndCostViewRefs.productionTV.Text = "";
                }
            }
            if (liveAndCostViewRefs.houseTV != null)
            {
                if (liveAndCostViewRefs.houseTV.Visibility.Equals(ViewStates.Visible))
                {
                    liveAndCostViewRefs.houseTV.Text = "";
                }
            }
            if (liveAndCostViewRefs.gridOrFeedTV != null)
            {
                if (liveAndCostViewRefs.gridOrFeedTV.Visibility.Equals(ViewStates.Visible))
                {
                    liveAndCostViewRefs.gridOrFeedTV.Text = "";
                }
            }
            if (liveAndCostViewRefs.livePhaseTV != null)
            {
                if (liveAndCostViewRefs.livePhaseTV.Visibility.Equals(ViewStates.Visible))
                {
                    liveAndCostViewRefs.livePhaseTV.Text = "";
                }
            }
            if (liveAndCostViewRefs.livePriceTV != null)
            {
                if (liveAndCostViewRefs.livePriceTV.Visibility.Equals(ViewStates.Visible))
                {
                    liveAndCostViewRefs.livePriceTV.Text = "";
                }
            }
            if (liveAndCostViewRefs.closingBraceTV != null)
            {
                if (liveAndCostViewRefs.closingBraceTV.Visibility.Equals(ViewStates.Visible))
                {
                    liveAndCostViewRefs.closingBraceTV.Text = "";
                }
            }
            if (liveAndCostViewRefs.productionDirectionTV != null)
            {
                if (liveAndCostViewRefs.productionDirectionTV.Visibility.Equals(ViewStates.Visible))
                {
                    liveAndCostViewRefs.productionDirectionTV.Text = "";
                }
            }
            if (liveAndCostViewRefs.gridOrFeedDirectionTV != null)
            {
                if (liveAndCostViewRefs.gridOrFeedDirectionTV.Visibility.Equals(ViewStates.Visible))
                {
                    liveAndCostViewRefs.gridOrFeedDirectionTV.Text = "";
                }
            }
            noDataLayout.Visibility = ViewStates.Visible;
            noDataTV.Text = appContext.GetString(Resource.String.noData) + "\n" + CalendarUtils.ConvertUnixTimeStamp(appState.lastDataTS, false).ToLocalTime();
        }
        /// <summary>
        /// Process the live data points received and update the views accordingly.
        /// </summary>
        /// <param name="cs">Json response received for the last few data points.</param>
        private void ProcessLiveDataAndUpdate(JsonResponseMeasurements cs)
        {
            // Ignored once liveData is false, which happens as soon as the container or segment
            // changes, so late responses for the old view are not drawn. Otherwise it resets the
            // no-data counter, converts each series, appends it to the shared series, updates the
            // readings and the live or day chart, and only then advances lastDataTS. The order
            // matters: GetDataPoints keeps only points newer than lastDataTS, so advancing it
            // earlier would drop every new point.
            if (fragmentObjects.liveData && cs.result != null)
            {
                appState.noDataDuration = 0;
                IList<ConsumptionSeries> semanticData = new List<ConsumptionSeries>();
                foreach (ConsumptionSeries consumptionSeries in cs.result)
                {
                    semanticData.Add(DataProcessing.ProcessSeries(consumptionSeries));
                }

                AddLiveDataToAppState(semanticData);
                IList<List<DataPoint>> dataPointsPerSeries =
                GetDataPointsPerSeriesFromSemanticData(semanticData);
                liveAndCostViewRefs.GetViewReferences(ref appContext);

                if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
                {
                    ProcessLivePhaseDataAndUpdate(semanticData, dataPointsPerSeries);
                }
                else
                {
                    ProcessLiveCumulativeDataAndUpdate(semanticData, dataPointsPerSeries);
                }
                UpdateLiveOrDayChart(semanticData);
                foreach (ConsumptionSeries consumptionSeries in semanticData)
                {
                    if (consumptionSeries.type.Equals("POWER"))
                    {
                        // The last value of the first POWER series is taken as the newest.
                        // Example: values ending at time t set lastDataTS to t, and the next poll
                        // keeps only points after t.
                        appState.lastDataTS = (consumptionSeries.valuesDecompressed[consumptionSeries.valuesDecompressed.Count - 1]).x;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Add the new live data to the stored live series and, if applicable, to the raw day series.
        /// </summary>
        /// <param name="consumptionSeries">Json response received for the last few data points.</param>
        private void AddLiveDataToAppState(IList<ConsumptionSeries> consumptionSeries)
        {
            // iterate through all got series
            foreach (ConsumptionSeries newSeries in consumptionSeries)
            {
                // use only POWER series for processing
                if (newSeries.type.Equals("POWER"))
                {
                    // series for three-phase-chart need to flagged
                    if (!appState.showThreePhase || newSeries.seriesType.Equals("CONSUMPTION_PHASE1") || newSeries.seriesType.Equals("CONSUMPTION_PHASE2") || newSeries.seriesType.Equals("CONSUMPTION_PHASE3"))
                    {
                        // Series are matched by seriesType, and a new series with no match in
                        // liveSeries is dropped. In the phase view only the three phase series are
                        // appended.
                        for (int i = 0; i < appState.liveSeries.Count; i++)
                        {
                            // find the corresponding series to append new data to
                            if (appState.liveSeries[i].seriesType.Equals(newSeries.seriesType))
                            {
                                foreach (Value newDataPoint in newSeries.valuesDecompressed)
                                {
                                    // append data point
                                    appState.liveSeries[i].valuesDecompressed.Add(newDataPoint);
                                    // append data to raw day chart to update it instead of loading from scratch
                                    // store lastMeasurementTime of container for further usage in day chart
                                    if (appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.DAY) &&
                                        currentChart.GetTimeRange().to >= appState.GetSelectedContainer().lastMeasurementTime)
                                    {
                                        // rawDaySeries is indexed with the liveSeries index i, so
                                        // both lists must hold their series in the same order.
                                        // Points go into the day series only while the day range
                                        // ends at or after the container's last measurement time.
                                        // Advancing lastMeasurementTime with each point keeps
                                        // later points of the same poll passing this check.
                                        appState.rawDaySeries[i].valuesDecompressed.Add(newDataPoint);
                                        appState.GetSelectedContainer().lastMeasurementTime = newDataPoint.x;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Evaluate the container data. Processing for a three phase container.
        /// </summary>
        /// <param name="consumptionSeries">Array of power series.</param>
        /// <param name="dataPointsPerSeries">Array of storing the datetime x value and double y value</param>
        private void ProcessLivePhaseDataAndUpdate(IList<ConsumptionSeries> consumptionSeries, IList<List<DataPoint>> dataPointsPerSeries)
        {
            if (dataPointsPerSeries != null)
            {
                // Phase view: the strategy computes the usual live readings, then the per-phase
                // values, and then displays the per-phase values.
                containerViewsAndData.CalculateLiveReadings(dataPointsPerSeries, consumptionSeries);
                containerViewsAndData.CalculateLiveThreePhase(dataPointsPerSeries, consumptionSeries);
                containerViewsAndData.UpdateLiveThreePhase();
            }
        }
        /// <summary>
        /// Returns true if the timestamp of the last retrieved data is within a day.
        /// </summary>
        /// <returns></returns>
        private bool IsMeterSendingData()
        {
            DateTime timeStampOflastData = CalendarUtils.ConvertUnixTimeStamp(appState.lastDataTS, false); ;
            timeStampOflastData = DateTime.SpecifyKind(timeStampOflastData, DateTimeKind.Utc);
            timeStampOflastData = timeStampOflastData.ToLocalTime();
            DateTime currentTimeStamp = DateTime.Now;
            TimeSpan timeSinceLastDataTS = currentTimeStamp.Subtract(timeStampOflastData);
            if (timeSinceLastDataTS.Days >= 1)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Get the data point series per series type from data of all point all series. Specifically for three
        /// phase chart.
        /// </summary>
        /// <param name="data">Array of all series consisting of data points.</param>
        /// <returns>Array of data points of the desired series.</returns>
        private List<List<DataPoint>> GetPhasePointsPerSeriesFromSemanticData(IList<ConsumptionSeries> data)
        {
            List<List<DataPoint>> dataPointsPerSeries = new List<List<DataPoint>>();
            foreach (ConsumptionSeries consumptionSeries in data)
            {
                if (consumptionSeries.type.Equals("POWER"))
                {
                    if (consumptionSeries.seriesType.Equals("CONSUMPTION_PHASE1") ||
                        consumptionSeries.seriesType.Equals(
                            "CONSUMPTION_PHASE2") ||
                        consumptionSeries.seriesType.Equals(
                            "CONSUMPTION_PHASE3"))
                    {
                        dataPointsPerSeries.Add(GetDataPoints(consumptionSeries));
                    }
                }
            }
            return dataPointsPerSeries;
        }
        /// <summary>
        /// Get the data points after the last measurement date. This is implemented to handle for the data gaps resulting
        /// from the sleep time.
        /// </summary>
        /// <param name="series">Power series containing measured data.</param>
        /// <returns>A list of datapoints with new data for chart visualization.</returns>
        private List<DataPoint> GetDataPoints(ConsumptionSeries series)
        {
            // Keeps only values newer than lastDataTS, so polls that return overlapping values add
            // no duplicates. y is scaled by 10^-3, so -2500 becomes -2.5 in the phase view;
            // outside it the sign is dropped, giving 2.5. x is converted to local time and then to
            // an OxyPlot axis value.
            List<DataPoint> dataPoints = new List<DataPoint>();
            double yValue = 0;

            foreach (Value value in series.valuesDecompressed)
            {
                if (value.x > appState.lastDataTS)
                {
                    yValue = appState.showThreePhase ? value.y * Math.Pow(10, -3) : Math.Abs(value.y * Math.Pow(10, -3));
                    dataPoints.Add(new DataPoint(DateTimeAxis.ToDouble(CalendarUtils.ConvertUnixTimeStamp(value.x, false).ToLocalTime()), yValue));
                }
            }
            return dataPoints;
        }
        // process live data points based on the container type
        private void ProcessLiveCumulativeDataAndUpdate(IList<ConsumptionSeries> consumptionSeries, IList<List<DataPoint>> dataPointsPerSeries)
        {
            containerViewsAndData.CalculateLiveReadings(dataPointsPerSeries, consumptionSeries);
            if (appState.GetSelectedContainer().solution.Equals("MICROGRID_CONSUMER"))
            {
                containerViewsAndData.UpdateLiveReadings();
            }
            else
            {
                containerViewsAndData.UpdateLiveReadings();
            }
        }
        /// <summary>
        /// Get the data points of all series from all graphs.
        /// </summary>
        /// <param name="data">Array of all series.</param>
        /// <returns>Array of data points of all the series from all the graphs.</returns>
        private List<List<DataPoint>> GetDataPointsPerSeriesFromSemanticData(IList<ConsumptionSeries> data)
        {
            // Chooses which live series feed the readings, considering only POWER and VOLUME_FLOW
            // series. Traced through the two conditions: electricity in the phase view keeps only
            // the three phase series, and electricity otherwise keeps every POWER and VOLUME_FLOW
            // series. A gas or water container outside the phase view keeps only VOLUME_FLOW
            // series, and inside it keeps both types. Each kept series is reduced to its new
            // points by GetDataPoints.
            List<List<DataPoint>> dataPointsPerSeries = new List<List<DataPoint>>();
            foreach (ConsumptionSeries consumptionSeries in data)
            {
                // power series contains new live data
                if (consumptionSeries.type.Equals("POWER") || consumptionSeries.type.Equals("VOLUME_FLOW"))
                {
                    // flag needed for three-phase graph
                    if (!appState.showThreePhase ||
                        consumptionSeries.seriesType.Equals(
                            "CONSUMPTION_PHASE1") ||
                        consumptionSeries.seriesType.Equals(
                            "CONSUMPTION_PHASE2") ||
                        consumptionSeries.seriesType.Equals(
                            "CONSUMPTION_PHASE3") ||
                        !appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
                    {
                        if (appState.showThreePhase ||
                            appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY") ||
                            !consumptionSeries.type.Equals("POWER"))
                        {
                            dataPointsPerSeries.Add(GetDataPoints(consumptionSeries));
                        }
                    }
                }
            }
            return dataPointsPerSeries;
        }
        /// <summary>
        ///     Used for live chart and daily chart.
        /// </summary>
        /// <param name="consumptionSeries">Semantic data that is relevant for the fragment (live or day chart).</param>
        private void UpdateLiveOrDayChart(IList<ConsumptionSeries> consumptionSeries)
        {
            // The live chart takes every update. The day chart takes one only if the first new
            // point falls between the last plotted time plus dayMeasurementInterval and the axis's
            // shown maximum. Example: with data up to 12:00, a one-minute interval and an axis
            // ending at 23:59, a first point from 12:01 to 23:59 is appended, while one at 11:59
            // or after midnight is not.
            if (currentChart is LiveChart)
            {
                currentChart.UpdateChart(consumptionSeries);
            }
            else if (currentChart is DayChart)
            {
                DateTime maxX = DateTimeAxis.ToDateTime(currentChart.GetXAxis().DataMaximum);
                maxX = DateTime.SpecifyKind(maxX, DateTimeKind.Local);
                // Both bounds start as local axis values and are converted to UTC Unix time so
                // they compare with the series timestamps.
                long currentEndTimestamp = CalendarUtils.ToUnixTime(TimeZoneInfo.ConvertTimeToUtc(maxX, TimeZoneInfo.Local), true);
                long nextStartTimestamp = currentEndTimestamp + appState.dayMeasurementInterval;
                DateTime minX = DateTimeAxis.ToDateTime(currentChart.GetXAxis().ActualMaximum);
                minX = DateTime.SpecifyKind(minX, DateTimeKind.Local);
                long nextEndTimestamp = CalendarUtils.ToUnixTime(TimeZoneInfo.ConvertTimeToUtc(minX, TimeZoneInfo.Local), true);
                //only append to the queue when new data adds uninterrupted onto current chart.
                if (nextEndTimestamp >= consumptionSeries[0].valuesDecompressed[0].x && nextStartTimestamp <= consumptionSeries[0].valuesDecompressed[0].x)
                {
                    currentChart.UpdateChart(consumptionSeries);
                }
            }
        }

        /// <summary>
        /// Create options menu.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Rebuilt from scratch on every InvalidateOptionsMenu, so the items follow appState
            // and the live view flags. Show/hide pairs disappear when their live reading is
            // hidden. Absolute scale is offered only for live and day outside the phase view. The
            // analytics item appears only if the user group enables analytics, and its title
            // depends on the current choice.
            menu.Clear();
            MenuInflater.Inflate(Resource.Menu.settingsmenu, menu);
            menu.FindItem(Resource.Id.hideTariff).SetShowAsAction(ShowAsAction.Always);
            menu.FindItem(Resource.Id.hideProduction).SetShowAsAction(ShowAsAction.Always);
            menu.FindItem(Resource.Id.showProduction).SetShowAsAction(ShowAsAction.Always);
            menu.FindItem(Resource.Id.showSale).SetShowAsAction(ShowAsAction.Always);
            menu.FindItem(Resource.Id.hideSale).SetShowAsAction(ShowAsAction.Always);
            menu.FindItem(Resource.Id.hideDetails).SetShowAsAction(ShowAsAction.Always);
            menu.FindItem(Resource.Id.showDetails).SetShowAsAction(ShowAsAction.Always);
            menu.FindItem(Resource.Id.showTariff).SetShowAsAction(ShowAsAction.Always);

            if (liveViewStates.hideLiveProduction)
            {
                menu.FindItem(Resource.Id.hideProduction).SetVisible(false);
                menu.FindItem(Resource.Id.showProduction).SetVisible(false);
            }
            if (liveViewStates.hideLiveSale)
            {
                menu.FindItem(Resource.Id.hideSale).SetVisible(false);
                menu.FindItem(Resource.Id.showSale).SetVisible(false);
            }
            if (liveViewStates.hideLivePrice)
            {
                menu.FindItem(Resource.Id.showTariff).SetVisible(false);
            }
            if (liveViewStates.hideClosingBrace)
            {
                menu.FindItem(Resource.Id.hideDetails).SetVisible(false);
                menu.FindItem(Resource.Id.showDetails).SetVisible(false);
            }

            if (appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.MONTH) || appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.YEAR) || appState.showThreePhase)
            {
                menu.FindItem(Resource.Id.absoluteScale).SetVisible(false);
                if (appState.showThreePhase)
                {
                    // The phase view cannot use absolute scale, so the flag itself is cleared as
                    // well.
                    appState.absoluteChart = false;
                }
            }
            else
            {
                menu.FindItem(Resource.Id.absoluteScale).SetTitle(appState.absoluteChart ? GetString(Resource.String.relativeToolTip) : GetString(Resource.String.absoluteToolTip));
            }
            if (appState.analyticsEnabledAtUserGroupLevel)
            {
                menu.FindItem(Resource.Id.collectAnalytics).SetTitle(appState.collectAnalytics ? GetString(Resource.String.optOutOfAnalytics) : GetString(Resource.String.optInToAnalytics));
            }
            else
            {
                menu.FindItem(Resource.Id.collectAnalytics).SetVisible(false);
            }
            if (appState.showThreePhase)
            {
                menu.RemoveItem(Resource.Id.hideSale);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Listener for options menu resources clicked.
        /// </summary>
        /// <param name="item">Clicked tenant.</param>
        [Obsolete]
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Any open day-chart tooltip is closed first. Items then open a dialog, start another
            // activity or toggle absolute scaling. The toggle flips appState.absoluteChart,
            // retitles the item to offer the other choice and redraws the current chart.
            dayChartUtils.DismissTooltip(false);
            switch (item.ItemId)
            {
                case Resource.Id.refresh:
                    ShowDialog(DIALOG_REFRESH);
                    return true;
                case Resource.Id.logout:
                    ShowDialog(DIALOG_LOGOUT_MESSAGE);
                    return true;
                case Resource.Id.changePassword:
                    StartActivity(typeof(TourActivity));
                    return true;
                case Resource.Id.notifications:
                    FragmentTransaction ft = FragmentManager.BeginTransaction();
                    NotificationsFragment notificationsFragment = new NotificationsFragment();
                    notificationsFragment.Show(ft, "Dialog Fragment");
                    if (appState.release)
                    {
                        firebaseAnalytics.SetCurrentScreen(this, AnalyticsKeysAndValues.SCREEN, AnalyticsKeysAndValues.NOTIFICATIONS);
                    }
                    return true;
                case Resource.Id.absoluteScale:
                    if (appState.absoluteChart)
                    {
                        appState.absoluteChart = false;
                        item.SetTitle(GetString(Resource.String.absoluteToolTip));
                    }
                    else
                    {
                        appState.absoluteChart = true;
                        item.SetTitle(GetString(Resource.String.relativeToolTip));
                    }
                    if (appState.release)
                    {
                        Bundle b = new Bundle();
                        b.PutString(AnalyticsKeysAndValues.SCREEN, appState.selectedTimeSpan + "; " + appState.selectedTab);
                        b.PutString(AnalyticsKeysAndValues.Y_AXIS_LOWER_LIMIT, appState.absoluteChart ? AnalyticsKeysAndValues.ABSOLUTE : AnalyticsKeysAndValues.RELATIVE);
                        firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.ABSOLUTE_OR_RELATIVE, b);
                    }
                    currentChart.Redraw();
                    return true;
                case Resource.Id.collectAnalytics:
                    if (appState.collectAnalytics)
                    {
                        ShowDialog(DIALOG_ANALYTICS_OPTOUT);
                    }
                    else
                    {
                        ShowDialog(DIALOG_ANALYTICS_OPTIN);
                    }
                    return true;
                case Resource.Id.priceInformation:
                    StartActivity(typeof(PrivacyActivity));
                    return true;
                case Resource.Id.applianceList:
                    // FragmentHostActivity receives the full type name of the fragment to host in
                    // the fragment extra.
                    StartActivity(new Intent(this, typeof(FragmentHostActivity)).PutExtra("fragment", typeof(ApplianceListFragment).FullName));
                    return true;
                case Resource.Id.trainAppliance:
                    StartActivity(new Intent(this, typeof(FragmentHostActivity)).PutExtra("fragment", typeof(TrainApplianceFragment).FullName));
                    return true;
                case Resource.Id.activityReview:
                    StartActivity(new Intent(this, typeof(FragmentHostActivity)).PutExtra("fragment", typeof(ActivityFeedbackFragment).FullName));
                    return true;
                case Resource.Id.facilityData:
                    StartActivity(new Intent(this, typeof(FragmentHostActivity)).PutExtra("fragment", typeof(MetaFacilityFragment).FullName));
                    return true;
                case Resource.Id.feedback:
                    StartActivity(typeof(FeedbackActivity));
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        /// <summary>
        /// OnCreateDialogue
        /// </summary>
        /// <param name="id">The Id of the dialogue box that needs to be constructed.</param>
        /// <returns>Corresponding dialog box.</returns>
        [System.Obsolete("use Synonix.Droid.MainActivity.OnCreateDialog", true)]
        protected override Dialog OnCreateDialog(int id)
        {
            // Android builds a managed dialog once per ID and reuses it afterwards, which is why
            // the date picker's date is reset in OnPrepareDialog. Alert dialogs get their buttons
            // here, and each button handler dismisses its dialog by the same ID.
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            switch (id)
            {
                case DATE_DIALOG_ID:
                    DateTime date = CalendarUtils.ConvertUnixTimeStamp(appState.GetSelectedContainer().lastMeasurementTime, false);
                    datePickerDialog = new DatePickerDialog(this, OnDateSelected, date.Year, date.Month, date.Day);
                    return datePickerDialog;
                case DIALOG_LOGOUT_MESSAGE:
                    builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
                    builder.SetTitle(Resource.String.logoutDialogTitle);
                    builder.SetPositiveButton(Resource.String.ok, LogoutConfirmed);
                    builder.SetNegativeButton(Resource.String.cancel, LogoutCancelled);
                    break;
                case DIALOG_INVALID_PERMISSIONS:
                    builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
                    builder.SetTitle(Resource.String.invalidPermissionsDialogTitle);
                    builder.SetPositiveButton(Resource.String.retry, InvalidPermissionsAcknowledged);
                    break;
                case DIALOG_NO_NETWORK:
                    builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
                    builder.SetTitle(Resource.String.noConnectionDialogTitle);
                    builder.SetPositiveButton(Resource.String.retryConnection, RetryConnection);
                    break;
                case DIALOG_REFRESH:
                    builder.SetTitle(Resource.String.refreshDialogTitle);
                    builder.SetPositiveButton(Resource.String.ok, RefreshOk);
                    builder.SetNegativeButton(Resource.String.cancel, RefreshCancelled);
                    break;
                case DIALOG_WEB_CONTAINER:
                    builder.SetTitle(GetString(Resource.String.unrecognisedErrorOccured));
                    builder.SetMessage(GetString(Resource.String.serverConnectionToSynonixFailed));
                    builder.SetPositiveButton(Resource.String.retryConnection, RetryGetContainer);
                    break;
                case DIALOG_WEB_POWER:
                    builder.SetTitle(GetString(Resource.String.unrecognisedErrorOccured));
                    builder.SetMessage(GetString(Resource.String.serverConnectionToSynonixFailed));
                    builder.SetPositiveButton(Resource.String.retryConnection, RetryGetPower);
                    break;
                case DIALOG_ANALYTICS_OPTOUT:
                    builder.SetTitle(GetString(Resource.String.optOutOfAnalytics));
                    builder.SetMessage(GetString(Resource.String.analyticsOptOutMessage));
                    builder.SetPositiveButton(Resource.String.ok, AnalyticsOptOut);
                    builder.SetNegativeButton(Resource.String.cancel, AnalyticsOptOutCancelled);
                    break;
                case DIALOG_ANALYTICS_OPTIN:
                    builder.SetTitle(GetString(Resource.String.optInToAnalytics));
                    builder.SetMessage(GetString(Resource.String.analyticsOptInMessage));
                    builder.SetPositiveButton(Resource.String.retry, AnalyticsOptIn);
                    break;
            }
            return builder.Create();
        }

        private void AnalyticsOptIn(object sender, DialogClickEventArgs e)
        {
            // The opt-in event is logged before collection is switched on. Saving and rebuilding
            // the menu then makes the item offer opt-out.
            if (appState.release)
            {
                Bundle b = new Bundle();
                b.PutString(AnalyticsKeysAndValues.ANALYTICS_OPT_TYPE, AnalyticsKeysAndValues.ANALYTICS_OPTIN);
                firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.ANALYTICS, b);
            }
            appState.collectAnalytics = true;
            DismissDialog(DIALOG_ANALYTICS_OPTIN);
            SaveAnalyticsPreference();
            InvalidateOptionsMenu();
        }

        private void AnalyticsOptOut(object sender, DialogClickEventArgs e)
        {
            // The opt-out event is logged while collection is still on, and only then is
            // collection switched off.
            if (appState.release)
            {
                Bundle b = new Bundle();
                b.PutString(AnalyticsKeysAndValues.ANALYTICS_OPT_TYPE, AnalyticsKeysAndValues.ANALYTICS_OPTOUT);
                firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.ANALYTICS, b);
            }
            appState.collectAnalytics = false;
            DismissDialog(DIALOG_ANALYTICS_OPTOUT);
            SaveAnalyticsPreference();
            InvalidateOptionsMenu();
        }

        private void AnalyticsOptOutCancelled(object sender, DialogClickEventArgs e)
        {
            DismissDialog(DIALOG_ANALYTICS_OPTOUT);
        }
        private void SaveAnalyticsPreference()
        {
            // Stores the choice locally under CollectAnalytics, then sends it to the server as
            // enableTracking=True or False, bool's string form. A failed request is only logged
            // and leaves the local choice in place.
            var prefs = GetSharedPreferences("LogIn.preferences", FileCreationMode.Private);
            var editor = prefs.Edit();
            editor.PutBoolean("CollectAnalytics", appState.collectAnalytics);
            editor.Commit();
            var trackingParam = "?enableTracking=" + appState.collectAnalytics;
            var url = SynonixConstants.URL + SynonixConstants.API_PATH + "setAnalyticsPreference" + trackingParam;
            FetchData.GetAsync(url, (response) =>
            {
                try
                {
                    JsonResponse jsonResponse = JsonConvert.DeserializeObject<JsonResponse>(response);
                    System.Console.WriteLine("Analytics response preference " + response);
                    jsonResponse.Validate();
                }
                catch (WebException wException)
                {
                    Console.WriteLine(wException);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            });
        }

        [Obsolete("use SynonixDroid.MainActivity.OnPrepareDialog", true)]
        protected override void OnPrepareDialog(int id, Dialog dialog)
        {
            // Runs before every showing of the cached dialog, resetting the date picker to the
            // container's last measurement each time.
            base.OnPrepareDialog(id, dialog);
            switch (id)
            {
                case DATE_DIALOG_ID:
                    datePickerDialog.DatePicker.DateTime = CalendarUtils.ConvertUnixTimeStamp(appState.GetSelectedContainer().lastMeasurementTime, false);
                    break;
            }
        }
        /// <summary>
        /// OnClickListener for the positive button of the datepicker dialog.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event containing the date that is selected.</param>
        private void OnDateSelected(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Acts only after live data has loaded. The picked date is clamped to the container's
            // measurement span, so a date before the first measurement becomes the first
            // measurement time. If the clamped date has the same day, month and year as the range
            // start, nothing reloads. Otherwise the chart turns the date into a scope increment
            // for IncrementDateAndUpdate.
            if (fragmentObjects.liveData)
            {
                // Cleared so that IncrementDateAndUpdate below is not blocked by a leftover flag.
                appState.renderingChart = false;

                //the following code section makes sure that the user doesn't get to visualize sensor data which does not exist.
                long selectedDateInUnix = CalendarUtils.ToUnixTime(e.Date, true);
                if (selectedDateInUnix < appState.GetSelectedContainer().firstMeasurementTime)
                {
                    selectedDateInUnix = appState.GetSelectedContainer().firstMeasurementTime;
                }
                else if (selectedDateInUnix > appState.GetSelectedContainer().lastMeasurementTime)
                {
                    selectedDateInUnix = appState.GetSelectedContainer().lastMeasurementTime;
                }

                DateTime selectedDate = CalendarUtils.ConvertUnixTimeStamp(selectedDateInUnix, false).ToLocalTime();
                DismissDialog(DATE_DIALOG_ID);
                timeRange = currentChart.GetTimeRange();
                DateTime rangeStartDate = CalendarUtils.ConvertUnixTimeStamp(timeRange.from, false).ToLocalTime();
                //if the date that has been selected is the same as that of the last selected date, the request to update the chart with a new timeRange and data will be discarded.
                if (selectedDate.Day != rangeStartDate.Day || selectedDate.Month != rangeStartDate.Month ||
                    selectedDate.Year != rangeStartDate.Year)
                {
                    int increment = currentChart.GetIncrement(selectedDate);
                    IncrementDateAndUpdate(increment);
                }
            }
        }

        /// <summary>
        /// Listener for clicking retry in the No Network dialogue.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="clickEvent">Response for dialogue box.</param>
        private void RetryConnection(object sender, DialogClickEventArgs clickEvent)
        {
            // With a connection back, the container fetch is retried; otherwise the activity is
            // started again.
            DismissDialog(DIALOG_NO_NETWORK);
            ConnectivityManager connManager = (ConnectivityManager)GetSystemService(ConnectivityService);
            NetworkInfo netInfo = connManager.ActiveNetworkInfo;
            if (netInfo != null && netInfo.IsConnected)
            {
                GetContainerAndSetSpecificViews();
            }
            else
            {
                StartActivity(typeof(MainActivity));
            }
        }

        private void RetryGetContainer(object sender, DialogClickEventArgs clickEvent)
        {
            DismissDialog(DIALOG_WEB_CONTAINER);
            GetContainerAndSetSpecificViews();
        }

        private void RetryGetPower(object sender, DialogClickEventArgs clickEvent)
        {
            DismissDialog(DIALOG_WEB_POWER);
            // Retries only the power window, not the container fetch.
            GetPower(appState.GetSelectedContainer());
        }

        /// <summary>
        /// Listener for clicking OK in the EndSession dialogue box.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="clickEvent">Response for dialogue box.</param>
        private void RefreshOk(object sender, DialogClickEventArgs clickEvent)
        {
            // Refreshing means a new login. The event is logged, the activity finished and the API
            // token cleared, and LogIn starts after a one-second pause.
            Bundle b = new Bundle();
            b.PutString(AnalyticsKeysAndValues.APP_REFRESHED, AnalyticsKeysAndValues.APP_REFRESHED);
            firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.APP_REFRESHED, b);
            DismissDialog(DIALOG_REFRESH);
            Finish();
            appState.apiToken = "";
            System.Threading.Thread.Sleep(1000);
            StartActivity(typeof(LogIn));
        }

        /// <summary>
        /// Listener for clicking cancel int he EndSession dialogue box.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="clickEvent">Response for dialogue box.</param>
        private void RefreshCancelled(object sender, DialogClickEventArgs clickEvent)
        {
            DismissDialog(DIALOG_REFRESH);
        }

        /// <summary>
        /// Listener for clicking OK in the Logout dialogue box.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="clickEvent">Response for dialogue box.</param>
        private void LogoutConfirmed(object sender, DialogClickEventArgs clickEvent)
        {
            // Deregisters this device for notifications in a background request whose response is
            // only logged. Both preference files are then wiped, which removes the saved spinner
            // index and analytics choice. Finally the global state is reset and LogIn is shown.
            DismissDialog(DIALOG_LOGOUT_MESSAGE);
            UnRegisterNotifications(SynonixConstants.URL + SynonixConstants.API_PATH + "deregisterDevice?&platform=ANDROID&deviceId=" + Firebase.Iid.FirebaseInstanceId.Instance.Id);
            var prefs = GetSharedPreferences("LogIn.preferences", FileCreationMode.Private);
            var editor = prefs.Edit();
            editor.Clear();
            editor.Commit();
            prefs = GetSharedPreferences("StoreNotifications.preferences", FileCreationMode.Private);
            editor = prefs.Edit();
            editor.Clear();
            editor.Commit();
            if (appState.release)
            {
                Bundle b = new Bundle();
                b.PutString(AnalyticsKeysAndValues.LOGGED_OUT, AnalyticsKeysAndValues.LOGGED_OUT);
                firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.LOGGED_OUT, b);
            }
            GlobalState.GetInstance().Reset();
            StartActivity(typeof(LogIn));
            Finish();
        }


        /// <summary>
        /// Listener for clicking cancel in the Logout dialogue box.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="clickEvent">Response for dialogue box.</param>
        private void LogoutCancelled(object sender, DialogClickEventArgs clickEvent)
        {
            DismissDialog(DIALOG_LOGOUT_MESSAGE);
        }
        private void InvalidPermissionsAcknowledged(object sender, DialogClickEventArgs clickEvent)
        {
            // Only logs the event and closes the dialog; nothing is retried.
            if (appState.release)
            {
                Bundle b = new Bundle();
                b.PutString(AnalyticsKeysAndValues.EXCEPTION_TYPE, AnalyticsKeysAndValues.INVALID_PERMISSION);
                firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.EXCEPTION, b);
            }
            DismissDialog(DIALOG_INVALID_PERMISSIONS);
        }
        private void UnRegisterNotifications(string url)
        {
            // Background GET whose failures, including failed validation, are only logged.
            FetchData.GetAsync(url, (response) =>
            {
                try
                {
                    Console.WriteLine(response);
                    Console.WriteLine(Android.OS.Build.Serial);
                    JsonResponse json = JsonConvert.DeserializeObject<JsonResponse>(response);
                    json.Validate();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            });
        }

        protected override void OnResume()
        {
            // Resumes the paused live cycle when there is one and a container is selected.
            if (LiveCycleLoop.getCurrentCycle() != null
                && GlobalState.GetInstance().GetSelectedContainer() != null)
            {
                LiveCycleLoop.getCurrentCycle().resume();
            }
            base.OnResume();
        }
        protected override void OnStop()
        {
            try
            {
                // Pauses live polling, decrements the activity count and saves the spinner index,
                // time span and segment as ints. OnCreate reads the spinner index back on the next
                // fresh start.
                if (LiveCycleLoop.getCurrentCycle() != null
                    && GlobalState.GetInstance().GetSelectedContainer() != null)
                {
                    LiveCycleLoop.getCurrentCycle().pause();
                }

                appState.androidActivityCount--;

                //store the variables to the shared preference to retrieve/access when the app is terminated
                dayChartUtils.Reset();
                ISharedPreferences prefs = GetSharedPreferences("LogIn.preferences", FileCreationMode.Private);
                ISharedPreferencesEditor editor = prefs.Edit();
                // store the variables in the App state
                editor.PutInt("SpinnerIndex", appState.selectedContainerIndex);
                editor.PutInt("SelectedTimeSpan", (int)appState.selectedTimeSpan);
                editor.PutInt("SelectedSegment", (int)appState.selectedTab);
                // The range start and end are saved only for non-live spans. Any exception, such
                // as currentChart being null, is only logged so base.OnStop still runs.
                if (!appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.LIVE))
                {
                    editor.PutLong("StartTime", currentChart.GetTimeRange().from);
                    editor.PutLong("EndTime", currentChart.GetTimeRange().to);
                }
                editor.Commit();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            base.OnStop();
        }
        public static string GetSeriesType(string type)
        {
            // Maps the fixed series labels to localized strings and returns any other label
            // unchanged. It needs appContext, so it only works after OnCreate.
            if (type.Equals("Bezug"))
            {
                return appContext.GetString(Resource.String.consumption);
            }
            else if (type.Equals("Einspeisung"))
            {
                return appContext.GetString(Resource.String.feed);
            }
            else if (type.Equals("Eigenverbrauch"))
            {
                return appContext.GetString(Resource.String.ownUsage);
            }
            else if (type.Equals("Netz"))
            {
                return appContext.GetString(Resource.String.grid);
            }
            else if (type.Equals("Sonne"))
            {
                return appContext.GetString(Resource.String.sun);
            }
            else if (type.Equals("Wasserkraft"))
            {
                return appContext.GetString(Resource.String.hydroElectricityProducer);
            }
            else if (type.Equals("Haupttarif"))
            {
                return appContext.GetString(Resource.String.consumptionCostString);
            }
            else if (type.Equals("Nebentarif"))
            {
                return appContext.GetString(Resource.String.secondaryConsumptionCostString);
            }
            return type;
        }
        public static NetworkInfo GetNetworkInfo()
        {
            // Returns the active network, or null when there is none. Callers also check
            // IsConnected, as the methods in this class do.
            ConnectivityManager connManager = (ConnectivityManager)appContext.GetSystemService(ConnectivityService);
            return connManager.ActiveNetworkInfo;
        }
    }
}
