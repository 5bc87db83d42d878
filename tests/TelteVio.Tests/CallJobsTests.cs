/*
 * Exercises call handling end to end through the Phone driver: each test starts an app instance,
 * signs up, buys lines and acts on the UI with text commands such as tap, longtap, pick, type and
 * dialog, then checks the dumped screen, current activity and app log. Incoming calls are placed
 * through TestBackend webhooks, whose reply text holds the call's CA sid. The Phone collection
 * runs these tests one at a time. A Phone built on an existing DataFolder restarts the app with
 * its stored state, which the expiry and missed-call tests rely on.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>Call jobs: dial tab, placing a call, incoming and missed calls, the calls tab, voice token refresh.</summary>
    [Collection("Phone")]
    public class CallJobsTests
    {
        /// <summary>
        /// Posts the webhook that places an incoming call and returns the reply body; one test cuts
        /// the call sid from it.
        /// </summary>
        static Task<string> Call(string from, string to) => TestBackend.Webhook("/webhook/call", ("From", from), ("To", to));

        /// <summary>
        /// Taps one keypad button per character, so only single-character keys such as digits can
        /// be dialled here; dialNavigationButton2 then starts the call.
        /// </summary>
        static void Dial(Phone phone, string keys)
        {
            phone.Do("tap tab_dial");
            foreach (var key in keys) phone.Do("tap rLayoutDialpadButton" + key);
            phone.Do("tap dialNavigationButton2");
        }

        [Fact]
        public void DialTabTypesKeysClearsSwitchesTheLineAndTakesAPickedContact()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            var lines = new[] { phone.BuyLine(), phone.BuyLine() };
            phone.LoadContacts("Alice Smith: +15551110001\n");
            phone.Do("tap tab_dial");
            // 1, 9, Star and Pound type "19*#"; the long tap on 0 adds "+", the tap adds "0", and
            // dialNavigationButton3 removes that last character, leaving "19*#+".
            foreach (var key in new[] { "1", "9", "Star", "Pound" }) phone.Do("tap rLayoutDialpadButton" + key);
            phone.Do("longtap rLayoutDialpadButton0");
            phone.Do("tap rLayoutDialpadButton0");
            phone.Do("tap dialNavigationButton3");
            var screen = phone.Screen();
            Assert.Contains("#dialTextView \"19*#+\"", screen);
            // Each keypad button shows its digit and letters, checked on 9.
            Assert.Matches("#rLayoutDialpadButton9\\s+TextView \\S+ \"9\"\\s+TextView \\S+ \"WXYZ\"", screen);
            // Which of the two lines shows first is not fixed, so it is read from the screen; the
            // arrow must then show the other.
            var shown = lines.Single(l => screen.Contains("#lineItemText \"" + l + "\""));
            phone.Do("tap nextArrowButton");
            var other = lines.Single(l => l != shown);
            Assert.Contains("#lineItemText \"" + other + "\"", phone.Screen());
            // dialNavigationButton1 opens the contact picker; pick 0 takes the only loaded contact
            // and fills in its number and name.
            phone.Do("tap dialNavigationButton1");
            phone.Do("pick 0");
            screen = phone.Screen();
            Assert.Contains("#dialTextView \"+15551110001\"", screen);
            Assert.Contains("#dialTextNameView \"Alice Smith\"", screen);
            phone.Do("tap dialNavigationButton2");
            // The call goes out from the line chosen with the arrow, not the one shown first.
            Assert.Contains("Calling from " + other, phone.WaitFor("activity: OutgoingCallActivity"));
            phone.Do("tap callEndCallButton");
        }

        [Fact]
        public async Task CallGoesOutFromTheActiveLineWithMuteSpeakerAndDigitsAndIsLoggedAsOutgoing()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            // With no line the app stays on MainActivity and shows a prompt, closed with its
            // positive button before a line is bought.
            Dial(phone, "5");
            var screen = phone.Screen();
            Assert.Contains("You have no phone lines yet", screen);
            Assert.Contains("activity: MainActivity", screen);
            phone.Do("dialog positive");
            var line = phone.BuyLine();
            // The "5" typed earlier is still in the dial field, so dialling "55" calls "555".
            Dial(phone, "55");
            // Waits for the call timer to show under ten seconds, meaning the call is up.
            screen = phone.WaitFor("#callStatusText \"00:00:0");
            Assert.Contains("#numberText \"555\"", screen);
            Assert.Contains("Calling from " + line, screen);
            phone.Do("tap callNavigationMuteButton");
            phone.Do("tap callNavigationSpeakerButton");
            phone.Do("tap callNavigationKeypadButton");
            phone.Do("tap button7");
            // Speaker shows on screen; mute and the keypad digit are checked in the log instead.
            Assert.Contains("audio: speaker on", phone.Screen());
            // The app's log reaches the test on the runner's stderr, a moment after the screen.
            for (int i = 0; i < 50 && !Regex.IsMatch(phone.Log, "call CA\\S+ digits 7"); i++)
                Thread.Sleep(100);
            Assert.Matches("call CA\\S+ muted", phone.Log);
            Assert.Matches("call CA\\S+ digits 7", phone.Log);
            phone.Do("tap callEndCallButton");
            Assert.Equal("MainActivity", phone.Activity);
            phone.Do("tap tab_calls");
            // The ended call is listed with the outgoing icon and the dialled number.
            Assert.Matches("outgoing_call_icon\\]\\s+.*\\s+TextView #callSender \"555\"", phone.Screen());
            // A month later the line has expired: the restarted app alerts and dials nothing.
            await TestBackend.Webhook("/webhook/expire", ("Number", line));
            // Stopped now so the restarted app is the only one on that data folder.
            phone.Dispose();
            using var later = new Phone(phone.DataFolder);
            // No login step: the restarted app reaches MainActivity from its stored state.
            later.WaitFor("activity: MainActivity");
            Dial(later, "55");
            Assert.Contains("This line has expired", later.Screen());
            Assert.Equal("MainActivity", later.Activity);
        }

        [Fact]
        public async Task IncomingCallRingsWithTheContactNameIsAcceptedOrRejectedOrRefusedByTheLine()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            var line = phone.BuyLine();
            phone.LoadContacts("Carol White: +15553330003\n");
            await Call("+15553330003", line);
            // The ringing screen shows the contact's name instead of the number.
            Assert.Contains("#number_text_view \"Carol White\"", phone.WaitFor("activity: IncomingCallActivity"));
            phone.Do("tap incoming_call_activity_call_button");
            phone.WaitFor("activity: OutgoingCallActivity");
            phone.Do("tap callEndCallButton");
            await Call("+15554440004", line);
            phone.WaitFor("activity: IncomingCallActivity");
            // The rejected second call counts as missed: the badge shows 1, and the list puts it
            // above the accepted call, which shows the contact name.
            phone.Do("tap incoming_call_activity_end_call_button");
            Assert.Contains("BottomBarBadge \"1\"", phone.WaitFor("activity: MainActivity"));
            phone.Do("tap tab_calls");
            Assert.Matches("(?s)row 0: .*?missed_call_icon.*?\"\\+15554440004\".*?row 1: .*?incoming_call_icon.*?\"Carol White\"", phone.Screen());

            phone.Do("tap tab_home");
            phone.Do("tap myNumbersSettingsButton");
            // Renames the line and flips its accept-incoming switch, then saves.
            phone.Do("type numberSettings_numberDescriptionEditText Work");
            phone.Do("tap numberSettings_AcceptIncomingCalls");
            phone.Do("tap numberSettings_SaveButton");
            phone.WaitFor("friendly_name_textView \"Work\"");
            // The sid, CA followed by word characters, is cut from the webhook reply.
            var sid = System.Text.RegularExpressions.Regex.Match(await Call("+15555550005", line), "CA\\w+").Value;
            // After two seconds the app must still be on MainActivity, while the caller's number
            // is in the log.
            Thread.Sleep(2000);
            Assert.Equal("MainActivity", phone.Activity);
            Assert.Contains("+15555550005", phone.Log);
            // Hanging up that refused call must be rejected by the backend, surfacing as
            // HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() => TestBackend.Webhook("/webhook/call/" + sid + "/hangup"));
        }

        [Fact]
        public async Task CallsWhileAwayAreMissedCallsAfterTheNextLoginOnce()
        {
            string folder, line;
            // The app is closed after buying, so nothing is running when the two calls arrive.
            using (var phone = new Phone())
            {
                phone.SignUpAndLogIn();
                line = phone.BuyLine();
                folder = phone.DataFolder;
            }
            Thread.Sleep(1000);
            await Call("+15556660006", line);
            await Call("+15556660006", line);
            // Two restarts on the same folder: the first waits for a badge of 2, the second sees
            // the same single grouped row with count 2, so the missed calls are stored once and
            // not added again.
            for (int run = 0; run < 2; run++)
            {
                using var phone = new Phone(folder);
                phone.WaitFor(run == 0 ? "BottomBarBadge \"2\"" : "activity: MainActivity");
                phone.Do("tap tab_calls");
                var screen = phone.Screen();
                Assert.Contains("#callsListView [rows 1]", screen);
                Assert.Matches("missed_call_icon\\]\\s+TextView #callsCount \"2\"\\s+TextView #callSender \"\\+15556660006\"", screen);
            }
        }

        [Fact]
        public async Task CallsTabGroupsMissedCallsFiltersByLineAndDeletesMarkedRows()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            var first = phone.BuyLine();
            var second = phone.BuyLine();
            // An outgoing call to 7 is placed and ended before the second line rings twice.
            Dial(phone, "7");
            phone.WaitFor("activity: OutgoingCallActivity");
            phone.Do("tap callEndCallButton");
            for (int i = 0; i < 2; i++)
            {
                await Call("+15557770007", second);
                // The ringing screen names the line being called.
                Assert.Contains("Call to your line " + second, phone.WaitFor("activity: IncomingCallActivity"));
                phone.Do("tap incoming_call_activity_end_call_button");
            }
            phone.Do("tap tab_calls");
            var screen = phone.Screen();
            Assert.Contains("\"All lines\"", screen);
            // Unfiltered, the two rejected calls form one missed row with count 2 above the
            // outgoing row.
            Assert.Matches("(?s)row 0: .*?missed_call_icon.*?\"2\".*?\"\\+15557770007\".*?row 1: .*?outgoing_call_icon.*?\"7\"", screen);
            // The arrow filters by the first line, leaving only its outgoing call.
            phone.Do("tap nextArrowButton");
            screen = phone.Screen();
            Assert.Contains("#lineItemText \"" + first + "\"", screen);
            Assert.Contains("#callsListView [rows 1]", screen);
            Assert.Contains("#callSender \"7\"", screen);

            phone.Do("tap previousArrowButton");
            phone.Do("tap toolbar_button");
            screen = phone.Screen();
            Assert.Contains("activity: CallsHistoryEditActivity", screen);
            Assert.Matches("(?s)row 0: .*?CheckBoxEdit.*?\"\\+15557770007\".*?row 1: .*?\"7\"", screen);
            // Marks all and asks to delete; answering negative keeps every row and every check.
            phone.Do("tap editMarkAllButton");
            phone.Do("tap editDeleteButton");
            phone.Do("dialog negative");
            screen = phone.Screen();
            Assert.DoesNotContain("[unchecked]", screen);
            Assert.Contains("#editDeleteButton \"Delete\"\n", screen);
            phone.Do("tap editUnmarkAllButton");
            Assert.DoesNotContain("[checked]", phone.Screen());
            // Checks only the first row, the missed group; deleting leaves the outgoing row alone.
            phone.Do("tap CheckBoxEdit");
            phone.Do("tap editDeleteButton");
            screen = phone.Screen();
            Assert.Contains("#editListView [rows 1]", screen);
            Assert.DoesNotContain("+15557770007", screen);
            // The deletion holds on the calls tab too.
            phone.Do("back");
            screen = phone.Screen();
            Assert.Contains("#callsListView [rows 1]", screen);
            Assert.Contains("#callSender \"7\"", screen);
            // The second line rang last and is the active one; a call back from the first line's logs goes out on it.
            phone.Do("tap tab_home");
            phone.Do("tap myNumbersLogsButton");
            // Tapping the log row calls its number back.
            phone.Do("tap parent_view");
            Assert.Contains("Calling from " + first, phone.WaitFor("activity: OutgoingCallActivity"));
            phone.Do("tap callEndCallButton");
        }

        [Fact]
        public async Task CallsStillGoOutAfterTheVoiceTokenExpires()
        {
            // A private backend on a free port (port 0) whose tokens last 6 seconds, so expiry
            // happens during the test; await using stops it at the end.
            await using var server = TelteVio.Backend.Server.Build(new[] {
                "--urls", "http://127.0.0.1:0", "--token-seconds", "6", "--Logging:LogLevel:Default", "Warning" }, TestBackend.StartBalance);
            await server.StartAsync();
            // The phone is pointed at this backend instead of the shared one.
            using var phone = new Phone(backendUrl: server.Urls.First());
            phone.SignUpAndLogIn();
            phone.BuyLine();
            // Right after the device reported the expired token (31205) and the app took a new one.
            bool Renewed(string log) => log.LastIndexOf("31205") is int e && e >= 0 && log.IndexOf("TwilioTokenRequestSuccessHandler", e) >= 0;
            // Polls every 100 ms for up to 15 s until the token success handler's log line follows
            // the last expiry report.
            for (int i = 0; i < 150 && !Renewed(phone.Log); i++)
                Thread.Sleep(100);
            Assert.True(Renewed(phone.Log));
            // A call after the renewal must still connect.
            Dial(phone, "5");
            phone.WaitFor("#callStatusText \"00:00:0");
            phone.Do("tap callEndCallButton");
        }
    }
}
