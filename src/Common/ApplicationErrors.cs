/*
 * Holds the shared enums for call, call type, network, service error and SMS states and for Twilio
 * device error codes, plus CommonDefs, which builds the backend URLs. CommonDefs reads the
 * TELTEVIO_BACKEND_URL environment variable once, when the type is first used. When the variable
 * is unset, both URLs are built from the BackendBaseUrl host.
 */
namespace TelteVio.Common
{
	public enum CallStatus
	{
		None,
		Initiated,
		Ringing,
		Busy,
		InProgress,
		Completed,
		NoAnswer
	};

	public enum CallType
	{
		Unknown,
		Incoming,
		Outgoing,
		Missed
	};

	public static class CommonDefs
	{
		/// <summary>
		/// Host only; the URLs below add their own schemes, so no scheme or trailing slash belongs
		/// here. The setting TELTEVIO_BACKEND_URL (scheme, host and port) replaces it when set.
		/// </summary>
		public const string BackendBaseUrl = "voice-backend.example";

		/// <summary>
		/// TrimEnd removes trailing slashes so that appending "/Socket" gives no double slash. The
		/// value is null when the variable is unset. Static initializers run in textual order, so
		/// this field must stay above the two fields that read it.
		/// </summary>
		static readonly string BackendSetting = System.Environment.GetEnvironmentVariable("TELTEVIO_BACKEND_URL")?.TrimEnd('/');

		public static readonly string WebSocketUrl = BackendSetting == null ? "wss://" + BackendBaseUrl + "/Socket" : "ws" + BackendSetting.Substring(4) + "/Socket";

		public static readonly string BackendHostUrl = BackendSetting ?? "https://" + BackendBaseUrl;
	}

	public enum NetworkStatus
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaWiFiNetwork
	};

	public enum ServiceRequestErrorType
	{
		General,
		SystemError,
		BadRequest,
		AuthenticationRequired,
		InsufficientFunds,
		NoNumberFoundPurchase,
		PurchaseInvalidToken,
		PurchaseUnknownProduct,
		RegistrationError,
		RegistrationInvalidValueEmail,
		RegistrationInvalidValuePassword,
		InvalidValueConfirmPasword,
		ChangePasswordError,
		ChangePasswordInvalidValueOldPaasword,
		ChangePasswordInvalidValueNewPaasword
	};

	public enum SmsStatus
	{
		Unknown,
		Sent,
		Delivered,
	};

	public enum TwilioDeviceError
	{
		/// <summary>
		/// The enum values equal the numeric device error codes, so an integer code can be cast
		/// straight to this type. A code that is not listed still casts but matches no named
		/// member.
		/// </summary>
		GeneralErrorGenericTwilioClientError = 31000,
		GeneralErrorApplicationNotFound = 31001,
		GeneralErrorConnectionDeclined = 31002,
		GeneralErrorConnectionTimeout = 31003,
		MalformedRequestGenericError = 31100,
		MalformedRequestMissingParameter = 31101,
		MalformedRequestAuthorizationTokenMissing = 31102,
		MalformedRequestLengthOfParametersExceeded = 31103,
		MalformedRequestInvalidBridgeToken = 31104,
		MalformedRequestInvalidClientName = 31105,
		AuthorizationErrorGenericError = 31201,
		AuthorizationErrorJWTSignatureValidationFailed = 31202,
		AuthorizationErrorNoValidAccount = 31203,
		AuthorizationErrorJWTTokenInvalid = 31204,
		AuthorizationErrorJWTTokenExpired = 31205,
		AuthorizationErrorRateExceededAuthorizedLimit = 31206,
		AuthorizationErrorJWTTokenExpirationTooLong = 31207,
		AuthorizationErrorMicrophoneAccessDenieded = 31208
	};
}
