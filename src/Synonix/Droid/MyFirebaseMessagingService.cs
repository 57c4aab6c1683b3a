/*
 * Receives Firebase push messages, merges their notification texts into the data payload, drops a
 * repeat of the last message, and records and shows the rest. OnMessageReceived checks against
 * GlobalState's lastReceivedNotification, which SendNotification overwrites, so the two methods
 * share that record. SendNotification also adds the alert to a JSON list kept in shared
 * preferences and in MyFirebaseIIDService.receivedAlerts. It sets the static alert text before
 * opening the popup that reads it.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Firebase.Messaging;
using System.Collections.Generic;
using com.synonix.shared;
using Newtonsoft.Json;
using Firebase.Analytics;

namespace Synonix.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        // Shared application state. Only its lastReceivedNotification record is used here, to spot
        // repeated messages.
        GlobalState appState = GlobalState.GetInstance();

        const string TAG = "MyFirebaseMsgService";

        // Public static counter that nothing in this class changes. NotificationsFragment resets
        // it to zero when it opens.
        public static int notificationCount;
        // Text of the newest alert, with title and body joined by a space.
        // NotificationPopUpFragment reads it while building its view, so it must be set before
        // that popup is shown.
        public static string alert;

        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);

            IDictionary<string, string> payload = message.Data;

            String title = "";
            String body = "";

            try
            {
                // GetNotification gives no notification part for data-only messages, so these
                // reads can throw. The catch then leaves both texts empty, and the payload alone
                // decides them.
                title = message.GetNotification().Title;
                body = message.GetNotification().Body;
            }
            catch (Exception e)
            {
                Console.WriteLine("Notification Exception = " + e);
            }

            // the message contains a notification & data part
            if (title != "" && body != "")
            {
                // TryAdd keeps a key that already exists, so a title or body already in the data
                // part wins over the notification text.
                payload.TryAdd("title", title);
                payload.TryAdd("body", body);
            }
            // The texts stored with the last notification come from the payload, so the repeat
            // check compares the payload's texts.
            payload.TryGetValue("title", out title);
            payload.TryGetValue("body", out body);

            // only accept 1 notification
            SynonixPushNotification lastNotification = appState.lastReceivedNotification;

            // A message is dropped as a repeat only when its title and body both match the last
            // one and its SentTime is within 1000 milliseconds of it. For example, if the last was
            // sent at 5000 with the same texts, 5800 is dropped and 6200 is shown.
            if (lastNotification == null ||
                lastNotification.title != title ||
                lastNotification.body != body ||
                (message.SentTime - lastNotification.sentTime) > 1000)
            {
                SendNotification(payload, message.SentTime);
            }
        }
        // Create and show a simple notification containing the received FCM message.
        public void SendNotification(IDictionary<string, string> data, long sentTime)
        {
            DNotification notification = new DNotification();

            // A key missing from the payload leaves the matching field null.
            data.TryGetValue("uuid", out notification.uuid);
            data.TryGetValue("startTime", out notification.startTime);
            data.TryGetValue("endTime", out notification.endTime);
            data.TryGetValue("title", out notification.title);
            data.TryGetValue("body", out notification.body);

            // The repeat record is updated before anything below can fail, so a message whose
            // display throws still counts for the repeat check.
            if (appState.lastReceivedNotification == null)
            {
                appState.lastReceivedNotification = new SynonixPushNotification();
            }

            data.TryGetValue("startTime", out appState.lastReceivedNotification.startTime);
            data.TryGetValue("title", out appState.lastReceivedNotification.title);
            data.TryGetValue("body", out appState.lastReceivedNotification.body);
            appState.lastReceivedNotification.sentTime = sentTime;

            try
            {
                //getting the alerts
                ISharedPreferences prefs = MainActivity.appContext.GetSharedPreferences("StoreNotifications.preferences", FileCreationMode.Private);
                var prefEditor = prefs.Edit();

                // A missing or empty stored value starts a fresh list. Otherwise the saved JSON is
                // loaded, so the new alert joins the full history.
                if (prefs.GetString("SynonixAlerts", "").Equals(""))
                {
                    MyFirebaseIIDService.receivedAlerts = new List<DNotification>();
                }
                else
                {
                    string receivedAlertsJson = prefs.GetString("SynonixAlerts", "");
                    MyFirebaseIIDService.receivedAlerts = JsonConvert.DeserializeObject<List<DNotification>>(receivedAlertsJson);
                }

                // Inserting at index 0 keeps the list newest first, which the notifications list
                // shows at the top and selects by default.
                MyFirebaseIIDService.receivedAlerts.Insert(0, notification);

                //saving the alert in the shared prefereces
                string receivedAlerts = JsonConvert.SerializeObject(MyFirebaseIIDService.receivedAlerts);

                // Clear removes every key in this preferences file before the list is written
                // back, so the file holds only SynonixAlerts.
                prefEditor.Clear();
                prefEditor.PutString("SynonixAlerts", receivedAlerts);
                prefEditor.Commit();

                //alert -> the purpose of the sent alert
                alert = notification.title + " " + notification.body;

                //showing a dialog containing the received alert
                Android.App.FragmentTransaction transaction = MainActivity.mainFragmentManager.BeginTransaction();
                NotificationPopUpFragment notificationsDialog = new NotificationPopUpFragment();
                notificationsDialog.Show(transaction, "Dialog Fragment");
            }

            catch (Exception e)
            {
                // Any failure in loading, saving or showing is only logged, and the message is not
                // tried again.
                Console.WriteLine("exception displaying notification = " + e);
            }
        }
    }
}
