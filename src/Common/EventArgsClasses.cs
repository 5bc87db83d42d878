using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelteVio.Common {
	// Error body of a failed request: {"ErrorId": "...", "Description": "..."}
	public class RequestFailedEventArgs : EventArgs {
		public string ErrorId { get; set; }
		public string Description { get; set; }

		[JsonIgnore]
		public ServiceRequestErrorType ErrorType { get; set; }
	}

	// Used to parse the result of a call to get a Twilio capability token
	public class TwilioTokenEventArgs : EventArgs {
		[JsonProperty("Token")]
		public string TwilioToken { get; set; }
	}

	// Used to parse the result of a call to get the missed calls
	public class MissedCallsEventArgs : EventArgs {
		public string Sid { get; set; }
		public string To { get; set; }
		public string From { get; set; }
		public DateTime TimeUtc { get; set; }
	}

	// Used to parse the result of a call to get the missed messages
	public class MissedMessagesEventArgs : MissedCallsEventArgs {
		public string Message { get; set; }
	}

	// Used to parse the result of a call to get the mobile numbers and the areas of a country
	public class CountryRegionsAndNumbersListEventArgs : EventArgs {
		public List<MobileNumberEventArgs> MobileNumbers { get; set; } = new List<MobileNumberEventArgs>();
		public List<AreaEventArgs> Areas { get; set; } = new List<AreaEventArgs>();
	}

	public class MobileNumberEventArgs : EventArgs {
		public string PhoneNumber { get; set; }
		public double NumberMonthPrice { get; set; }
		public long AreaCode { get; set; }
		public CapabilityFlags Capabilities { get; set; } = new CapabilityFlags();

		public class CapabilityFlags {
			public bool Voice { get; set; }
			public bool SMS { get; set; }
			public bool MMS { get; set; }
		}
	}

	public class AreaEventArgs : EventArgs {
		public int Code { get; set; }
		public string Description { get; set; }
	}

	// Flat record of an available number, filled from AvailableNumbersEventArgs
	public class PhoneNumerDetails {
		public string FriendlyName { get; set; }
		public string PhoneNumber { get; set; }
		public string Lata { get; set; }
		public string RateCenter { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string Region { get; set; }
		public string PostalCode { get; set; }
		public string IsoCountry { get; set; }
		public string AddressRequirements { get; set; }
		public bool Beta { get; set; }
		public bool CapabilityVoice { get; set; }
		public bool CapabilitySMS { get; set; }
		public bool CapabilityMMS { get; set; }
	}

	// Settings of one number, sent to the update request
	public class UpdateNumberParams {
		public string PhoneNumber { get; set; }
		public string FriendlyName { get; set; }
		public bool AutomaticRenewal { get; set; }
		public bool AllowIncomingCalls { get; set; }
		public bool DefaultNumber { get; set; }
		public int ColorId { get; set; }
		public int IconId { get; set; }
	}

	// WebSocket message CallStatusUpdate
	public class CallStatusUpdateEventArgs : EventArgs {
		public CallStatusUpdateEventArgs() { }

		public CallStatusUpdateEventArgs(CallStatusUpdateEventArgs obj) {
			CallStatusString = obj.CallStatusString;
			Status = obj.Status;
		}

		[JsonProperty("CallStatus")]
		public string CallStatusString { get; set; }

		[JsonIgnore]
		public CallStatus Status { get; set; }
	}

	// WebSocket message SmsRecived
	public class SmsRecivedEventArgs : EventArgs {
		public string To { get; set; }
		public string From { get; set; }
		public string Body { get; set; }
		public string SmsSid { get; set; }
	}

	// WebSocket message SmsSent
	public class SmsSentEventArgs : EventArgs {
		public SmsSentEventArgs() { }

		public SmsSentEventArgs(SmsSentEventArgs obj) {
			MessageStatusString = obj.MessageStatusString;
			Status = obj.Status;
		}

		[JsonProperty("MessageStatus")]
		public string MessageStatusString { get; set; }

		[JsonIgnore]
		public SmsStatus Status { get; set; }
	}

	public static class Constants {
	}
}
