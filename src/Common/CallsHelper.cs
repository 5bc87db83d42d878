/*
 * Keeps an in-memory list of call rows and the single call in progress, and stores calls through
 * the SettingsManager singleton. A call is tracked in order: CallInitiated creates the pending
 * item and CallStarted marks it answered. CallEnded then stamps the end time, turns an unanswered
 * incoming call into a missed one, stores it and appends it to the list. Loads and changes raise
 * CallsListUpdated with null event args.
 */
using System;
using System.Collections.Generic;
using TelteVio.Common;

namespace TelteVio.Common {
    public class CountryDetails {
        public string Country { get; set; }
        public string IsoCountry { get; set; }
    }

    public class CallsHelper {
        public event EventHandler CallsListUpdated;
        CallItem CurrentCallItem;
        protected List<CallItem> _userCallsList;

        public CallsHelper() {
            _userCallsList = new List<CallItem>();
        }

        public void LoadAllCalls() {
            // Clearing first empties the list object that any caller got from GetCalls, before the
            // field is pointed at the new list.
            _userCallsList.Clear();
            SettingsManager sm = SettingsManager.Instance;
            _userCallsList = sm.GetAllCalls();
            CallsListUpdated?.Invoke(this, null);
        }

        /// <summary>
        /// GetCallsForNumber returns null when nothing matches; the cache then holds an empty list.
        /// </summary>
        public void LoadCallsForNumber(string ownNumber) {
            _userCallsList.Clear();
            SettingsManager sm = SettingsManager.Instance;
            _userCallsList = sm.GetCallsForNumber(ownNumber) ?? new List<CallItem>();
            CallsListUpdated?.Invoke(this, null);
        }

        public void CallInitiated(string ownNumber, string otherNumber, DateTime startTime, CallType type = CallType.Unknown) {
            // Resets the answered flag so a value left from an earlier call cannot make this one
            // look answered.
            callStarted = false;
            CurrentCallItem = new CallItem(type, ownNumber, otherNumber, startTime);
        }

        private bool callStarted;

        public void CallStarted(bool isStarted = true) {
            callStarted = isStarted;
        }

        public void CallEnded(DateTime callEndedTime) {
            if (CurrentCallItem != null) {
                CurrentCallItem.TimeCallEnded = callEndedTime;

                // Example: an Incoming call that ends without CallStarted ever being called is
                // saved as Missed with Viewed false, which is what the missed-call counts query
                // for.
                if (CurrentCallItem.Type == CallType.Incoming && !callStarted) {
                    CurrentCallItem.Type = CallType.Missed;
                    CurrentCallItem.Viewed = false;
                }

                // Appended at the end, after rows that were loaded newest-first, so it stays out
                // of date order until the next load.
                _userCallsList.Add(CurrentCallItem);
                SettingsManager sm = SettingsManager.Instance;
                sm.AddCallItem(CurrentCallItem);
                // Clearing the pending item makes a second CallEnded do nothing until the next
                // CallInitiated.
                CurrentCallItem = null;
                callStarted = false;
                CallsListUpdated?.Invoke(this, null);
            }
        }

        public void AddMissedCalls(List<CallItem> calls) {
            SettingsManager sm = SettingsManager.Instance;

            // Rows go only to the database and the cached list is left unchanged, so listeners
            // must reload to see them. A null list throws here.
            for (int i = 0; i < calls.Count; i++) {
                sm.AddCallItem(calls[i]);
            }

            CallsListUpdated?.Invoke(this, null);
        }

        public void RemoveCallEntry(CallItem item) {
            SettingsManager sm = SettingsManager.Instance;
            sm.RemoveCallItem(item);
            // Reloads every call, so a list that was loaded for one number is replaced by the
            // calls of all numbers.
            LoadAllCalls();
        }

        /// <summary>
        /// Returns the live list, which later CallEnded calls append to and the next load clears.
        /// </summary>
        public List<CallItem> GetCalls() {
            return _userCallsList;
        }
    }
}
