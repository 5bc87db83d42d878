/*
 * Shows one SMS conversation between the user's own line and another number, lets the user send
 * new messages, and keeps the message list in step with storage. Own and other numbers arrive as
 * intent extras, as does a conversation id when one already exists. When there is no id, the
 * recipient comes from typing or the contact picker, and the first send creates or fetches the
 * conversation. Each outgoing message is queued until AppCore reports it Sent, then stored and the
 * list rebuilt. The AppCore and ContactsManager event subscriptions made during creation are
 * removed in OnDestroy.
 */
using System;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;

using TelteVio.Common;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.Adapters;
using TelteVio.Droid.Classes.ContactsManager;
using TelteVio.Droid.Classes.Helpers;
using TelteVio.Droid.SMS;

using Status = TelteVio.Common.SmsStatus;
using System.Collections.Generic;
using System.Collections;

namespace TelteVio.Droid.Activities
{
    /// <summary>
    /// Portrait orientation is fixed, so the activity is not recreated by rotation and the queue
    /// and conversation fields survive while it stays open.
    /// </summary>
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ConversationActivity : BaseActivity
    {
        /// <summary>
        /// Request code passed to the contact picker and checked in OnActivityResult so that only
        /// the picker's result is handled there.
        /// </summary>
        const int CONTACT_PICKER_RESULT = 1002;

        /// <summary>
        /// Negative means no stored conversation is known yet. It is set from the ConversationId
        /// extra, or by SendSMS after the first send creates or fetches one.
        /// </summary>
        long _conversationId = -1;

        EditText _recipientEditText;
        EditText _messageEditText;
        Button _sendButton;
        ListView _discussListView;
        ImageButton _addUserButton;
        LinearLayout _enterNumberLayout;
        LinearLayout _contactNumberLayout;
        ImageButton _contactInfoButton;

        DiscussArrayAdapter _adapter;

        /// <summary>
        /// Assigned only inside SendSMS. Until the first send it stays null, so
        /// UpdateConversationList does nothing before then.
        /// </summary>
        Conversation _currentConversation;

        /// <summary>
        /// Holds MessageItem objects in the order they were sent. Each Sent callback dequeues the
        /// oldest one, so messages are paired with callbacks first in, first out.
        /// </summary>
        Queue _outgoingMessagesQueue;

        string _otherNumber;
        string _ownNumber;

        protected override int LayoutResource => Resource.Layout.conversation_activity;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Missing extras become empty strings, so later equality checks and IsNullOrEmpty
            // tests never see null.
            _ownNumber = Intent.GetStringExtra("OwnNumber") ?? "";
            _otherNumber = Intent.GetStringExtra("OtherNumber") ?? "";
            // Must run before InitializeControls, which reads _conversationId to choose the
            // layout, mark the conversation read and load its messages.
            UpdatedConversationId();

            InitializeControls();            

            // Both handlers can fire on other threads, so they rebuild the list only through
            // FillConversationList, which marshals onto the UI thread.
            AppCore.Instance.NewMessageStored += HandlerNewMessageStoredHandler;
            AppCore.Instance.OnSmsSent += HandlerSmsSentHandler;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Get phone number from contacts
            if (requestCode == CONTACT_PICKER_RESULT && resultCode == Result.Ok)
            {
                // A cancelled or empty pick leaves the current recipient untouched.
                if (data == null
                    || data.Data == null)
                {
                    return;
                }

                Android.Net.Uri contactData = data.Data;
                // The picker was opened on the phone content URI, so the returned row carries the
                // number in column data1 and the contact name in display_name.
                ICursor cursor = this.ContentResolver.Query(contactData,
                                                            null, null, null, null);
                cursor.MoveToFirst();

                int phoneIndex = cursor.GetColumnIndex("data1");
                int nameIndex = cursor.GetColumnIndex("display_name");

                string number = cursor.GetString(phoneIndex);
                string name = cursor.GetString(nameIndex);
                cursor.Close();

                // The activity learns of selected numbers only through ContactsManager's
                // NumberSelected event, which is handled by UpdateContent.
                ContactsManager.Instance.OnNumberSelected(number);
            }
        }

