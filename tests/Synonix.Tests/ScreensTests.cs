/*
 * Drives the demo app through five screens opened from the main menu. Each state is read from the
 * text dump that Phone.Do returns after a command, and the tests match view ids, list rows,
 * dialogs and toasts in it. Every test starts with Open, which passes the tour and the demo login
 * before opening a menu item, so the expected rows and activities depend on the demo account's
 * data. Steps within a test run in order and build on the dialog or list left by the previous
 * command.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Synonix.Tests
{
    // Jobs 20-24: the screens opened from the main menu (appliances, training, activity review, facility data, feedback).
    public class ScreensTests : DeviceTest
    {
        /// <summary>
        /// Taps through the tour to the login screen, logs in with the demo button, checks that the
        /// main screen is shown, then opens the given menu entry and returns that screen's dump.
        /// </summary>
        string Open(string item)
        {
            Phone.Do("tap nextButton");
            Assert.StartsWith("== MainActivity", (string)Phone.Do("tap buttonDemo"));
            return Phone.Do("menu " + item);
        }

        // an appliance list row: its icon glyph, its label
        static string Row(int n, string label) => n + ": \"\\S* " + label + " ›\"";

        [Fact]
        public void ApplianceListOpensTheTappedAppliancesDetailsToEditSaveAndDelete()
        {
            string s = Open("applianceList");
            Assert.Matches(Row(8, "Washing machine"), s);
            // The info button opens a message dialog, and back closes it before the rows are
            // tapped.
            Assert.Contains("message \"Add your appliances here", (string)Phone.Do("tap info_btn"));
            Phone.Do("back");
            s = Phone.Do("tap applianceIconRow 3"); // the icon and the more-info button of a row open that row's appliance
            Assert.Contains("inputLabel EditText \"Dishwasher\"", s);
            Assert.Contains("6: \"C\"", s); // the efficiency classes are upper case
            Phone.Do("tap applianceDetailsExitBtn");
            // After the exit button closes the first dialog, the more-info button of row 2 opens
            // its appliance, Backoven, for editing.
            Assert.Contains("inputLabel EditText \"Backoven\"", (string)Phone.Do("tap moreInfoButton 2"));
            Phone.Do("type inputLabel Oven");
            Assert.Contains("saveApplianceDetailsBtn Button \"Save\"\n", (string)Phone.Do("type inputModel X1")); // the label is checked when it loses focus
            s = Phone.Do("tap saveApplianceDetailsBtn");
            Assert.Contains("message \"Your changes will be saved after the upload.\"", s);
            // Saving shows a message while the list row 2 already carries the new label.
            Assert.Matches(Row(2, "Oven"), s);
            // Back closes only the message, so the details dialog stays open and the next steps
            // edit the same appliance.
            Phone.Do("back");
            Phone.Do("type inputLabel \"\"");
            s = Phone.Do("type inputModel X2");
            // An empty label, checked when focus moves to the model field, raises a toast and
            // disables Save.
            Assert.Contains("toast: Please enter a label.", s);
            Assert.Contains("saveApplianceDetailsBtn Button \"Save\" disabled", s);
            Assert.Contains("message \"Do you want to delete Oven?\"", (string)Phone.Do("tap btnDeleteAppliance"));
            // Confirming the deletion closes every dialog, and row 2 then holds the next
            // appliance, Dishwasher.
            s = Phone.Do("dialog positive");
            Assert.DoesNotContain("-- dialog", s);
            Assert.Matches(Row(2, "Dishwasher"), s);
            s = Phone.Do("tap AddApplianceBtn");
            // The add button opens an empty form with the first category selected.
            Assert.Contains("inputLabel EditText \"\" hint \"Label\"", s);
            Assert.Contains("spCategory Spinner selected 0", s);
            // Fills and saves the new appliance; the final back dismisses the save message.
            foreach (var c in new[] { "type inputBrand Bosch", "type inputLabel Heater", "type inputModel M1", "pick spCategory 18", "pick spYearOfPurchase 3", "pick applianceEfficiency 2", "tap saveApplianceDetailsBtn", "back" }) Phone.Do(c);
            // Closing the form returns to the list, where the new appliance is expected at row 8.
            Assert.Matches(Row(8, "Heater"), (string)Phone.Do("tap applianceDetailsExitBtn"));
            Assert.Contains("applianceEfficiency Spinner selected 2", (string)Phone.Do("tap moreInfoButton 8")); // the saved efficiency class
        }

        [Fact]
        public void TrainingCountsOnTheCircleResetsAddsANewApplianceAndExits()
        {
            string s = Open("trainAppliance");
            // Start stays disabled until an appliance is picked from the spinner.
            Assert.Contains("startStopBtn Button \"Start\" disabled", s);
            Assert.Contains("startStopBtn Button \"Start\"\n", (string)Phone.Do("pick appliancesListSP 2"));
            // Start begins the count on a circle of 60, at 0.
            Assert.Contains("circular_progress CircularProgressIndicator progress 0/60", (string)Phone.Do("tap startStopBtn"));
            // After 2.5 seconds the progress must fall between 2 and 6, a range that leaves room
            // for timing differences.
            Assert.Matches("circular_progress CircularProgressIndicator progress [2-6]/60", (string)Phone.Do("wait 2500"));
            // Reset removes the circle and disables itself.
            s = Phone.Do("tap resetBtn");
            Assert.DoesNotContain("circular_progress", s);
            Assert.Contains("resetBtn Button \"Reset\" disabled", s);
            // a new appliance: the one saved in the details dialog is the one in the list
            Assert.Contains("spCategory Spinner selected 0", (string)Phone.Do("pick appliancesListSP 10"));
            // Entry 10 opened the details form for a new appliance; these steps fill it before it
            // is saved.
            foreach (var c in new[] { "type inputBrand Bosch", "type inputLabel Heater", "type inputModel M1", "pick spCategory 18", "pick spYearOfPurchase 3" }) Phone.Do(c);
            Assert.Contains("message \"Your changes will be saved", (string)Phone.Do("tap saveApplianceDetailsBtn"));
            Phone.Do("back");
            Phone.Do("tap applianceDetailsExitBtn");
            // The exit button leaves training for the main screen.
            Assert.StartsWith("== MainActivity", (string)Phone.Do("tap exitBtn"));
            Assert.Matches("tv_live_consumption TextView \"\\d+ W\"", (string)Phone.Do("wait 6000")); // the main screen polls live data again
            // The appliance saved from training is listed at row 9 of the appliance list.
            Assert.Matches(Row(9, "Heater"), (string)Phone.Do("menu applianceList"));
            Phone.Do("back");
            Assert.Contains("startStopBtn Button \"Start\" disabled", (string)Phone.Do("menu trainAppliance")); // reopened, no appliance is chosen
        }

        [Fact]
        public void ActivityReviewListsTheLastDayAndEditsAnActivity()
        {
            string s = Open("activityReview");
            Assert.Contains("0: \"06:30 - 07:00 Boiler ✎\"", s);
            // Finds the Backoven row's index by its text and uses that index to tap the row's edit
            // button.
            var row = Regex.Match(s, "(\\d+): \"12:00 - 12:45 Backoven ✎\"");
            Assert.True(row.Success, s);
            s = Phone.Do("tap awesomeEditButton " + row.Groups[1].Value);
            // The edit dialog holds the activity's begin and end times.
            Assert.Contains("editTextBED2 EditText \"12:00\"", s);
            Assert.Contains("editTextED4 EditText \"12:45\"", s);
            Assert.Contains("9: \"Washing machine\"", s);
            Assert.Matches("spinnerActivityED Spinner selected 3\n *0: \"[^\"]*\"\n *1: \"Elon's car\"\n *2: \"Microwave\"\n *3: \"Backoven\"", s); // the activity's appliance
            // The close button ends the dialog, then the exit button returns to the main screen.
            Assert.DoesNotContain("-- dialog", (string)Phone.Do("tap awesomeCloseButtonActivity"));
            Assert.StartsWith("== MainActivity", (string)Phone.Do("tap exitBtnFB2"));
        }

        [Fact]
        public void FacilityTypeShowsItsRowsCountersStayAtOneOrMoreAndInfoPopUpsOpen()
        {
            // Before a facility type is picked, the room counter is not shown.
            string s = Open("facilityData");
            Assert.DoesNotContain("editNoOfRoomsLayout", s);
            // Type 1 shows the people counter, starting at 1, and hides the business fields.
            s = Phone.Do("pick editfacilityTypeSpinner 1");
            Assert.Contains("edit_PersonCountView TextView \"1\"", s);
            Assert.DoesNotContain("editBusinessTypeLayout", s);
            // The room count after two adds and one delete must be 2, which a counter starting at
            // 1 gives: 1 + 2 − 1 = 2.
            Phone.Do("tap editAddRoom");
            Phone.Do("tap editAddRoom");
            Assert.Contains("editRoomCountView TextView \"2\"", (string)Phone.Do("tap editDeleteRoom"));
            // Deleting a person at 1 still leaves 1, the counter's lower bound.
            Assert.Contains("edit_PersonCountView TextView \"1\"", (string)Phone.Do("tap editDeletePerson"));
            // Type 2 swaps the people counter for the business-type spinner.
            s = Phone.Do("pick editfacilityTypeSpinner 2");
            Assert.Contains("editBusinessTypeSpinner Spinner", s);
            Assert.DoesNotContain("editNoOfPeopleLayout", s);
            Assert.Contains("editEfficiencySpinner Spinner selected 4", (string)Phone.Do("pick editEfficiencySpinner 4"));
            // Each info button opens a dialog with its own text, and back closes it before the
            // next one is tapped.
            foreach (var (b, m) in new[] { ("editFacilityInfoButton", "a home or a business"), ("editHotWaterInfoButton", "hot water is made"),
                ("editEfficiencyInfoButton", "energy certificate"), ("editPrevConsumptionInfoButton", "of the previous year") })
            {
                Assert.Contains(m, (string)Phone.Do("tap " + b));
                Assert.DoesNotContain("-- dialog", (string)Phone.Do("back"));
            }
            // With no dialog left open, back leaves facility data for the main screen.
            Assert.StartsWith("== MainActivity", (string)Phone.Do("back"));
        }

        [Fact]
        public void FeedbackWithoutAnActivityAsksForContainerAndAppliance()
        {
            string s = Open("feedback");
            Assert.StartsWith("== FeedbackActivity", s);
            // With no activity chosen, the feedback screen starts with both the container and
            // appliance spinners at their first entry and shows no segment position.
            Assert.Contains("containerSelectionSpinner Spinner selected 0", s);
            Assert.Contains("ApplianceNameSpinner Spinner selected 0", s);
            Assert.Contains("1: \"Elon's car\"", s);
            Assert.DoesNotContain("segmentPosition", s);
            // Cancel leaves no dialog open.
            Assert.DoesNotContain("-- dialog", (string)Phone.Do("tap CancelButton"));
        }
    }
}
