/*
 * Wraps the backend's REST API for a phone and messaging client. Each public Perform method builds
 * an HttpRequestMessage against a URL derived from CommonDefs.BackendHostUrl, sends it, and
 * usually passes the status flag and body to a private Handle method. That Handle method
 * deserializes the body with Newtonsoft.Json and raises a paired success or failure event, so
 * callers subscribe to the shared Instance before awaiting a Perform call rather than reading a
 * return value. Every request except login, registration and forgot-password attaches the bearer
 * token held by LoginManager.Instance.AuthToken, so login must have stored a token before those
 * calls are made. Except in PerformGetCalledPhoneNumberRequest, exceptions raised while sending,
 * parsing or running a subscriber are caught in the Perform method and reported through its
 * failure event as a General error.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static TelteVio.Common.Constants;

namespace TelteVio.Common
{
    /// <summary>
    /// Single shared instance: one object holds every event, so all subscribers of a given request
    /// type hear every response to it, whichever caller started the request.
    /// </summary>
    public sealed class ServiceManager
    {
        #region " Fields "

        /// <summary>
        /// Every endpoint field below is built from this value by static field initializers, which
        /// run in textual order, so this field must stay above them; placed below, they would
        /// concatenate a null host and end up holding bare paths such as "/Token".
        /// </summary>
        private static readonly string DefaultBackendHost = CommonDefs.BackendHostUrl;

        /// <summary>
        /// Token endpoint that receives the password-grant form post sent by PerformLoginRequest;
        /// its JSON answer supplies the keys named by the ResponseKeyLogin constants.
        /// </summary>
        private static readonly string RestEndpointLogin = DefaultBackendHost + "/Token";
        private static readonly string RestEndpointAccountRegister = DefaultBackendHost + "/api/Account/Register";
        private static readonly string RestEndpointAccountBalance = DefaultBackendHost + "/api/Account/Balance";
        private static readonly string RestEndpointAccountForgotPassword = DefaultBackendHost + "/api/Account/ForgotPassword";
        private static readonly string RestEndpointAccountChangePassword = DefaultBackendHost + "/api/Account/ChangePassword";
        private static readonly string RestEndpointAccountClaimPurchase = DefaultBackendHost + "/api/Account/ClaimPurchase";

        /// <summary>
        /// PerformGetTwilioTokenRequest appends ?client= and &amp;allowOutgoing= query parameters
        /// to this path before sending a GET.
        /// </summary>
        private static readonly string RestEndpointPhoneTwilioToken = DefaultBackendHost + "/api/Phone/Token";
        private static readonly string RestEndpointPhoneSendMessage = DefaultBackendHost + "/api/Phone/SendMessage";
        private static readonly string RestEndpointPhoneCaller = DefaultBackendHost + "/api/Phone/Caller";

        private static readonly string RestEndpointPhoneMissedCalls = DefaultBackendHost + "/api/Phone/MissedCalls";
        private static readonly string RestEndpointPhoneMarkMissedCalls = DefaultBackendHost + "/api/Phone/MissedCalls/MarkViewed";
        private static readonly string RestEndpointPhoneMissedMessages = DefaultBackendHost + "/api/Phone/MissedMessages";
        private static readonly string RestEndpointPhoneMarkMissedMessages = DefaultBackendHost + "/api/Phone/MissedMessages/MarkViewed";

        /// <summary>
        /// The same path with a trailing slash is kept separately, because the per-country request
        /// appends a country code directly after that slash.
        /// </summary>
        private static readonly string RestEndpointPhoneNumbersAvailableCountries = DefaultBackendHost + "/api/PhoneNumbers/Country";
        private static readonly string RestEndpointPhoneNumbersAvailablePhoneNumbers = DefaultBackendHost + "/api/PhoneNumbers/Search";
        /// <summary>
        /// The trailing slash lets the upper-cased country be appended with no separator, e.g. "gb"
        /// gives .../api/PhoneNumbers/Country/GB.
        /// </summary>
        private static readonly string RestEndpointPhoneNumbersAvailableNumbersAndRegionsForCountry = DefaultBackendHost + "/api/PhoneNumbers/Country/";
        /// <summary>
        /// Composite format string: {0} takes the upper-cased country and {1} the upper-cased area
        /// code when String.Format fills it in PerformGetAvailableNumbersListForRegionRequest.
        /// </summary>
        private static readonly string RestEndpointPhoneNumbersAvailableNumbersListForRegion = DefaultBackendHost + "/api/PhoneNumbers/Country/{0}/Area/{1}";
        private static readonly string RestEndpointPhoneNumbersList = DefaultBackendHost + "/api/PhoneNumbers";
        private static readonly string RestEndpointPhoneNumbersBuyPhoneNumber = DefaultBackendHost + "/api/PhoneNumbers/Buy";
        private static readonly string RestEndpointPhoneNumbersReleasePhoneNumber = DefaultBackendHost + "/api/PhoneNumbers/Release";
        private static readonly string RestEndpointPhoneNumbersUpdatePhoneNumber = DefaultBackendHost + "/api/PhoneNumbers/Update";

        /// <summary>
        /// Keys read from the token response by HandleLoginResponse; all four must be present in a
        /// success body, or the login ends in OnLoginFailed.
        /// </summary>
        private const string ResponseKeyLoginToken = "access_token";
        private const string ResponseKeyLoginUsername = "userName";
        private const string ResponseKeyLoginTokenIssued = ".issued";
        private const string ResponseKeyLoginTokenExpires = ".expires";
        /// <summary>
        /// Read only when the token endpoint answers with an error status; its text becomes the
        /// Description of the General failure.
        /// </summary>
        private const string ResponseKeyLoginError = "error_description";
        /// <summary>
        /// Besides naming a response field, this constant supplies the form field name "Token"
        /// posted by PerformAccountClaimPurchaseRequest, so renaming it changes that request too.
        /// </summary>
        private const string ResponseKeyTwilioToken = "Token";
        private const string ResponseKeyTwilioExpireAt = "ExpireAt";
        private const string ResponseKeyTwilioSecondsBalance = "SecondsBalance";

        private const string ResponseKeyAccountBalanceDollars = "DollarBalance";
        private const string ResponseKeyAccountBalanceSeconds = "SecondsBalance";
        private const string ResponseKeyAccountBalanceMessages = "MessageBalance";

        /// <summary>
        /// Used both as the form field posted to release a number and as the field read back from
        /// the release success body.
        /// </summary>
        private const string ResponseKeyPhoneNumbersReleasePhoneNumber = "Number";

        /// <summary>
        /// Assigned once in the static constructor and only exposed through Instance.
        /// </summary>
        private static readonly ServiceManager instance;

        #endregion

        #region " Public events "

        /// <summary>
        /// Carries the token, user name, and parsed issue and expiry times; raised only after all
        /// four fields have been read from the body.
        /// </summary>
        public event EventHandler<LoginSuccessEventArgs> OnLoginSuccess;
        /// <summary>
        /// Raised with the server's error_description text on an error status, or with an exception
        /// message when sending or parsing throws.
        /// </summary>
        public event EventHandler<RequestFailedEventArgs> OnLoginFailed;

        /// <summary>
        /// Success events declared as plain EventHandler are raised with null event data, so
        /// handlers must not read the EventArgs argument.
        /// </summary>
        public event EventHandler OnAccountRegisterSuccess;
        public event EventHandler<RequestFailedEventArgs> OnAccountRegisterFailed;

        public event EventHandler OnSendTextMessageSuccess;
        public event EventHandler<RequestFailedEventArgs> OnSendTextMessageFailed;

        /// <summary>
        /// The matching failure event is raised with null data when the server returns an error
        /// status, and with a General error only when an exception is thrown.
        /// </summary>
        public event EventHandler<TwilioTokenEventArgs> OnTwilioTokenRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnTwilioTokenRequestFailed;

        public event EventHandler<AccountBalanceEventArgs> OnAccountBalanceRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnAccountBalanceRequestFailed;

        /// <summary>
        /// List-valued events pass on whatever the deserializer returns, which is null when the
        /// body is the JSON literal null or empty.
        /// </summary>
        public event EventHandler<List<MissedCallsEventArgs>> OnGetMissedCallsRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnGetMissedCallsRequestFailed;

        public event EventHandler OnMissedCallsMarkViewedRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnMissedCallsMarkViewedRequestFailed;

        public event EventHandler<List<MissedMessagesEventArgs>> OnGetMissedMessagesRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnGetMissedMessagesRequestFailed;

        public event EventHandler OnMissedMessagesMarkViewedRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnMissedMessagesMarkViewedRequestFailed;

        public event EventHandler OnForgotPasswordSuccess;
        public event EventHandler<RequestFailedEventArgs> OnForgotPasswordFailed;

        public event EventHandler OnChangePasswordSuccess;
        public event EventHandler<RequestFailedEventArgs> OnChangePasswordFailed;

        public event EventHandler<List<NumbersListEventArgs>> OnGetUserNumbersListRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnGetUserNumbersListRequestFailed;

        public event EventHandler<List<AvailableNumbersEventArgs>> OnGetAvailableNumbersListRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnGetAvailableNumbersListRequestFailed;

        public event EventHandler<CountryRegionsAndNumbersListEventArgs> OnGetCountryRegionsAndNumbersListRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnGetCountryRegionsAndNumbersListRequestFailed;

        public event EventHandler<List<MobileNumberEventArgs>> OnGetAvailableNumbersListForRegionRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnGetAvailableNumbersListForRegionRequestFailed;

        public event EventHandler<List<AvailableCountriesEventArgs>> OnGetAvailableCountriesListRequestSuccess;
        public event EventHandler<RequestFailedEventArgs> OnGetAvailableCountriesListRequestFailed;

        /// <summary>
        /// Carries the record of the bought number, deserialized from the buy response body.
        /// </summary>
        public event EventHandler<NumbersListEventArgs> OnBuyPhoneNumberSuccess;
        public event EventHandler<RequestFailedEventArgs> OnBuyPhoneNumberFailed;

        /// <summary>
        /// The string is the number echoed back in the Number field of the release response, not
        /// the argument that was sent.
        /// </summary>
        public event EventHandler<string> OnReleasePhoneNumberSuccess;
        public event EventHandler<RequestFailedEventArgs> OnReleasePhoneNumberFailed;

        public event EventHandler OnUpdatePhoneNumberSuccess;
        public event EventHandler<RequestFailedEventArgs> OnUpdatePhoneNumberFailed;

        public event EventHandler OnClaimPurchaseSuccess;
        public event EventHandler<RequestFailedEventArgs> OnClaimPurchaseFailed;
        #endregion

        #region " Constructor "

        /// <summary>
        /// Runs once before the first access to the type, after every static field initializer, so
        /// all endpoint strings are built before the instance exists.
        /// </summary>
        static ServiceManager()
        {
            instance = new ServiceManager();
        }

        /// <summary>
        /// Private, so Instance is the only way to reach the object and its events.
        /// </summary>
        private ServiceManager()
        {
        }

        public static ServiceManager Instance
        {
            get => instance;
        }

        #endregion

        #region " Public methods "

        /// <summary>
        /// Posts a password grant as URL-encoded form data with no bearer token, since this is the
        /// call that obtains the token. The outcome is reported only through OnLoginSuccess or
        /// OnLoginFailed; the returned Task completes after those events have run.
        /// </summary>
        public async Task PerformLoginRequest(string username, string password)
        {
            try
            {
                // Each Perform method creates its own HttpClient, so no headers or other client
                // state carry over between requests.
                var httpClient = new HttpClient();
                var formPostData = new Dictionary<string, string>() {
                    { "grant_type", "password" },
                    { "username", username },
                    { "password", password }
                };

                // Do the request
                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointLogin);
                request.Headers.Add("Accept", "application/json");
                request.Content = new FormUrlEncodedContent(formPostData);

                // Get the response
                var response = await httpClient.SendAsync(request);
                // The body is read whatever the status, because both the success branch and the
                // error branch of the handler parse it.
                var responseBody = await response.Content.ReadAsStringAsync();
                // This call sits inside the try, so a JSON parse error, a missing key, or an
                // exception thrown by an OnLoginSuccess subscriber is caught below and turned into
                // OnLoginFailed.
                HandleLoginResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                // Network failures, timeouts, malformed JSON and missing fields all end here as a
                // General failure carrying only the exception text.
                OnLoginFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Registers a new account with the username sent as the Email field and no Authorization
        /// header. Error ids in the reply are mapped by ParseFailedEventInfo, e.g.
        /// INVALID_VALUE__PASSWORD becomes RegistrationInvalidValuePassword.
        /// </summary>
        public async Task PerformAccountRegisterRequest(string username, string password, string confirmPassword)
        {
            try
            {
                var httpClient = new HttpClient();
                var formPostData = new Dictionary<string, string>() {
                    { "Email", username },
                    { "Password", password },
                    { "ConfirmPassword", confirmPassword }
                };

                // Do the request
                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointAccountRegister);
                request.Headers.Add("Accept", "application/json");
                request.Content = new FormUrlEncodedContent(formPostData);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleAccountRegisterResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnAccountRegisterFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Changes the password of the logged-in user. Server error ids such as
        /// INVALID_VALUE__OLDPASSWORD or CANT_CHANGE__PASSWORD become specific
        /// ServiceRequestErrorType values through ParseFailedEventInfo.
        /// </summary>
        public async Task PerformChangePasswordRequest(string oldPassword, string newPassword, string confirmPassword)
        {
            try
            {
                var httpClient = new HttpClient();
                var formPostData = new Dictionary<string, string>() {
                    { "OldPassword", oldPassword },
                    { "NewPassword", newPassword },
                    { "ConfirmPassword", confirmPassword }
                };

                // Do the request
                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointAccountChangePassword);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                // The token is read from LoginManager when the request is built, so a request
                // already in flight keeps the token that was current at that moment.
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);
                request.Content = new FormUrlEncodedContent(formPostData);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleChangePasswordResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnChangePasswordFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Posts a store purchase token with its platform and product id as form fields.
        /// INVALID_TOKEN and UNKNOW_PRODUCT replies map to the purchase-specific error types.
        /// </summary>
        public async Task PerformAccountClaimPurchaseRequest(string token, string platform, string productId)
        {
            try
            {
                var httpClient = new HttpClient();
                var formPostData = new Dictionary<string, string>() {
                    { ResponseKeyTwilioToken, token },
                    { "Platform", platform },
                    { "Product", productId }
                };

                // Do the request
                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointAccountClaimPurchase);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);
                request.Content = new FormUrlEncodedContent(formPostData);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleClaimPurchaseResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnClaimPurchaseFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }


        /// <summary>
        /// Sends a text message as the form fields From, To and Body; success carries no data, and
        /// failures are parsed from the error body.
        /// </summary>
        public async Task PerformSendTextMessage(string fromNumber, string toNumber, string messageBody)
        {
            try
            {
                var httpClient = new HttpClient();
                var formPostData = new Dictionary<string, string>() {
                    { "From", fromNumber },
                    { "To", toNumber },
                    { "Body", messageBody }
                };

                // Do the request
                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointPhoneSendMessage);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);
                request.Content = new FormUrlEncodedContent(formPostData);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleSendTextMessageResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnSendTextMessageFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Unlike the form posts, this body is JSON: the whole list is serialized as one array, so
        /// two entries become [{...},{...}] in a single request.
        /// </summary>
        public async Task PerformUpdateNumberSettings(List<UpdateNumberParams> numbersListToUpdate)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointPhoneNumbersUpdatePhoneNumber);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);
                var numbersListSerialized = JsonConvert.SerializeObject(numbersListToUpdate);
                var content = new StringContent(numbersListSerialized, Encoding.UTF8, "application/json");
                request.Content = content;

                // Get the response
                var httpClient = new HttpClient();
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleUpdatePhoneNumberResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnUpdatePhoneNumberFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Requests an access token for the given client number. isAllowOutgoing defaults to true
        /// and is sent as a query flag rather than in a body.
        /// </summary>
        public async Task PerformGetTwilioTokenRequest(string phoneNumber, bool isAllowOutgoing = true)
        {
            try
            {
                var httpClient = new HttpClient();

                // The parameter starts with &, which relies on the ?client= parameter being placed
                // before it in the URL.
                string allowOutgoing = "&allowOutgoing=";
                if (isAllowOutgoing)
                    allowOutgoing += "true";
                else
                    allowOutgoing += "false";
                
                // The number is escaped so that a leading + is kept: "+15551234567" with the
                // default flag gives ?client=%2B15551234567&allowOutgoing=true. A null number
                // throws here and is reported through the failure event.
                var request = new HttpRequestMessage(HttpMethod.Get, RestEndpointPhoneTwilioToken + $"?client={Uri.EscapeDataString(phoneNumber)}{allowOutgoing}");
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleGetTwilioTokenResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnTwilioTokenRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Unlike the other requests, this returns its result directly. It returns null when an
        /// exception is thrown or the server answers with an error status.
        /// </summary>
        public async Task<string> PerformGetCalledPhoneNumberRequest(string phoneNumber)
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Get, RestEndpointPhoneCaller);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                // An error status gives null, as a failed request does. Otherwise the body is returned
                // with every double quote removed, so a JSON string "\"+15551234567\"" becomes +15551234567.
                if (!response.IsSuccessStatusCode)
                    return null;
                return responseBody.Replace("\"", "");
            }
            catch (Exception ex)
            {
                // Failures are only written to the console; the caller sees null, exactly as for
                // an error status.
                Console.WriteLine("PerformGetCalledPhoneNumberRequest: {0}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Fetches the balance of the logged-in account; the success body is mapped onto
        /// AccountBalanceEventArgs.
        /// </summary>
        public async Task PerformGetAccountBalanceRequest()
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Get, RestEndpointAccountBalance);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleGetAccountBalanceResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnAccountBalanceRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Fetches the missed calls of the logged-in account as a JSON array.
        /// </summary>
        public async Task PerformGetMissedCallsRequest()
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Get, RestEndpointPhoneMissedCalls);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleGetMissedCallsResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnGetMissedCallsRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// The ids are posted as a JSON string array, e.g. ["a1","b2"]; an empty list posts [], and
        /// a null list posts the literal null.
        /// </summary>
        public async Task PerformMissedCallsMarkViewedRequest(List<string> sids)
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointPhoneMarkMissedCalls);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);
                var sidsList = JsonConvert.SerializeObject(sids);
                var content = new StringContent(sidsList, Encoding.UTF8, "application/json");
                request.Content = content;

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleMissedCallsMarkViewedResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnMissedCallsMarkViewedRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Fetches missed messages; it follows the same pattern as the missed-calls request but
        /// uses its own endpoint and events.
        /// </summary>
        public async Task PerformGetMissedMessagesRequest()
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Get, RestEndpointPhoneMissedMessages);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleGetMissedMessagesResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnGetMissedMessagesRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Same JSON string-array body as the missed-calls version, sent to the missed-messages
        /// endpoint.
        /// </summary>
        public async Task PerformMissedMessagesMarkViewedRequest(List<string> sids)
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointPhoneMarkMissedMessages);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);
                var sidsList = JsonConvert.SerializeObject(sids);
                var content = new StringContent(sidsList, Encoding.UTF8, "application/json");
                request.Content = content;

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleMissedMessagesMarkViewedResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnMissedMessagesMarkViewedRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// The body is JSON built from an anonymous object, so its property names are the wire
        /// names: e.g. {"Number":"+15551234567","AreaCode":555}, with AreaCode sent as a JSON
        /// number.
        /// </summary>
        public async Task PerformBuyPhoneNumberRequest(string number, long areaCode)
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointPhoneNumbersBuyPhoneNumber);
                request.Headers.Add("Accept", "application/json");
                request.Headers.Add("Authorization", "Bearer " + LoginManager.Instance.AuthToken);

                var postData = new { Number = number, AreaCode = areaCode };
                var postDataJson = JsonConvert.SerializeObject(postData);
                var postDataContent = new StringContent(postDataJson, Encoding.UTF8, "application/json");
                request.Content = postDataContent;

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleBuyPhoneNumberResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnBuyPhoneNumberFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Releases a number owned by the user, posting it as the single form field Number.
        /// </summary>
        public async Task PerformReleasePhoneNumberRequest(string number)
        {
            try
            {
                var httpClient = new HttpClient();
                var formPostData = new Dictionary<string, string>() {
                    { ResponseKeyPhoneNumbersReleasePhoneNumber, number }
                };

                // Do the request
                var request = new HttpRequestMessage(HttpMethod.Post, RestEndpointPhoneNumbersReleasePhoneNumber);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);
                request.Content = new FormUrlEncodedContent(formPostData);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleReleasePhoneNumberResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnReleasePhoneNumberFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Fetches the numbers the logged-in user owns; the success body is deserialized into a
        /// list of NumbersListEventArgs.
        /// </summary>
        public async Task PerformGetUserNumbersListRequest()
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Get, RestEndpointPhoneNumbersList);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleGetUserNumbersListResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnGetUserNumbersListRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Searches local numbers for purchase. The country goes into the path and the optional
        /// filter into the form body, not into the URL.
        /// </summary>
        public async Task PerformGetAvailableNumbersListRequest(string country, string contains)
        {
            try
            {
                var httpClient = new HttpClient();

                // The country is upper-cased into the path, e.g. "us" gives
                // .../api/PhoneNumbers/Search/local/US; a null country throws here and is reported
                // as a General failure.
                var request = new HttpRequestMessage(HttpMethod.Post, $"{DefaultBackendHost}/api/PhoneNumbers/Search/local/{country.ToUpper()}");
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Posted as form fields, not as a query string. "Beta" is always sent as "false".
                var formPostData = new Dictionary<string, string>() {
                    {"Beta", "false"}
                };

                // An empty filter is left out entirely rather than sent as an empty Contains
                // field.
                if (contains != "")
                    formPostData.Add("Contains", contains);

                request.Content = new FormUrlEncodedContent(formPostData);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleGetAvailableNumbersListResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnGetAvailableNumbersListRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Fetches the regions and numbers for one country; the whole body is one object, not a
        /// list.
        /// </summary>
        public async Task PerformGetCountryRegionsAndNumbersListRequest(string country)
        {
            try
            {
                var httpClient = new HttpClient();

                // "gb" becomes .../api/PhoneNumbers/Country/GB because the base path already ends
                // in a slash.
                var request = new HttpRequestMessage(HttpMethod.Get, RestEndpointPhoneNumbersAvailableNumbersAndRegionsForCountry + country.ToUpper());
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleGetAvailableRegionsAndNumbersListResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnGetCountryRegionsAndNumbersListRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        public async Task PerformGetAvailableNumbersListForRegionRequest(string country, string areaCode)
        {
            try
            {
                var httpClient = new HttpClient();

                // Both parts are upper-cased before formatting, e.g. "us" and "ny" give
                // .../api/PhoneNumbers/Country/US/Area/NY.
                var webAddress = String.Format(RestEndpointPhoneNumbersAvailableNumbersListForRegion,
                                               country.ToUpper(),
                                               areaCode.ToUpper());

                var request = new HttpRequestMessage(HttpMethod.Get, webAddress);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleGetAvailableNumbersListForRegionResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnGetAvailableNumbersListForRegionRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Fetches the list of countries offering numbers; the success body is deserialized into a
        /// list of AvailableCountriesEventArgs.
        /// </summary>
        public async Task PerformGetAvailableCountriesRequest()
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Get, RestEndpointPhoneNumbersAvailableCountries);
                request.Headers.Add("Accept", "application/json");
                var loginManager = LoginManager.Instance;
                request.Headers.Add("Authorization", "Bearer " + loginManager.AuthToken);

                // Get the response
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                HandleGetAvailableCountriesResponse(response.IsSuccessStatusCode, responseBody);
            }
            catch (Exception ex)
            {
                OnGetAvailableCountriesListRequestFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// The email is carried in the query string of a POST with no body and no bearer token;
        /// Uri.EscapeDataString encodes characters such as @ as %40.
        /// </summary>
        public async Task PerformForgotPasswordRequest(string email)
        {
            try
            {
                var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Post, $"{DefaultBackendHost}/api/Account/ForgotPassword?email={Uri.EscapeDataString(email)}");
                request.Headers.Add("Accept", "application/json");

                // Get the response
                var response = await httpClient.SendAsync(request);
                OnForgotPasswordSuccess?.Invoke(this, null);
            }
            catch (Exception ex)
            {
                OnForgotPasswordFailed?.Invoke(this, GetGeneralRequestFailedEventInfo(ex.Message));
            }
        }

        /// <summary>
        /// Turns an error body into event data. Error ids that are not recognised map to General.
        /// An empty body gives General with no description. If deserializing throws, the fresh
        /// instance is returned with General as the type and the exception message as the description.
        /// </summary>
        public static RequestFailedEventArgs ParseFailedEventInfo(string responseBody)
        {
            // This fresh instance is what gets returned whenever deserializing yields nothing or
            // throws.
            var failedInfo = new RequestFailedEventArgs();
            try
            {
                // The ?? keeps the fresh instance when DeserializeObject returns null, which
                // happens for an empty body or the JSON literal null.
                failedInfo = JsonConvert.DeserializeObject<RequestFailedEventArgs>(responseBody) ?? failedInfo;
                // Any ErrorType value in the body is overwritten by the one derived from ErrorId,
                // e.g. an ErrorId of INSUFFICIENT_FUNDS gives InsufficientFunds.
                failedInfo.ErrorType = GetServiceRequestErrorType(failedInfo.ErrorId);
            }
            catch (Exception ex)
            {
                // Reached for bodies that are not JSON, such as an HTML error page; Description
                // then holds the parser's message, not the server's text.
                failedInfo.ErrorType = ServiceRequestErrorType.General;
                failedInfo.Description = ex.Message;
            }
            return failedInfo;
        }

        /// <summary>
        /// Builds failure data from a local exception message. ErrorId is not set here, so handlers
        /// can tell these cases from server-reported errors only by the General type and the
        /// message.
        /// </summary>
        public static RequestFailedEventArgs GetGeneralRequestFailedEventInfo(string description)
        {
            var failedInfo = new RequestFailedEventArgs();
            failedInfo.ErrorType = ServiceRequestErrorType.General;
            failedInfo.Description = description;
            return failedInfo;
        }

        /// <summary>
        /// Maps server error ids to enum values by exact, case-sensitive string match. A null id,
        /// an unknown id, or a different casing such as "invalid_token" all fall to General.
        /// </summary>
        public static ServiceRequestErrorType GetServiceRequestErrorType(string errorId)
        {
            ServiceRequestErrorType errorType = ServiceRequestErrorType.General;

            switch (errorId)
            {
                case "INVALID_VALUE__OLDPASSWORD":
                    errorType = ServiceRequestErrorType.ChangePasswordInvalidValueOldPaasword;
                    break;
                case "CANT_CHANGE__PASSWORD":
                    errorType = ServiceRequestErrorType.ChangePasswordError;
                    break;
                case "INVALID_VALUE__NEWPASSWORD":
                    errorType = ServiceRequestErrorType.ChangePasswordInvalidValueNewPaasword;
                    break;
                case "INVALID_VALUE__CONFIRMPASSWORD":
                    errorType = ServiceRequestErrorType.InvalidValueConfirmPasword;
                    break;
                case "INVALID_TOKEN":
                    errorType = ServiceRequestErrorType.PurchaseInvalidToken;
                    break;
                case "UNKNOW_PRODUCT":
                    errorType = ServiceRequestErrorType.PurchaseUnknownProduct;
                    break;
                case "REGISTRATION_ERROR":
                    errorType = ServiceRequestErrorType.RegistrationError;
                    break;
                case "INVALID_VALUE__EMAIL":
                    errorType = ServiceRequestErrorType.RegistrationInvalidValueEmail;
                    break;
                case "INVALID_VALUE__PASSWORD":
                    errorType = ServiceRequestErrorType.RegistrationInvalidValuePassword;
                    break;
                case "SYSTEM_ERROR":
                    errorType = ServiceRequestErrorType.SystemError;
                    break;
                case "AUTHENTICATION_REQUIRED":
                    errorType = ServiceRequestErrorType.AuthenticationRequired;
                    break;
                case "BAD_REQUEST":
                    errorType = ServiceRequestErrorType.BadRequest;
                    break;
                case "INSUFFICIENT_FUNDS":
                    errorType = ServiceRequestErrorType.InsufficientFunds;
                    break;
                case "NO_NUMBER_FOUND":
                    errorType = ServiceRequestErrorType.NoNumberFoundPurchase;
                    break;
                default:
                    errorType = ServiceRequestErrorType.General;
                    break;
            }
            return errorType;
        }

        #endregion

        #region " Private methods "

        /// <summary>
        /// The login handler does not use ParseFailedEventInfo because the token endpoint reports
        /// errors in its own shape, under error_description.
        /// </summary>
        private void HandleLoginResponse(bool isSuccess, string responseBody)
        {
            // If any of the four keys is missing, the indexer returns null and the following
            // ToString throws. PerformLoginRequest catches that and raises OnLoginFailed, so
            // OnLoginSuccess is raised only when every field is present.
            if (isSuccess)
            {
                // Parse the response
                var responseBodyJson = JObject.Parse(responseBody);

                // Create a event arg
                var eventArg = new LoginSuccessEventArgs();

                // Set the token
                eventArg.Token = responseBodyJson[ResponseKeyLoginToken].ToString();

                // Set the username
                eventArg.Username = responseBodyJson[ResponseKeyLoginUsername].ToString();

                // Set the token issued
                DateTime.TryParse(responseBodyJson[ResponseKeyLoginTokenIssued].ToString(), out DateTime tokenIssued);
                // If the text does not parse, TryParse leaves default(DateTime), i.e.
                // DateTime.MinValue, and no error is raised, so an unreadable issue time comes
                // through as that minimum value.
                eventArg.TokenIssued = tokenIssued;

                // Set the token expires
                DateTime.TryParse(responseBodyJson[ResponseKeyLoginTokenExpires].ToString(), out DateTime tokenExpires);
                // An unreadable expiry likewise becomes DateTime.MinValue, which is earlier than
                // any real time.
                eventArg.TokenExpires = tokenExpires;

                // Raise the success event
                OnLoginSuccess?.Invoke(this, eventArg);
            }
            else
            {
                // Parse the response
                var responseBodyJson = JObject.Parse(responseBody);
                // Login errors always surface as General with the server's error_description text.
                // A body without that key throws, and the caller reports the exception text
                // instead.
                var responseMessage = responseBodyJson[ResponseKeyLoginError].ToString();

                var eventInfo = new RequestFailedEventArgs();
                eventInfo.ErrorType = ServiceRequestErrorType.General;
                eventInfo.Description = responseMessage;

                OnLoginFailed?.Invoke(this, eventInfo);
            }
        }

        /// <summary>
        /// Success carries no data; failures go through ParseFailedEventInfo so that
        /// REGISTRATION_ERROR and the INVALID_VALUE ids arrive as specific types.
        /// </summary>
        private void HandleAccountRegisterResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                OnAccountRegisterSuccess?.Invoke(this, null);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnAccountRegisterFailed?.Invoke(this, eventInfo);
            }
        }

        /// <summary>
        /// On failure the error body is parsed, so the password-specific ids arrive as distinct
        /// ServiceRequestErrorType values.
        /// </summary>
        private void HandleChangePasswordResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                OnChangePasswordSuccess?.Invoke(this, null);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnChangePasswordFailed?.Invoke(this, eventInfo);
            }
        }

        /// <summary>
        /// The success event carries no data; on failure the error body is parsed into event data.
        /// </summary>
        private void HandleClaimPurchaseResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                OnClaimPurchaseSuccess?.Invoke(this, null);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnClaimPurchaseFailed?.Invoke(this, eventInfo);
            }
        }

        /// <summary>
        /// The success body is not read; only the status flag decides which event is raised.
        /// </summary>
        private void HandleSendTextMessageResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                OnSendTextMessageSuccess?.Invoke(this, null);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnSendTextMessageFailed?.Invoke(this, eventInfo);
            }
        }

        private void HandleGetTwilioTokenResponse(bool isSuccess, string responseBody)
        {
            // ToObject matches JSON property names onto TwilioTokenEventArgs; properties absent
            // from the body keep their default values.
            if (isSuccess)
            {
                var responseBodyJson = JObject.Parse(responseBody);
                var twilioTokenInfo = responseBodyJson.ToObject<TwilioTokenEventArgs>();

                OnTwilioTokenRequestSuccess?.Invoke(this, twilioTokenInfo);
            }
            else
            {
                // No body is parsed on an error status, so this failure event receives null rather
                // than RequestFailedEventArgs.
                OnTwilioTokenRequestFailed?.Invoke(this, null);
            }
        }

        private void HandleBuyPhoneNumberResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                // The success body is the record of the bought number, mapped onto
                // NumbersListEventArgs by property name.
                var responseBodyJson = JObject.Parse(responseBody);
                var numbersListEventArgs = responseBodyJson.ToObject<NumbersListEventArgs>();

                OnBuyPhoneNumberSuccess?.Invoke(this, numbersListEventArgs);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnBuyPhoneNumberFailed?.Invoke(this, eventInfo);
            }
        }

        private void HandleReleasePhoneNumberResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                var responseBodyJson = JObject.Parse(responseBody);
                // A success body without a Number field makes this throw; the exception is caught
                // in PerformReleasePhoneNumberRequest and reported as a General failure.
                var number = responseBodyJson[ResponseKeyPhoneNumbersReleasePhoneNumber].ToString();

                OnReleasePhoneNumberSuccess?.Invoke(this, number);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnReleasePhoneNumberFailed?.Invoke(this, eventInfo);
            }
        }

        /// <summary>
        /// Success carries no data; server error ids in the body become typed failures through
        /// ParseFailedEventInfo.
        /// </summary>
        private void HandleUpdatePhoneNumberResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                OnUpdatePhoneNumberSuccess?.Invoke(this, null);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnUpdatePhoneNumberFailed?.Invoke(this, eventInfo);
            }
        }

        private void HandleGetAvailableCountriesResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                // A JSON array becomes a list. An empty body or the literal null yields null,
                // which is passed on to handlers unchanged.
                var availableCountries = JsonConvert.DeserializeObject<List<AvailableCountriesEventArgs>>(responseBody);

                OnGetAvailableCountriesListRequestSuccess?.Invoke(this, availableCountries);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnGetAvailableCountriesListRequestFailed?.Invoke(this, eventInfo);
            }
        }

        private void HandleGetUserNumbersListResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                // Each array element becomes one NumbersListEventArgs; an empty array gives an
                // empty list rather than null.
                var numbersListEventArgs = JsonConvert.DeserializeObject<List<NumbersListEventArgs>>(responseBody);

                OnGetUserNumbersListRequestSuccess?.Invoke(this, numbersListEventArgs);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnGetUserNumbersListRequestFailed?.Invoke(this, eventInfo);
            }
        }

        private void HandleGetAvailableNumbersListResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                // The search results are deserialized as a list of AvailableNumbersEventArgs,
                // whose shape differs from the owned-numbers list.
                var numbersListEventArgs = JsonConvert.DeserializeObject<List<AvailableNumbersEventArgs>>(responseBody);

                OnGetAvailableNumbersListRequestSuccess?.Invoke(this, numbersListEventArgs);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnGetAvailableNumbersListRequestFailed?.Invoke(this, eventInfo);
            }
        }

        private void HandleGetAvailableRegionsAndNumbersListResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                // Deserialized as a single object because this endpoint returns regions and
                // numbers together rather than an array.
                var numbersListEventArgs = JsonConvert.DeserializeObject<CountryRegionsAndNumbersListEventArgs>(responseBody);

                OnGetCountryRegionsAndNumbersListRequestSuccess?.Invoke(this, numbersListEventArgs);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnGetCountryRegionsAndNumbersListRequestFailed?.Invoke(this, eventInfo);
            }
        }

        private void HandleGetAvailableNumbersListForRegionResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                // Each element is a MobileNumberEventArgs; a body that is not an array throws, and
                // the caller reports it as a General failure.
                var numbersListEventArgs = JsonConvert.DeserializeObject<List<MobileNumberEventArgs>>(responseBody);

                OnGetAvailableNumbersListForRegionRequestSuccess?.Invoke(this, numbersListEventArgs);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnGetAvailableNumbersListForRegionRequestFailed?.Invoke(this, eventInfo);
            }
        }

        /// <summary>
        /// Balance failures, including AUTHENTICATION_REQUIRED when the token is rejected, arrive
        /// through ParseFailedEventInfo.
        /// </summary>
        private void HandleGetAccountBalanceResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                var responseBodyJson = JObject.Parse(responseBody);
                // Properties are matched by name onto AccountBalanceEventArgs; any that are
                // missing keep their defaults instead of causing an error.
                var accountInfo = responseBodyJson.ToObject<AccountBalanceEventArgs>();

                OnAccountBalanceRequestSuccess?.Invoke(this, accountInfo);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnAccountBalanceRequestFailed?.Invoke(this, eventInfo);
            }
        }

        private void HandleGetMissedCallsResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                // An empty array yields an empty list, and an empty body yields null; handlers
                // receive either as is.
                var missedCallsEventArgs = JsonConvert.DeserializeObject<List<MissedCallsEventArgs>>(responseBody);

                OnGetMissedCallsRequestSuccess?.Invoke(this, missedCallsEventArgs);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnGetMissedCallsRequestFailed?.Invoke(this, eventInfo);
            }
        }

        /// <summary>
        /// The mark-viewed reply body is only read when it reports an error.
        /// </summary>
        private void HandleMissedCallsMarkViewedResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                OnMissedCallsMarkViewedRequestSuccess?.Invoke(this, null);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnMissedCallsMarkViewedRequestFailed?.Invoke(this, eventInfo);
            }
        }

        private void HandleGetMissedMessagesResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                // Deserialized the same way as missed calls, into a list of
                // MissedMessagesEventArgs.
                var missedMessagesEventArgs = JsonConvert.DeserializeObject<List<MissedMessagesEventArgs>>(responseBody);

                OnGetMissedMessagesRequestSuccess?.Invoke(this, missedMessagesEventArgs);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnGetMissedMessagesRequestFailed?.Invoke(this, eventInfo);
            }
        }

        /// <summary>
        /// Mirrors the missed-calls mark-viewed handler but raises the missed-messages events.
        /// </summary>
        private void HandleMissedMessagesMarkViewedResponse(bool isSuccess, string responseBody)
        {
            if (isSuccess)
            {
                OnMissedMessagesMarkViewedRequestSuccess?.Invoke(this, null);
            }
            else
            {
                var eventInfo = ParseFailedEventInfo(responseBody);
                OnMissedMessagesMarkViewedRequestFailed?.Invoke(this, eventInfo);
            }
        }

        #endregion
    }
}
