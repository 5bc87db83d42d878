/*
 * Coordinates account, phone-number, call and text-message state for platform subclasses, which
 * supply the notifications and call operations through the abstract members. Initialise attaches
 * handlers to the WebSocketClient, SettingsManager, CallsHelper, LoginManager and ServiceManager
 * singletons. The public Request/Perform methods only start service calls, and their results come
 * back through those handlers. The handlers update the cached lists, balance and active number,
 * then re-raise the results as this class's own events. A successful login opens the socket,
 * hashes the username to open the per-user settings store, fetches missed calls and messages, then
 * requests a voice token. Initialise must run before login or any request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelteVio.Common
{
    public abstract class BaseAppCore
    {
        /// <summary>
        /// Raised with null event args at the very end of OnLoginSuccess, after the missed-calls
        /// and missed-messages fetches have completed.
        /// </summary>
        public event EventHandler LoginSuccess;
        public event EventHandler<RequestFailedEventArgs> LoginFailed;

        public event EventHandler AccountRegisterSuccess;
        public event EventHandler<RequestFailedEventArgs> AccountRegisterFailed;

        public event EventHandler NetworkStatusChanged;

        public event EventHandler UserNumbersListUpdated;
        public event EventHandler UserBalanceUpdated;
        public event EventHandler AvailableNumbersListUpdated;
        public event EventHandler AvailableCountriesListUpdated;

        public event EventHandler<CountryRegionsAndNumbersListEventArgs> GetCountryRegionsAndNumbersListRequestSuccess;
        public event EventHandler<string> GetCountryRegionsAndNumbersListRequestFailed;

        /// <summary>
        /// Raised just before the region numbers request is sent, so subscribers learn that a
        /// request is in flight before its success or failure event arrives.
        /// </summary>
        public event EventHandler GetAvailableNumbersListForRegionRequestSend;
        public event EventHandler<List<MobileNumberEventArgs>> GetAvailableNumbersListForRegionRequestSuccess;
        public event EventHandler<string> GetAvailableNumbersListForRegionRequestFailed;

        /// <summary>
        /// Carries the caller's number; raised only through OnIncomingCallReceived, which this
        /// class never calls itself.
        /// </summary>
        public event EventHandler<string> IncomingCallReceived;

        public event EventHandler ActiveNumerChanged;

        public event EventHandler ClaimPurchaseSuccess;
        public event EventHandler ClaimPurchaseFailed;

        public event EventHandler ForgotPasswordRequestSuccess;

        public event EventHandler ChangePasswordRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> ChangePasswordRequestFailed;

        public event EventHandler CallsListUpdated;
        public event EventHandler NumbersSettingsUpdated;

        public event EventHandler<string> NumberReleased;
        public event EventHandler<RequestFailedEventArgs> ReleasePhoneNumberFailed;

        public event EventHandler<string> IncomingMessageReceived;
        public event EventHandler<SmsSentEventArgs> OnSmsSent;
        /// <summary>
        /// Carries the stored message id; raised only through OnMessageStored.
        /// </summary>
        public event EventHandler<int> NewMessageStored;

        public event EventHandler BuyNumberProcessStarted;
        public event EventHandler BuyNumberProcessFinished;
        /// <summary>
        /// Carries the purchased number's details; the success handler raises it and then refetches
        /// the user's numbers list.
        /// </summary>
        public event EventHandler<NumbersListEventArgs> BuyPhoneNumberSuccess;

        public event EventHandler<CallStatusUpdateEventArgs> CallStatusUpdated;

        /// <summary>
        /// Raised by ShowNetworkConnectionIssueNotification. Initialise subscribes this class to
        /// it, so a logged-in user is logged out whenever a connection issue is reported, even when
        /// no other code subscribes.
        /// </summary>
        public event EventHandler NetworkConnectionNotAvailable;

        /// <summary>
        /// Platform-specific user notifications. CheckIsNetworkActionsAllowed calls this one when
        /// only carrier data is available and the mobile-data setting is off.
        /// </summary>
        public abstract void ShowMobileNetworkNotAllowedNotification();

        /// <summary>
        /// Receives a copy of the socket's sent-SMS args after Status has been mapped from the
        /// status string; NotifyOnSmsSent lets the implementation raise OnSmsSent.
        /// </summary>
        protected abstract void SmsSentNotification(SmsSentEventArgs smsArgs);
        /// <summary>
        /// Called once per stored incoming message, both for live socket SMS and for fetched missed
        /// messages. For a missed message that came without a sid, the sid passed is an empty
        /// string.
        /// </summary>
        protected abstract void IncomingMessageNotification(object sender, String messageSid);
        /// <summary>
        /// Attached to SettingsManager.MessageAdded in Initialise, so it runs for every message the
        /// store adds, including the ones added by this class's handlers.
        /// </summary>
        protected abstract void MessageStoredHandler(object sender, int messageId);
        public abstract void ShowInsufficientFundsErrorMessage();
        public abstract void ShowGeneralErrorMessage();
        public abstract void ShowExpiredLineErrorMessage();
        public abstract void ShowSMSCapabilityNotSupportedErrorMessage();
        public abstract void ShowNoPurchasedNumbersErrorMessage();

        /// <summary>
        /// Voice-call operations implemented by the platform subclass; none is called from this
        /// class.
        /// </summary>
        public abstract bool CallToNumber(string number);
        public abstract void PerformCall(string fromNumber, string toNumber);
        public abstract void TwilioDisconnect();
        public abstract void TwilioAcceptConnection();
        public abstract void TwilioRejectConnection();
        public abstract void TwilioIgnoreConnection();
        public abstract void TwilioSetMicrophoneMuted(bool muted);
        public abstract void SetSpeakerEnabled(bool enabled);
        public abstract void TwilioSendDigits(string digits);
        public abstract string TwilioGetConnectionToNumber();
        public abstract string TwilioGetConnectionFromNumber();
        public abstract string TwilioGetConnectionOriginalToNumber();

        public abstract string TwilioGetCorrectConnectionToNumber();

        public abstract string TwilioGetCurrentClientId();

        /// <summary>
        /// Called after a release succeeds, right after the numbers-list refresh has been started
        /// but before it has finished.
        /// </summary>
        protected abstract void ShowReleasedNumberNotification(string number);

        /// <summary>
        /// SHA-256 hash string of the logged-in username. It is set at login and passed to
        /// SettingsManager.Initialise, which keys the settings store by it. Logout resets it to
        /// empty.
        /// </summary>
        protected String _currentUserHash = String.Empty;
        /// <summary>
        /// Reset by every successful numbers-list fetch to the entry at index 0, which that handler
        /// makes the default number when there is one.
        /// </summary>
        protected string _activeNumber = "";

        /// <summary>
        /// Empty or whitespace means unset, and GetSelectedCountryCode then falls back to the
        /// default code.
        /// </summary>
        protected string _selectedCountryCode = "";

        protected CallsHelper _callsHelper;

        /// <summary>
        /// Null until Initialise runs. On each successful fetch it is replaced by the service's
        /// list object, not copied into it. After that fetch the default-flagged number sits at
        /// index 0.
        /// </summary>
        protected List<NumbersListEventArgs> _userNumbersList;

        /// <summary>
        /// Taken from DollarBalance on a successful balance request; Logout sets it back to zero.
        /// </summary>
        protected decimal _accountBalance;

        /// <summary>
        /// Read by the reachability checks below. Nothing in this class assigns it.
        /// </summary>
        protected NetworkStatus _remoteHostStatus;
        /// <summary>
        /// Rebuilt from scratch on each successful available-numbers fetch, and cleared on logout.
        /// </summary>
        protected List<PhoneNumerDetails> _availableNumbersList;
        /// <summary>
        /// Cleared and then replaced by the service's list on each successful countries fetch.
        /// </summary>
        protected List<AvailableCountriesEventArgs> _availableCountriesList;

        /// <summary>
        /// Because this is async void, LoginSuccessHandler regains control at the first await; the
        /// remaining steps run when each request completes.
        /// </summary>
        protected virtual async void OnLoginSuccess()
        {
            LoginManager loginManager = LoginManager.Instance;

            // The hash must be computed before InitialiseSettingManager, which passes
            // _currentUserHash to SettingsManager.Initialise. With the order reversed, the store
            // would be opened with the previous user's hash or an empty one.
            _currentUserHash = Utils.GetSHA256StringHash(loginManager.Username);

            Console.WriteLine("OnLoginSuccess() - _currentUserHash = {0}", _currentUserHash);

            InitialiseSettingManager();

            // Only on the first successful login for this store: the flag is recorded and mobile
            // data is switched on as the starting choice. Later logins keep whatever the user has
            // set since.
            if (!SettingsManager.IsFirstLoginSuccess())
            {
                SettingsManager.SetFirstLoginSuccess(true);

                SettingsManager.SetUseMobileData(true);
            }

            loginManager.SetAutologinEnabled(true);

            // Missed calls are fetched before missed messages, one after the other. The results
            // arrive through OnGetMissedCallsRequestSuccessHandler and
            // OnGetMissedMessagesRequestSuccessHandler, which write into the settings store opened
            // above.
            await ServiceManager.Instance.PerformGetMissedCallsRequest();

            await ServiceManager.Instance.PerformGetMissedMessagesRequest();

            // RequestTwilioToken is async void and is not awaited, so LoginSuccess below is raised
            // before the token response arrives. The response is handled by
            // TwilioTokenRequestSuccessHandler.
            RequestTwilioToken(loginManager.Username);

            if (LoginSuccess != null)
                LoginSuccess(this, null);
        }

        protected virtual void OnLoginFailed(RequestFailedEventArgs args)
        {
            if (LoginFailed != null)
                LoginFailed(this, args);
        }

        protected virtual void OnAccountRegisterSuccess()
        {
            if (AccountRegisterSuccess != null)
                AccountRegisterSuccess(this, null);
        }

        protected virtual void OnAccountRegisterFailed(RequestFailedEventArgs args)
        {
            if (AccountRegisterFailed != null)
                AccountRegisterFailed(this, args);
        }

        /// <summary>
        /// Acts only when the backend is unreachable and the user is logged in. The notification
        /// raises NetworkConnectionNotAvailable, whose handler in this class then logs the user
        /// out.
        /// </summary>
        protected virtual void OnNetworkStatusChanged()
        {
            if (!IsBackendReachable())
            {
                if (LoginManager.IsLoggedIn)
                {
                    ShowNetworkConnectionIssueNotification();
                    return;
                }
            }
        }

        protected virtual void OnClaimPurchaseSuccess()
        {
            if (ClaimPurchaseSuccess != null)
                ClaimPurchaseSuccess(this, null);
        }

        protected virtual void OnClaimPurchaseFailed()
        {
            if (ClaimPurchaseFailed != null)
                ClaimPurchaseFailed(this, null);
        }

        protected virtual void OnUserNumbersListUpdated()
        {
            if (UserNumbersListUpdated != null)
                UserNumbersListUpdated(this, null);
        }

        protected virtual void OnAvailableNumbersListUpdated()
        {
            if (AvailableNumbersListUpdated != null)
                AvailableNumbersListUpdated(this, null);
        }

        protected virtual void OnAvailableCountriesListUpdated()
        {
            if (AvailableCountriesListUpdated != null)
                AvailableCountriesListUpdated(this, null);
        }

        protected virtual void OnActiveNumerChanged()
        {
            if (ActiveNumerChanged != null)
                ActiveNumerChanged(this, null);
        }

        protected virtual void OnIncomingCallReceived(String number)
        {
            if (IncomingCallReceived != null)
                IncomingCallReceived(this, number);
        }

        /// <summary>
        /// Creates empty lists, so the getters return empty lists rather than null before any
        /// fetch. Each call adds handlers to shared singletons again, and a second call would make
        /// every event run its handler twice, so call it once.
        /// </summary>
        public virtual void Initialise()
        {
            _userNumbersList = new List<NumbersListEventArgs>();
            _availableNumbersList = new List<PhoneNumerDetails>();
            _availableCountriesList = new List<AvailableCountriesEventArgs>();

            WebSocketClient wsClient = WebSocketClient.Instance;
            wsClient.OnSmsReceived += OnSmsReceivedHandler;
            wsClient.OnCallStatusUpdated += OnCallStatusUpdatedHandler;
            wsClient.OnNumberSettingsChanged += OnWSNumberSettingsChanged;
            wsClient.OnSmsSent += OnSocketNotificationSmsSent;
            wsClient.ReconnectionSuccessfull += OnWSReconnectionSuccessfull;
            wsClient.ReconnectionFailed += OnWSReconnectionFailed;

            SettingsManager settingsManager = SettingsManager.Instance;
            settingsManager.MessageAdded += MessageStoredHandler;

            // The CallsHelper is created here, before any login, so that
            // InitialiseSettingManager's null check finds it and loads the stored calls for the
            // user who has just logged in.
            _callsHelper = new CallsHelper();
            _callsHelper.CallsListUpdated += OnCallsListUpdated;

            LoginManager loginManager = LoginManager.Instance;
            loginManager.Initialise();

            loginManager.OnLoginSuccess += LoginSuccessHandler;
            loginManager.OnLoginFailed += LoginFailedHandler;

            ServiceManager serviceManager = ServiceManager.Instance;
            serviceManager.OnGetUserNumbersListRequestSuccess += GetUserNumbersListRequestSuccessHandler;
            serviceManager.OnGetUserNumbersListRequestFailed += GetUserNumbersListRequestFailedHandler;

            serviceManager.OnTwilioTokenRequestSuccess += TwilioTokenRequestSuccessHandler;
            serviceManager.OnTwilioTokenRequestFailed += TwilioTokenRequestFailedHandler;

            serviceManager.OnGetAvailableNumbersListRequestSuccess += GetAvailableNumbersListRequestSuccessHandler;
            serviceManager.OnGetAvailableNumbersListRequestFailed += GetAvailableNumbersListRequestFailedHandler;

            serviceManager.OnGetAvailableCountriesListRequestSuccess += GetAvailableCountriesListRequestSuccessHandler;
            serviceManager.OnGetAvailableCountriesListRequestFailed += GetAvailableCountriesListRequestFailedHandler;

            serviceManager.OnAccountRegisterSuccess += AccountRegisterSuccessHandler;
            serviceManager.OnAccountRegisterFailed += AccountRegisterFailedHandler;

            serviceManager.OnBuyPhoneNumberSuccess += BuyPhoneNumberSuccessHandler;
            serviceManager.OnBuyPhoneNumberFailed += BuyPhoneNumberFailedHandler;

            serviceManager.OnReleasePhoneNumberSuccess += ReleasePhoneNumberSuccessHandler;
            serviceManager.OnReleasePhoneNumberFailed += ReleasePhoneNumberFailedHandler;

            serviceManager.OnUpdatePhoneNumberSuccess += NumberSettingsUpdatedHandler;
            serviceManager.OnForgotPasswordSuccess += ForgotPasswordSuccessHandler;
            serviceManager.OnForgotPasswordFailed += ForgotPasswordFailedHandler;
            serviceManager.OnChangePasswordSuccess += ChangePasswordSuccessHandler;
            serviceManager.OnChangePasswordFailed += ChangePasswordFailedHandler;

            serviceManager.OnAccountBalanceRequestSuccess += OnAccountBalanceRequestSuccess;
            serviceManager.OnAccountBalanceRequestFailed += OnAccountBalanceRequestFailed;

            serviceManager.OnGetCountryRegionsAndNumbersListRequestSuccess += GetCountryRegionsAndNumbersListRequestSuccessHandler;
            serviceManager.OnGetCountryRegionsAndNumbersListRequestFailed += GetCountryRegionsAndNumbersListRequestFailedHandler;

            serviceManager.OnGetAvailableNumbersListForRegionRequestSuccess += GetAvailableNumbersListForRegionRequestSuccessHandler;
            serviceManager.OnGetAvailableNumbersListForRegionRequestFailed += GetAvailableNumbersListForRegionRequestFailedHandler;

            // The claim-purchase results are wired through lambdas that drop the service's sender
            // and args. Subscribers to ClaimPurchaseSuccess and ClaimPurchaseFailed receive this
            // object and null.
            serviceManager.OnClaimPurchaseSuccess += (sender, e) =>
            {
                OnClaimPurchaseSuccess();
            };
            serviceManager.OnClaimPurchaseFailed += (sender, e) =>
            {
                OnClaimPurchaseFailed();
            };

            serviceManager.OnGetMissedCallsRequestSuccess += OnGetMissedCallsRequestSuccessHandler;
            serviceManager.OnGetMissedMessagesRequestSuccess += OnGetMissedMessagesRequestSuccessHandler;

            // This class subscribes to its own event, so any
            // ShowNetworkConnectionIssueNotification call leads to Logout for a logged-in user.
            NetworkConnectionNotAvailable += NetworkConnectionNotAvailableHandler;
        }

        void NetworkConnectionNotAvailableHandler(object sender, EventArgs e)
        {
            if (LoginManager.IsLoggedIn)
            {
                Logout();
            }
        }

        /// <summary>
        /// Any status other than NotReachable counts as reachable, not only the Wi-Fi and
        /// carrier-data states.
        /// </summary>
        public bool IsBackendReachable()
        {
            if (_remoteHostStatus != NetworkStatus.NotReachable)
                return true;

            return false;
        }

        public NetworkStatus GetNetworkStatus()
        {
            return _remoteHostStatus;
        }

        public bool IsWiFiAvailable()
        {
            if (_remoteHostStatus == NetworkStatus.ReachableViaWiFiNetwork)
                return true;

            return false;
        }

        public bool IsCarrierDataAvailable()
        {
            if (_remoteHostStatus == NetworkStatus.ReachableViaCarrierDataNetwork)
                return true;

            return false;
        }

        /// <summary>
        /// WiFi gives true; carrier data gives true only when the mobile-data setting is on,
        /// otherwise false plus the mobile-network notification. Unreachable gives false plus the
        /// connection-issue notification, which also logs out a logged-in user. A reachable status
        /// that is neither WiFi nor carrier data gives false with no notification.
        /// </summary>
        public bool CheckIsNetworkActionsAllowed()
        {
            bool actionsAllowed = false;

            if (IsBackendReachable())
            {
                if (IsWiFiAvailable())
                    actionsAllowed = true;
                else if (IsCarrierDataAvailable())
                {
                    if (SettingsManager.GetUseMobileData())
                        actionsAllowed = true;
                    else
                        ShowMobileNetworkNotAllowedNotification();
                }
            }
            else
                ShowNetworkConnectionIssueNotification();

            return actionsAllowed;
        }

        /// <summary>
        /// Subclasses that override this without calling the base stop the
        /// NetworkConnectionNotAvailable event, and with it the automatic logout.
        /// </summary>
        public virtual void ShowNetworkConnectionIssueNotification()
        {
            if (NetworkConnectionNotAvailable != null)
                NetworkConnectionNotAvailable(this, null);
        }

        /// <summary>
        /// Depends on _currentUserHash already holding the current user's hash. The stored calls
        /// are then reloaded from the store opened for that user.
        /// </summary>
        public virtual void InitialiseSettingManager()
        {
            SettingsManager settingsManager = SettingsManager.Instance;

            settingsManager.Initialise(_currentUserHash);

            if (_callsHelper != null)
                _callsHelper.LoadAllCalls();
        }

        /// <summary>
        /// The socket is opened before OnLoginSuccess runs, so live SMS and call-status events can
        /// arrive while missed items are still being fetched.
        /// </summary>
        void LoginSuccessHandler(object sender, EventArgs e)
        {
            WebSocketClient.Instance.Initialise();
            WebSocketClient.Instance.OpenConnection();

            OnLoginSuccess();
        }

        void LoginFailedHandler(object sender, RequestFailedEventArgs args)
        {
            OnLoginFailed(args);
        }

        public virtual void Login(String username, String password)
        {
            LoginManager.Instance.Login(username, password);
        }

        public virtual void AutoLogin()
        {
            LoginManager.Instance.AutoLogin();
        }

        /// <summary>
        /// The login is ended first, then the socket is closed and uninitialised, then the cached
        /// per-user state is reset. The selected country code and the CallsHelper's calls are left
        /// as they are.
        /// </summary>
        public virtual void Logout()
        {
            LoginManager.Instance.Logout();

            WebSocketClient.Instance.CloseConnection();
            WebSocketClient.Instance.Uninitialise();

            _userNumbersList.Clear();

            _currentUserHash = string.Empty;

            _activeNumber = "";

            _accountBalance = 0;

            _availableNumbersList.Clear();
            _availableCountriesList.Clear();
        }

        /// <summary>
        /// Like most request methods below, this is async void: it returns to the caller at the
        /// first await, and its outcome is reported only through the ServiceManager events handled
        /// in this class.
        /// </summary>
        public async void RegisterAccount(string username, string password, string confirmPassword)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformAccountRegisterRequest(username, password, confirmPassword);
        }

        public async void ChangePassword(string oldPassword, string newPassword, string confirmPassword)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformChangePasswordRequest(oldPassword, newPassword, confirmPassword);
        }

        public async void RequestPhoneNumbers()
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformGetUserNumbersListRequest();
        }

        /// <summary>
        /// Returns a Task, unlike its siblings, so callers can await the request itself. Success or
        /// failure is still reported through the ClaimPurchaseSuccess and ClaimPurchaseFailed
        /// events.
        /// </summary>
        public async Task ClaimPurchase(string token, string platform = "", string productId = "")
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformAccountClaimPurchaseRequest(token, platform, productId);
        }

        /// <summary>
        /// BuyNumberProcessStarted is raised before the request is sent. BuyNumberProcessFinished
        /// is raised only by BuyPhoneNumberFailedHandler.
        /// </summary>
        public async void BuyTwilioPhoneNumber(string number, long areaCode)
        {
            if (BuyNumberProcessStarted != null)
                BuyNumberProcessStarted(this, null);

            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformBuyPhoneNumberRequest(number, areaCode);
        }

        public async void ReleaseTwilioPhoneNumber(string number)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformReleasePhoneNumberRequest(number);
        }

        protected async void RequestTwilioToken(string phoneNumber)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformGetTwilioTokenRequest(phoneNumber, true);
        }

        /// <summary>
        /// Returns the service's answer directly to the awaiting caller instead of reporting it
        /// through an event.
        /// </summary>
        public async Task<string> RequestCalledPhoneNumber(String phoneNumber)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            String calledPhoneNumber = await serviceManager.PerformGetCalledPhoneNumberRequest(phoneNumber);

            return calledPhoneNumber;
        }

        public async void RequestAvailablePhoneNumbers(string country, string contains)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformGetAvailableNumbersListRequest(country, contains);
        }

        public async void RequestCountryRegionsAndPhoneNumbers(string country)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformGetCountryRegionsAndNumbersListRequest(country);
        }

        /// <summary>
        /// The send event is raised before awaiting the request, so subscribers hear of the request
        /// before any success or failure result.
        /// </summary>
        public async void RequestAvailablePhoneNumbersForRegion(string country, string areaCode)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            if (GetAvailableNumbersListForRegionRequestSend != null)
                GetAvailableNumbersListForRegionRequestSend(this, null);
            await serviceManager.PerformGetAvailableNumbersListForRegionRequest(country, areaCode);
        }

        public async void RequestAccountBalance()
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformGetAccountBalanceRequest();
        }

        public async void RequestAvailableCountries()
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformGetAvailableCountriesRequest();
        }

        public async void PerformForgotPasswordRequest(String email)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformForgotPasswordRequest(email);
        }

        /// <summary>
        /// The message is sent only when CheckIsNetworkActionsAllowed passes, and that check may
        /// itself show a notification. Otherwise nothing is sent and no event is raised.
        /// </summary>
        public async void PerformSendTextMessageRequest(String fromNumber, String toNumber, String messageBody)
        {
            if (CheckIsNetworkActionsAllowed())
            {
                ServiceManager serviceManager = ServiceManager.Instance;
                await serviceManager.PerformSendTextMessage(fromNumber, toNumber, messageBody);
            }
        }

        public async void PerformUpdateNumberSettingsRequest(List<UpdateNumberParams> numbersListToUpdate)
        {
            ServiceManager serviceManager = ServiceManager.Instance;
            await serviceManager.PerformUpdateNumberSettings(numbersListToUpdate);
        }

        void ForgotPasswordSuccessHandler(object sender, EventArgs e)
        {
            if (ForgotPasswordRequestSuccess != null)
                ForgotPasswordRequestSuccess(this, null);
        }

        void ForgotPasswordFailedHandler(object sender, EventArgs e)
        {
            if (ForgotPasswordRequestSuccess != null)
                ForgotPasswordRequestSuccess(this, null);
        }

        void ChangePasswordSuccessHandler(object sender, EventArgs e)
        {
            if (ChangePasswordRequestSuccess != null)
                ChangePasswordRequestSuccess(this, null);
        }

        void ChangePasswordFailedHandler(object sender, RequestFailedEventArgs args)
        {
            if (ChangePasswordRequestFailed != null)
                ChangePasswordRequestFailed(this, args);
        }

        void AccountRegisterSuccessHandler(object sender, EventArgs args)
        {
            OnAccountRegisterSuccess();
        }

        void AccountRegisterFailedHandler(object sender, RequestFailedEventArgs args)
        {
            Console.WriteLine("AccountRegisterFailedHandler: {0}", args.Description);
            OnAccountRegisterFailed(args);
        }

        /// <summary>
        /// Keeps the service's list object and swaps the first default-flagged entry into index 0.
        /// For example, [A, B(default), C] becomes [B, A, C]. When no entry is flagged, the order
        /// stays as received.
        /// </summary>
        void GetUserNumbersListRequestSuccessHandler(object sender, List<NumbersListEventArgs> numbers)
        {
            _userNumbersList = numbers;

            if (_userNumbersList.Count > 0)
            {
                //Move default number first 
                if (_userNumbersList.Count > 1)
                {
                    for (int i = 0; i < _userNumbersList.Count; i++)
                    {
                        if (_userNumbersList[i].DefaultNumber)
                        {
                            NumbersListEventArgs temp = _userNumbersList[0];
                            _userNumbersList[0] = _userNumbersList[i];
                            _userNumbersList[i] = temp;
                            break;
                        }
                    }
                }

                // The active number is reset on every refresh to index 0, which is the default
                // number if one is flagged. ActiveNumerChanged is raised before
                // UserNumbersListUpdated. With an empty list the active number keeps its previous
                // value.
                SetActiveNumber(_userNumbersList[0].PhoneNumber);
            }

            OnUserNumbersListUpdated();
        }

        /// <summary>
        /// On failure the previous list is kept, but the updated event is still raised so that
        /// listeners waiting on a refresh get an answer.
        /// </summary>
        void GetUserNumbersListRequestFailedHandler(object sender, RequestFailedEventArgs args)
        {
            Console.WriteLine("OnGetUserNumbersListRequestFailedHandler: {0}", args.Description);

            OnUserNumbersListUpdated();
        }

        /// <summary>
        /// Returns the cached list itself, so changes the caller makes to it affect this class.
        /// </summary>
        public List<NumbersListEventArgs> GetNumbersList()
        {
            return _userNumbersList;
        }

        /// <summary>
        /// Each entry's sid, with null turned into an empty string, is collected for the
        /// mark-viewed request, but only entries that have both To and From become CallItems. For
        /// example, three entries with one null From give two calls and three sids. The localized
        /// time is used as both start and end.
        /// </summary>
        async void OnGetMissedCallsRequestSuccessHandler(object sender, List<MissedCallsEventArgs> missedCallsList)
        {
            List<CallItem> calls = new List<CallItem>();
            List<String> missedCallsSids = new List<string>();

            foreach (MissedCallsEventArgs missedCall in missedCallsList)
            {
                String missedCallSid = "";
                if (missedCall.Sid != null)
                    missedCallSid = missedCall.Sid;

                missedCallsSids.Add(missedCallSid);

                if (missedCall.To != null && missedCall.From != null)
                {
                    DateTime callAppeared = Utils.GetLocalizedDateTime(missedCall.TimeUtc);

                    CallItem ci = new CallItem(CallType.Missed, missedCall.To, missedCall.From, callAppeared, callAppeared, missedCallSid);
                    ci.Viewed = false;
                    calls.Add(ci);
                }
            }

            // Called even when the list is empty.
            _callsHelper.AddMissedCalls(calls);

            // The mark-viewed request is sent only when at least one missed entry was received,
            // whether or not any of them became a call item.
            if (missedCallsSids.Count > 0)
            {
                await ServiceManager.Instance.PerformMissedCallsMarkViewedRequest(missedCallsSids);
            }
        }

        /// <summary>
        /// Follows the same pattern as missed calls. Every sid is marked viewed, but a message is
        /// stored only when To, From and Message are all present and a conversation was found or
        /// created. Each stored message marks its conversation unread and triggers one
        /// incoming-message notification.
        /// </summary>
        async void OnGetMissedMessagesRequestSuccessHandler(object sender, List<MissedMessagesEventArgs> missedMessagesList)
        {
            List<String> viewedMessagesSids = new List<string>();

            foreach (MissedMessagesEventArgs missedMessage in missedMessagesList)
            {
                String missedMsgSid = "";
                if (missedMessage.Sid != null)
                    missedMsgSid = missedMessage.Sid;

                viewedMessagesSids.Add(missedMsgSid);

                if (missedMessage.To != null && missedMessage.From != null && missedMessage.Message != null)
                {
                    Conversation conversation = GetOrCreateConversation(missedMessage.To, missedMessage.From);
                    if (conversation != null)
                    {
                        SettingsManager settingsManager = SettingsManager.Instance;
                        settingsManager.UpdateCoversationReadFlag(conversation.Id, false);

                        MessageItem mi = new MessageItem();
                        mi.ConversationId = conversation.Id;
                        mi.FromNumber = missedMessage.From;
                        mi.ToNumber = missedMessage.To;
                        mi.Text = missedMessage.Message;
                        mi.MessageAppeared = Utils.GetLocalizedDateTime(missedMessage.TimeUtc);
                        mi.SmsSid = missedMsgSid;
                        mi.IsRead = false;

                        settingsManager.AddMessage(mi);

                        IncomingMessageNotification(this, missedMsgSid);
                    }
                }
            }

            if (viewedMessagesSids.Count > 0)
            {
                await ServiceManager.Instance.PerformMissedMessagesMarkViewedRequest(viewedMessagesSids);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the stored PhoneNumber; returns the first match, or null
        /// when the number is not owned.
        /// </summary>
        public NumbersListEventArgs GetNumberInfo(String number)
        {
            for (int i = 0; i < _userNumbersList.Count; i++)
            {
                if (_userNumbersList[i].PhoneNumber.Equals(number))
                {
                    return _userNumbersList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// A number counts as expired when ValidTo is at or before the local DateTime.Now. A number
        /// not in the list returns false.
        /// </summary>
        public bool CheckIsNumberExpired(String number)
        {
            NumbersListEventArgs number_info = GetNumberInfo(number);
            if (number_info != null)
            {
                long timeToExpire = (number_info.ValidTo - DateTime.Now).Ticks;

                if (timeToExpire <= 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first entry with DefaultNumber set, or null when none is flagged.
        /// </summary>
        public NumbersListEventArgs GetDefaultNumberInfo()
        {
            for (int i = 0; i < _userNumbersList.Count; i++)
            {
                if (_userNumbersList[i].DefaultNumber)
                {
                    return _userNumbersList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns -1 when the list is null, which happens only before Initialise, so that case can
        /// be told apart from an empty list, which gives 0.
        /// </summary>
        public int GetNumbersCount()
        {
            if (_userNumbersList != null)
                return _userNumbersList.Count;
            return -1;
        }

        /// <summary>
        /// Sends the number's new settings. If they make it the default while another number
        /// currently is the default, the request also clears the flag on that other number.
        /// Example: A is the default and B is updated with DefaultNumber true, so the request holds
        /// [B(default), A(not default)]. A successful update refetches the numbers list through
        /// NumberSettingsUpdatedHandler.
        /// </summary>
        public void UpdateNumberSettings(NumbersListEventArgs updatedNumberInfo)
        {
            if (updatedNumberInfo == null)
                return;

            List<UpdateNumberParams> numbersToUpdateList = new List<UpdateNumberParams>();

            if (numbersToUpdateList == null)
                return;

            UpdateNumberParams numberToUpdate = new UpdateNumberParams();

            if (numberToUpdate != null)
            {
                numberToUpdate.PhoneNumber = updatedNumberInfo.PhoneNumber;
                numberToUpdate.FriendlyName = updatedNumberInfo.FriendlyName;
                numberToUpdate.AutomaticRenewal = updatedNumberInfo.AutomaticRenewal;
                numberToUpdate.AllowIncomingCalls = updatedNumberInfo.AllowIncomingCalls;
                numberToUpdate.DefaultNumber = updatedNumberInfo.DefaultNumber;
                numberToUpdate.ColorId = updatedNumberInfo.ColorId;
                numberToUpdate.IconId = updatedNumberInfo.IconId;

                numbersToUpdateList.Add(numberToUpdate);
            }


            bool mustUpdateCurrentDefaultNumber = false;

            NumbersListEventArgs currentDefaultNumberInfo = GetDefaultNumberInfo();
            if (currentDefaultNumberInfo != null)
            {
                if (updatedNumberInfo.DefaultNumber && currentDefaultNumberInfo.PhoneNumber != updatedNumberInfo.PhoneNumber)
                    mustUpdateCurrentDefaultNumber = true;

                if (mustUpdateCurrentDefaultNumber)
                {
                    UpdateNumberParams currentDefaultNumberToUpdate = new UpdateNumberParams();

                    if (currentDefaultNumberToUpdate != null)
                    {
                        currentDefaultNumberToUpdate.PhoneNumber = currentDefaultNumberInfo.PhoneNumber;
                        currentDefaultNumberToUpdate.FriendlyName = currentDefaultNumberInfo.FriendlyName;
                        currentDefaultNumberToUpdate.AutomaticRenewal = currentDefaultNumberInfo.AutomaticRenewal;
                        currentDefaultNumberToUpdate.AllowIncomingCalls = currentDefaultNumberInfo.AllowIncomingCalls;
                        currentDefaultNumberToUpdate.DefaultNumber = false;
                        currentDefaultNumberToUpdate.ColorId = currentDefaultNumberInfo.ColorId;
                        currentDefaultNumberToUpdate.IconId = currentDefaultNumberInfo.IconId;

                        numbersToUpdateList.Add(currentDefaultNumberToUpdate);
                    }
                }
            }

            PerformUpdateNumberSettingsRequest(numbersToUpdateList);
        }

        /// <summary>
        /// The status string is compared in lower case, so "Sent" maps to Sent and "DELIVERED" to
        /// Delivered; any other value gives Unknown. Status is set on the incoming args, and the
        /// subclass receives a copy of them.
        /// </summary>
        void OnSocketNotificationSmsSent(object sender, SmsSentEventArgs smsArgs)
        {
            string statusAsString = smsArgs.MessageStatusString.ToLower();
            SmsStatus status = SmsStatus.Unknown;
            if (statusAsString.Equals("sent"))
                status = SmsStatus.Sent;
            else if (statusAsString.Equals("delivered"))
                status = SmsStatus.Delivered;
            smsArgs.Status = status;

            SmsSentNotification(new SmsSentEventArgs(smsArgs));
        }

        protected void NotifyOnSmsSent(SmsSentEventArgs smsArgs)
        {
            if (OnSmsSent != null)
                OnSmsSent(this, smsArgs);
        }

        void OnWSNumberSettingsChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Raises ActiveNumerChanged on every call, even when the number has not changed.
        /// </summary>
        public void SetActiveNumber(String number)
        {
            _activeNumber = number;
            OnActiveNumerChanged();
        }

        public String GetActiveNumber()
        {
            return _activeNumber;
        }

        void GetCountryRegionsAndNumbersListRequestSuccessHandler(object sender, CountryRegionsAndNumbersListEventArgs args)
        {
            if (GetCountryRegionsAndNumbersListRequestSuccess != null)
                GetCountryRegionsAndNumbersListRequestSuccess(this, args);
        }

        void GetCountryRegionsAndNumbersListRequestFailedHandler(object sender, RequestFailedEventArgs args)
        {
            if (GetCountryRegionsAndNumbersListRequestFailed != null)
                GetCountryRegionsAndNumbersListRequestFailed(this, null);
        }

        void GetAvailableNumbersListForRegionRequestSuccessHandler(object sender, List<MobileNumberEventArgs> args)
        {
            if (GetAvailableNumbersListForRegionRequestSuccess != null)
                GetAvailableNumbersListForRegionRequestSuccess(this, args);
        }

        void GetAvailableNumbersListForRegionRequestFailedHandler(object sender, RequestFailedEventArgs args)
        {
            if (GetAvailableNumbersListForRegionRequestFailed != null)
                GetAvailableNumbersListForRegionRequestFailed(this, null);
        }

        void BuyPhoneNumberSuccessHandler(object sender, NumbersListEventArgs numberInfo)
        {
            if (BuyPhoneNumberSuccess != null)
                BuyPhoneNumberSuccess(this, numberInfo);

            RequestPhoneNumbers();
        }

        /// <summary>
        /// BuyNumberProcessFinished is raised first, passing the failure args as plain EventArgs.
        /// Only InsufficientFunds and NoNumberFoundPurchase show a message. Any other error type,
        /// or null args, shows nothing.
        /// </summary>
        void BuyPhoneNumberFailedHandler(object sender, RequestFailedEventArgs args)
        {
            if (BuyNumberProcessFinished != null)
                BuyNumberProcessFinished(this, args);

            if (args != null)
            {
                if (args.ErrorType == ServiceRequestErrorType.InsufficientFunds)
                {
                    ShowInsufficientFundsErrorMessage();
                }
                else if (args.ErrorType == ServiceRequestErrorType.NoNumberFoundPurchase)
                {
                    ShowGeneralErrorMessage();
                }
            }

        }

        /// <summary>
        /// Starts a numbers-list refresh and shows the release notification. NumberReleased is not
        /// raised here; it is raised only through NotifyNumberReleased.
        /// </summary>
        void ReleasePhoneNumberSuccessHandler(object sender, String phoneNumber)
        {
            RequestPhoneNumbers();

            ShowReleasedNumberNotification(phoneNumber);
        }

        public void NotifyNumberReleased(string phoneNumber)
        {
            if (NumberReleased != null)
                NumberReleased(this, phoneNumber);
        }

        void ReleasePhoneNumberFailedHandler(object sender, RequestFailedEventArgs args)
        {
            Console.WriteLine("ReleasePhoneNumberFailedHandler: failed");

            if (ReleasePhoneNumberFailed != null)
                ReleasePhoneNumberFailed(this, args);
        }

        /// <summary>
        /// The base version only logs. Subclasses override this to use the token that the login
        /// flow requested.
        /// </summary>
        protected virtual void TwilioTokenRequestSuccessHandler(object sender, TwilioTokenEventArgs tokenInfo)
        {
            Console.WriteLine("TwilioTokenRequestSuccessHandler on BaseAppCore");
        }

        void TwilioTokenRequestFailedHandler(object sender, RequestFailedEventArgs args)
        {
            Console.WriteLine("TwilioTokenRequestFailedHandler: {0}", "request failed");
        }

        /// <summary>
        /// Each result is copied field by field into a new PhoneNumerDetails. Every entry's
        /// Capabilities is dereferenced, so it must be present.
        /// </summary>
        void GetAvailableNumbersListRequestSuccessHandler(object sender, List<AvailableNumbersEventArgs> numbers)
        {
            _availableNumbersList.Clear();

            foreach (AvailableNumbersEventArgs availableNumber in numbers)
            {
                PhoneNumerDetails phNumDetails = new PhoneNumerDetails();
                phNumDetails.FriendlyName = availableNumber.FriendlyName;
                phNumDetails.PhoneNumber = availableNumber.PhoneNumber;
                phNumDetails.Lata = availableNumber.Lata;
                phNumDetails.RateCenter = availableNumber.RateCenter;
                phNumDetails.Latitude = availableNumber.Latitude;
                phNumDetails.Longitude = availableNumber.Longitude;
                phNumDetails.Region = availableNumber.Region;
                phNumDetails.PostalCode = availableNumber.PostalCode;
                phNumDetails.IsoCountry = availableNumber.IsoCountry;
                phNumDetails.AddressRequirements = availableNumber.AddressRequirements;
                phNumDetails.Beta = availableNumber.Beta;

                phNumDetails.CapabilityVoice = availableNumber.Capabilities.Voice;
                phNumDetails.CapabilitySMS = availableNumber.Capabilities.SMS;
                phNumDetails.CapabilityMMS = availableNumber.Capabilities.MMS;

                _availableNumbersList.Add(phNumDetails);

                Console.WriteLine("PhoneNumerDetails {0} ", phNumDetails.PhoneNumber);
            }

            OnAvailableNumbersListUpdated();
        }

        void GetAvailableNumbersListRequestFailedHandler(object sender, RequestFailedEventArgs args)
        {
            Console.WriteLine("GetAvailableNumbersListRequestFailedHandler: {0}", "request failed");
        }

        /// <summary>
        /// The cached list is cleared and then replaced by the service's list object. When
        /// countries is null, the cleared list remains, so subscribers see an empty list rather
        /// than stale entries.
        /// </summary>
        void GetAvailableCountriesListRequestSuccessHandler(object sender, List<AvailableCountriesEventArgs> countries)
        {
            Console.WriteLine("GetAvailableCountriesListRequestSuccessHandler:");

            _availableCountriesList.Clear();

            if (countries != null)
            {
                _availableCountriesList = countries;
            }

            OnAvailableCountriesListUpdated();
        }

        /// <summary>
        /// Raises the updated event with the previous list still in place, so listeners waiting on
        /// the request get an answer.
        /// </summary>
        void GetAvailableCountriesListRequestFailedHandler(object sender, RequestFailedEventArgs args)
        {
            Console.WriteLine("GetAvailableCountriesListRequestFailedHandler: {0}", "request failed");

            OnAvailableCountriesListUpdated();
        }

        /// <summary>
        /// Any successful settings update triggers a full refetch of the user's numbers, which also
        /// resets the active number.
        /// </summary>
        void NumberSettingsUpdatedHandler(object sender, EventArgs e)
        {
            RequestPhoneNumbers();
        }

        public decimal GetAccountBalance()
        {
            return _accountBalance;
        }

        /// <summary>
        /// A fixed code that GetSelectedCountryCode falls back to when no country has been
        /// selected.
        /// </summary>
        public String GetDefaultCountryCode()
        {
            return "IL";
        }

        public void SetSelectedCountryCode(string code)
        {
            _selectedCountryCode = code;
        }

        /// <summary>
        /// A null, empty or whitespace-only selection is treated as unset and gives the default
        /// code.
        /// </summary>
        public String GetSelectedCountryCode()
        {
            String selectedCountryCode = string.IsNullOrWhiteSpace(_selectedCountryCode) ? GetDefaultCountryCode() : _selectedCountryCode;

            return selectedCountryCode;
        }

        /// <summary>
        /// With null args the previous balance is kept, but UserBalanceUpdated is still raised.
        /// </summary>
        void OnAccountBalanceRequestSuccess(object sender, AccountBalanceEventArgs args)
        {
            if (args != null)
            {
                _accountBalance = args.DollarBalance;
            }

            if (UserBalanceUpdated != null)
                UserBalanceUpdated(this, null);
        }

        void OnAccountBalanceRequestFailed(object sender, RequestFailedEventArgs args)
        {

        }

        public List<PhoneNumerDetails> GetAvailablePhoneNumbers()
        {
            return _availableNumbersList;
        }

        public List<AvailableCountriesEventArgs> GetAvailableCountries()
        {
            return _availableCountriesList;
        }

        /// <summary>
        /// The call is outgoing when fromNumber is a substring of any owned number; Contains is
        /// used, not equality. In that case to and from are swapped, so CallsHelper gets the owned
        /// number first and the other party second in both directions. An empty fromNumber matches
        /// every owned number and gives Outgoing.
        /// </summary>
        public virtual void CallInitialized(String fromNumber, String toNumber)
        {
            CallType callType = CallType.Incoming;
            String to = toNumber;
            String from = fromNumber;

            for (int i = 0; i < _userNumbersList.Count; i++)
            {
                if (_userNumbersList[i].PhoneNumber.Contains(fromNumber))
                {
                    callType = CallType.Outgoing;
                    to = fromNumber;
                    from = toNumber;
                }
            }

            _callsHelper.CallInitiated(to, from, Utils.GetCurrentDateTime(), callType);
        }

        /// <summary>
        /// The parameters are ignored; CallsHelper is always told that the call started, with true.
        /// </summary>
        public virtual void CallStarted(String from, String to)
        {
            _callsHelper.CallStarted(true);
        }

        public virtual void CallEnded(String from, String to)
        {
            _callsHelper.CallEnded(Utils.GetCurrentDateTime());
        }

        /// <summary>
        /// Re-raises CallsHelper's list change as this class's CallsListUpdated, with this object
        /// as sender.
        /// </summary>
        protected virtual void OnCallsListUpdated(object sender, EventArgs e)
        {
            Console.WriteLine("OnCallsListUpdated");

            if (CallsListUpdated != null)
                CallsListUpdated(this, null);
        }

        /// <summary>
        /// An SMS is dropped unless its To exactly equals an owned number. Unlike missed messages,
        /// the stored time is the moment of receipt, not a server timestamp.
        /// </summary>
        void OnSmsReceivedHandler(object sender, SmsRecivedEventArgs smsInfo)
        {
            if (smsInfo != null)
            {
                if (!CheckIfSmsToNumberValid(smsInfo.To))
                    return;

                Conversation conversation = GetOrCreateConversation(smsInfo.To, smsInfo.From);
                if (conversation != null)
                {
                    SettingsManager settingsManager = SettingsManager.Instance;
                    settingsManager.UpdateCoversationReadFlag(conversation.Id, false);

                    MessageItem mi = new MessageItem();
                    mi.ConversationId = conversation.Id;
                    mi.FromNumber = smsInfo.From;
                    mi.ToNumber = smsInfo.To;
                    mi.Text = smsInfo.Body;
                    mi.MessageAppeared = Utils.GetCurrentDateTime();
                    mi.SmsSid = smsInfo.SmsSid;
                    mi.IsRead = false;

                    settingsManager.AddMessage(mi);

                    IncomingMessageNotification(this, mi.SmsSid);
                }
            }
        }

        /// <summary>
        /// Looks up the conversation by the pair of numbers. If none exists, one is added and then
        /// read back, so the returned object is the store's own instance with its Id. The result
        /// can still be null, and callers check for that.
        /// </summary>
        public Conversation GetOrCreateConversation(String ownNumber, String otherNumber)
        {
            SettingsManager settingsManager = SettingsManager.Instance;

            Conversation conversation = settingsManager.GetConversation(ownNumber, otherNumber);

            if (conversation == null)
            {
                Conversation newConversation = new Conversation();
                newConversation.OwnNumber = ownNumber;
                newConversation.OtherNumber = otherNumber;

                settingsManager.AddConversation(newConversation);

                conversation = settingsManager.GetConversation(ownNumber, otherNumber);
            }

            return conversation;
        }

        void OnWSReconnectionSuccessfull(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A failed reconnection reports a connection issue, which logs out a logged-in user.
        /// </summary>
        void OnWSReconnectionFailed(object sender, EventArgs e)
        {
            ShowNetworkConnectionIssueNotification();
        }

        protected void OnIncomingMessageReceived(String messageSid)
        {
            if (IncomingMessageReceived != null)
                IncomingMessageReceived(this, messageSid);
        }

        /// <summary>
        /// Exact string equality against each owned number, unlike the substring test in
        /// CallInitialized.
        /// </summary>
        bool CheckIfSmsToNumberValid(String smsToNumber)
        {
            foreach (NumbersListEventArgs number in _userNumbersList)
            {
                if (number.PhoneNumber == smsToNumber)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false for a number that is not owned. For an owned number, Capabilities must be
        /// present because it is dereferenced.
        /// </summary>
        public bool IsSmsCapabilitySupportedByNumber(String number)
        {
            bool res = false;
            NumbersListEventArgs numberInfo = GetNumberInfo(number);
            if (numberInfo != null)
            {
                if (numberInfo.Capabilities.SMS)
                    res = true;
            }

            return res;
        }



        /// <summary>
        /// Updates with a null status string are ignored. Otherwise a copy of the args is made and
        /// its status string is mapped in lower case; for example "In-Progress" gives InProgress.
        /// Strings not listed, such as "failed", leave None, and the event is still raised.
        /// </summary>
        void OnCallStatusUpdatedHandler(object sender, CallStatusUpdateEventArgs statusArgs)
        {
            if (statusArgs != null)
            {
                if (statusArgs.CallStatusString == null)
                {
                    return;
                }

                CallStatusUpdateEventArgs args = new CallStatusUpdateEventArgs(statusArgs);

                CallStatus status = CallStatus.None;
                switch (args.CallStatusString.ToLower())
                {
                    case "initiated":
                        status = CallStatus.Initiated;
                        break;
                    case "ringing":
                        status = CallStatus.Ringing;
                        break;
                    case "busy":
                        status = CallStatus.Busy;
                        break;
                    case "in-progress":
                        status = CallStatus.InProgress;
                        break;
                    case "completed":
                        status = CallStatus.Completed;
                        break;
                    case "no-answer":
                        status = CallStatus.NoAnswer;
                        break;
                }
                args.Status = status;

                if (CallStatusUpdated != null)
                    CallStatusUpdated(this, args);
            }
        }

        protected void OnMessageStored(int messageId)
        {
            if (NewMessageStored != null)
                NewMessageStored(this, messageId);
        }
    }
}
