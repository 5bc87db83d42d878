/*
 * Holds the EventArgs payloads that carry service responses. Most of them are Json.NET targets,
 * where each JsonProperty attribute binds a property to a JSON key, so a renamed property still
 * maps to the same key. LoginSuccessEventArgs has no attributes, and LoginManager copies its four
 * values into the session. Each nested CapabilityFlags is a separate type, so flags from the two
 * number listings cannot be assigned to each other.
 */
using Newtonsoft.Json;
using System;

namespace TelteVio.Common {
	#region Response Objects

	// Used to parse the result of a call to get the available countries for buying a phone number
	public class AvailableCountriesEventArgs : EventArgs {
		/// <summary>
		/// The JSON key "Description" fills the Country property, so the property name and the wire
		/// name differ here.
		/// </summary>
		[JsonProperty("Description")]
		public string Country { get; set; }

		[JsonProperty("IsoCode")]
		public string IsoCode { get; set; }

		[JsonProperty("Latitude")]
		public double Latitude { get; set; }

		[JsonProperty("Longitude")]
		public double Longitude { get; set; }

		[JsonProperty("CountryCode")]
		public string CountryCode { get; set; }
	}

	// Used to parse the result of a call to get the available numbers for the chosen country
	public class AvailableNumbersEventArgs : EventArgs {
		[JsonProperty("FriendlyName")]
		public string FriendlyName { get; set; }

		[JsonProperty("PhoneNumber")]
		public string PhoneNumber { get; set; }

		[JsonProperty("Lata")]
		public string Lata { get; set; }

		[JsonProperty("RateCenter")]
		public string RateCenter { get; set; }

		[JsonProperty("Latitude")]
		public double Latitude { get; set; }

		[JsonProperty("Longitude")]
		public double Longitude { get; set; }

		[JsonProperty("Region")]
		public string Region { get; set; }

		[JsonProperty("PostalCode")]
		public string PostalCode { get; set; }

		[JsonProperty("IsoCountry")]
		public string IsoCountry { get; set; }

		[JsonProperty("AddressRequirements")]
		public string AddressRequirements { get; set; }

		[JsonProperty("Beta")]
		public bool Beta { get; set; }

		/// <summary>
		/// This is a nested JSON object with the three flags. If the key is absent, the property
		/// stays null.
		/// </summary>
		[JsonProperty("Capabilities")]
		public CapabilityFlags Capabilities { get; set; }

		public class CapabilityFlags {
			[JsonProperty("Voice")]
			public bool Voice { get; set; }

			[JsonProperty("SMS")]
			public bool SMS { get; set; }

			[JsonProperty("MMS")]
			public bool MMS { get; set; }
		}
	}

	// Used to parse the result of a successful login
	public class LoginSuccessEventArgs : EventArgs {
		/// <summary>
		/// Username comes back from the server and replaces the name stored by Login.
		/// </summary>
		public string Token { get; set; }
		public string Username { get; set; }
		public DateTime TokenIssued { get; set; }
		public DateTime TokenExpires { get; set; }
	}

	// Used to parse the result of a list numbers operation
	public class NumbersListEventArgs : EventArgs {
		public NumbersListEventArgs() { }

		/// <summary>
		/// This is a shallow copy. Capabilities is a reference, so the copy and the source share
		/// one flags object, and changing Voice on one shows on the other.
		/// </summary>
		public NumbersListEventArgs(NumbersListEventArgs obj) {
			PhoneNumber = obj.PhoneNumber;
			FriendlyName = obj.FriendlyName;
			AutomaticRenewal = obj.AutomaticRenewal;
			ValidTo = obj.ValidTo;
			Capabilities = obj.Capabilities;
			Country = obj.Country;
			AreaName = obj.AreaName;
			ColorId = obj.ColorId;
			IconId = obj.IconId;
			AllowIncomingCalls = obj.AllowIncomingCalls;
			DefaultNumber = obj.DefaultNumber;
		}

		[JsonProperty("PhoneNumber")]
		public string PhoneNumber { get; set; }

		[JsonProperty("FriendlyName")]
		public string FriendlyName { get; set; }

		[JsonProperty("AutomaticRenewal")]
		public bool AutomaticRenewal { get; set; }

		/// <summary>
		/// If the key is missing, the value is default(DateTime), which is DateTime.MinValue.
		/// </summary>
		[JsonProperty("ValidTo")]
		public DateTime ValidTo { get; set; }

		[JsonProperty("Capabilities")]
		public CapabilityFlags Capabilities { get; set; }

		[JsonProperty("Country")]
		public string Country { get; set; }

		[JsonProperty("AreaName")]
		public string AreaName { get; set; }

		/// <summary>
		/// ColorId and IconId are plain integers and default to 0 when the key is absent.
		/// </summary>
		[JsonProperty("ColorId")]
		public int ColorId { get; set; }

		[JsonProperty("IconId")]
		public int IconId { get; set; }

		[JsonProperty("AllowIncomingCalls")]
		public bool AllowIncomingCalls { get; set; }

		[JsonProperty("DefaultNumber")]
		public bool DefaultNumber { get; set; }

		public class CapabilityFlags {
			[JsonProperty("Voice")]
			public bool Voice { get; set; }

			[JsonProperty("SMS")]
			public bool SMS { get; set; }

			[JsonProperty("MMS")]
			public bool MMS { get; set; }
		}
	}

	// Used to parse the result of a account balance operation
	public class AccountBalanceEventArgs : EventArgs {
		/// <summary>
		/// decimal holds values such as 0.10 exactly, while double would store a binary
		/// approximation of them.
		/// </summary>
		[JsonProperty("DollarBalance")]
		public decimal DollarBalance { get; set; }
	}

	#endregion
}
