/*
 * Pairs a call row with the Ids of the calls grouped under it, copied from list.
 */
using System.Collections.Generic;
using SQLite;

namespace TelteVio.Common {
    public class CallItemEx : CallItem {
        public List<int> GroupIndexes { get; set; }

        public CallItemEx(CallItem item, List<int> list) : base(item) {
            GroupIndexes = new List<int>(list);
        }
    }
}
