/*
 * Drives the app through its first start, login, demo login, update check and rating pop-up,
 * reading back its screens and the preference files it writes. The tests get screens from
 * `Phone.Do` command strings and from `Restart`, and check them by their text. Some tests seed or
 * read files in `DataDir` around those calls. `StartAs` swaps `Phone` for an instance under
 * another package name on the same data folder, so whatever the first instance saved, such as a
 * login, carries over.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Synonix.Tests
{
    /// <summary>Jobs 1-5 (issue 7): start, log in, demo login, update check, rating pop-up.</summary>
    public class LoginTests : DeviceTest
    {
        const string Anna = "anna.berg@example.org";

        /// <summary>
        /// Taps past the first screen, fills both fields and taps login, returning the screen that
        /// follows so callers can check where the login led.
        /// </summary>
        string LogIn(string user, string password)
        {
            Phone.Do("tap nextButton");
            Phone.Do("type etUserID " + user);
            Phone.Do("type etPasswort " + password);
            return Phone.Do("tap buttonLogIn");
        }

        // The same phone under another package name (the device's package option), on the same data folder.
        string StartAs(string package)
        {
            // The running instance is stopped before its replacement starts on the same `DataDir`.
            Phone.Stop();
            // Finds a public `Start` method on `Phone`'s runtime type by reflection and calls it
            // with a null target, so `Start` must be static; the instance it returns replaces
            // `Phone`.
            Phone = ((object)Phone).GetType().GetMethod("Start").Invoke(null, new object[] { DataDir, package });
            return Phone.Screen();
        }

        /// <summary>
        /// Reads one of the app's shared-preference XML files by name, without the extension.
        /// </summary>
        string Prefs(string name) => File.ReadAllText(Path.Combine(DataDir, "shared_prefs", name + ".xml"));

        /// <summary>
        /// Overwrites the feedback preferences with the given launch counter and an unfrozen flag;
        /// with 14 the next restart is the fifteenth start, which shows the rating pop-up.
        /// </summary>
        void WriteFeedback(int counter) => File.WriteAllText(Path.Combine(DataDir, "shared_prefs", "Feedback.preferences.xml"),
            "<map><int name=\"LaunchCounter\" value=\"" + counter + "\" /><boolean name=\"FeedbackFrozen\" value=\"false\" /></map>");

        [Fact]
        public void RestartWithSavedLoginOpensMainScreen()
        {
            LogIn(Anna, "Sonne2024");

            // The restart finds the saved login and goes straight to the main screen, listing the
            // user's first container.
            string screen = Restart();

            Assert.StartsWith("== MainActivity", screen);
            Assert.Contains("0: \"Wohnung Berg\"", screen);
        }

        [Fact]
        public void LogInIgnoresEmptyFieldsRejectsWrongPasswordAndOpensUsersContainers()
        {
            Phone.Do("tap nextButton");
            // With both fields empty, the tap leaves the login screen in place.
            string screen = Phone.Do("tap buttonLogIn");
            Assert.StartsWith("== LogIn", screen);
            Phone.Do("type etUserID " + Anna);
            screen = Phone.Do("tap buttonLogIn");
            Assert.StartsWith("== LogIn", screen);
            // A user name alone also stays on the login screen, and no error dialog opens.
            Assert.DoesNotContain("-- dialog", screen);

            Phone.Do("type etPasswort wrong");
            screen = Phone.Do("tap buttonLogIn");
            Assert.Contains("title \"Invalid user name or password.\"", screen);
            screen = Phone.Do("dialog positive");
            Assert.StartsWith("== LogIn", screen);
            // Closing the error dialog empties the user field, so the user name is typed again
            // below.
            Assert.Contains("etUserID EditText \"\"", screen);

            Phone.Do("type etUserID " + Anna);
            Phone.Do("type etPasswort Sonne2024");
            screen = Phone.Do("tap buttonLogIn");
            Assert.StartsWith("== MainActivity", screen);
            Assert.Contains("0: \"Wohnung Berg\"", screen);
            Assert.Contains("1: \"PV-Anlage Berg\"", screen);
            // A good login stores the user name in the login preferences.
            Assert.Contains("<string name=\"UserID\">" + Anna + "</string>", Prefs("LogIn.preferences"));
        }

        [Fact]
        public void DemoLoginOpensDemoContainersWithoutSavingThem()
        {
            Phone.Do("tap nextButton");
            string screen = Phone.Do("tap buttonDemo");

            Assert.StartsWith("== MainActivity", screen);
            Assert.Contains("7: \"Quartier Sonnenhof\"", screen);
            // Takes the quoted name from each indented "index: name" row, in screen order, so
            // `rows[7]` is the eighth container.
            var rows = Regex.Matches(screen, "\n +\\d+: (\".*\")").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(rows.Count, rows.Distinct().Count()); // each container by its own name
            // The demo login is not saved, so a restart lands on the login form again.
            Assert.StartsWith("== LogIn", Restart());

            // Another edition sends its own demo password.
            StartAs("de.dratafen.energiecockpit");
            // The other package's demo login must list the same eighth container name seen above.
            Assert.Contains(rows[7], (string)Phone.Do("tap buttonDemo"));
        }

        // data.json: de.vellario.jalmefen 2.5.0 (MINOR), de.zalterio.mobile 3.0.0 (MAJOR); the app is 2.4.0.
        [Fact]
        public void UpdateCheckShowsMinorAndMajorDialogs()
        {
            LogIn(Anna, "Sonne2024");

            // The saved login carries over to the new package, which opens on the minor-update
            // dialog.
            string screen = StartAs("de.vellario.jalmefen");
            Assert.Contains("title \"A new version of the app is available.\"", screen);
            Assert.Contains("button neutral \"OK\"", screen);
            // The minor dialog's only way out is its neutral OK, which leaves the main screen
            // usable.
            Assert.StartsWith("== MainActivity", (string)Phone.Do("dialog neutral"));

            screen = StartAs("de.zalterio.mobile");
            Assert.Contains("button positive \"Update\"", screen);
            // The major update has no neutral button, so it cannot simply be dismissed.
            Assert.DoesNotContain("button neutral", screen);
            // Update opens a market intent for the package being run.
            Assert.Contains("dat=market://details?id=de.zalterio.mobile", (string)Phone.Do("dialog positive"));
        }

        [Fact]
        public void RatingPopUpOnFifteenthStartAndItsButtons()
        {
            LogIn(Anna, "Sonne2024");
            WriteFeedback(14);
            Assert.Contains("title \"Do you like the app?\"", Restart());
            // The negative button here is "Rate now" and opens the market page of the app's own
            // package.
            Assert.Contains("dat=market://details?id=com.synonix.mobile", (string)Phone.Do("dialog negative")); // Rate now
            // Rating sets the counter to -1 and freezes feedback, so the next restart below shows
            // no pop-up.
            Assert.Contains("\"LaunchCounter\" value=\"-1\" />\n  <boolean name=\"FeedbackFrozen\" value=\"true\"", Prefs("Feedback.preferences"));
            Assert.StartsWith("== MainActivity", Restart());

            WriteFeedback(14);
            Restart();
            Assert.StartsWith("== MainActivity", (string)Phone.Do("dialog neutral")); // Remind me later: -1, then counted again
            // "Remind me later" leaves feedback unfrozen, and the counter reads 0 after this start
            // is counted.
            Assert.Contains("\"LaunchCounter\" value=\"0\" />\n  <boolean name=\"FeedbackFrozen\" value=\"false\"", Prefs("Feedback.preferences"));

            WriteFeedback(14);
            Restart();
            Assert.StartsWith("== MainActivity", (string)Phone.Do("dialog positive")); // No, thanks
            // "No, thanks" also resets the counter, but freezes feedback.
            Assert.Contains("\"LaunchCounter\" value=\"0\" />\n  <boolean name=\"FeedbackFrozen\" value=\"true\"", Prefs("Feedback.preferences"));
        }
    }
}
