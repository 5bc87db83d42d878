/*
 * Checks the app's local rules without the UI: the settings store's conversations, messages, read
 * flags, missed counts and call grouping, the mapping of server error bodies to error types, and
 * stored credentials with autologin. A module initializer first points HOME at a new temporary
 * folder so everything the singletons write lands there and is removed at process exit. Settings
 * tests open a new store per test with a random name, so counts start from zero. The AppState
 * collection keeps the store and credential tests from running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TelteVio.Common;
using Xunit;

namespace TelteVio.Tests {
    static class TestProcess {
        // One app data folder for the whole test process (SpecialFolder.Personal: $HOME/Documents on Linux, "" while
        // missing), set before any test touches the singletons.
        [ModuleInitializer]
        internal static void Init() {
            var home = Directory.CreateTempSubdirectory("teltevio-tests-").FullName;
            // Set before the singletons are first used, so every store they open lands under the
            // temporary folder.
            Environment.SetEnvironmentVariable("HOME", home);
            // The Create option makes the Documents folder exist, so SpecialFolder.Personal
            // resolves to it.
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            // Deletes the folder and its contents when the test process exits.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(home, true);
        }
    }

    [Collection("AppState")]
    public class SettingsStoreTests {
        /// <summary>
        /// Fixed base time; each item's time is T0 plus a minute offset, so order follows the
        /// offset.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2024, 1, 1, 12, 0, 0);
        readonly SettingsManager _sm = SettingsManager.Instance;

        /// <summary>
        /// A store name of "t" plus 32 hex digits per test instance, so counts never include other
        /// tests' items.
        /// </summary>
        public SettingsStoreTests() => _sm.Initialise("t" + Guid.NewGuid().ToString("N"));

        Conversation Conv(string own, string other) {
            _sm.AddConversation(new Conversation { OwnNumber = own, OtherNumber = other });
            // Read back after adding, so the returned conversation carries its stored Id.
            return _sm.GetConversation(own, other);
        }

        MessageItem Msg(Conversation c, string from, string to, int minute, bool read = false) {
            var m = new MessageItem { ConversationId = c.Id, FromNumber = from, ToNumber = to, Text = "m" + minute, MessageAppeared = T0.AddMinutes(minute), IsRead = read };
            _sm.AddMessage(m);
            // The same object is returned; tests use its Id after adding.
            return m;
        }

        CallItem Call(CallType type, string own, string other, int minute, bool viewed = true) {
            // Viewed defaults to true, so only calls created with viewed false count as missed.
            var c = new CallItem(type, own, other, T0, T0.AddMinutes(minute)) { Viewed = viewed };
            _sm.AddCallItem(c);
            return c;
        }

        [Fact]
        public void ConversationKeepsItsMessagesInTimeOrderAndDropsThemWhenRemoved() {
            var c = Conv("+100", "+200");
            var other = Conv("+100", "+300");
            // Added out of order (minute 5, then 1) but listed by time, m1 then m5, without the
            // other conversation's message.
            Msg(c, "+200", "+100", 5);
            Msg(c, "+100", "+200", 1);
            Msg(other, "+300", "+100", 9);
            Assert.Equal(new[] { "m1", "m5" }, _sm.GetConversationMessages(c.Id).Select(m => m.Text));
            Assert.Equal("m5", _sm.GetLastMessageForConversation(c.Id)?.Text);
            Assert.Equal(2, _sm.GetConversationsForNumber("+100").Count);
            // Removing a conversation drops its messages and leaves the other conversation's.
            _sm.RemoveConversation(c);
            Assert.Null(_sm.GetConversation("+100", "+200"));
            Assert.Empty(_sm.GetConversationMessages(c.Id));
            Assert.Single(_sm.GetConversationMessages(other.Id));
        }

        [Fact]
        public void ReadFlagsDriveMissedMessageCountsPerConversationAndPerLine() {
            var c = Conv("+100", "+200");
            var d = Conv("+101", "+200");
            Msg(c, "+200", "+100", 1);
            var second = Msg(c, "+200", "+100", 2);
            Msg(c, "+100", "+200", 3, read: true);
            Msg(d, "+200", "+101", 4);
            // Only unread messages count, in either direction; the read one at minute 3 is left
            // out, giving 2 for c and +100, 1 for d's line and 3 overall.
            Assert.Equal((2, 2, 1, 3), (_sm.GetMissedMessagesCountForConversation(c.Id), _sm.GetMissedMessagesCountForNumber("+100"),
                _sm.GetMissedMessagesCountForNumber("+101"), _sm.GetAllMissedMessagesCount()));
            // Marking one message read lowers its conversation, its line and the total by one.
            _sm.UpdateMessageReadFlag(second.Id, true);
            Assert.Equal((1, 1, 2), (_sm.GetMissedMessagesCountForConversation(c.Id), _sm.GetMissedMessagesCountForNumber("+100"), _sm.GetAllMissedMessagesCount()));
            _sm.UpdateCoversationReadFlag(c.Id, true);
            Assert.True(_sm.GetConversation("+100", "+200").IsRead);
            // Both updates return false for an unknown id such as -1, and d stays unread.
            Assert.False(_sm.UpdateMessageReadFlag(-1, true) || _sm.UpdateCoversationReadFlag(-1, true));
            Assert.False(_sm.GetCoversationById(d.Id).IsRead);
        }

        [Fact]
        public void UnviewedCallsCountPerLineUntilMarkedViewed() {
            var a = Call(CallType.Missed, "+100", "+200", 1, viewed: false);
            Call(CallType.Missed, "+100", "+300", 2, viewed: false);
            Call(CallType.Missed, "+101", "+200", 3, viewed: false);
            Call(CallType.Outgoing, "+100", "+200", 4);
            // Only unviewed Missed calls count: three overall and two on +100; the outgoing call
            // is ignored.
            Assert.Equal((3, 2), (_sm.GetAllMissedCallsCount(), _sm.GetMissedCallsCountForNumber("+100")));
            Assert.True(_sm.UpdateCallViewedFlag(a.Id, true));
            Assert.Equal(1, _sm.GetMissedCallsCountForNumber("+100"));
            // The per-line reset clears +100 only; +101 still has its one.
            _sm.ResetAllMissedCallsViewedFlagForNumber("+100");
            Assert.Equal((0, 1), (_sm.GetMissedCallsCountForNumber("+100"), _sm.GetMissedCallsCountForNumber("+101")));
            _sm.ResetAllMissedCallsViewedFlag();
            Assert.Equal(0, _sm.GetAllMissedCallsCount());
        }

        [Fact]
        public void ConsecutiveMissedCallsOfOneNumberPairFormOneGroup() {
            // Calls at minutes 0 to 6, listed newest first. Across all lines only the missed calls
            // at 0 and 1 of one pair are adjacent, so they merge; every other neighbour differs in
            // type or pair. On line +100 alone the +101 call drops out, so minutes 4 and 6 become
            // adjacent and merge too.
            int[] id = new[] {
                Call(CallType.Missed, "+100", "+200", 0), Call(CallType.Missed, "+100", "+200", 1),
                Call(CallType.Incoming, "+100", "+200", 2), Call(CallType.Missed, "+100", "+300", 3),
                Call(CallType.Missed, "+100", "+200", 4), Call(CallType.Missed, "+101", "+200", 5),
                Call(CallType.Missed, "+100", "+200", 6)
            }.Select(c => c.Id).ToArray();
            Assert.Equal(new[] { new[] { id[6] }, new[] { id[5] }, new[] { id[4] }, new[] { id[3] }, new[] { id[2] }, new[] { id[1], id[0] } },
                _sm.GetAllCallsGrouped().Select(g => g.GroupIndexes.ToArray()));
            var line = _sm.GetCallsForNumberGrouped("+100");
            Assert.Equal(new[] { new[] { id[6], id[4] }, new[] { id[3] }, new[] { id[2] }, new[] { id[1], id[0] } },
                line.Select(g => g.GroupIndexes.ToArray()));
            // A group's Id and Type are those of its newest call.
            Assert.Equal((id[6], CallType.Missed), (line[0].Id, line[0].Type));
        }

        [Fact]
        public void IncomingCallNeverStartedIsStoredAsMissedAndUnviewed() {
            var helper = new CallsHelper();
            helper.LoadCallsForNumber("+101");
            // A started incoming call is saved as Incoming and viewed; the next one ends without
            // CallStarted and is saved as Missed and unviewed.
            helper.CallInitiated("+101", "+200", T0, CallType.Incoming);
            helper.CallStarted();
            helper.CallEnded(T0.AddMinutes(2));
            helper.CallInitiated("+100", "+200", T0, CallType.Incoming);
            helper.CallEnded(T0.AddMinutes(1));
            var missed = _sm.GetCallsForNumber("+100").Single();
            var answered = _sm.GetCallsForNumber("+101").Single();
            Assert.Equal((CallType.Missed, false), (missed.Type, missed.Viewed));
            Assert.Equal((CallType.Incoming, true), (answered.Type, answered.Viewed));
            Assert.Equal(1, _sm.GetAllMissedCallsCount());
        }
    }

    public class ServiceErrorTests {
        [Fact]
        public void ErrorBodyGivesIdDescriptionAndType() {
            // The ErrorId is mapped to its enum value and the description kept.
            var e = ServiceManager.ParseFailedEventInfo("{\"ErrorId\":\"INSUFFICIENT_FUNDS\",\"Description\":\"Top up first\"}");
            Assert.Equal(("INSUFFICIENT_FUNDS", "Top up first", ServiceRequestErrorType.InsufficientFunds), (e.ErrorId, e.Description, e.ErrorType));
        }

        [Fact]
        public void NonJsonBodyIsAGeneralErrorWithADescription() {
            // A body that is not JSON still gives General and some description.
            var e = ServiceManager.ParseFailedEventInfo("<html>502 Bad Gateway</html>");
            Assert.Equal(ServiceRequestErrorType.General, e.ErrorType);
            Assert.False(string.IsNullOrEmpty(e.Description));
        }

        /// <summary>
        /// Known ids map to their type; an unknown id falls back to General.
        /// </summary>
        [Theory]
        [InlineData("NO_NUMBER_FOUND", ServiceRequestErrorType.NoNumberFoundPurchase)]
        [InlineData("NOT_A_KNOWN_ID", ServiceRequestErrorType.General)]
        public void ErrorIdMapsToErrorType(string errorId, ServiceRequestErrorType expected) =>
            Assert.Equal(expected, ServiceManager.GetServiceRequestErrorType(errorId));
    }

    [Collection("AppState")]
    public class LoginCredentialsTests {
        readonly LoginManager _lm = LoginManager.Instance;

        [Fact]
        public void CredentialsAreSavedRestoredAndFollowTheAutologinSwitch() {
            // The last save has a blank password, yet restoring gives the second account, so the
            // blank save does not replace the stored credentials.
            SettingsManager.SaveCredentials("bob@example.com", "pw0");
            SettingsManager.SaveCredentials("ann@example.com", "pw1");
            SettingsManager.SaveCredentials("eve@example.com", " ");
            Assert.True(_lm.RestoreCredentials());
            Assert.Equal("ann@example.com", _lm.Username);
            // With autologin off, restore refuses although credentials are stored; turning it back
            // on finds them unchanged.
            _lm.SetAutologinEnabled(false);
            Assert.False(_lm.IsAutologinEnabled());
            Assert.False(_lm.RestoreCredentials());
            _lm.SetAutologinEnabled(true);
            Assert.True(SettingsManager.IsAutologinEnabled());
            Assert.Equal(("ann@example.com", "pw1"), (SettingsManager.GetUserName(), SettingsManager.GetPassword()));
        }

        [Fact]
        public void AfterLogoutAutologinFailsWithoutAskingTheServer() {
            SettingsManager.SaveCredentials("ann@example.com", "pw1");
            SettingsManager.SetAutologinEnabled(true);
            // After logout no user name remains, so AutoLogin fails at once with General; the
            // handler is set synchronously, since no wait follows.
            _lm.Logout();
            RequestFailedEventArgs failed = null;
            EventHandler<RequestFailedEventArgs> onFailed = (s, e) => failed = e;
            _lm.OnLoginFailed += onFailed;
            try { _lm.AutoLogin(); } finally { _lm.OnLoginFailed -= onFailed; }
            Assert.Equal(ServiceRequestErrorType.General, failed?.ErrorType);
            Assert.Null(SettingsManager.GetUserName());
        }

        [Fact]
        public async Task AutologinSendsTheStoredCredentialsToTheServer() {
            // No test registers this address, but any answer proves the request reached the
            // server, so both events complete the same task.
            SettingsManager.SaveCredentials("autologin-probe@example.com", "pw2");
            SettingsManager.SetAutologinEnabled(true);
            var answered = new TaskCompletionSource();
            EventHandler<RequestFailedEventArgs> onFailed = (s, e) => answered.TrySetResult();
            EventHandler<LoginSuccessEventArgs> onSuccess = (s, e) => answered.TrySetResult();
            var service = ServiceManager.Instance;
            service.OnLoginFailed += onFailed;
            service.OnLoginSuccess += onSuccess;
            try {
                _lm.AutoLogin();
                // Username is set before the server answers.
                Assert.Equal("autologin-probe@example.com", _lm.Username);
                await answered.Task.WaitAsync(TimeSpan.FromSeconds(30));
            } finally {
                service.OnLoginFailed -= onFailed;
                service.OnLoginSuccess -= onSuccess;
            }
        }
    }
}