        /// <summary>
        /// Only Sent triggers a refresh. Unknown and Delivered are ignored, so each Sent status
        /// accounts for exactly one queued message.
        /// </summary>
        private void HandlerSmsSentHandler(object sender, SmsSentEventArgs smsArgs)
        {
            switch (smsArgs.Status)
            {
                case Status.Unknown:
                case Status.Delivered:
                    break;

                case Status.Sent:
                    {
                        UpdateConversationList();
                        break;
                    }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            AppCore.Instance.OnSmsSent -= HandlerSmsSentHandler;
            AppCore.Instance.NewMessageStored -= HandlerNewMessageStoredHandler;
            // The subscription being removed here is the one InitializeControls adds, so every
            // subscription made by this activity is undone on destroy.
            ContactsManager.Instance.NumberSelected -= UpdateContent;
        }

        #region Initialize controls
        private void InitializeControls()
        {
            _recipientEditText = FindViewById<EditText>(Resource.Id.conversation_recipientEditText);
            _messageEditText = FindViewById<EditText>(Resource.Id.conversation_messageEditText);
            _sendButton = FindViewById<Button>(Resource.Id.conversation_sendButton);
            _discussListView = FindViewById<ListView>(Resource.Id.conversation_discussListView);
            _addUserButton = FindViewById<ImageButton>(Resource.Id.conversation_addUserButton);
            _enterNumberLayout = FindViewById<LinearLayout>(Resource.Id.enterNumber_Lo);

            _contactNumberLayout = FindViewById<LinearLayout>(Resource.Id.conversation_contactNumberLayout);
            _contactInfoButton = FindViewById<ImageButton>(Resource.Id.contactInfoButton);


            // Starts empty on every creation; messages queued by an earlier instance are not
            // carried over.
            _outgoingMessagesQueue = new Queue();

            // With no conversation the number entry row is shown. Otherwise the contact row is
            // shown and the conversation is flagged as read in storage.
            if (_conversationId < 0)
            {
                ShowContactInfo(false);
            }
            else
            {
                SettingsManager.Instance.UpdateCoversationReadFlag(_conversationId, true);

                ShowContactInfo(true);
            }

            // Handlers are attached before UpdateText, so assigning the recipient text there fires
            // TextChanged, which refreshes _otherNumber, the contact label and the send button.
            HandleButtonsClicks();

            UpdateSendButton();

            UpdatedColors();

            UpdateText();

            InitializeDiscussList();

            ContactsManager.Instance.NumberSelected += UpdateContent;
        }

        private void UpdatedConversationId()
        {
            string conversationIdExtra = Intent.GetStringExtra("ConversationId") ?? "";
            if (!string.IsNullOrEmpty(conversationIdExtra))
            {
                // A non-numeric extra makes Convert.ToInt64 throw a FormatException, while an
                // empty or missing extra keeps the -1 default.
                _conversationId = Convert.ToInt64(conversationIdExtra);
            }
        }

        /// <summary>
        /// Switches between the number entry row and the contact row. Invisible keeps the hidden
        /// row's space in the layout rather than collapsing it.
        /// </summary>
        private void ShowContactInfo(bool show)
        {
            if (_contactNumberLayout != null && _contactInfoButton != null)
            {
                if (show)
                {
                    _enterNumberLayout.Visibility = ViewStates.Invisible;
                    _contactNumberLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    _enterNumberLayout.Visibility = ViewStates.Visible;
                    _contactNumberLayout.Visibility = ViewStates.Invisible;
                }
            }
        }

        private void InitializeDiscussList()
        {
           FillConversationList(_conversationId);
        }

        /// <summary>
        /// Handler for ContactsManager.NumberSelected. It cleans the number's format, and if
        /// anything remains it sets the recipient, shows the contact row, and loads an existing
        /// conversation between the two numbers.
        /// </summary>
        private void UpdateContent(object sender, string e)
        {
            if (_recipientEditText != null)
            {
                if (e != null)
                {
                    string number = e;
                    number = TelteVio.Droid.Classes.ContactsManager.ContactsManager.ClearNumberFormat(number, false);
                    // A number that cleans down to nothing is ignored, leaving the previous
                    // recipient in place.
                    if (!string.IsNullOrEmpty(number))
                    {
                        _recipientEditText.Text = number;
                        _otherNumber = number;

                        if (_contactNumberLayout != null && !_contactNumberLayout.IsShown)
                        {
                            ShowContactInfo(true);
                        }

                        Conversation conversation = SettingsManager.Instance.GetConversation(_ownNumber, _otherNumber);
                        if (conversation != null)
                        {
                            long conversationId = conversation.Id;
                            // Only the list is refreshed here; _conversationId stays unchanged, so
                            // the first send still goes through GetOrCreateConversation.
                            FillConversationList(conversationId);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Rebuilds the whole list from storage on the UI thread. Each message is marked read as it
        /// is added, and a date row goes before the first message of each calendar day.
        /// </summary>
        private void FillConversationList(long conversationId)
        {
            RunOnUiThread(() => {

                Conversation currentConversation = SettingsManager.Instance.GetCoversationById(conversationId);
                if (currentConversation != null)
                {
                    List<MessageItem> messages = SettingsManager.Instance.GetConversationMessages(conversationId);
                    // An unknown conversation or one with no messages leaves the current adapter
                    // and list exactly as they were.
                    if (messages != null && messages.Count > 0)
                    {

                        _adapter = null;
                        // A fresh adapter is built on every call instead of appending, so repeated
                        // refreshes never duplicate rows.
                        _adapter = new DiscussArrayAdapter(Android.App.Application.Context, Resource.Layout.discussItem);

                        if (_adapter != null)
                        {
                            MessageItem lastMessage = messages[messages.Count - 1];
                            if (lastMessage != null)
                            {
                                // Starts at DateTime's default, so the first message gets a date
                                // row unless its date equals that default.
                                DateTime prevDate = new DateTime();

                                foreach (MessageItem message in messages)
                                {
                                    if (message != null)
                                    {
                                        SettingsManager.Instance.UpdateMessageReadFlag(message.Id, true);

                                        DateTime msgDate = message.MessageAppeared;

                                        // For example, messages at 10:00 and 11:00 on one day and
                                        // 09:00 the next produce: date row, message, message, date
                                        // row, message.
                                        if (msgDate.Date != prevDate.Date)
                                        {
                                            String date = Utils.MessageDateFormat(msgDate);
                                            _adapter.Add(new OneComment(0, date));
                                            prevDate = msgDate;
                                        }

                                        // Kind 2 marks messages sent from the conversation's own
                                        // number, kind 1 those received from the other side, and
                                        // kind 0 the date rows.
                                        if (message.FromNumber == currentConversation.OwnNumber)
                                        {
                                            _adapter.Add(new OneComment(2, message.Text));
                                        }
                                        else
                                        {
                                            _adapter.Add(new OneComment(1, message.Text));
                                        }
                                    }
                                }

                                if (_discussListView != null)
                                {
                                    _discussListView.Adapter = _adapter;

                                    int itemCount = _adapter.Count;
                                    if (itemCount > 0)
                                    {
                                        // Selects the last row so the list scrolls to the newest
                                        // message.
                                        _discussListView.SetSelection(itemCount - 1);
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Runs on each Sent status. It takes one queued message, stores it, and rebuilds the list.
        /// With an empty queue, such as after a send from elsewhere, nothing happens.
        /// </summary>
        private void UpdateConversationList()
        {
            RunOnUiThread(() => {

                if (_currentConversation != null)
                {
                    long conversationId = _currentConversation.Id;

                    if (_outgoingMessagesQueue != null && _outgoingMessagesQueue.Count > 0)
                    {
                        // Only the oldest message is dequeued, so two quick sends need two Sent
                        // callbacks before both are stored.
                        MessageItem message = _outgoingMessagesQueue.Dequeue() as MessageItem;

                        if (message != null)
                        {
                            SettingsManager.Instance.AddMessage(message);
                        }

                        FillConversationList(conversationId);
                    }
                }
            });
        }

        private void HandleButtonsClicks()
        {
            if (_recipientEditText != null)
            {
                // Whatever is typed becomes the recipient at once. The contact label then shows
                // the matching contact's name, or the raw text when there is no match.
                _recipientEditText.TextChanged += (a, c) => {

                    _otherNumber = _recipientEditText.Text;
                    UpdateContactNumber(_otherNumber);

                    UpdateSendButton();
                };
            }

            if (_messageEditText != null)
            {
                _messageEditText.TextChanged += (a, c) => {

                    // When both numbers are equal the send button is not refreshed on message
                    // edits and keeps its last state.
                    if (_ownNumber != _otherNumber)
                    {
                        UpdateSendButton();
                    }
                };

                // On focus change of the message field, a recipient that has been entered gets the
                // contact row shown and its existing conversation loaded, if there is one.
                _messageEditText.FocusChange += (a, c) => {

                    if (!String.IsNullOrEmpty(_otherNumber))
                    {
                        if (_contactNumberLayout != null && !_contactNumberLayout.IsShown)
                        {
                            ShowContactInfo(true);
                        }

                        Conversation conversation = SettingsManager.Instance.GetConversation(_ownNumber, _otherNumber);
                        if (conversation != null)
                        {
                            long conversationId = conversation.Id;
                            FillConversationList(conversationId);
                        }
                    }
                };
            }

            if (_sendButton != null)
            {
                _sendButton.Click += (a, c) => {

                    if (_messageEditText != null)
                    {
                        // SendSMS returns true only once a send request is issued. The list itself
                        // is updated later, when the Sent status arrives.
                        if (SendSMS())
                        {
                            if (_adapter != null)
                            {
                                int itemCount = _adapter.Count;
                                if (itemCount > 0)
                                {
                                    _discussListView.SetSelection(itemCount - 1);
                                }
                            }

                            if (_contactNumberLayout != null && !_contactNumberLayout.IsShown)
                            {
                                ShowContactInfo(true);
                            }
                        }

                        // The message field is cleared whether or not sending succeeded, so text
                        // rejected by an error message is lost.
                        _messageEditText.Text = "";
                    }
                };
            }

            if (_addUserButton != null)
            {
                _addUserButton.Click += (a, c) => {

                    ShowContactPickerActivity();
                };
            }

            if (_contactInfoButton != null)
            {
                _contactInfoButton.Click += (a, c) => {

                    ShowContactInfoActivity();
                };
            }
        }

        /// <summary>
        /// Resolves the conversation, checks the line, queues the message and issues the request.
        /// Returns false on an expired line, when no conversation can be found or created, when the
        /// line lacks SMS capability, or when the text is empty.
        /// </summary>
        private bool SendSMS()
        {
            bool isSent = false;

            string ownNumber = _ownNumber;
            string otherNumber = _otherNumber;

            // An expired own line only shows an error and returns false, before any conversation
            // is created.
            if (AppCore.Instance.CheckIsNumberExpired(ownNumber))
            {
                AppCore.Instance.ShowExpiredLineErrorMessage();
            }
            else
            {
                // With no id, a conversation is fetched or created from the field numbers and its
                // id kept for later sends. With an id, the stored conversation's numbers replace
                // the field values for the request.
                if (_conversationId < 0)
                {
                    _currentConversation = AppCore.Instance.GetOrCreateConversation(_ownNumber, _otherNumber);
                    if (_currentConversation != null)
                    {
                        _conversationId = _currentConversation.Id;
                    }
                }
                else
                {
                    _currentConversation = SettingsManager.Instance.GetCoversationById(_conversationId);
                    if (_currentConversation != null)
                    {
                        ownNumber = _currentConversation.OwnNumber;
                        otherNumber = _currentConversation.OtherNumber;
                    }
                }

                // Without a stored conversation there is nothing to add the message to.
                if (_currentConversation == null)
                {
                    return false;
                }

                // The capability check comes after the conversation lookup, so an unsupported line
                // can still leave a newly created conversation behind.
                if (!AppCore.Instance.IsSmsCapabilitySupportedByNumber(ownNumber))
                {
                    AppCore.Instance.ShowSMSCapabilityNotSupportedErrorMessage();
                    return false;
                }

                string messageText = _messageEditText.Text;

                MessageItem message = new MessageItem();
                if(message != null)
                {
                    message.ConversationId = _currentConversation.Id;
                    message.FromNumber = _currentConversation.OwnNumber;
                    message.IsRead = true;
                    message.Text = messageText;
                    message.ToNumber = _currentConversation.OtherNumber;
                    // The local timestamp is taken at send time; this is the value the date rows
                    // group the message under once it is stored.
                    message.MessageAppeared = Utils.GetCurrentDateTime();
                }

                if (message != null)
                {
                    if (_outgoingMessagesQueue != null && !string.IsNullOrEmpty(messageText))
                    {
                        // The message is queued before the send request, so the Sent callback
                        // finds it when it arrives; an empty text is neither queued nor sent.
                        _outgoingMessagesQueue.Enqueue(message);
                    }

                    // The request and the queued message use the same text, so the stored copy
                    // matches what was sent.
                    if (!string.IsNullOrEmpty(messageText))
                    {
                        AppCore.Instance.PerformSendTextMessageRequest(ownNumber, otherNumber, messageText);
                        isSent = true;
                    }
                }
            }
            return isSent;            
        }

        /// <summary>
        /// Reloads using _conversationId, so a conversation found only through UpdateContent or the
        /// focus handler is not refreshed by this event.
        /// </summary>
        private void HandlerNewMessageStoredHandler(object sender, int e)
        {
            FillConversationList(_conversationId);
        }

        /// <summary>
        /// The button is enabled only when both a recipient and message text are present. For
        /// example, a number with empty text leaves it disabled.
        /// </summary>
        private void UpdateSendButton()
        {
            if (_sendButton != null && _messageEditText != null)
            {
                string messageText = _messageEditText.Text;
                if (String.IsNullOrEmpty(_otherNumber) || String.IsNullOrEmpty(messageText))
                {
                    _sendButton.Enabled = false;
                }
                else
                {
                    _sendButton.Enabled = true;
                }
            }
        }

        private void UpdatedColors()
        {
            if (Toolbar != null)
            {
                LinearLayout titleHeader = Toolbar.FindViewById<LinearLayout>(Resource.Id.title_header);
                ImageView icon = Toolbar.FindViewById<ImageView>(Resource.Id.line_icon);

                // Position of the own line in AppCore's numbers list selects the toolbar colours.
                // For example, if the own line is second in the list, index is 1. Zero is used
                // when the line is not found or the list is null.
                int index = 0;
                List<NumbersListEventArgs> numbers = AppCore.Instance.GetNumbersList();
                if (numbers != null)
                {
                    for (int i = 0; numbers.Count > i; i++)
                    {
                        String number = numbers[i].PhoneNumber;
                        if (number == _ownNumber)
                        {
                            index = i;
                            break;
                        }
                    }
                }

                int backgroundId = LineColorsUtils.Instance.LineBackgroundIconId(index);
                int iconId = LineColorsUtils.Instance.LineIconId(index);

                if (titleHeader != null)
                {
                    titleHeader.SetBackgroundResource(backgroundId);
                }

                if (icon != null)
                {
                    icon.SetImageResource(iconId);
                }
            }
        }

        /// <summary>
        /// Sets the toolbar title to the line's friendly name, falling back to the raw own number.
        /// It then loads the other number from the stored conversation and writes it into the
        /// recipient field.
        /// </summary>
        private void UpdateText()
        {
            if (Toolbar != null)
            {
                List<NumbersListEventArgs> numbers = AppCore.Instance.GetNumbersList();

                // With no lines known, neither the title nor the recipient is set.
                if (numbers != null && numbers.Count > 0)
                {
                    string line = _ownNumber;

                    NumbersListEventArgs numberInfo = AppCore.Instance.GetNumberInfo(line);
                    if(numberInfo != null)
                    {
                        string numberinfoFriendlyName = numberInfo.FriendlyName;
                        if (!string.IsNullOrEmpty(numberinfoFriendlyName))
                        {
                            line = numberinfoFriendlyName;
                        }
                    }

                    TextView lineTextView = Toolbar.FindViewById<TextView>(Resource.Id.title_textView);
                    if (lineTextView != null)
                    {
                        lineTextView.Text = line;
                    }

                    Conversation conversation = SettingsManager.Instance.GetCoversationById(_conversationId);
                    if (conversation != null)
                    {
                        _otherNumber = conversation.OtherNumber;

                        UpdateContactNumber(_otherNumber);
                    }

                    if (_recipientEditText != null)
                    {
                        // Runs even without a stored conversation, writing back the number taken
                        // from the intent extra.
                        _recipientEditText.Text = _otherNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the matching contact's display name when ContactsManager finds one, otherwise the
        /// number as given.
        /// </summary>
        private void UpdateContactNumber(string otherNumber)
        {
            TextView contactNumber = FindViewById<TextView>(Resource.Id.conversationContactNumberTextView);
            if (contactNumber != null)
            {
                string number = otherNumber;

                Contact contact = TelteVio.Droid.Classes.ContactsManager.ContactsManager.Instance.GetContactDetailsByNumber(number);
                if (contact != null)
                {
                    number = contact.DisplayName;
                }

                contactNumber.Text = number;
            }
        }
        #endregion
        #region Navigation
        private void ShowContactInfoActivity()
        {
            Intent intent = new Intent(this, typeof(ContactInfoActivity));
            intent.PutExtra("OwnNumber", _ownNumber);
            intent.PutExtra("OtherNumber", _otherNumber);

            UiManager.Instance.ShowActivity(intent);
        }

        private void ShowContactPickerActivity()
        {
            // Picks from phone rows rather than whole contacts, so the result points at one
            // specific number.
            Intent i = new Intent(Intent.ActionPick, ContactsContract.CommonDataKinds.Phone.ContentUri);
            UiManager.Instance.StartActivityForResult(i, CONTACT_PICKER_RESULT);
        }
        #endregion
        #region Navigation

        /// <summary>
        /// The toolbar's up arrow just closes this activity, the same as the back button.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int itemId = item.ItemId;
            switch (itemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Finish is called directly without the base implementation, so back always closes the
            // activity.
            Finish();
        }
        #endregion
    }
}
