using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Synonix.Tests
{
    public class MenuTests : DeviceTest
    {
        const string Anna = "anna.berg@example.org";

        void LogIn()
        {
            Phone.Do("tap nextButton");
            Phone.Do("type etUserID " + Anna);
            Phone.Do("type etPasswort Sonne2024");
            Assert.StartsWith("== MainActivity", (string)Phone.Do("tap buttonLogIn"));
        }

        static string State() { using var http = new HttpClient(); return http.GetStringAsync(TestServer.Url + "/state").Result; }
        string DeviceId => File.ReadAllLines(Path.Combine(DataDir, "firebase_iid.txt"))[0];

        static void AssertEmptyLoginForm(string screen)
        {
            Assert.StartsWith("== LogIn", screen);
            Assert.Contains("etUserID EditText \"\"", screen);
            Assert.Contains("etPasswort EditText \"\"", screen);
        }

        // Job 14: the opt-out is confirmed, stored and sent; the menu then offers the opt-in, which is sent too.
        [Fact]
        public void AnalyticsChoiceIsStoredSentAndTurnsTheMenuItem()
        {
            LogIn();
            Assert.Contains("title \"Stop sending usage data\"", (string)Phone.Do("menu collectAnalytics"));
            Assert.Contains("ANALYTICS_OPTOUT", (string)Phone.Do("dialog positive"));
            Assert.Contains("\"" + Anna + "\":false", State());
            Assert.Contains("name=\"CollectAnalytics\" value=\"false\"", File.ReadAllText(Path.Combine(DataDir, "shared_prefs", "LogIn.preferences.xml")));

            Assert.Contains("title \"Send usage data\"", (string)Phone.Do("menu collectAnalytics"));
            Phone.Do("dialog positive");
            Assert.Contains("\"" + Anna + "\":true", State());
        }

        // Job 15: refresh logs in again with the saved credentials; logout (after a cancel) deregisters the device,
        // shows an empty login form, and a restart does not log in again.
        [Fact]
        public void RefreshLogsInAgainAndLogoutDeregistersAndForgetsTheUser()
        {
            LogIn();
            Assert.Contains("title \"Refresh the session?\"", (string)Phone.Do("menu refresh"));
            Assert.StartsWith("== MainActivity", (string)Phone.Do("dialog positive"));
            Assert.Contains("\"deviceId\":\"" + DeviceId + "\"", State());

            Phone.Do("menu logout");
            Assert.StartsWith("== MainActivity", (string)Phone.Do("dialog negative"));
            Phone.Do("menu logout");
            AssertEmptyLoginForm(Phone.Do("dialog positive"));
            Assert.DoesNotContain(DeviceId, State());

            // The logout cleared LogIn.preferences ("Tour" too): the restart is a first start, tour then login form.
            Assert.StartsWith("== TourActivity", Restart());
            AssertEmptyLoginForm(Phone.Do("tap nextButton"));
        }

        // Job 18: the three tabs show the footer pages, tel:/mailto: go to intents, back returns, sign-out deregisters.
        [Fact]
        public void PrivacyScreenShowsTheFooterPagesAndSignsOut()
        {
            LogIn();
            string screen = Phone.Do("menu priceInformation");
            Assert.Contains("tabs: 0:Imprint* 1:Privacy policy 2:Terms and conditions", screen);
            Assert.Contains("text \"Impressum Synonix GmbH", screen);
            Assert.Contains("act=android.intent.action.CALL dat=tel:+49301234567", (string)Phone.Do("link webViewPrivacy tel:+49301234567"));
            screen = Phone.Do("link webViewPrivacy mailto:info@synonix.example?subject=Hallo");
            Assert.Contains("act=android.intent.action.SEND dat=mailto:info@synonix.example", screen);
            Assert.Contains("android.intent.extra.EMAIL=[info@synonix.example]", screen);
            Assert.Contains("text \"Datenschutzerklärung", (string)Phone.Do("tab 1"));
            Assert.Contains("text \"Nutzungsbedingungen", (string)Phone.Do("tab 2"));
            Assert.StartsWith("== MainActivity", (string)Phone.Do("tap exitBtnPrivacy"));

            Phone.Do("menu priceInformation");
            Assert.Contains("title \"Do you want to log out?\"", (string)Phone.Do("menu MenuSignOut"));
            Assert.Contains("\"deviceId\":\"" + DeviceId + "\"", State());
            AssertEmptyLoginForm(Phone.Do("dialog positive"));
            Assert.DoesNotContain(DeviceId, State());
        }

        // The app against a proxy of the test server that gives its own answer where answer(path) is not null.
        void WithProxy(Func<string, string> answer, Action run)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            using var proxy = new HttpListener();
            proxy.Prefixes.Add(url + "/");
            proxy.Start();
            Task.Run(async () =>
            {
                using var http = new HttpClient();
                while (true)
                {
                    var c = await proxy.GetContextAsync();
                    var path = c.Request.RawUrl;
                    var body = answer(path) ?? await http.GetStringAsync(TestServer.Url + path);
                    c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                    c.Response.Close();
                }
            });
            Environment.SetEnvironmentVariable("SYNONIX_URL", url);
            try // the app reads SYNONIX_URL at its first request
            {
                Restart();
                run();
            }
            finally { Environment.SetEnvironmentVariable("SYNONIX_URL", TestServer.Url); }
        }

        const string ServerDown = "{status:\"error\", reason:\"Server down\"}";

        // A failed getFooterElements still gives the three tabs, the first with the load-error text.
        [Fact]
        public void FailedFooterLoadShowsTheErrorText()
        {
            WithProxy(path => path.Contains("getFooterElements") ? ServerDown : null, () =>
            {
                Phone.Do("tap nextButton");
                Phone.Do("tap buttonDemo");
                string screen = Phone.Do("menu priceInformation");
                Assert.Contains("tabs: 0:Imprint* 1:Privacy policy 2:Terms and conditions", screen);
                Assert.Contains("text \"The page could not be loaded.\"", screen);
            });
        }

        // A rejected deregistration at sign-out is sent again three times, not endlessly.
        [Fact]
        public void RejectedDeregistrationAtSignOutIsResentThreeTimes()
        {
            int sent = 0;
            WithProxy(path =>
            {
                if (!path.Contains("deregisterDevice")) return null;
                Interlocked.Increment(ref sent);
                return ServerDown;
            }, () =>
            {
                LogIn();
                Phone.Do("menu priceInformation");
                Phone.Do("menu MenuSignOut");
                AssertEmptyLoginForm(Phone.Do("dialog positive"));
                Assert.Equal(4, sent);
            });
        }

        // Job 19: the tour from the privacy screen's menu: fourteen pages with the indicator, then the login form.
        [Fact]
        public void TourHasFourteenPagesAndEndsOnTheLoginForm()
        {
            Phone.Do("tap nextButton");
            Assert.StartsWith("== MainActivity", (string)Phone.Do("tap buttonDemo"));
            Phone.Do("menu priceInformation");
            string screen = Phone.Do("menu MenuTour");
            Assert.StartsWith("== TourActivity", screen);
            Assert.Contains("titles CirclePageIndicator", screen);
            Assert.Contains("captionTextView TextView \"Show the chart around your usage.\"", (string)Phone.Do("pick tourPageView 13"));
            Assert.StartsWith("! no page 14", (string)Phone.Do("pick tourPageView 14"));
            AssertEmptyLoginForm(Phone.Do("tap nextButton"));
        }
    }
}
