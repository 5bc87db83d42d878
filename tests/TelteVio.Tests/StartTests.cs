/*
 * Checks a first run: the splash screen gives way to the welcome screen, and signing up and
 * logging in reaches the home tab with its get-number button.
 */
using Xunit;

namespace TelteVio.Tests
{
    [Collection("Phone")]
    public class StartTests
    {
        [Fact]
        public void FirstRunSignsUpLogsInAndReachesTheHomeTab()
        {
            using var phone = new Phone();
            Assert.Contains("activity: SplashActivity", phone.FirstScreen);
            Assert.Equal("WelcomeActivity", phone.Activity);
            phone.SignUpAndLogIn();
            var screen = phone.Screen();
            Assert.Contains("#title_textView \"Home\"", screen);
            Assert.Contains("#getNewNumberButton", screen);
        }
    }
}
