namespace TelteVio.Common {
	// Database class
	public class Conversation {
		/// <summary>
		/// SQLite assigns Id on insert, so a new row keeps 0 until it has been stored.
		/// </summary>
		[SQLite.PrimaryKey, SQLite.AutoIncrement]
		public long Id { get; set; }
		public string OwnNumber { get; set; } = "";
		public string OtherNumber { get; set; } = "";
		public bool IsRead { get; set; }
	}

	// Database class
	public class MessageItem {
		[SQLite.PrimaryKey, SQLite.AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// -1 marks a message not yet tied to a conversation. SQLite auto-increment keys start at
		/// 1, so it never matches a stored Conversation.
		/// </summary>
		public long ConversationId { get; set; } = -1;
		public string FromNumber { get; set; } = "";
		public string ToNumber { get; set; } = "";
		public string Text { get; set; } = "";
		public System.DateTime MessageAppeared { get; set; }
		public string SmsSid { get; set; } = "";
		public bool IsRead { get; set; }
	}

	// EventArgs of the IncomingCallReceived event
	public class IncomingCallReceivedEventArgs : System.EventArgs {
		/// <summary>
		/// A Twilio Client event fills From, To and OriginalTo; To is not the dialled number, so
		/// use OriginalTo for that.
		/// </summary>
		public string From { get; set; }        // The number of the caller aligned to E.164 format if a country code has been provided.
		public string To { get; set; }          // The To field shall be the Account SID, normally the value given in the from field.
		public string OriginalTo { get; set; }  // This is the actual phone number passed in the destination parameter of the <Client> noun.
	}
}
