/*
 * A dialog listing the received push alerts and showing a worded message for the selected one.
 * OnCreate caches localized strings into static fields. OnCreateView then either shows a
 * not-for-demo text or fetches the user's registered alerts from the server, and the fetch
 * callback builds the list from MyFirebaseIIDService.receivedAlerts. Selecting a row calls
 * UpdateTextViews, which words the message through ConstructNotification using the first
 * registered alert. It then redraws the list, so NotificationsAdapter highlights the row held in
 * the static selectedItem.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.synonix.shared;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Graphics;
using Newtonsoft.Json;
using Firebase.Analytics;

namespace Synonix.Droid
{
    public class NotificationsFragment : DialogFragment
    {
        /// <summary>
        /// Shared application state. userId, userGroup and release are read from it.
        /// </summary>
        private static GlobalState appState = GlobalState.GetInstance();

        /// <summary>
        /// Localized words that CopyStrings fills in OnCreate and ConstructNotification uses.
        /// Because they are static, they hold the values from the most recently created fragment.
        /// </summary>
        static string meter;
        static string consumed;
        static string than;
        static string at;
        static string from;
        static string to;
        static string not_sending_data;
        static string more;
        static string less;
        static string units_day;
        static string defPowerUnit;
        static string noRegisteredAlerts;
        static string noReceivedAlerts;
        static string notForDemo;
   
        /// <summary>
        /// Alerts returned by the getAlerts request. Only the first entry is used, as the record
        /// whose type ConstructNotification sets.
        /// </summary>
        static IList<DAlert> registeredAlerts;
        /// <summary>
        /// Index of the highlighted row, which NotificationsAdapter reads. It is static, so it is
        /// shared across instances, and it is set to 0 after each load.
        /// </summary>
        public static int selectedItem;
        TextView notificationTitleTV;
        TextView notificationMessageTV;
        ListView notificationList;
        Button exitButton;

        NotificationsAdapter notificationsAdapter;
 
        private FirebaseAnalytics firebaseAnalytics;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(this.Activity.ApplicationContext);
            // Opening the list resets the messaging service's notification counter.
            MyFirebaseMessagingService.notificationCount = 0;
            // Must run before any message is built, since ConstructNotification reads these
            // fields.
            CopyStrings();
            if(appState.release){
                firebaseAnalytics.SetCurrentScreen(this.Activity, AnalyticsKeysAndValues.SCREEN, AnalyticsKeysAndValues.NOTIFICATIONS);
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            Window window = Dialog.Window;
            window.SetGravity(GravityFlags.Center);
            WindowManagerLayoutParams windowParams = window.Attributes;
            // Dims whatever lies behind the dialog by 0.6 on a 0 to 1 scale.
            windowParams.DimAmount = 0.6f;
            Display display = Activity.WindowManager.DefaultDisplay;
            Android.Graphics.Point size = new Android.Graphics.Point();
            display.GetSize(size);
            // A fixed 150 pixel allowance, not scaled by density. The window is offset by it, and
            // its height is the screen height less it, so a screen 1920 pixels tall gives 1770.
            int toolBarHeight = 150;
            windowParams.Y = toolBarHeight;
            windowParams.Height = size.Y - toolBarHeight;
            windowParams.Width = ViewGroup.LayoutParams.MatchParent;
            window.Attributes = windowParams;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // The no-title feature must be requested before content is added, so it precedes
            // inflation. The transparent background leaves the inflated layout to draw the
            // dialog's look.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.NotificationsFragment, container, false);

            notificationTitleTV = view.FindViewById<TextView>(Resource.Id.notification_title);
            notificationMessageTV = view.FindViewById<TextView>(Resource.Id.notification_message);
            notificationList = view.FindViewById<ListView>(Resource.Id.notiifcationsList);
            exitButton = view.FindViewById<Button>(Resource.Id.exit_button);

            // An empty userId, or one equal to the escaped demo user name, means no alerts are
            // fetched and only the not-for-demo text is shown.
            if (appState.userId.Equals("") 
            || appState.userId.Equals(System.Uri.EscapeDataString(appState.userGroup.GetDemoUserName())))
            {
                notificationMessageTV.Text = notForDemo;
            }
            else
            {

                // The base URL and API path come from SynonixConstants, and no query parameters
                // are appended after the '?' here.
                string getAlertsURL = SynonixConstants.URL + SynonixConstants.API_PATH + "getAlerts?";

                GetAlertsAndPopulateList(getAlertsURL);
            }

            float BORDER_WIDTH = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Activity.Resources.DisplayMetrics);
            // Converts a 1 dp transparent stroke and 8 dp corners to pixels for the exit button's
            // rounded background.
            float RADIUS = TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Activity.Resources.DisplayMetrics);

            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetStroke((int)BORDER_WIDTH, Color.Transparent);
            float[] outerRadii = { RADIUS, RADIUS, RADIUS, RADIUS, RADIUS, RADIUS, RADIUS, RADIUS };
            gradientDrawable.SetCornerRadii(outerRadii);

            exitButton.Background = gradientDrawable;
            exitButton.SetTextColor(Android.Graphics.Color.Black);

            // Exit closes only this dialog.
            exitButton.Click += (sender, e) => { Dismiss(); };

            return view;
        }

        /// <summary>
        /// Shows the body as the heading and the worded message below it. registeredAlerts must
        /// hold at least one entry, which the fetch callback checks before the first call.
        /// </summary>
        private void UpdateTextViews(DNotification notification)
        {
            //updating text views that contains the selected alert
            notificationTitleTV.Text = notification.body;
            notificationMessageTV.Text = ConstructNotification(registeredAlerts[0], notification);
        }

        private void UpdateListView()
        {
            // Attaching the adapter makes the ListView draw its rows, so the fetch callback must
            // have built the adapter first.
            notificationList.Adapter = notificationsAdapter;

        }

        /// <summary>
        /// Copies string resources into the static fields. GetString needs the fragment attached to
        /// an activity, which holds from OnCreate onward.
        /// </summary>
        private void CopyStrings()
        {
            meter = this.GetString(Resource.String.meter);
            consumed = this.GetString(Resource.String.consumed);
            more = this.GetString(Resource.String.more);
            less = this.GetString(Resource.String.less);
            than = this.GetString(Resource.String.than);
            at = this.GetString(Resource.String.at);
            from = this.GetString(Resource.String.from);
            to = this.GetString(Resource.String.to);
            not_sending_data = this.GetString(Resource.String.not_sending_data);
            units_day = this.GetString(Resource.String.units_day);
            defPowerUnit = this.GetString(Resource.String.def_power_unit);
            noReceivedAlerts = this.GetString(Resource.String.no_received_alerts);
            noRegisteredAlerts = this.GetString(Resource.String.no_registered_alerts);
            notForDemo = this.GetString(Resource.String.alerts_not_for_demo);
        }

        /// <summary>
        /// Builds a sentence from the meter title, the threshold and the formatted times. It picks
        /// the sentence pattern from the alert type, which it first infers from the body text and
        /// writes back into alert.type. If the type ends up as none of the three known ones, the
        /// body is returned unchanged.
        /// </summary>
        public string ConstructNotification(DAlert alert, DNotification notification)
        {
            string notificationMessage = notification.body;
            string change = "";

            long startTime, endTime;
            string amount = "";
            // Times arrive as numeric strings. Convert.ToInt64 gives 0 for null and throws on
            // other text, and that exception reaches the caller.
            startTime = Convert.ToInt64(notification.startTime);
            var startLocalTime = CalendarUtils.ConvertUnixTimeStamp(startTime,false).ToLocalTime();
            endTime = Convert.ToInt64(notification.endTime);
            var endLocalTime = CalendarUtils.ConvertUnixTimeStamp(endTime,false).ToLocalTime();

            string startTimeFormatted = string.Format("{0:dd/MM/yy H:mm}", startLocalTime);
            string endTimeFormatted = string.Format("{0:dd/MM/yy H:mm}", endLocalTime);

            Console.WriteLine("current systemlanguage = " +  this.Context.Resources.GetString(Resource.String.system_language));
            // When the system_language resource is de-DE, a German phrase is appended to offline
            // messages. For every other language the suffix is empty.
            var offlineSuffix = this.Context.Resources.GetString(Resource.String.system_language).Equals("de-DE")
                                  ? " keine Daten gesendet"
                                  : "";

            // Order matters: a body with kWh also contains W, so the energy check must come before
            // the power check. A body matching none of these keeps alert.type as the server sent
            // it.
            if (notification.body.Contains("offline"))
            {
                alert.type = "OfflineAlert";
            }
            else if (notification.body.Contains("kWh"))
            {
                alert.type = "EnergyThresholdAlert";
            }
            else if (notification.body.Contains("W"))
            {
                alert.type = "PowerThresholdAlert";
            }

            // The amount is everything after the sign and the one character that follows it. For
            // example, "usage > 500 W" has the sign at index 6, so Remove(0, 8) leaves "500 W" and
            // change becomes the localized word for more.
            if (notification.body.Contains(">"))
            {
                change = more;
                int index = notification.body.IndexOf(">");
                amount = notification.body.Remove(0, index + 2);
            }
            else if (notification.body.Contains("<"))
            {
                change = less;
                int index = notification.body.IndexOf("<");
                amount = notification.body.Remove(0, index + 2);
            }

            // Power alerts name one instant, energy alerts name a span from start to end, and
            // offline alerts give only the start time.
            if (alert.type.Equals("PowerThresholdAlert"))
            {
                notificationMessage = meter + " " + notification.title + ", " +
                                      consumed + " " + change + " " + than + " " + amount + " " + at + " " + startTimeFormatted + ".";
            }
            else if (alert.type.Equals("EnergyThresholdAlert"))
            {
                notificationMessage = meter + " " + notification.title + ", " +
                                      consumed + " " + change + " " + than + " " + amount + " " + from + " " + startTimeFormatted + " " + to + " " + endTimeFormatted + ".";
            }
            else if (alert.type.Equals("OfflineAlert"))
            {
                notificationMessage = meter + " " + notification.title + ", " +
                                      not_sending_data + " " + startTimeFormatted + offlineSuffix + ".";
            }

            return notificationMessage;

        }

        /// <summary>
        /// Shows a blocking progress dialog and requests the registered alerts. The callback then
        /// either fills the list, shows the no-received text or shows the no-registered text. The
        /// progress dialog is dismissed in finally, whatever happens.
        /// </summary>
        public void GetAlertsAndPopulateList(string url)
        {

            ProgressDialog progressDialog = ProgressDialog.Show(this.Context, GetString(Resource.String.loading), GetString(Resource.String.please_wait), true);

            FetchData.GetAsync(url, (response) =>
            {
                try{
                
                    JsonResponseAlerts result = JsonConvert.DeserializeObject<JsonResponseAlerts>(response);
                    registeredAlerts = result.result;

                    // The list is filled only when both the registered and the received alerts are
                    // non-empty. A non-null registered list with nothing received shows
                    // noReceivedAlerts. A null registered list, or an empty one with received
                    // alerts, shows noRegisteredAlerts.
                    if (registeredAlerts != null && registeredAlerts.Count != 0 && MyFirebaseIIDService.receivedAlerts.Count != 0)
                    {
                        Console.WriteLine("number of registered alerts = " + registeredAlerts.Count.ToString());
                        Console.WriteLine("number of received alerts = " + MyFirebaseIIDService.receivedAlerts.Count.ToString());
                        // The adapter wraps the same static receivedAlerts list that the messaging
                        // service's SendNotification fills.
                        notificationsAdapter = new NotificationsAdapter(Activity, MyFirebaseIIDService.receivedAlerts);
                        Console.WriteLine("notificationAdapter Count = " + notificationsAdapter.Count.ToString());
                        UpdateListView();
                        // The newest alert, at index 0, is shown first and highlighted.
                        UpdateTextViews(MyFirebaseIIDService.receivedAlerts[0]);
                        selectedItem = 0;
                        Console.WriteLine("notificationListCount = " + notificationList.Count.ToString());

                        notificationList.ItemClick += (sender, e) =>
                    {
                        // Click positions map straight onto receivedAlerts because the adapter
                        // wraps that same list.
                        UpdateTextViews(MyFirebaseIIDService.receivedAlerts[e.Position]);
                        selectedItem = e.Position;
                        // Redraws the rows so the adapter moves the grey highlight to the clicked
                        // one.
                        notificationsAdapter.NotifyDataSetChanged();
                    };

                    }
                    else if (registeredAlerts != null && MyFirebaseIIDService.receivedAlerts.Count == 0)
                    {
                        notificationMessageTV.Text = noReceivedAlerts;
                    }
                    else
                    {
                        notificationMessageTV.Text = noRegisteredAlerts;
                    }
                }
                catch(Exception ex)
                {
                    // A null receivedAlerts makes the Count checks above throw, so this catch is
                    // where that case gets the no-received text. Other failures, such as JSON that
                    // Json.NET cannot parse, are only logged.
                    if(MyFirebaseIIDService.receivedAlerts == null)
                    {
                        notificationMessageTV.Text = noReceivedAlerts;    
                    }
                    Console.WriteLine(ex);
                }
                finally {
                    progressDialog.Dismiss(); 
                }
            });
        }
    }
}
