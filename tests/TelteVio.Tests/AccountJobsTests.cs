/*
 * Runs each account job as typed runner commands (tap, type, row, dialog, home, network) on a
 * Phone and asserts on the text the runner prints, such as "activity: X  [stack: …]", "dialog:
 * title=… message=…" and "#id \"text\"". A restart is a phone disposed and a new Phone built on
 * the old one's DataFolder, so these tests rely on login state and settings being saved in that
 * folder. Some accounts are registered straight through TestBackend, and one test runs its own
 * backend server so it can stop it. The "Phone" collection keeps these tests from running in
 * parallel with each other.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>Account jobs, each as its user runs it on the device runner against the server replacement.</summary>
    [Collection("Phone")]
    public class AccountJobsTests
    {
        [Fact]
        public void WelcomeLoginAndSignUpButtonsOpenTheirScreens()
        {
            using var phone = new Phone();
            phone.Do("tap loginButton");
            Assert.Equal("LoginActivity", phone.Activity);
            // The first run is ended before the second starts on the same data folder; the using
            // still disposes it again at the end of the method.
            phone.Dispose();
            using var again = new Phone(phone.DataFolder);
            // The first run only opened the login screen and never logged in, so the restart is
            // back on the welcome screen, where signUpButton is shown.
            again.Do("tap signUpButton");
            Assert.Equal("SignUpActivity", again.Activity);
        }

        [Fact]
        public void SignUpAlertsTheServersReasonForADifferingConfirmAndATakenEmail()
        {
            using var phone = new Phone();
            var email = Phone.NewEmail();
            phone.Do("tap signUpButton");
            phone.Do("type signupEmail " + email);
            phone.Do("type loginPassword secret1");
            // The confirm "secret" differs from the password "secret1", so the server refuses and
            // its reason is shown in an alert.
            phone.Do("type signupReenterPassword secret");
            phone.Do("tap signupSignupButton");
            phone.WaitFor("message=\"The password and confirmation password do not match.\"");
            phone.Do("dialog positive");
            // Typing "1" after "secret" is expected to leave the confirm matching "secret1",
            // because the next tap must register.
            phone.Do("type signupReenterPassword 1");
            phone.Do("tap signupSignupButton");
            // The pattern has no closing quote, so it matches the start of the message.
            phone.WaitFor("title=\"Info\" message=\"Account was succefully registetred!");
            phone.Do("dialog positive");
            // The same email is sent again, now already registered, so the server's reason changes
            // to the taken name.
            phone.Do("tap signupSignupButton");
            phone.WaitFor("message=\"Name " + email + " is already taken.\"");
        }

        [Fact]
        public async Task LogInAlertsOnEmptyCredentialsAndOnAWrongPasswordAndDropsTheProgressDialog()
        {
            var email = Phone.NewEmail();
            // The account is registered through the backend, not the sign-up screen, so this test
            // covers only the login screen.
            await TestBackend.Webhook("/api/Account/Register", ("Email", email), ("Password", "secret1"), ("ConfirmPassword", "secret1"));
            using var phone = new Phone();
            phone.Do("tap loginButton");
            phone.Do("type username " + email);
            // With the password still empty, the app alerts without a server round trip, so Screen
            // is enough here and WaitFor is not needed.
            phone.Do("tap submitbutton");
            Assert.Contains("dialog: title=\"Missing details\"", phone.Screen());
            phone.Do("dialog positive");
            // secret2 is not the registered secret1, so the server answers with a wrong-password
            // failure.
            phone.Do("type password secret2");
            phone.Do("tap submitbutton");
            phone.WaitFor("dialog: title=\"Login failed\" message=\"Wrong email or password.\"");
            phone.Do("dialog positive");
            var screen = phone.Screen();
            Assert.StartsWith("activity: LoginActivity", screen);
            // After the failure alert is dismissed, no line with "dialog" may remain, which also
            // rules out a leftover "progress dialog:" line.
            Assert.DoesNotContain("dialog", screen);
        }

        [Fact]
        public void AfterALoginARestartLandsOnTheMainScreenWithoutTyping()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            phone.Dispose();
            using var again = new Phone(phone.DataFolder);
            // WaitFor is used because the saved login is sent to the server before MainActivity
            // opens.
            again.WaitFor("activity: MainActivity");
        }

        [Fact]
        public void ForgotPasswordShowsTheCheckYourMailDialogAndReturnsToLogin()
        {
            using var phone = new Phone();
            phone.Do("tap loginButton");
            phone.Do("tap forgotbutton");
            // The test expects the check-your-mail dialog for this address, which this test never
            // registers.
            phone.Do("type ForgotUsernameEditText someone@example.com");
            phone.Do("tap SendButton");
            phone.WaitFor("Please check your mail");
            phone.Do("dialog positive");
            // The stack must hold only LoginActivity, so the forgot-password screen has to be
            // closed and not left under it.
            Assert.StartsWith("activity: LoginActivity  [stack: LoginActivity]\n", phone.Screen());
        }

        [Fact]
        public void LogOutAsksThenShowsOneLoginScreenAndARestartDoesNotLogIn()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            // The toolbar's Up button opens the screen where logoutButton is shown; the runner's
            // home command refuses when no Up button is shown.
            phone.Do("home");
            phone.Do("tap logoutButton");
            Assert.Contains("message=\"Do you want to log out?\"", phone.Screen());
            phone.Do("dialog positive");
            // Exactly one LoginActivity in the stack, so logging out must not stack a second login
            // screen over an older one.
            Assert.StartsWith("activity: LoginActivity  [stack: LoginActivity]\n", phone.Screen());
            phone.Dispose();
            using var again = new Phone(phone.DataFolder);
            var screen = again.Screen();
            Assert.StartsWith("activity: LoginActivity", screen);
            // After a logout, the restart must neither log in by itself nor show an alert.
            Assert.DoesNotContain("dialog", screen);
        }

        [Fact]
        public void ChangePasswordRefusesAWrongCurrentAndADifferingConfirmThenTheNewOneLogsIn()
        {
            using var phone = new Phone();
            var email = phone.SignUpAndLogIn();
            phone.Do("home");
            phone.Do("row drawerMenuList 0");
            // Each try starts from the account settings screen, which is why every refused try
            // ends with back to return there.
            void Change(string current, string confirm)
            {
                phone.Do("tap account_setting_change_pass_text_button");
                phone.Do("type change_password_current_password_edittext " + current);
                phone.Do("type change_password_new_password_edittext newpass1");
                phone.Do("type change_password_confirm_password_edittext " + confirm);
                phone.Do("tap change_password_button");
            }
            Change("wrong1", "newpass1");
            phone.WaitFor("message=\"The current password is wrong.\"");
            phone.Do("dialog positive");
            phone.Do("back");
            Change("secret1", "newpass2");
            phone.WaitFor("message=\"The new passwords do not match.\"");
            phone.Do("dialog positive");
            phone.Do("back");
            Change("secret1", "newpass1");
            // Only the matching confirm with the right current password returns to
            // AccountSettingsActivity.
            phone.WaitFor("activity: AccountSettingsActivity");
            // A second phone, started without the first one's data folder, has to type the new
            // password, which shows the change reached the server.
            using var other = new Phone();
            other.Do("tap loginButton");
            other.LogIn(email, "newpass1");
            other.WaitFor("activity: MainActivity");
        }

        [Fact]
        public void AccountSettingsShowsLoginBalanceAndLinesAndKeepsItsTogglesOverARestart()
        {
            using var phone = new Phone();
            var email = phone.SignUpAndLogIn();
            var number = phone.BuyLine();
            phone.Do("home");
            phone.Do("row drawerMenuList 0");
            // WaitFor returns the screen text it matched, so the login and line number are checked
            // on that same screen.
            var screen = phone.WaitFor("#account_settings_balance_text_view \"$19.00\"");
            Assert.Contains("#account_settings_txt_login \"" + email + "\"", screen);
            Assert.Contains("#account_settings_number_item_number \"" + number + "\"", screen);
            // Mobile data is expected to be on before the user changes anything.
            Assert.Contains("#account_settings_use_mobile_data_button [checked]", screen);
            phone.Do("row account_settings_table_layout 0");
            Assert.Contains("activity: NumberSettingsActivity", phone.WaitFor("#title_textView \"" + number + "\""));
            phone.Do("back");
            // Auto login and mobile data are both switched off and saved, so the restart must stop
            // at LoginActivity and show mobile data unchecked.
            phone.Do("tap account_settings_auto_login_button");
            phone.Do("tap account_settings_use_mobile_data_button");
            phone.Do("tap account_setting_save_settings");
            phone.Dispose();
            using var again = new Phone(phone.DataFolder);
            Assert.Equal("LoginActivity", again.Activity);
            again.LogIn(email, "secret1");
            again.WaitFor("activity: MainActivity");
            again.Do("home");
            again.Do("row drawerMenuList 0");
            Assert.Contains("#account_settings_use_mobile_data_button [unchecked]", again.Screen());
        }

        [Fact]
        public async Task AServerGoneForGoodIsReportedOnceTheSocketStopsReconnecting()
        {
            // Port 0 lets the system pick a free port; server.Urls then gives the address actually
            // bound, which the phone is pointed at.
            var server = TelteVio.Backend.Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" });
            await server.StartAsync();
            using var phone = new Phone(backendUrl: server.Urls.First());
            phone.SignUpAndLogIn();
            // An already cancelled token tells the host not to wait for a graceful shutdown, so
            // the socket loses the server at once.
            await server.StopAsync(new CancellationToken(true));
            await server.DisposeAsync();
            // Five attempts 5 s apart, then the app gives up and says so.
            phone.WaitFor("message=\"No connection to the server. Check your network and try again.\"", 45);
        }

        [Fact]
        public void OfflineLoginAlertsAndOnMobileDataCallsAndSmsAreRefusedWhileMobileDataIsOff()
        {
            using (var offline = new Phone())
            {
                // With no network at all, the login is expected to alert without reaching a
                // server.
                offline.Do("network none");
                offline.Do("tap loginButton");
                offline.LogIn("someone@example.com", "secret1");
                Assert.Contains("message=\"No internet connection.\"", offline.Screen());
            }
            // Calls and SMS are refused with the same alert text.
            const string refused = "message=\"Mobile data is turned off for TelteVio in Account settings.\"";
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            phone.BuyLine();
            phone.Do("home");
            phone.Do("row drawerMenuList 0");
            // Mobile data is switched off in the app and saved, then the phone is put on mobile
            // data, so the app's own setting is what blocks the call and the message.
            phone.Do("tap account_settings_use_mobile_data_button");
            phone.Do("tap account_setting_save_settings");
            phone.Do("network mobile");
            phone.Do("tap tab_dial");
            phone.Do("tap rLayoutDialpadButton5");
            phone.Do("tap dialNavigationButton2");
            Assert.Contains(refused, phone.Screen());
            phone.Do("dialog positive");
            phone.Do("tap tab_messages");
            phone.Do("tap newMessageButton");
            phone.Do("type conversation_recipientEditText +15559990000");
            phone.Do("type conversation_messageEditText hello");
            phone.Do("tap conversation_sendButton");
            // The SMS send is checked the same way as the call above, right after the tap and
            // without WaitFor.
            Assert.Contains(refused, phone.Screen());
        }
    }
}
