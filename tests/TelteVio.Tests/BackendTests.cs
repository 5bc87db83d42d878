/*
 * Drives the app's own ServiceManager, LoginManager and WebSocketClient singletons against a
 * running backend. Each event-based request is turned into an awaitable call. Every helper goes
 * through When, which subscribes to a success or failure event, fires the request, and waits up to
 * 10 s for matching args before unsubscribing. Each test works on fresh accounts with random
 * emails, so tests share the backend but not users. Login state, token and socket live in
 * process-wide singletons, so the order matters: register, log in, then buy lines or open the
 * socket, which takes the token of whoever is logged in at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TelteVio.Common;
using Xunit;

namespace TelteVio.Tests
{
    // ServiceManager, LoginManager and WebSocketClient are process-wide singletons: these tests run alone.
    [CollectionDefinition("Backend", DisableParallelization = true)]
    public class BackendCollection { }

    /// <summary>
    /// The app's own ServiceManager and WebSocketClient against the running replacement of the server.
    /// </summary>
    [Collection("Backend")]
    public class BackendTests
    {
        /// <summary>
        /// Password every helper registers and logs in with; registration with it must succeed,
        /// unlike the five-character password the register test expects to be refused.
        /// </summary>
        const string Password = "secret1";
        /// <summary>
        /// A number no test user owns, used as the far end of sent SMS and of webhook calls and
        /// messages.
        /// </summary>
        const string Outsider = "+15559990000";
        /// <summary>
        /// Read once per process; these are the same instances the app uses, so state one test
        /// leaves behind is seen by the next.
        /// </summary>
        static readonly ServiceManager Sm;
        static readonly WebSocketClient Ws;

        /// <summary>
        /// Runs once before the first test of the class, and calls Initialise only when no
        /// LoginManager handler is found, so a second subscription is never added.
        /// </summary>
        static BackendTests()
        {
            Sm = ServiceManager.Instance;
            Ws = WebSocketClient.Instance;
            // LoginManager subscribes to ServiceManager once per process (the app's start does it too).
            var login = typeof(ServiceManager).GetField(nameof(ServiceManager.OnLoginSuccess), BindingFlags.Instance | BindingFlags.NonPublic);
            // Reads the event's non-public backing delegate by reflection and looks for a handler
            // whose target is LoginManager.Instance; a null delegate (no subscribers yet) counts
            // as not subscribed through the ?? false.
            if (!((login.GetValue(Sm) as Delegate)?.GetInvocationList().Any(h => h.Target == LoginManager.Instance) ?? false))
                LoginManager.Instance.Initialise();
        }

        /// <summary>Runs act and returns the first args of the event that match, within 10 s.</summary>
        static async Task<T> When<T>(Action<EventHandler<T>> add, Action<EventHandler<T>> remove, Func<Task> act, Func<T, bool> match = null)
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
            // thread that raises the event.
            var got = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult rather than SetResult: later matching events are ignored instead of
            // throwing, so only the first match is returned.
            EventHandler<T> handler = (s, e) => { if (match == null || match(e)) got.TrySetResult(e); };
            // Subscribes before act runs, so an event raised at once, even synchronously inside
            // act, is not missed.
            add(handler);
            try
            {
                await act();
                // WaitAsync throws TimeoutException after 10 s without a matching event, failing
                // the test; the finally removes the handler on both paths.
                return await got.Task.WaitAsync(TimeSpan.FromSeconds(10));
            }
            finally { remove(handler); }
        }

        /// <summary>
        /// The N format gives 32 hex digits with no dashes, so every call yields an address no
        /// earlier run or test has registered.
        /// </summary>
        static string NewEmail() => $"u{Guid.NewGuid():N}@test.example";

        /// <summary>
        /// The event takes a plain EventHandler, so the generic handler is adapted through
        /// h.Invoke; removal still works because two delegates built from the same target and
        /// method compare equal.
        /// </summary>
        static Task Register(string email) => When<EventArgs>(h => Sm.OnAccountRegisterSuccess += h.Invoke,
            h => Sm.OnAccountRegisterSuccess -= h.Invoke, () => Sm.PerformAccountRegisterRequest(email, Password, Password));

        /// <summary>
        /// Listens for the failure event only; if registration succeeds instead, nothing completes
        /// and the call times out.
        /// </summary>
        static Task<RequestFailedEventArgs> RegisterFails(string email, string password, string confirm) =>
            When<RequestFailedEventArgs>(h => Sm.OnAccountRegisterFailed += h, h => Sm.OnAccountRegisterFailed -= h,
                () => Sm.PerformAccountRegisterRequest(email, password, confirm));

        /// <summary>Logs in through LoginManager; null when accepted, else the failure.</summary>
        static async Task<RequestFailedEventArgs> Login(string email, string password = Password)
        {
            var done = new TaskCompletionSource<RequestFailedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Acceptance resolves to null and refusal to its args, so callers Assert.Null for
            // success and read Description or ErrorType otherwise.
            EventHandler accepted = (s, e) => done.TrySetResult(null);
            EventHandler<RequestFailedEventArgs> refused = (s, e) => done.TrySetResult(e);
            var lm = LoginManager.Instance;
            lm.OnLoginSuccess += accepted;
            lm.OnLoginFailed += refused;
            try
            {
                // The result comes only from the events; if neither fires within 10 s WaitAsync
                // throws.
                lm.Login(email, password);
                return await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
            }
            finally
            {
                lm.OnLoginSuccess -= accepted;
                lm.OnLoginFailed -= refused;
            }
        }

        /// <summary>
        /// Leaves the new account as the current LoginManager user for the ServiceManager requests
        /// that follow.
        /// </summary>
        static async Task<string> NewUserLoggedIn()
        {
            var email = NewEmail();
            await Register(email);
            Assert.Null(await Login(email));
            return email;
        }

        /// <summary>
        /// The US listing's args carry both the mobile offers and the areas used to search landline
        /// numbers.
        /// </summary>
        static Task<CountryRegionsAndNumbersListEventArgs> UsCatalogue() => When<CountryRegionsAndNumbersListEventArgs>(
            h => Sm.OnGetCountryRegionsAndNumbersListRequestSuccess += h, h => Sm.OnGetCountryRegionsAndNumbersListRequestSuccess -= h,
            () => Sm.PerformGetCountryRegionsAndNumbersListRequest("us"));

        /// <summary>
        /// The area code is sent as its decimal string, e.g. 212 becomes "212".
        /// </summary>
        static Task<List<MobileNumberEventArgs>> AreaNumbers(int code) => When<List<MobileNumberEventArgs>>(
            h => Sm.OnGetAvailableNumbersListForRegionRequestSuccess += h, h => Sm.OnGetAvailableNumbersListForRegionRequestSuccess -= h,
            () => Sm.PerformGetAvailableNumbersListForRegionRequest("us", code.ToString()));

        /// <summary>
        /// Resolves to the bought line as the backend reports it, with its default flag, expiry,
        /// area and colour.
        /// </summary>
        static Task<NumbersListEventArgs> Buy(MobileNumberEventArgs n) => When<NumbersListEventArgs>(
            h => Sm.OnBuyPhoneNumberSuccess += h, h => Sm.OnBuyPhoneNumberSuccess -= h, () => Sm.PerformBuyPhoneNumberRequest(n.PhoneNumber, n.AreaCode));

        /// <summary>
        /// Returns only the failure's ErrorType; a purchase that succeeds instead leaves the call
        /// to time out.
        /// </summary>
        static async Task<ServiceRequestErrorType> BuyFails(MobileNumberEventArgs n) => (await When<RequestFailedEventArgs>(
            h => Sm.OnBuyPhoneNumberFailed += h, h => Sm.OnBuyPhoneNumberFailed -= h, () => Sm.PerformBuyPhoneNumberRequest(n.PhoneNumber, n.AreaCode))).ErrorType;

        static Task<List<NumbersListEventArgs>> Lines() => When<List<NumbersListEventArgs>>(
            h => Sm.OnGetUserNumbersListRequestSuccess += h, h => Sm.OnGetUserNumbersListRequestSuccess -= h, () => Sm.PerformGetUserNumbersListRequest());

        /// <summary>
        /// All entries go in one request, so the new default can be set and the old one cleared
        /// together.
        /// </summary>
        static Task Update(params UpdateNumberParams[] numbers) => When<EventArgs>(h => Sm.OnUpdatePhoneNumberSuccess += h.Invoke,
            h => Sm.OnUpdatePhoneNumberSuccess -= h.Invoke, () => Sm.PerformUpdateNumberSettings(numbers.ToList()));

        /// <summary>
        /// Only DollarBalance is kept; tests compare it with TestBackend.StartBalance, less
        /// whatever they bought.
        /// </summary>
        static async Task<decimal> Balance() => (await When<AccountBalanceEventArgs>(h => Sm.OnAccountBalanceRequestSuccess += h,
            h => Sm.OnAccountBalanceRequestSuccess -= h, () => Sm.PerformGetAccountBalanceRequest())).DollarBalance;

        /// <summary>A new user, logged in, owning one SMS-capable line of the app's catalogue listing.</summary>
        static async Task<(string Email, string Number)> NewUserWithLine()
        {
            var email = await NewUserLoggedIn();
            // Takes the first SMS-capable offer priced 1 or less; First throws if the catalogue
            // has none.
            var offer = (await UsCatalogue()).MobileNumbers.First(n => n.NumberMonthPrice <= 1 && n.Capabilities.SMS);
            return (email, (await Buy(offer)).PhoneNumber);
        }

        /// <summary>Opens the app's socket with the token of the user logged in now.</summary>
        static Task OpenSocket() => When<EventArgs>(h => Ws.Connected += h.Invoke, h => Ws.Connected -= h.Invoke,
            () => { Ws.Initialise(); Ws.OpenConnection(); return Task.CompletedTask; });

        /// <summary>
        /// Refusals come first, a wrong password for a real account and then an unregistered
        /// address, before the right login, whose flag, username, future token expiry and starting
        /// balance are checked.
        /// </summary>
        [Fact]
        public async Task Login_IsAcceptedForARegisteredUserAndRefusedOtherwise()
        {
            var email = NewEmail();
            await Register(email);

            Assert.Equal("The user name or password is incorrect.", (await Login(email, "wrong-password")).Description);
            // The refused attempt must leave the process logged out whatever an earlier test left
            // behind.
            Assert.False(LoginManager.IsLoggedIn);
            Assert.NotNull(await Login(NewEmail()));

            Assert.Null(await Login(email));
            Assert.True(LoginManager.IsLoggedIn);
            Assert.Equal(email, LoginManager.Instance.Username);
            Assert.True(LoginManager.Instance.TokenExpires > DateTime.UtcNow);
            Assert.Equal(TestBackend.StartBalance, await Balance());
        }

        /// <summary>
        /// Each invalid case uses a still-unregistered address so only the field under test is
        /// wrong; the last case registers it and retries in upper case, which must be refused as
        /// taken, so email matching ignores case.
        /// </summary>
        [Fact]
        public async Task Register_ReportsBadEmailBadPasswordMismatchAndTakenEmail()
        {
            var email = NewEmail();
            Assert.Equal(ServiceRequestErrorType.RegistrationInvalidValueEmail, (await RegisterFails("not-an-email", Password, Password)).ErrorType);
            Assert.Equal(ServiceRequestErrorType.RegistrationInvalidValuePassword, (await RegisterFails(email, "12345", "12345")).ErrorType);
            Assert.Equal(ServiceRequestErrorType.InvalidValueConfirmPasword, (await RegisterFails(email, Password, Password + "x")).ErrorType);

            await Register(email);
            Assert.Equal(ServiceRequestErrorType.RegistrationError, (await RegisterFails(email.ToUpperInvariant(), Password, Password)).ErrorType);
        }

        [Fact]
        public async Task Lines_BuyNeedsFundsReleaseFreesTheNumberAndUpdateKeepsOneDefault()
        {
            await NewUserLoggedIn();
            var catalogue = await UsCatalogue();
            // An offer priced above the starting balance must fail with InsufficientFunds before
            // anything is bought.
            Assert.Equal(ServiceRequestErrorType.InsufficientFunds,
                await BuyFails(catalogue.MobileNumbers.First(n => (decimal)n.NumberMonthPrice > TestBackend.StartBalance)));

            var area = catalogue.Areas.First();
            var landline = (await AreaNumbers(area.Code)).First();
            var first = await Buy(landline);
            // The first line owned becomes the default with incoming calls and automatic renewal
            // on, valid for more than 27 days ahead.
            Assert.True(first.DefaultNumber && first.AllowIncomingCalls && first.AutomaticRenewal);
            Assert.True(first.ValidTo > DateTime.UtcNow.AddDays(27));
            Assert.Equal((area.Description, "US"), (first.AreaName, first.Country));
            // Buying the same number again fails, and the number is no longer offered for its
            // area.
            Assert.Equal(ServiceRequestErrorType.NoNumberFoundPurchase, await BuyFails(landline));
            Assert.DoesNotContain(await AreaNumbers(area.Code), n => n.PhoneNumber == landline.PhoneNumber);

            var mobile = catalogue.MobileNumbers.First(n => n.NumberMonthPrice <= 1);
            var second = await Buy(mobile);
            Assert.False(second.DefaultNumber);
            // Exactly both monthly prices are taken, e.g. a start of 10 with prices 1 and 0.5
            // leaves 8.5.
            Assert.Equal(TestBackend.StartBalance - (decimal)landline.NumberMonthPrice - (decimal)mobile.NumberMonthPrice, await Balance());

            // As the app moves the default: the new default, and the old one cleared.
            await Update(new UpdateNumberParams { PhoneNumber = second.PhoneNumber, FriendlyName = "Work", DefaultNumber = true, ColorId = 3, IconId = 2 },
                new UpdateNumberParams { PhoneNumber = first.PhoneNumber, DefaultNumber = false, ColorId = first.ColorId });
            var lines = await Lines();
            Assert.Equal(second.PhoneNumber, Assert.Single(lines, l => l.DefaultNumber).PhoneNumber);
            Assert.Equal(("Work", 3, 2), lines.Where(l => l.PhoneNumber == second.PhoneNumber).Select(l => (l.FriendlyName, l.ColorId, l.IconId)).Single());
            // A lone entry asking for the default still leaves exactly one.
            await Update(new UpdateNumberParams { PhoneNumber = first.PhoneNumber, DefaultNumber = true });
            Assert.Equal(first.PhoneNumber, Assert.Single(await Lines(), l => l.DefaultNumber).PhoneNumber);

            // The release event carries the released number as a string.
            Assert.Equal(first.PhoneNumber, await When<string>(h => Sm.OnReleasePhoneNumberSuccess += h, h => Sm.OnReleasePhoneNumberSuccess -= h,
                () => Sm.PerformReleasePhoneNumberRequest(first.PhoneNumber)));
            // The remaining line becomes the default, and the released number is offered again in
            // its area.
            Assert.True(Assert.Single(await Lines()).DefaultNumber);
            Assert.Contains(await AreaNumbers(area.Code), n => n.PhoneNumber == landline.PhoneNumber);
        }

        [Fact]
        public async Task Sms_SendingGivesSmsSentAndReachesAnotherUsersLine()
        {
            var receiver = await NewUserWithLine();
            var sender = await NewUserWithLine();
            // NewUserWithLine logged the sender in last, so this socket is the sender's.
            await OpenSocket();
            try
            {
                // Sending to the outsider is confirmed on the sender's own socket through
                // OnSmsSent with status "sent".
                var sent = await When<SmsSentEventArgs>(h => Ws.OnSmsSent += h, h => Ws.OnSmsSent -= h,
                    () => Sm.PerformSendTextMessage(sender.Number, Outsider, "hi"));
                Assert.Equal("sent", sent.MessageStatusString);
            }
            finally { Ws.CloseConnection(); }

            // The receiver logs in only so the socket opens with the receiver's token.
            Assert.Null(await Login(receiver.Email));
            await OpenSocket();
            Assert.Null(await Login(sender.Email)); // the socket stays the receiver's
            try
            {
                // The send runs under the sender's login, which owns the sending number, while the
                // message arrives on the receiver's socket.
                var got = await When<SmsRecivedEventArgs>(h => Ws.OnSmsReceived += h, h => Ws.OnSmsReceived -= h,
                    () => Sm.PerformSendTextMessage(sender.Number, receiver.Number, "hello"));
                Assert.Equal((sender.Number, receiver.Number, "hello"), (got.From, got.To, got.Body));
            }
            finally { Ws.CloseConnection(); }
        }

        [Fact]
        public async Task MissedItems_AreListedUntilMarkedViewed()
        {
            var user = await NewUserWithLine(); // no socket and no device open: both arrive as missed
            // The webhooks stand in for the phone network: an incoming call and an incoming SMS
            // from the outsider to the user's line.
            await TestBackend.Webhook("/webhook/call", ("From", Outsider), ("To", user.Number));
            await TestBackend.Webhook("/webhook/sms", ("From", Outsider), ("To", user.Number), ("Body", "call me"));

            // Kept as functions so both lists can be fetched again after marking.
            Func<Task<List<MissedCallsEventArgs>>> calls = () => When<List<MissedCallsEventArgs>>(h => Sm.OnGetMissedCallsRequestSuccess += h,
                h => Sm.OnGetMissedCallsRequestSuccess -= h, () => Sm.PerformGetMissedCallsRequest());
            Func<Task<List<MissedMessagesEventArgs>>> messages = () => When<List<MissedMessagesEventArgs>>(h => Sm.OnGetMissedMessagesRequestSuccess += h,
                h => Sm.OnGetMissedMessagesRequestSuccess -= h, () => Sm.PerformGetMissedMessagesRequest());

            var call = Assert.Single(await calls());
            // TimeUtc must come back with Kind Utc.
            Assert.Equal((Outsider, user.Number, DateTimeKind.Utc), (call.From, call.To, call.TimeUtc.Kind));
            var message = Assert.Single(await messages());
            Assert.Equal((Outsider, user.Number, "call me"), (message.From, message.To, message.Message));

            // Items are marked viewed by their Sid; once both succeed, both lists must be empty.
            await When<EventArgs>(h => Sm.OnMissedCallsMarkViewedRequestSuccess += h.Invoke, h => Sm.OnMissedCallsMarkViewedRequestSuccess -= h.Invoke,
                () => Sm.PerformMissedCallsMarkViewedRequest(new List<string> { call.Sid }));
            await When<EventArgs>(h => Sm.OnMissedMessagesMarkViewedRequestSuccess += h.Invoke, h => Sm.OnMissedMessagesMarkViewedRequestSuccess -= h.Invoke,
                () => Sm.PerformMissedMessagesMarkViewedRequest(new List<string> { message.Sid }));
            Assert.Empty(await calls());
            Assert.Empty(await messages());
        }
    }
}
