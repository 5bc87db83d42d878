/*
 * UI tests for contacts, credit purchase, help, terms, contact us, and screens reached only by
 * starting them by name. Each test drives a signed-up phone with text commands and checks the
 * rendered screen text. The "Phone" collection keeps these tests from running alongside the other
 * test classes in that collection.
 */
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>Contacts, purchase credit, help and terms, contact us, and the screens nothing in the app opens.</summary>
    [Collection("Phone")]
    public class ContactsHelpAndCreditJobsTests
    {
        [Fact]
        public void ContactsListInOrderAndAPickedNumberOfAContactWithSeveralReachesTheDialTab()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            // The contacts are loaded out of order and with mixed number formats, so the test
            // checks both the sorting and the normalising of picked numbers.
            phone.LoadContacts("Zoe Park: +1 555 010 3000\nAlice Brown: +1 (555) 010-1000, +1 555 010 1001\nBob Stone: +15550102000\n");
            phone.Do("tap tab_dial");
            phone.Do("start ContactsActivity");
            // The loaded order is Zoe, Alice, Bob, but the list is expected sorted by name: Alice,
            // Bob, Zoe.
            Assert.Matches("row 0: .*\"Alice Brown\"\n *row 1: .*\"Bob Stone\"\n *row 2: .*\"Zoe Park\"", phone.Screen());
            phone.Do("row contactsListView 0");
            Assert.Contains("#contact_details_username \"Alice Brown\"", phone.Screen());
            // Row 1 is Alice's second number, written "+1 555 010 1001", and it is expected on the
            // dial tab as "+15550101001", with spaces and punctuation stripped.
            phone.Do("row contact_details_numbers_list_view 1");
            var screen = phone.Screen();
            Assert.Contains("activity: MainActivity", screen);
            Assert.Contains("#dialTextView \"+15550101001\"", screen);
            Assert.Contains("#dialTextNameView \"Alice Brown\"", screen);
        }

        [Fact]
        public void BuyingCreditIsAnsweredUnpaidAndTheBalanceStays()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            phone.Do("home");
            phone.Do("tap purchaseCreditButton");
            // The package list arrives by waiting on its text, so the assertions below run only
            // once it has loaded.
            var screen = phone.WaitFor("\"50 USD of TelteVio credit\"");
            Assert.Contains("#purchase_credit_package_value \"$25.00\"\n    TextView #purchase_credit_package_bonus \"+5% bonus\"", screen);
            // The buy button is absent until a package is selected.
            Assert.DoesNotContain("#purchase_credit_buy_credit_button", screen);
            // Item 1 is the $25.00 package with a +5% bonus, and selecting it labels the buy
            // button with that price.
            phone.Do("tap purchase_credit_item_1");
            Assert.Contains("#purchase_credit_buy_credit_button \"Buy for $25.00\"", phone.Screen());
            phone.Do("tap purchase_credit_buy_credit_button");
            screen = phone.Screen();
            Assert.Contains("activity: PurchaseCreditActivity", screen);
            // Buying stays on the purchase screen with no dialog, because the purchase is not
            // paid.
            Assert.DoesNotContain("dialog:", screen);
            phone.Do("back");
            phone.Do("home");
            phone.Do("row drawerMenuList 0");
            // Drawer row 0 shows the balance, and it is expected still at the $20.00 that sign-up
            // leaves.
            phone.WaitFor("#account_settings_balance_text_view \"$20.00\"");
        }

        [Fact]
        public void HelpCentreAndTermsLoadTheirPagesFromTheAppsAssets()
        {
            // Both ways into terms and policy must show this same asset page.
            const string terms = "#terms_and_policy_web_view \"file:///android_asset/terms_and_policy.html\" [page \"Terms and policy\"]";
            // A fresh, signed-out phone reaches terms from the sign-up screen; it is disposed
            // before the signed-in phone starts.
            using (var fresh = new Phone())
            {
                fresh.Do("tap signUpButton");
                fresh.Do("tap signupTermsPolicyButton");
                Assert.Contains(terms, fresh.Screen());
            }
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            phone.Do("home");
            // The drawer rows are used as 0 balance, 1 help centre, 2 terms, 3 contact us.
            phone.Do("row drawerMenuList 1");
            Assert.Contains("#help_center_web_view \"file:///android_asset/help_center.html\" [page \"Help center\"]", phone.Screen());
            phone.Do("back");
            phone.Do("home");
            phone.Do("row drawerMenuList 2");
            Assert.Contains(terms, phone.Screen());
        }

        [Fact]
        public void ContactUsSendsAMailToTheAppsContactAddress()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            phone.Do("home");
            // The Do result is checked here instead of the screen, because the contact row hands
            // off to a mail app.
            Assert.Contains("mail app: to support@teltevio.example", phone.Do("row drawerMenuList 3"));
        }

        [Fact]
        public void ScreensNothingOpensStartByNameAndDoWhatTheirCodeDoes()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            // The first start loads a country list with Israel at row 2; starting it again after
            // back shows the list loads a second time.
            phone.Do("start GetNewNumberActivity");
            phone.WaitFor("row 2: TextView #android:text1 \"Israel\"");
            phone.Do("back");
            phone.Do("start GetNewNumberActivity");
            phone.WaitFor("row 2: TextView #android:text1 \"Israel\"");
            // Searching area code 212 opens ChooseNumberActivity on top of the stack with the US
            // flag.
            phone.Do("type getNewNumberLocationEditText 212");
            phone.Do("tap getNewNumberSearchSpecificNumberButton");
            Assert.Contains("activity: ChooseNumberActivity  [stack: MainActivity > GetNewNumberActivity > ChooseNumberActivity]",
                phone.WaitFor("#countryFlagImage [img mipmap/flag_us]"));
            phone.Do("back");
            phone.Do("back");
            // The number is passed as a start extra and is expected as the screen title.
            phone.Do("start GetNewNumberSettingsActivity Number=+15551230001");
            Assert.Contains("#title_textView \"+15551230001\"", phone.Screen());
            phone.Do("tap get_new_number_settings_button");
            // The settings button is expected to return to MainActivity.
            Assert.Equal("MainActivity", phone.Activity);
            phone.Do("start HelpFeedbackActivity");
            Assert.Contains("activity: HelpFeedbackActivity", phone.WaitFor("\"Help and feedback\""));
            phone.Do("back");
            phone.Do("start AccountInformationActivity");
            Assert.Contains("activity: AccountInformationActivity", phone.WaitFor("#title_textView \"Account\""));
        }
    }
}
