/*
 * Defines one call-log row that sqlite-net stores in the CallItem table. It holds an auto-assigned
 * Id, the call type, the own and other numbers, start and end times, an Sid and a Viewed flag. The
 * constructors build a row from another row or from call details.
 */
using System;
using SQLite;

namespace TelteVio.Common {
    public class CallItem {
        /// <summary>
        /// SQLite assigns the Id on insert, so rows built by the detail constructors hold 0 until
        /// they are stored.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public CallType Type { get; set; }

        public string OwnNumber { get; set; }

        public string OtherNumber { get; set; }

        public DateTime TimeCallStarted { get; set; }

        public DateTime TimeCallEnded { get; set; }

        public string Sid { get; set; }

        /// <summary>
        /// Defaults to true. CallsHelper.CallEnded sets it false only for unanswered incoming
        /// calls, and the missed-call counts in SettingsManager look for false.
        /// </summary>
        public bool Viewed { get; set; } = true;

        public CallItem() {
            
        }

        /// <summary>
        /// Copies Id, type, both numbers, both times and Sid from obj.
        /// </summary>
        public CallItem(CallItem obj) {
            Id = obj.Id;
            Type = obj.Type;
            OwnNumber = obj.OwnNumber;
            OtherNumber = obj.OtherNumber;
            TimeCallStarted = obj.TimeCallStarted;
            TimeCallEnded = obj.TimeCallEnded;
            Sid = obj.Sid;
        }

        /// <summary>
        /// Starts with the end time equal to the start, so the call has zero length until
        /// TimeCallEnded is overwritten, as CallsHelper.CallEnded does.
        /// </summary>
        public CallItem(CallType type, string ownNumber, string otherNumber, DateTime callStarted) {
            Type = type;
            OwnNumber = ownNumber;
            OtherNumber = otherNumber;
            TimeCallStarted = callStarted;
            TimeCallEnded = callStarted;
        }

        public CallItem(CallType type, string ownNumber, string otherNumber, DateTime callStarted, DateTime callEnded, string sid = "") {
            Type = type;
            OwnNumber = ownNumber;
            OtherNumber = otherNumber;
            TimeCallStarted = callStarted;
            TimeCallEnded = callEnded;
            Sid = sid;
        }
    }
}
