/*
 * Provides one process-wide store that keeps conversations, messages, calls and number options in
 * an SQLite file. It also keeps a few flags in Android shared preferences and the login
 * credentials in the Xamarin.Auth account store. Initialise must run first, because it sets the
 * database path and creates the tables that every database method opens. Each database method
 * opens its own connection, runs one statement and closes the connection. Most catch errors, log
 * them to the console and return an empty list, null, 0 or -1. The grouped call lists fold runs of
 * adjacent missed calls between the same two numbers into one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using SQLite;
using Xamarin.Auth;

namespace TelteVio.Common {
    public class SettingsManager {
        /// <summary>
        /// Name of the shared preferences file that every flag getter and setter below reads and
        /// writes.
        /// </summary>
        const string SharedSettingsFileName = "com.teltevio.client";

        const string FirstLoginSuccessKey = "FirstLoginSuccess";
        const string UseMobileDataKey = "UseMobileDataKey";

        const string AutologinEnabledKey = "AutologinEnabledKey";

        /// <summary>
        /// Built once in the static constructor, and the private constructor stops other code from
        /// creating instances, so Instance is the only one.
        /// </summary>
        static readonly SettingsManager instance;
        public event EventHandler<string> NumberSettingsUpdated;
        /// <summary>
        /// Raised by AddMessage with the Insert result, or with -1 when the insert failed.
        /// </summary>
        public event EventHandler<int> MessageAdded;

        static SettingsManager() {
            instance = new SettingsManager();
        }

        /// <summary>
        /// Set by Initialise, which has to be called before any database method.
        /// </summary>
        string _dbPath = "";

        SettingsManager() {

        }

        public static SettingsManager Instance => instance;

        public void Initialise(string filename) {
            // Example: Initialise("calls") points the store at calls.db3 in the app's personal
            // folder.
            var dbName = filename + ".db3";
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            _dbPath = System.IO.Path.Combine(folder, dbName);
            InitializeDatabase();
        }

        private void InitializeDatabase() {
            SQLiteConnection db = null;

            try {
                // The second argument is sqlite-net's storeDateTimeAsTicks, so DateTime columns
                // hold ticks and sort chronologically in the ORDER BY queries below.
                db = new SQLiteConnection(_dbPath, true);
                // CreateTable creates a missing table and adds new columns to an existing one, so
                // this can run on every start without losing rows.
                db.CreateTable<NumberOptions>();
                db.CreateTable<CallItem>();
                db.CreateTable<Conversation>();
                db.CreateTable<MessageItem>();
            }
            catch (Exception ex) {
                // Failures are logged and swallowed, so Initialise returns normally even when the
                // tables were not created.
                System.Console.WriteLine("SettingsManager - InitializeDatabase. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }
        }

        public Conversation GetConversation(string ownNumber, string otherNumber) {
            List<Conversation> convData = new List<Conversation>();

            // A null or empty number on either side skips the query, and the method then returns
            // null.
            if (ownNumber != null && ownNumber.Length > 0 &&
                otherNumber != null && otherNumber.Length > 0) {
                SQLiteConnection db = null;

                try {
                    db = new SQLiteConnection(_dbPath, true);
                    convData = db.Query<Conversation>("select * from Conversation where OwnNumber=? and OtherNumber=?", ownNumber, otherNumber);
                } catch (Exception ex) {
                    System.Console.WriteLine("SettingsManager - GetConversation. Error: " + ex.Message);
                } finally {
                    db?.Close();
                }
            }

            // When several rows share the same pair of numbers, only the first one returned by the
            // query is used.
            if (convData.Count > 0)
                return convData[0];

            return null;
        }

        /// <summary>
        /// Returns null when the id is absent or the query fails.
        /// </summary>
        public Conversation GetCoversationById(long conversationId) {
            List<Conversation> convData = new List<Conversation>();
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                convData = db.Query<Conversation>("select * from Conversation where Id=?", conversationId);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - GetCoversationById. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            if (convData.Count > 0)
                return convData[0];

            return null;
        }

        public bool UpdateCoversationReadFlag(long conversationId, bool isRead) {
            bool result = false;
            // Loads the row first so that Update writes the whole object back with only IsRead
            // changed. A missing id leaves the table untouched.
            Conversation convData = GetCoversationById(conversationId);
            if (convData == null)
                return result;

            convData.IsRead = isRead;
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                db.Update(convData);
            }
            catch(Exception ex) {
                System.Console.WriteLine("SettingsManager - UpdateCoversationReadFlag. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            return result;
        }

        /// <summary>
        /// Errors are only logged, so the caller cannot tell whether the row was stored.
        /// </summary>
        public void AddConversation(Conversation conversation) {
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                db.Insert(conversation);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - AddConversation. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }
        }

        public void RemoveConversation(Conversation conversation) {
            if (conversation == null)
                return;

            // Messages are deleted first, keyed by conversation.Id. They stay deleted even if the
            // conversation delete below fails.
            RemoveAllMessagesForConversation(conversation.Id);

            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // sqlite-net deletes by the object's primary key, so only Id has to match the
                // stored row.
                db.Delete(conversation);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - RemoveConversation. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }
        }

        public void RemoveConversationById(long conversationId) {
            // As in RemoveConversation, the messages go first and stay deleted even if the
            // conversation delete fails.
            RemoveAllMessagesForConversation(conversationId);

            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Query runs the delete statement, and the empty list it returns is discarded.
                db.Query<Conversation>("delete from Conversation where Id=?", conversationId);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - RemoveConversationById. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }
        }

        public List<Conversation> GetAllConversations () {
            List<Conversation> convData = new List<Conversation>();
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Table enumerates every row. The rows are copied into a list inside the try, so
                // the data outlives the connection that closes in finally.
                var conversations = db.Table<Conversation>();

                foreach (var conv in conversations) {
                    convData.Add(conv);
                }
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - GetAllConversations. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            return convData;
        }

        public List<Conversation> GetConversationsForNumber(string ownNumber) {
            List<Conversation> convData = new List<Conversation>();

            if (ownNumber != null && ownNumber.Length > 0) {
                SQLiteConnection db = null;

                try {
                    db = new SQLiteConnection(_dbPath, true);
                    convData = db.Query<Conversation>("select * from Conversation where OwnNumber=?", ownNumber);
                } catch (Exception ex) {
                    System.Console.WriteLine("SettingsManager - GetConversationsForNumber. Error: " + ex.Message);
                } finally {
                    db?.Close();
                }
            }

            // Unlike GetAllConversations, this returns null rather than an empty list when nothing
            // matches, the number is null or empty, or the query fails.
            if (convData.Count > 0)
                return convData;

            return null;
        }

        public List<MessageItem> GetConversationMessages(long conversationId) {
            List<MessageItem> convData = new List<MessageItem>();
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Returns the messages oldest first by MessageAppeared. The list is empty when
                // nothing matches or the query fails.
                convData = db.Query<MessageItem>("select * from MessageItem where ConversationId=? ORDER BY MessageAppeared ASC", conversationId);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - RemoveCallItemById. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            return convData;
        }

        public int AddMessage(MessageItem message) {
            SQLiteConnection db = null;
            int result = -1;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // sqlite-net's Insert returns the number of rows added, so a stored message gives
                // 1 and a failure leaves -1.
                result = db.Insert(message);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - AddMessage. Error: " + ex.Message);
            }
            finally {
                db?.Close();
                // Raised in finally, so listeners are told even when the insert failed.
                MessageAdded?.Invoke(this, result);
            }

            return result;
        }

        public MessageItem GetMessage(long messageId) {
            List<MessageItem> queryResult = new List<MessageItem>();
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                queryResult = db.Query<MessageItem>("select * from MessageItem where Id=?", messageId);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - GetMessage. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            // Returns null when the id is absent or the query failed.
            if (queryResult.Count > 0)
                return queryResult[0];

            return null;
        }

        public MessageItem GetMessageBySid(string messageSid) {
            List<MessageItem> queryResult = new List<MessageItem>();
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Looks the message up by SmsSid, and the first match wins if several rows share
                // it.
                queryResult = db.Query<MessageItem>("select * from MessageItem where SmsSid=?", messageSid);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - GetMessageBySid. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            if (queryResult.Count > 0)
                return queryResult[0];

            return null;
        }

        public void RemoveSingleMessage(long messageId) {
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Deletes by Id without loading the row first, so an unknown id changes nothing.
                db.Query<MessageItem>("delete from MessageItem where Id=?", messageId);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - RemoveSingleMessage. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }
        }

        public void RemoveAllMessagesForConversation(long conversationId) {
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Removes every message of the conversation in one statement. RemoveConversation
                // and RemoveConversationById call it before deleting the conversation itself.
                db.Query<MessageItem>("delete from MessageItem where ConversationId=?", conversationId);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - RemoveAllMessagesForConversation. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }
        }

        public bool UpdateMessageReadFlag(long messageId, bool isRead) {
            bool result = false;
            // Loads the row first so that Update writes it back with only IsRead changed. A
            // missing id returns before any connection for the update is opened.
            MessageItem mi = GetMessage(messageId);
            if (mi == null)
                return result;

            mi.IsRead = isRead;
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                db.Update(mi);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - UpdateMessageReadFlag. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            return result;
        }

        public int GetAllMissedMessagesCount() {
            List<MessageItem> missedMessages = new List<MessageItem>();
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Counts unread messages across all conversations by loading the matching rows. A
                // failed query counts as 0.
                missedMessages = db.Query<MessageItem>("select * from MessageItem where IsRead=?", false);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - GetAllMissedMessagesCount. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            return missedMessages.Count;
        }

        public int GetMissedMessagesCountForConversation(long conversationId) {
            List<MessageItem> missedMessages = new List<MessageItem>();
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Same count, limited to one conversation.
                missedMessages = db.Query<MessageItem>("select * from MessageItem where ConversationId=? and IsRead=?", conversationId, false);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - GetMissedMessagesCountForConversation. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            return missedMessages.Count;
        }

        public int GetMissedMessagesCountForNumber(string ownNumber) {
            List<MessageItem> missedMessages = new List<MessageItem>();

            // Counts unread messages whose ToNumber is ownNumber. A null or empty number gives 0
            // without opening a connection.
            if (ownNumber != null && ownNumber.Length > 0) {
                SQLiteConnection db = null;

                try {
                    db = new SQLiteConnection(_dbPath, true);
                    missedMessages = db.Query<MessageItem>("select * from MessageItem where ToNumber=? and IsRead=?", ownNumber, false);
                } catch (Exception ex) {
                    System.Console.WriteLine("SettingsManager - GetMissedMessagesCountForNumber. Error: " + ex.Message);
                } finally {
                    db?.Close();
                }
            }

            return missedMessages.Count;
        }

        public MessageItem GetLastMessageForConversation(long conversationId) {
            List<MessageItem> messages = new List<MessageItem>();
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Sorted newest first, so the first row is the latest message. The method returns
                // null when the conversation has none.
                messages = db.Query<MessageItem>("select * from MessageItem where ConversationId=? ORDER BY MessageAppeared DESC", conversationId, false);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - GetLastMessageForConversation. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            if (messages.Count > 0)
                return messages[0];

            return null;
        }

        public List<CallItem> GetAllCalls() {
            List<CallItem> list = new List<CallItem>();
            // Errors here are not caught and reach the caller.
            SQLiteConnection db = new SQLiteConnection(_dbPath, true);

            // Sorted by newest end time first. ParseListForGroups only merges adjacent rows, so
            // this order decides which missed calls count as consecutive.
            list = db.Query<CallItem>("select * from CallItem ORDER BY TimeCallEnded DESC");

            db.Close();
            return list;
        }

        public List<CallItem> GetCallsForNumber(string ownNumber) {
            List<CallItem> list = new List<CallItem>();

            if (ownNumber != null && ownNumber.Length > 0) {
                // Like GetAllCalls, this has no catch, so errors reach the caller.
                SQLiteConnection db = new SQLiteConnection(_dbPath, true);

                list = db.Query<CallItem>("select * from CallItem where OwnNumber=? ORDER BY TimeCallEnded DESC", ownNumber);

                db.Close();
            }

            // Returns null, not an empty list, when ownNumber is null or empty or no call matches.
            // CallsHelper.LoadCallsForNumber substitutes an empty list.
            if (list.Count > 0)
                return list;

            return null;
        }

        public List<CallItemEx> GetAllCallsGrouped() {
            // GetAllCalls always returns a list, so this gives an empty list rather than null when
            // there are no calls.
            var rawList = GetAllCalls();

            List<CallItemEx> list = ParseListForGroups(rawList);

            return list;
        }

        public List<CallItemEx> GetCallsForNumberGrouped(string ownNumber) {
            // Passes the null from GetCallsForNumber through, so a number with no calls gives null
            // here.
            var rawList = GetCallsForNumber(ownNumber);

            List<CallItemEx> list = ParseListForGroups(rawList);

            return list;
        }

        /// <summary>
        /// Walks the list in order and emits one CallItemEx per entry. An entry is either a single
        /// non-missed call, or a run of adjacent missed calls with the same own and other numbers.
        /// A run is represented by its first, newest row and carries every Id in the run. Example:
        /// Missed A, Missed A, Incoming, Missed A gives three entries, carrying the Ids of rows 0
        /// and 1, of row 2 and of row 3. A null list returns null.
        /// </summary>
        private List<CallItemEx> ParseListForGroups(List<CallItem> list) {
            List<CallItemEx> resultList = null;

            if (list != null) {
                resultList = new List<CallItemEx>();
                int count = list.Count;
                // Reused buffer: CallItemEx copies it, so clearing it after each entry leaves
                // earlier entries intact.
                List<int> tempList = new List<int>();

                for (int i = 0; i < count; i++) {
                    CallItem currentItem = list[i];
                    int nextIndex = i + 1;

                    if (currentItem.Type == CallType.Missed) {
                        tempList.Add(currentItem.Id);

                        if (nextIndex < count) {
                            CallItem nextItem = list[nextIndex];

                            // Extends the run while the next row is also missed and has the same
                            // two numbers. A different type or a different pair ends the run.
                            while (nextItem.Type == CallType.Missed &&
                                   currentItem.OwnNumber == nextItem.OwnNumber && currentItem.OtherNumber == nextItem.OtherNumber) {
                                
                                tempList.Add(nextItem.Id);

                                // i moves onto each row that joins the run, so the for loop
                                // resumes after the run.
                                if (nextIndex < count - 1) {
                                    i = nextIndex;
                                    nextIndex += 1;
                                    nextItem = list[nextIndex];
                                }
                                else {
                                    // When the run reaches the last row, i becomes the last index
                                    // and the for loop then finishes.
                                    i = nextIndex;
                                    break;
                                }
                            }

                        }

                        resultList.Add(new CallItemEx(currentItem, tempList));
                        tempList.Clear();

                        if (i >= count)
                            break;
                    }
                    else {
                        // A call that is not missed always forms a group of one.
                        tempList.Add(currentItem.Id);
                        resultList.Add(new CallItemEx(currentItem, tempList));
                        tempList.Clear();
                    }
                }

            }

            return resultList;
        }

        public int GetAllMissedCallsCount() {
            List<CallItem> missedCalls = new List<CallItem>();
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Counts rows with Viewed false, which CallsHelper.CallEnded sets when it records
                // a missed call.
                missedCalls = db.Query<CallItem>("select * from CallItem where Viewed=?", false);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - GetAllMissedCallsCount. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }

            return missedCalls.Count;
        }

        public int GetMissedCallsCountForNumber(string ownNumber) {
            List<CallItem> missedCalls = new List<CallItem>();

            // Same count for one own number. A null or empty number gives 0 without opening a
            // connection.
            if (ownNumber != null && ownNumber.Length > 0) {
                SQLiteConnection db = null;

                try {
                    db = new SQLiteConnection(_dbPath, true);
                    missedCalls = db.Query<CallItem>("select * from CallItem where OwnNumber=? and Viewed=?", ownNumber, false);
                } catch (Exception ex) {
                    System.Console.WriteLine("SettingsManager - GetMissedCallsCountForNumber. Error: " + ex.Message);
                } finally {
                    db?.Close();
                }
            }

            return missedCalls.Count;
        }

        public void ResetAllMissedCallsViewedFlag() {
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Marks every call row as viewed, which brings both missed-call counts to 0.
                db.Query<CallItem>("update CallItem set Viewed=?", true);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - ResetAllMissedCallsViewedFlag. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }
        }

        public void ResetAllMissedCallsViewedFlagForNumber(string ownNumber) {
            if (ownNumber != null && ownNumber.Length > 0) {
                SQLiteConnection db = null;

                try {
                    db = new SQLiteConnection(_dbPath, true);
                    // Only rows of ownNumber are marked. A null or empty number does nothing.
                    db.Query<CallItem>("update CallItem set Viewed=? where OwnNumber=?", true, ownNumber);
                } catch (Exception ex) {
                    System.Console.WriteLine("SettingsManager - ResetAllMissedCallsViewedFlagForNumber. Error: " + ex.Message);
                } finally {
                    db?.Close();
                }
            }
        }

        public void AddCallItem(CallItem call) {
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Failures are only logged. By this point CallsHelper.CallEnded has already
                // appended the item to its cached list.
                db.Insert(call);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - AddCallItem. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }
        }

        public CallItem GetCall(long callId) {
            List<CallItem> list = new List<CallItem>();
            // No catch here, so errors reach the caller, and that includes UpdateCallViewedFlag.
            SQLiteConnection db = new SQLiteConnection(_dbPath, true);

            list = db.Query<CallItem>("select * from CallItem where Id=?", callId);

            db.Close();

            if (list.Count > 0)
                return list[0];

            return null;
        }

        public bool UpdateCallViewedFlag(long callId, bool isViewed) {
            bool result = false;
            CallItem ci = GetCall(callId);

            if (ci != null) {
                ci.Viewed = isViewed;
                SQLiteConnection db = null;

                try {
                    db = new SQLiteConnection(_dbPath, true);
                    db.Update(ci);
                    // The result is true only when the row existed and Update did not throw.
                    result = true;
                }
                catch (Exception ex) {
                    System.Console.WriteLine("SettingsManager - UpdateCallViewedFlag. Error: " + ex.Message);
                }
                finally {
                    db?.Close();
                }
            }

            return result;
        }

        public void RemoveCallItem(CallItem call) {
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Deletes the row whose Id matches the item's.
                db.Delete(call);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - RemoveCallItem. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }
        }

        public void RemoveCallItemById(int id) {
            SQLiteConnection db = null;

            try {
                db = new SQLiteConnection(_dbPath, true);
                // Removes the row with this Id directly, without loading it first.
                db.Query<CallItem>("delete from CallItem where Id=?", id);
            }
            catch (Exception ex) {
                System.Console.WriteLine("SettingsManager - RemoveCallItemById. Error: " + ex.Message);
            }
            finally {
                db?.Close();
            }  
        }

        public static void SetFirstLoginSuccess(bool success = true) {
            // FileCreationMode.Private keeps the preferences file readable only by this app.
            ISharedPreferences prefs = Application.Context.GetSharedPreferences(SharedSettingsFileName, FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutBoolean(FirstLoginSuccessKey, success);
            // Commit writes the change synchronously before returning.
            editor.Commit();
        }

        public static bool IsFirstLoginSuccess() {
            bool result = false;
            var prefs = Application.Context.GetSharedPreferences(SharedSettingsFileName, FileCreationMode.Private);
            // Returns false until SetFirstLoginSuccess has stored a value.
            result = prefs.GetBoolean(FirstLoginSuccessKey, false);
            return result;
        }

        public static void SetUseMobileData(bool use) {
            ISharedPreferences prefs = Application.Context.GetSharedPreferences(SharedSettingsFileName, FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutBoolean(UseMobileDataKey, use);
            editor.Commit();
        }

        public static bool GetUseMobileData() {
            bool result = true;
            var prefs = Application.Context.GetSharedPreferences(SharedSettingsFileName, FileCreationMode.Private);
            // Returns false when the key was never written.
            result = prefs.GetBoolean(UseMobileDataKey, false);
            return result;
        }

        public static void SetAutologinEnabled(bool enabled) {
            try {
                ISharedPreferences prefs = Application.Context.GetSharedPreferences(SharedSettingsFileName, FileCreationMode.Private);
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutBoolean(AutologinEnabledKey, enabled);
                editor.Commit();
            }
            catch (Exception ex) {
                // Errors are only logged, so the stored flag may keep its old value.
                System.Console.WriteLine($"Error! SetAutologinEnabled - {enabled}. Error message: {ex.Message}");
            }
        }

        public static bool IsAutologinEnabled() {
            bool result = true;
            var prefs = Application.Context.GetSharedPreferences(SharedSettingsFileName, FileCreationMode.Private);
            // Returns false when the key was never written.
            result = prefs.GetBoolean(AutologinEnabledKey, false);
            return result;
        }

        const string CredentialsAppName = "teltevio";

        public static void SaveCredentials(string userName, string password) {
            try {
                // A blank user name or password is ignored and leaves the stored account in place.
                if (!string.IsNullOrWhiteSpace(userName) && !string.IsNullOrWhiteSpace(password)) {
                    Account acc = new Account {
                        Username = userName
                    };
                    acc.Properties.Add("Password", password);

                    // Removes the first stored account for the service before saving. Repeated
                    // saves then do not pile up accounts for the FirstOrDefault lookups to choose
                    // among.
                    DeleteCredentials();

                    // add in the new account
                    AccountStore.Create(Application.Context).Save(acc, CredentialsAppName);
                }
            }
            catch (Exception ex) {
                System.Console.WriteLine("Error! SaveCredentials. Error message: {0}", ex.Message);
            }
        }

        public static string GetUserName() {
            // Returns null when no account is stored for the service.
            var acc = AccountStore.Create(Application.Context).FindAccountsForService(CredentialsAppName).FirstOrDefault();

            if (acc == null)
                return null;

            return acc.Username;
        }

        public static string GetPassword() {
            var acc = AccountStore.Create(Application.Context).FindAccountsForService(CredentialsAppName).FirstOrDefault();

            if (acc == null)
                return null;

            // Reads the Password property written by SaveCredentials.
            return acc.Properties["Password"];
        }

        public static void DeleteCredentials() {
            // Only the first account found for the service is deleted.
            var acc = AccountStore.Create(Application.Context).FindAccountsForService(CredentialsAppName).FirstOrDefault();

            if (acc != null) {
                AccountStore.Create(Application.Context).Delete(acc, CredentialsAppName);
            }
        }
    }
}
