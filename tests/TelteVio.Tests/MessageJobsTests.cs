/*
 * UI tests for messages: the messages tab, new conversations, receiving and reading SMS, SMS that
 * arrive while the app is closed, editing conversations, and contact info. Incoming SMS come
 * through the Sms helper, so each test only has to follow what the screen shows. Contacts are
 * loaded before an SMS arrives whenever the test expects a name instead of a number.
 */
using System.Threading.Tasks;
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>Message jobs, each as its user runs it: the runner's app against the server replacement, SMS from
    /// the phone network through the replacement's webhook, contacts loaded on the device.</summary>
    [Collection("Phone")]
    public class MessageJobsTests
    {
        /// <summary>
        /// Posts an SMS from the phone network to the backend webhook; "to" must be a line the user
        /// owns.
        /// </summary>
        static Task Sms(string from, string to, string body) =>
            TestBackend.Webhook("/webhook/sms", ("From", from), ("To", to), ("Body", body));

        [Fact]
        public async Task MessagesTabListsConversationsWithContactNameUnreadCountAndBadge()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            var line = phone.BuyLine("Line");
            phone.Do("tap tab_messages");
            // With no SMS yet, the tab shows its empty page.
            Assert.Contains("#conversationDefaultPageTitle \"No messages yet\"", phone.Screen());
            phone.LoadContacts("Carol: +15550001111");
            await Sms("+15550001111", line, "hi there");
            phone.Do("tap tab_home");
            // One unread SMS is expected as a badge of 1 on the home tab.
            phone.WaitFor("BottomBarBadge \"1\"");
            phone.Do("tap tab_messages");
            // The next arrow moves the line selector on to the bought line, named "Line".
            phone.Do("tap nextArrowButton");
            var screen = phone.Screen();
            Assert.Contains("#lineItemText \"Line\"", screen);
            Assert.Contains("#message_sender_name \"Carol\"", screen);
            // An unread message is bold with a missed count of 1, and the empty page is hidden.
            Assert.Contains("#message_text \"hi there\" [bold]", screen);
            Assert.Matches("#message_time \"\\d", screen);
            Assert.Contains("#message_missed_count \"1\"", screen);
            Assert.Contains("#defaultPage [invisible]", screen);
            phone.Do("row conversationsListView 0");
            // The opened conversation is titled with the contact's name, not the number.
            Assert.Contains("#conversationContactNumberTextView \"Carol\"", phone.WaitFor("\"hi there\""));
        }

        [Fact]
        public void NewConversationSendsToAPickedContactAndALineWithoutSmsAlerts()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            phone.BuyLine(mobile: true);
            phone.LoadContacts("Dave: +15550002222");
            phone.Do("tap tab_messages");
            phone.Do("tap newMessageButton");
            phone.Do("tap conversation_addUserButton");
            // Picks the first contact, Dave, as recipient.
            phone.Do("pick 0");
            phone.Do("type conversation_messageEditText hello dave");
            phone.Do("tap conversation_sendButton");
            // A sent message is expected under a "Today" divider and then on the tab under Dave's
            // name.
            Assert.Contains("#discussItemText \"Today\"", phone.WaitFor("#discussItemText \"hello dave\""));
            phone.Do("back");
            Assert.Contains("#message_sender_name \"Dave\"", phone.WaitFor("#message_text \"hello dave\""));

            phone.BuyLine(countryRow: 3); // London: voice only
            phone.Do("tap tab_home");
            phone.Do("tap tab_messages");
            // The previous arrow switches the selector to the other line.
            phone.Do("tap previousArrowButton");
            phone.Do("tap newMessageButton");
            phone.Do("type conversation_recipientEditText +15550002223");
            phone.Do("type conversation_messageEditText not sent");
            phone.Do("tap conversation_sendButton");
            var screen = phone.Screen();
            // Sending is refused and the conversation stays empty, so nothing is stored for the
            // voice-only line.
            Assert.Contains("message=\"This line cannot send SMS.", screen);
            Assert.Contains("#conversation_discussListView [rows 0]", screen);
        }

        [Fact]
        public async Task ReceivedSmsShowsAtOnceAndReadingClearsItsUnreadCount()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            var line = phone.BuyLine();
            phone.Do("tap tab_messages");
            await Sms("+15550003333", line, "first");
            // The first SMS is expected bold with a missed count of 1.
            Assert.Contains("#message_missed_count \"1\"", phone.WaitFor("#message_text \"first\" [bold]"));
            phone.Do("row conversationsListView 0");
            // A second SMS arrives while the conversation is open, so it counts as read: the count
            // drops to 0 and is hidden, and the home badge goes.
            await Sms("+15550003333", line, "second");
            phone.WaitFor("#discussItemText \"second\"");
            phone.Do("back");
            var screen = phone.WaitFor("#message_text \"second\"");
            Assert.Contains("#message_missed_count \"0\" [invisible]", screen);
            phone.Do("tap tab_home");
            Assert.DoesNotContain("BottomBarBadge", phone.Screen());
        }

        [Fact]
        public async Task SmsMissedWhileAwayAreUnreadAfterTheNextLoginAndFetchedOnce()
        {
            string line, folder;
            // The first phone only signs up, buys a line and keeps its data folder; it is disposed
            // before the SMS are sent.
            using (var phone = new Phone())
            {
                phone.SignUpAndLogIn();
                line = phone.BuyLine();
                folder = phone.DataFolder;
            }
            await Task.Delay(1000); // the server drops the app's socket
            await Sms("+15550004444", line, "while away");
            await Sms("+15550004444", line, "still away");
            // The same data folder is started twice; both runs must show a badge of 2 and one
            // conversation with count 2, so a second fetch of the same two SMS would show up as 4
            // or as extra rows.
            for (int run = 0; run < 2; run++)
            {
                using var phone = new Phone(folder);
                phone.WaitFor("BottomBarBadge \"2\"");
                phone.Do("tap tab_messages");
                var screen = phone.Screen();
                Assert.Contains("#conversationsListView [rows 1]", screen);
                Assert.Contains("#message_missed_count \"2\"", screen);
            }
        }

        [Fact]
        public async Task EditMarksAndDeletesConversationsWithTheirMessages()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            var line = phone.BuyLine();
            await Sms("+15550005551", line, "one");
            await Sms("+15550005552", line, "two");
            phone.Do("tap tab_messages");
            phone.WaitFor("#message_text \"two\"");
            phone.Do("tap toolbar_button");
            Assert.Equal("ConversationsEditActivity", phone.Activity);
            // Mark all leaves nothing unchecked and unmark all leaves nothing checked.
            phone.Do("tap editMarkAllButton");
            Assert.DoesNotContain("[unchecked]", phone.Screen());
            phone.Do("tap editUnmarkAllButton");
            Assert.DoesNotContain("[checked]", phone.Screen());
            // One checked conversation is deleted without asking, leaving the one with "two".
            phone.Do("tap conversation_edit_list_item_check_box");
            phone.Do("tap editDeleteButton");
            var screen = phone.Screen();
            Assert.Contains("#editListView [rows 1]", screen);
            Assert.Contains("#message_text \"two\"", screen);
            phone.Do("tap editMarkAllButton");
            phone.Do("tap editDeleteButton");
            // Deleting every conversation asks first; declining keeps the delete button's plain
            // label.
            phone.Do("dialog negative");
            Assert.Contains("#editDeleteButton \"Delete\"\n", phone.Screen());
            phone.Do("tap editDeleteButton");
            Assert.Contains("title=\"Delete all\"", phone.Screen());
            // Confirming empties the list and clears the home badge, since the deleted messages no
            // longer count as unread.
            phone.Do("dialog positive");
            Assert.Contains("#conversationDefaultPageTitle \"No messages yet\"", phone.Screen());
            phone.Do("tap tab_home");
            Assert.DoesNotContain("BottomBarBadge", phone.Screen());
        }

        [Fact]
        public async Task ContactInfoShowsTheContactAndCallsOrMessagesIt()
        {
            using var phone = new Phone();
            phone.SignUpAndLogIn();
            var line = phone.BuyLine("Line");
            // Erin has two numbers; the SMS comes from the first, and contact info must also show
            // the second.
            phone.LoadContacts("Erin: +15550006661, +15550006662");
            await Sms("+15550006661", line, "call me");
            phone.Do("tap tab_messages");
            phone.WaitFor("#message_sender_name \"Erin\"");
            phone.Do("row conversationsListView 0");
            phone.Do("tap contactInfoButton");
            var screen = phone.Screen();
            Assert.Contains("#nameTextView \"Erin\"", screen);
            Assert.Contains("#contactPhotoImageView [img drawable/blank_contact_picture]", screen);
            Assert.Contains("\"+15550006662\"", screen);
            // The Message button opens the existing conversation with the received text.
            phone.Do("tap MessageButton");
            Assert.Contains("#discussItemText \"call me\"", phone.Screen());
            phone.Do("back");
            // The Audio button starts an outgoing call that shows the contact's name and the line
            // it is made from.
            phone.Do("tap AudioButton");
            screen = phone.WaitFor("activity: OutgoingCallActivity");
            Assert.Contains("#numberText \"Erin\"", screen);
            Assert.Contains("\"Calling from Line\"", screen);
            phone.Do("tap callEndCallButton");
        }
    }
}
