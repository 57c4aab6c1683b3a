/*
 * Checks a fresh start: the tour shows first, and its next button leads to the login form with
 * user, password, login and demo controls. Text typed into the user field then appears in it.
 */
using Xunit;

namespace Synonix.Tests
{
    public class StartTests : DeviceTest
    {
        [Fact]
        public void FirstStartShowsTheTourThenTheLoginForm()
        {
            Assert.StartsWith("== TourActivity", (string)Phone.Screen());

            string screen = Phone.Do("tap nextButton");

            Assert.StartsWith("== LogIn", screen);
            foreach (var id in new[] { "etUserID EditText", "etPasswort EditText", "buttonLogIn Button", "buttonDemo Button" })
                Assert.Contains(id, screen);
            Assert.Contains("etUserID EditText \"anna.berg@example.org\"", (string)Phone.Do("type etUserID anna.berg@example.org"));
        }
    }
}
