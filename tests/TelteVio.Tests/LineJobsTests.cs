/*
 * UI tests for a user's lines: the home tab's line pages and buttons, buying a line, refused
 * purchases, line settings, releasing a line, and a line's logs. Incoming SMS and calls are sent
 * through the test backend's webhooks, so they arrive as if from the phone network. A second
 * account bought over the backend's HTTP API makes a number taken while the app still lists it.
 * Balances follow from sign-up leaving $20.00 and each line costing $1.00 a month.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>Line jobs: home tab, buying a line, a refused purchase, line settings, release, line logs.</summary>
    [Collection("Phone")]
    public class LineJobsTests
    {
        [Fact]
        public async Task HomeTabShowsWelcomeThenEachLineWithItsButtons()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            // With no line yet, the get-number button leads straight to choosing a country.
            phone.Do("tap getNewNumberButton");
            Assert.Equal("ChooseCountryActivity", phone.Activity);
            phone.Do("back");
            var number = phone.BuyLine("Work");
            // One SMS to the new line gives its home page a missed-message count of 1.
            await TestBackend.Webhook("/webhook/sms", ("From", "+15559990000"), ("To", number), ("Body", "hi"));
            var screen = phone.WaitFor("1 missed messages");
            // A new line is expected with the blue pin, its chosen name and its number.
            Assert.Contains("#account_settings_number_Item_container [bg drawable/ic_circle_blue_pin]", screen);
            Assert.Contains("#account_settings_number_item_friendly_name_textView \"Work\"", screen);
            Assert.Contains("#account_settings_number_item_number \"" + number + "\"", screen);
            // The call button opens the dial tab with this line already selected.
            phone.Do("tap myNumbersCallButton");
            screen = phone.Screen();
            Assert.Contains("#title_textView \"Dial\"", screen);
            Assert.Contains("#lineItemText \"Work\"", screen);
            phone.Do("tap tab_home");
            phone.Do("tap myNumbersSMSButton");
            Assert.Contains("#title_textView \"Work\"", phone.WaitFor("activity: ConversationActivity"));
            phone.Do("back");
            phone.Do("tap myNumbersLogsButton");
            Assert.Equal("LogsActivity", phone.Activity);
            phone.Do("back");
            phone.Do("tap myNumbersSettingsButton");
            Assert.Contains("#title_textView \"" + number + "\"", phone.WaitFor("activity: NumberSettingsActivity"));
        }

        [Fact]
        public void BuyingALineConfirmsNamesItAndChargesItsPrice()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            phone.Do("home");
            phone.Do("tap chooseCountryButton");
            phone.WaitFor("\"United Kingdom\"");
            // Filtering by "Uni" leaves a letter header at row 0 and drops non-matching countries
            // such as Israel.
            phone.Do("type chooseCountrySearch Uni");
            var screen = phone.Screen();
            Assert.Contains("row 0: TextView #android:text1 \"U\"", screen);
            Assert.DoesNotContain("Israel", screen);
            phone.Do("row chooseCountryListView 2");
            phone.Do("row tabs 1");
            // The mobile tab lists +1310555 numbers with voice and message icons, priced $1.00.
            Assert.Matches("#numberText \"\\+1310555\\d+\"\\n.*img_voice412.*\\n.*img_message412.*\\n.*\\n.*#buyNumberButton \"\\$1\\.00\"", phone.WaitFor("#buyNumberButton"));
            phone.Do("row tabs 0");
            phone.Do("row landlineNumbersExpandableList 0");
            // The first landline number is captured so the test can follow that exact number
            // through the purchase.
            var number = Regex.Match(phone.WaitFor("#numberText \"+1212"), "#numberText \"([^\"]+)").Groups[1].Value;
            phone.Do("tap buyNumberButton");
            Assert.Contains("costs $1.00 a month", phone.Screen());
            phone.Do("dialog Yes");
            phone.WaitFor(number + " is yours");
            phone.Do("dialog OK");
            // Confirming the purchase lands on the new-number settings screen, where the line is
            // named.
            Assert.Equal("NumberSettingsNewNumberActivity", phone.Activity);
            phone.Do("type numberSettings_numberDescriptionEditText Office");
            phone.Do("tap numberSettings_SaveButton");
            phone.Do("back");
            phone.Do("back");
            phone.WaitFor("#account_settings_number_item_friendly_name_textView \"Office\"");
            phone.Do("home");
            phone.Do("row drawerMenuList 0");
            // After one line the balance is $20.00 − $1.00 = $19.00.
            screen = phone.WaitFor("$19.00");
            Assert.Contains("#account_settings_number_item_number \"" + number + "\"", screen);
        }

        [Fact]
        public async Task BuyRefusedForTooLittleCreditOrANumberTakenMeanwhile()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            phone.Do("home");
            phone.Do("tap chooseCountryButton");
            phone.Do("type chooseCountrySearch United S");
            phone.Do("row chooseCountryListView 1");
            phone.Do("row tabs 1");
            // The listed numbers are kept in screen order so a buy button can be addressed by
            // index.
            var numbers = Regex.Matches(phone.WaitFor("#buyNumberButton"), "#numberText \"([^\"]+)").Select(m => m.Groups[1].Value).ToList();
            // This number must be in the list; buying it is expected to be refused with "not
            // enough credit".
            phone.Do("tap buyNumberButton " + numbers.IndexOf("+13105550199"));
            phone.Do("dialog Yes");
            phone.WaitFor("not enough credit");
            // The refusal dialog offers a way to buy credit.
            phone.Do("dialog Buy credit");
            Assert.Equal("PurchaseCreditActivity", phone.Activity);
            phone.Do("back");
            // Another account buys numbers[0] first, so the plain buy tap, on the first row, is
            // refused with a generic error.
            await BuyAsSomeoneElse(numbers[0]);
            phone.Do("tap buyNumberButton");
            phone.Do("dialog Yes");
            phone.WaitFor("message=\"Something went wrong");
        }

        [Fact]
        public void LineSettingsAreShownSavedAndKeepOneDefault()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            // Work is bought first and becomes the default line, so Home starts as not default.
            phone.BuyLine("Work");
            var number = phone.BuyLine("Home");
            phone.WaitFor("#myNumbersNextButton\n");
            // The next button moves the home tab from Work's page to Home's.
            phone.Do("tap myNumbersNextButton");
            phone.Do("tap myNumbersSettingsButton");
            var screen = phone.WaitFor("#numberSettings_numberDescriptionEditText \"Home\"");
            Assert.Contains("#BrownColor \"Brown\" [checked]", screen);
            Assert.Contains("#numberSettings_DefaultNumber [unchecked]", screen);
            // Clearing the name disables Save, so a line cannot be saved without a name.
            phone.Do("tap numberSettings_clearButton");
            Assert.Contains("#numberSettings_SaveButton \"Save\" [disabled]", phone.Screen());
            phone.Do("type numberSettings_numberDescriptionEditText Office");
            phone.Do("tap OrangeColor");
            phone.Do("tap numberSettings_iconS");
            phone.Do("tap numberSettings_AutomaticRenewal");
            phone.Do("tap numberSettings_AcceptIncomingCalls");
            // Making Home the default asks to replace the current default.
            phone.Do("tap numberSettings_DefaultNumber");
            Assert.Contains("Make this number the default instead?", phone.Screen());
            phone.Do("dialog Yes");
            phone.Do("tap numberSettings_SaveButton");
            screen = phone.WaitFor("activity: MainActivity");
            // After saving, Work's default point is hidden, so only one line stays default.
            Assert.Matches("#account_settings_number_item_number \"[^\"]+\"\\n *View #account_settings_default_point_id \\[invisible\\]", screen);
            phone.Do("tap myNumbersNextButton");
            // Home's page now shows the orange pin, the S icon, the new name and a visible default
            // point.
            Assert.Matches("\\[bg drawable/ic_circle_orange_pin\\]\\n.*img mipmap/letter_s\\]\\n.*\"Office\"\\n.*\"" + Regex.Escape(number) + "\"\\n *View #account_settings_default_point_id\\n", phone.Screen());
            phone.Do("tap myNumbersLogsButton");
            Assert.Matches("#lineNameContainer \\[bg drawable/ic_circle_orange_pin\\]\\n.*letter_s\\]\\n.*\"Office\"", phone.Screen());
            // Reopening settings from the logs shows the saved values: the renewal and
            // incoming-call switches were on and each tap turned them off. The default switch is
            // checked and disabled, so the only default line cannot be unset here.
            phone.Do("tap extendLineButton");
            screen = phone.WaitFor("activity: NumberSettingsActivity");
            Assert.Contains("#OrangeColor \"Orange\" [checked]", screen);
            Assert.Contains("#numberSettings_iconS \"s\" [checked", screen);
            Assert.Contains("#numberSettings_AutomaticRenewal [unchecked]", screen);
            Assert.Contains("#numberSettings_AcceptIncomingCalls [unchecked]", screen);
            Assert.Contains("#numberSettings_DefaultNumber [checked, disabled]", screen);
        }

        [Fact]
        public void ReleasingALineAsksReleasesAndRemovesItFromHome()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            var number = phone.BuyLine("Spare");
            phone.WaitFor("#myNumbersSettingsButton");
            phone.Do("tap myNumbersSettingsButton");
            phone.Do("tap numberSettings_DeleteNumberButton");
            // The release dialog names the number before anything is released.
            Assert.Contains("Release the number " + number + "?", phone.Screen());
            phone.Do("dialog Yes");
            Assert.Contains("message=\"Your line " + number + " was released.\"", phone.WaitFor("title=\"Line released\""));
            phone.Do("dialog OK");
            var screen = phone.WaitFor("#getNewNumberButton");
            // Back on home, the released number is gone and the get-number button is shown again.
            Assert.DoesNotContain(number, screen);
        }

        [Fact]
        public async Task LineLogsShowMissedItemsCallBackAndOpenTheTabs()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            var number = phone.BuyLine("Work");
            await TestBackend.Webhook("/webhook/sms", ("From", "+15559990000"), ("To", number), ("Body", "hello"));
            // The call webhook's reply carries a call id starting "CA", which is used below to
            // hang up and turn the call into a missed call.
            var call = await TestBackend.Webhook("/webhook/call", ("From", "+15559990001"), ("To", number));
            phone.WaitFor("activity: IncomingCallActivity");
            await TestBackend.Webhook("/webhook/call/" + Regex.Match(call, "CA\\w+").Value + "/hangup");
            phone.WaitFor("1 missed calls");
            phone.Do("tap myNumbersSettingsButton");
            // Automatic renewal is turned off, the state in which the logs are checked for their
            // "Expires on" text.
            phone.Do("tap numberSettings_AutomaticRenewal");
            phone.Do("tap numberSettings_SaveButton");
            phone.WaitFor("activity: MainActivity");
            phone.Do("tap myNumbersLogsButton");
            var screen = phone.Screen();
            Assert.Contains("#title_textView \"Logs - Work\"", screen);
            Assert.Contains("#missedMessagesText \"1 missed messages\"", screen);
            Assert.Contains("#message_text \"hello\"", screen);
            Assert.Contains("#missedCallsText \"1 missed calls\"", screen);
            Assert.Contains("#extendLineText \"Expires on ", screen);
            phone.Do("tap extendLineButton");
            Assert.Equal("NumberSettingsActivity", phone.Activity);
            phone.Do("back");
            // Tapping the missed call calls the caller back; the call screen shows +15559990001
            // and a timer from 00:00.
            phone.Do("tap parent_view");
            screen = phone.WaitFor("#callStatusText \"00:00");
            Assert.Contains("#numberText \"+15559990001\"", screen);
            phone.Do("tap callEndCallButton");
            phone.WaitFor("activity: LogsActivity");
            // The calls and messages shortcuts open those tabs with the Work line selected.
            phone.Do("tap allCallsButton");
            screen = phone.WaitFor("#title_textView \"Calls\"");
            Assert.Contains("#lineItemText \"Work\"", screen);
            phone.Do("tap tab_home");
            phone.Do("tap myNumbersLogsButton");
            phone.Do("tap allMessagesButton");
            Assert.Contains("#lineItemText \"Work\"", phone.WaitFor("#title_textView \"Messages\""));
        }

        /// <summary>Another user of the server buys the number, as their app would.</summary>
        static async Task BuyAsSomeoneElse(string number)
        {
            // Acts as a separate account with its own client, so the phone's session is not
            // touched.
            using var http = new HttpClient();
            // A GUID in the address makes each run register a new account.
            var email = "other" + System.Guid.NewGuid().ToString("N") + "@example.com";
            // Builds a three-field form body for the register and token posts.
            HttpContent Form(string k1, string v1, string k2, string v2, string k3, string v3) =>
                new FormUrlEncodedContent(new Dictionary<string, string> { [k1] = v1, [k2] = v2, [k3] = v3 });
            await http.PostAsync(TestBackend.Url + "/api/Account/Register", Form("Email", email, "Password", "secret1", "ConfirmPassword", "secret1"));
            // The token reply is read as raw text rather than parsed as JSON.
            var token = await (await http.PostAsync(TestBackend.Url + "/Token", Form("grant_type", "password", "username", email, "password", "secret1"))).Content.ReadAsStringAsync();
            // Takes the access_token value as word characters and sends it as a bearer token on
            // the buy call; the buy's status is checked, so a refused buy fails the test.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Regex.Match(token, "access_token\":\"(\\w+)").Groups[1].Value);
            (await http.PostAsync(TestBackend.Url + "/api/PhoneNumbers/Buy", new StringContent("{\"Number\":\"" + number + "\"}", Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
        }
    }
}
