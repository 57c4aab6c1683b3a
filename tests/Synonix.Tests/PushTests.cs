/*
 * Checks push handling: pop-ups, the stored message list, and device registration at the test
 * server. The tests send push and launch commands through `Phone` and read the screens back. They
 * then compare the app's saved files (the instance-ID file and the notification preferences) with
 * the server's `/state` JSON. Every test logs in first, either as a real user or as the demo user,
 * because registration and the notice texts depend on that account.
 */
using System.IO;
using System.Net.Http;
using Xunit;

namespace Synonix.Tests
{
    public class PushTests : DeviceTest
    {
        /// <summary>
        /// One client is shared by every `State` call in this class.
        /// </summary>
        static readonly HttpClient http = new HttpClient();
        /// <summary>
        /// Blocks on the server's `/state` dump, which holds the registered devices as JSON.
        /// </summary>
        static string State() => http.GetStringAsync(TestServer.Url + "/state").Result;
        string IidFile => Path.Combine(DataDir, "firebase_iid.txt");

        /// <summary>
        /// Defaults to the first user, who has alerts set up; the assertion makes any failed login
        /// stop the test here.
        /// </summary>
        void LogIn(string user = "anna.berg@example.org", string password = "Sonne2024")
        {
            Phone.Do("tap nextButton");
            Phone.Do("type etUserID " + user);
            Phone.Do("type etPasswort " + password);
            Assert.StartsWith("== MainActivity", (string)Phone.Do("tap buttonLogIn"));
        }

        [Fact]
        public void PushedMessagesPopUpAndFillTheListNewestFirst()
        {
            LogIn();
            // The command ends at `google.sent_time=`, so each call appends its own send time:
            // 5000 and 5800 are 800 ms apart.
            const string power = "push gcm.notification.title=\"Wohnung Berg\" gcm.notification.body=\"Wohnung Berg consumed > 3000 W\" uuid=u-1 startTime=1717236000000 endTime=1717236300000 google.sent_time=";
            // The pop-up text is the notification title and body joined by a space.
            Assert.Contains("notificationMessage TextView \"Wohnung Berg Wohnung Berg consumed > 3000 W\"", (string)Phone.Do(power + "5000"));
            Phone.Do("tap ok_button");
            Assert.DoesNotContain("notificationMessage", (string)Phone.Do(power + "5800")); // the same message within a second
            const string offline = "push uuid=u-2 title=\"PV-Anlage Berg\" body=\"PV-Anlage Berg is offline\" startTime=1717239600000 endTime=1717239600000 google.sent_time=";
            Phone.Do(offline + "7000");
            Phone.Do(offline + "7500"); // a data-only repeat within a second is dropped too: the list below holds it once

            // The list opens on its newest entry, whose detail text is built from the meter name
            // rather than the pushed body.
            string screen = Phone.Do("tap show_button");
            Assert.Contains("notification_title TextView \"PV-Anlage Berg is offline\"", screen);
            Assert.Contains("notification_message TextView \"Meter PV-Anlage Berg, has not sent data since ", screen);
            // Rows read "time - title - body", newest first, and `exit_button` follows the second
            // row directly, which proves both repeats were dropped.
            Assert.Matches("\n *0: \"[^\"]* - PV-Anlage Berg - PV-Anlage Berg is offline\"\n *1: \"[^\"]* - Wohnung Berg - Wohnung Berg consumed > 3000 W\"\n *exit_button", screen);
            // Picking row 1 shows the older power message with its threshold wording.
            Assert.Contains("notification_message TextView \"Meter Wohnung Berg, consumed more than 3000 W at ", (string)Phone.Do("pick notiifcationsList 1"));
        }

        [Fact]
        public void TappedMessageIsStoredWithItsIdAndShown()
        {
            LogIn();
            // The app is restarted first, so the launch below arrives at a logged-in main screen.
            Assert.StartsWith("== MainActivity", Restart()); // the app closed; saved credentials log in again
            // `launch` with a `google.message_id` plays the role of a tapped notification opening
            // the app.
            string screen = Phone.Do("launch google.message_id=m-2 uuid=u-2 title=\"PV-Anlage Berg\" body=\"PV-Anlage Berg is offline\" startTime=1717239600000 endTime=1717239600000");

            Assert.Contains("notificationMessage TextView \"PV-Anlage Berg PV-Anlage Berg is offline\"", screen);
            // The tapped message is saved under its `uuid` in the notification preferences.
            Assert.Contains("\"uuid\":\"u-2\"", File.ReadAllText(Path.Combine(DataDir, "shared_prefs", "StoreNotifications.preferences.xml")));
            Assert.Matches("\n *0: \"[^\"]* - PV-Anlage Berg - PV-Anlage Berg is offline\"\n *exit_button", (string)Phone.Do("tap show_button"));
        }

        [Fact]
        public void LoginAndNewTokenRegisterTheDevice()
        {
            LogIn();
            var iid = File.ReadAllLines(IidFile);
            // Logging in registers this device's token and ID under the app's own package ID.
            Assert.Contains("\"deviceToken\":\"" + iid[1] + "\",\"deviceId\":\"" + iid[0] + "\",\"applicationId\":\"com.synonix.mobile\"", State());
            Assert.Contains("notification_message TextView \"No notifications received yet.\"", (string)Phone.Do("menu notifications"));

            // `token` makes the app receive a new token; the lines below check that the server
            // replaced the old one rather than adding a second entry.
            Phone.Do("token");
            var token = File.ReadAllLines(IidFile)[1];
            var state = State();
            Assert.NotEqual(iid[1], token);
            Assert.Contains("\"deviceToken\":\"" + token + "\",\"deviceId\":\"" + iid[0] + "\"", state);
            Assert.DoesNotContain(iid[1], state);
        }

        [Fact]
        public void UserWithoutAlertsSeesTheNoAlertsTextForAStoredMessage()
        {
            LogIn("jonas.weber@example.org", "Wind2024");
            // A data-only push with a send time is stored even for a user without alerts.
            Phone.Do("push uuid=u-3 title=\"Einfamilienhaus Strom\" body=\"Einfamilienhaus Strom is offline\" startTime=1717239600000 endTime=1717239600000 google.sent_time=7000");
            Assert.Contains("notification_message TextView \"No alerts are set up for your meters.\"", (string)Phone.Do("tap show_button"));
        }

        [Fact]
        public void DemoUserSeesTheNotForDemoTextAndIsNotRegistered()
        {
            Phone.Do("tap nextButton");
            Phone.Do("tap buttonDemo");
            Assert.Contains("notification_message TextView \"Notifications are not available for the demo account.\"", (string)Phone.Do("menu notifications"));
            // The demo account either never wrote an ID file or its ID is absent from the server
            // state.
            Assert.True(!File.Exists(IidFile) || !State().Contains(File.ReadAllLines(IidFile)[0]));
        }
    }
}
