/*
 * Shows a summary screen for one of the user's lines, whose number arrives in the "Number" intent
 * extra. It shows the line's name and colors, an expiry notice for lines without automatic
 * renewal, up to three recent conversations and up to four grouped calls. The counts and lists are
 * rebuilt from SettingsManager on create, on every resume, and whenever AppCore raises the
 * new-message or calls-updated events; the numbers-list event refreshes only the expiry notice.
 * Each rebuild clears its table and inflates fresh rows in list order, and OnClick maps a tapped
 * row back to its data by the row's position in that table. Tapping a call row dials that number
 * on this line, and tapping a conversation row opens that conversation.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Support.V4.Content;

using System.Collections.Generic;

using TelteVio.Common;
using TelteVio.Droid.Classes.ContactsManager;

namespace TelteVio.Droid.Activities
{
    /// <summary>
    /// Activity for printing call history
    /// </summary>
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LogsActivity : BaseActivity, View.IOnClickListener
    {
        protected override int LayoutResource { get { return Resource.Layout.activity_logs; } }

        /// <summary>
        /// The line this screen is about, used as the key for every SettingsManager and AppCore
        /// lookup. It holds an empty string rather than null when the extra is missing.
        /// </summary>
        private string _number;

        private LinearLayout _extendLineContainer;
        private TableLayout _messagesTableLayout;
        private TableLayout _callsTableLayout;
        private TextView _extendLineText;
        private TextView _missedMessagesIndicator;
        private TextView _missedCallsIndicator;
        private TextView _missedMessagesText;
        private TextView _missedCallsText;

        private Button _extendLineButton;
        private Button _allMessagesButton;
        private Button _allCallsButton;

        /// <summary>
        /// Caps on the rows shown in each list. Because rows are added from index 0 upward, the
        /// rows shown are always the first entries of their list, which OnClick depends on.
        /// </summary>
        private const int MAX_MESSAGES_COUNT = 3;
        private const int MAX_CALLS_COUNT = 4;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // The ?. and ?? keep _number non-null when the intent or the "Number" extra is absent.
            _number = Intent?.GetStringExtra("Number") ?? "";

            // HandleControls must follow InitializeControls, because the buttons it wires are
            // looked up during InitializeExtendLineContainer. In the opposite order they would
            // still be null and would get no click handlers.
            InitializeToolBar();
            InitializeControls();
            HandleControls();

            // AppCore is shared and outlives this activity, so these handlers are removed in
            // OnDestroy. Otherwise events would keep reaching a destroyed activity.
            AppCore.Instance.UserNumbersListUpdated += HandleUserNumbersListUpdated;
            AppCore.Instance.NewMessageStored += HandlerNewMessageStoredHandler;
            AppCore.Instance.CallsListUpdated += HandleCallsListUpdated;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();			

            AppCore.Instance.UserNumbersListUpdated -= HandleUserNumbersListUpdated;
            AppCore.Instance.NewMessageStored -= HandlerNewMessageStoredHandler;
            AppCore.Instance.CallsListUpdated -= HandleCallsListUpdated;
        }


        /// <summary>
        /// Runs after OnCreate and on every return to this screen, so counts and lists changed
        /// while the screen was in the background are shown again.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            UpdateMissedCallsCount();
            UpdateMissedCallsList();

            UpdateMissedMessagesCount();
            UpdateMissedMessagesList();
        }

        private void InitializeToolBar()
        {
            string toolbarTitle = GetString(Resource.String.title_activity_logs);
            string lineName = LineName(_number);
            // For example, a title resource "Logs" and a line with the friendly name "Work" give
            // "Logs - Work". Without a friendly name, the raw number takes its place.
            toolbarTitle = string.Format(toolbarTitle + " - {0}", lineName);

            SetToolbarTitle(toolbarTitle);
        }


        private void HandleCallsListUpdated(object sender, System.EventArgs e)
        {
            UpdateMissedCallsCount();
            UpdateMissedCallsList();
        }

        /// <summary>
        /// The int argument is not used; any stored message triggers a full rebuild of the message
        /// count and list for this line.
        /// </summary>
        private void HandlerNewMessageStoredHandler(object sender, int e)
        {
            UpdateMissedMessagesCount();
            UpdateMissedMessagesList();
        }

        /// <summary>
        /// Only the expiry notice is refreshed from the updated numbers list.
        /// </summary>
        private void HandleUserNumbersListUpdated(object sender, System.EventArgs e)
        {
            UpdateExtendLineContainer();
        }


        /// <summary>
        /// InitializeExtendLineContainer must run before the list updates, because it stores the
        /// two table references they fill. Without those references, both lists would stay empty
        /// until the next resume.
        /// </summary>
        private void InitializeControls()
        {
            UpdateLineNameText();
            UpdatedLineNameColors();
            InitializeExtendLineContainer();

            UpdateMissedMessagesCount();
            UpdateMissedMessagesList();

            UpdateMissedCallsCount();
            UpdateMissedCallsList();
        }

        private void InitializeExtendLineContainer()
        {
            // Besides the expiry views, this stores the two list tables and the three navigation
            // buttons that the list updates and HandleControls rely on.
            _extendLineContainer = FindViewById<LinearLayout>(Resource.Id.extendLineContainer);
            _messagesTableLayout = FindViewById<TableLayout>(Resource.Id.missedMessagesTableLayout);
            _callsTableLayout = FindViewById<TableLayout>(Resource.Id.missedCallsTableLayout);

            _extendLineText = FindViewById<TextView>(Resource.Id.extendLineText);

            _extendLineButton = FindViewById<Button>(Resource.Id.extendLineButton);
            _allMessagesButton = FindViewById<Button>(Resource.Id.allMessagesButton);
            _allCallsButton = FindViewById<Button>(Resource.Id.allCallsButton);

            if (null != _allMessagesButton)
            {
                // Assigning sets underline as the only paint flag on the button, replacing any
                // flags it had before.
                _allMessagesButton.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
            }

            if (null != _allCallsButton)
            {
                _allCallsButton.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
            }

            UpdateExtendLineContainer();
        }

        /// <summary>
        /// Looks up the badge and the caption again on each call and shows or hides both together,
        /// based on the stored unread count for _number. RunOnUiThread runs the body at once when
        /// already on the UI thread and posts it otherwise, so the AppCore event handlers can call
        /// this from any thread.
        /// </summary>
        private void UpdateMissedMessagesCount()
        {
            RunOnUiThread(() =>
            {
                _missedMessagesIndicator = FindViewById<TextView>(Resource.Id.missedMessagesIndicator);
                _missedMessagesText = FindViewById<TextView>(Resource.Id.missedMessagesText);

                int unreadMessagesCount = SettingsManager.Instance.GetMissedMessagesCountForNumber(_number);

                // A count of zero or less hides both views with Invisible, which keeps their space
                // in the layout so the screen does not shift.
                if (unreadMessagesCount > 0)
                {
                    if (null != _missedMessagesIndicator)
                    {
                        _missedMessagesIndicator.Text = unreadMessagesCount.ToString();
                        _missedMessagesIndicator.Visibility = ViewStates.Visible;
                    }

                    if (null != _missedMessagesText)
                    {
                        // The count fills the format placeholder in the resource string.
                        string title = string.Format(GetString(Resource.String.title_missed_messages_count), unreadMessagesCount);
                        _missedMessagesText.Text = title;
                        _missedMessagesText.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    if (null != _missedMessagesIndicator)
                        _missedMessagesIndicator.Visibility = ViewStates.Invisible;

                    if (null != _missedMessagesText)
                        _missedMessagesText.Visibility = ViewStates.Invisible;
                }
            });
        }

        /// <summary>
        /// Same show-or-hide logic as UpdateMissedMessagesCount, applied to the missed-call badge
        /// and caption with the missed-call count for _number.
        /// </summary>
        private void UpdateMissedCallsCount()
        {
            RunOnUiThread(() =>
            {
                _missedCallsIndicator = FindViewById<TextView>(Resource.Id.missedCallsIndicator);
                _missedCallsText = FindViewById<TextView>(Resource.Id.missedCallsText);

                int missedCallsCount = SettingsManager.Instance.GetMissedCallsCountForNumber(_number);

                if (missedCallsCount > 0)
                {
                    if (null != _missedCallsIndicator)
                    {
                        _missedCallsIndicator.Text = missedCallsCount.ToString();
                        _missedCallsIndicator.Visibility = ViewStates.Visible;
                    }

                    if (null != _missedCallsText)
                    {
                        string title = string.Format(GetString(Resource.String.title_missed_calls_count), missedCallsCount);
                        _missedCallsText.Text = title;
                        _missedCallsText.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    if (null != _missedCallsIndicator)
                        _missedCallsIndicator.Visibility = ViewStates.Invisible;

                    if (null != _missedCallsText)
                        _missedCallsText.Visibility = ViewStates.Invisible;
                }
            });
        }

        /// <summary>
        /// Rebuilds the conversations table from scratch. It clears every row, then inflates one
        /// row per conversation up to MAX_MESSAGES_COUNT, in list order, so a row's index in the
        /// table equals its conversation's index in GetConversationsForNumber. OnClick depends on
        /// that match.
        /// </summary>
        private void UpdateMissedMessagesList()
        {
            RunOnUiThread(() =>
            {
                List<Conversation> conversations = SettingsManager.Instance.GetConversationsForNumber(_number);

                //
                // Remove all existing rows
                //
                if (null != _messagesTableLayout)
                {
                    int childsCount = _messagesTableLayout.ChildCount;

                    if (childsCount > 0)
                        _messagesTableLayout.RemoveAllViews();
                }

                // A null conversation list leaves the table empty after the clearing above.
                if (null != _messagesTableLayout && null != conversations)
                {
                    int conversationCount = conversations.Count;
                    for (int i = 0; i < conversationCount; i++)
                    {
                        //
                        // We only show 3 records in the list of missed messages
                        //
                        if (LogsActivity.MAX_MESSAGES_COUNT <= i)
                        {
                            // This return leaves the whole lambda, not just the loop; since
                            // nothing follows the loop, it acts as a stop. For example, with 5
                            // conversations, rows for i = 0, 1 and 2 are added, and i = 3 returns.
                            return;
                        }
                        else
                        {
                            // Inflating with a null parent and attachToRoot false returns the
                            // row's own root view, which is added to the table at the end of this
                            // iteration.
                            View messageRow =  Android.Views.LayoutInflater.From(this).Inflate(Resource.Layout.message_item, null, false);

                            if (null != messageRow)
                            {
                                long conversationId = conversations[i].Id;
								
                                // Display message sender
								TextView sender = messageRow.FindViewById<TextView>(Resource.Id.message_sender_name);
								if (null != sender)
								{
									// The sender shows the contact's display name when
									// ContactsManager finds a contact for the other number, and
									// the raw number otherwise.
									string senderDisplayName = conversations[i].OtherNumber;
									Classes.Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(senderDisplayName);
									if (null != contact)
									{
										senderDisplayName = contact.DisplayName;
									}

									sender.Text = senderDisplayName;
								}

                                // Display message unread count
                                TextView unreadCount = messageRow.FindViewById<TextView>(Resource.Id.message_unread_count);
                                if (null != unreadCount)
                                {
                                    // This label names the user's line the conversation belongs
                                    // to. It shows the line's friendly name in the line's text
                                    // color when AppCore knows one, the raw own number otherwise,
                                    // and the default main-number text when the own number is
                                    // empty.
                                    string lineNumber = conversations[i].OwnNumber;

                                    if (!string.IsNullOrEmpty(lineNumber))
                                    {
                                        NumbersListEventArgs numberInfo = AppCore.Instance.GetNumberInfo(lineNumber);
                                        if (null != numberInfo)
                                        {
                                            string numbersFriendlyName = numberInfo.FriendlyName;

                                            if (!string.IsNullOrEmpty(numbersFriendlyName))
                                            {
                                                lineNumber = numberInfo.FriendlyName;

                                                if (!string.IsNullOrEmpty(lineNumber))
                                                {
                                                    unreadCount.Text = lineNumber;

                                                    int colorId = numberInfo.ColorId;

                                                    int textColorId = LineColorsUtils.Instance.TextColorId(colorId);

                                                    Android.Graphics.Color textColor =
                                                        new Android.Graphics.Color(ContextCompat.GetColor(messageRow.Context,
                                                                                                         textColorId));
                                                    unreadCount.SetTextColor(textColor);
                                                }
                                            }
                                        }

                                        // This runs whether or not a friendly name was found, so
                                        // the label ends up as either the friendly name or the raw
                                        // own number. The text color changes only in the
                                        // friendly-name case.
                                        unreadCount.Text = lineNumber;
                                    }
                                    else
                                    {
                                        // If the row has no context, ?. leaves the label text
                                        // null.
                                        unreadCount.Text = messageRow.Context?.GetString(Resource.String.main_number_default_name);
                                    }
                                }

								//
								// Display message text
								//
								TextView message = messageRow.FindViewById<TextView>(Resource.Id.message_text);
								if (null != message)
								{
									// The text is cleared first, so a conversation with no last
									// message, or with empty text, shows a blank line.
									message.Text = "";

									MessageItem lastMessage = SettingsManager.Instance.GetLastMessageForConversation(conversationId);
									if (null != lastMessage)
									{
										string messageText = lastMessage.Text;
										if (!string.IsNullOrEmpty(messageText))
										{
											message.Text = lastMessage.Text;

                                            // Bold marks a last message that has not been read
                                            // yet.
                                            if (lastMessage.IsRead)
                                            {
                                                message.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
                                            }
                                            else
                                            {
                                                message.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
                                            }
										}
									}
								}

								//
								// Display message date
								//
								TextView date = messageRow.FindViewById<TextView>(Resource.Id.message_time);
								if (null != date)
								{
									// The date stays blank unless the last message yields a
									// non-empty formatted date.
									date.Text = "";

									MessageItem message2 = SettingsManager.Instance.GetLastMessageForConversation(conversationId);
									if (null != message2)
									{
										var messageDate = message2.MessageAppeared;
										string formattedDate = Utils.DateFormat(messageDate);
										if (!string.IsNullOrEmpty(formattedDate))
										{
											date.Text = formattedDate;
										}
									}
								}

                                //
                                // Update conersation unread messages
                                //
                                int unreadMessagesCount = SettingsManager.Instance.GetMissedMessagesCountForConversation(conversationId);
                                // The badge is hidden with Invisible only when the conversation
                                // has no unread messages, so the row keeps its layout. Every row
                                // is freshly inflated, so no state carries over from a previous
                                // rebuild.
                                TextView missedMessagescount = messageRow.FindViewById<TextView>(Resource.Id.message_missed_count);
                                if (null != missedMessagescount)
                                {
                                    if (unreadMessagesCount > 0)
                                    {
                                        missedMessagescount.Text = unreadMessagesCount.ToString();
                                    }
                                    else
                                    {
                                        missedMessagescount.Visibility = Android.Views.ViewStates.Invisible;
                                    }
                                }
                              
								// Row clicks go to this activity's OnClick, which tells rows apart
								// by the id of the view it receives.
								messageRow.SetOnClickListener(this);

                                _messagesTableLayout.AddView(messageRow);
                            }
                        }
                    }
                }

            });
        }

        /// <summary>
        /// Uses the same rebuild scheme as UpdateMissedMessagesList, applied to the grouped call
        /// list and capped at MAX_CALLS_COUNT. Again, a row's index must equal the call's index in
        /// GetCallsForNumberGrouped for OnClick to dial the right number.
        /// </summary>
        private void UpdateMissedCallsList()
        {
            RunOnUiThread(() =>
            {
                List<CallItemEx> calls = SettingsManager.Instance.GetCallsForNumberGrouped(_number);

				//
				// Remove all existing rows
				//
				if (null != _callsTableLayout)
				{
					int childsCount = _callsTableLayout.ChildCount;

					if (childsCount > 0)
						_callsTableLayout.RemoveAllViews();
				}

				if (null != _callsTableLayout && null != calls)
				{
					int callsCount = calls.Count;
					for (int i = 0; i < callsCount; i++)
					{
						//
						// We only show 4 records in the list of missed calls
						//
						if (LogsActivity.MAX_CALLS_COUNT <= i)
						{
							// As in the messages list, this return ends the lambda once four rows
							// exist.
							return;
						}
						else
						{
                            View callRow = Android.Views.LayoutInflater.From(this).Inflate(Resource.Layout.call_item, null, false);

							if (null != callRow)
							{
                                //
                                // Show icon for call type
                                //
                                ImageView icon = callRow.FindViewById<ImageView>(Resource.Id.callDirection);
                                if (null != icon)
                                {
                                    CallType callType = calls[i].Type;
                                    // Any call type other than the three cases below leaves
                                    // resourceImageId at 0.
                                    int resourceImageId = 0;

                                    switch (callType)
                                    {
                                        case CallType.Incoming:
                                            resourceImageId = Resource.Drawable.incoming_call_icon;
                                            break;
                                        case CallType.Missed:
                                            resourceImageId = Resource.Drawable.missed_call_icon;
                                            break;
                                        case CallType.Outgoing:
                                            resourceImageId = Resource.Drawable.outgoing_call_icon;
                                            break;
                                    }

                                    icon.SetImageResource(resourceImageId);
                                }

                                //
                                // Show count of merged calls
                                //
                                TextView mergedCallsCount = callRow.FindViewById<TextView>(Resource.Id.callsCount);
                                if (null != mergedCallsCount)
                                {
                                    // Hidden by default, the badge appears only for a missed-call
                                    // group with at least one group index. For example, a missed
                                    // group with 3 indexes shows "3", while an incoming group with
                                    // 3 indexes shows no badge.
                                    mergedCallsCount.Visibility = Android.Views.ViewStates.Invisible;

                                    List<int> callIndexes = calls[i].GroupIndexes;
                                    CallType callType = calls[i].Type;

                                    if (null != callIndexes)
                                    {
                                        int indexesCount = callIndexes.Count;
                                        if (indexesCount > 0 && CallType.Missed == callType)
                                        {
                                            mergedCallsCount.Text = indexesCount.ToString();
                                            mergedCallsCount.Visibility = Android.Views.ViewStates.Visible;
                                        }
                                    }
                                }

                                //
                                // Show sender name
                                //
                                TextView callSender = callRow.FindViewById<TextView>(Resource.Id.callSender);
                                if (null != callSender)
                                {
                                    // As with message senders, a matching contact's display name
                                    // replaces the raw other number.
                                    string otherNumber = calls[i].OtherNumber;
                                    Classes.Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(otherNumber);

                                    if (null != contact)
                                    {
                                        otherNumber = contact.DisplayName;
                                    }

                                    callSender.Text = otherNumber;
                                }

                                //
                                // Country
                                //
                                TextView country = callRow.FindViewById<TextView>(Resource.Id.callSecondInformation);
                                if (null != country)
                                {
                                    string callCountry = "";

                                    if (string.IsNullOrEmpty(callCountry))
                                    {
                                        country.Visibility = Android.Views.ViewStates.Gone;
                                    }
                                    else
                                    {
                                        country.Visibility = Android.Views.ViewStates.Visible;
                                    }
                                }

                                //
                                // Show original call date
                                //
                                TextView callDate = callRow.FindViewById<TextView>(Resource.Id.callDate);
                                if (null != callDate)
                                {
                                    var date = calls[i].TimeCallEnded;
                                    string formattedDate = Utils.DateFormat(date);
                                    // A null formatted date becomes an empty string. Unlike the
                                    // message date, an empty formatted string is written as it is.
                                    if (null != formattedDate)
                                    {
                                        callDate.Text = formattedDate;
                                    }
                                    else
                                    {
                                        callDate.Text = "";
                                    }
                                }

                                //
                                // Display callee name
                                //
                                TextView callee = callRow.FindViewById<TextView>(Resource.Id.calleeName);
                                if (null != callee)
								{
                                    // Applies the same line-label rule as the messages list: the
                                    // friendly name in the line's text color, the raw own number
                                    // otherwise, and the default main-number text when the own
                                    // number is empty.
                                    string lineNumber = calls[i].OwnNumber;

									if (!string.IsNullOrEmpty(lineNumber))
									{
										NumbersListEventArgs numberInfo = AppCore.Instance.GetNumberInfo(lineNumber);
										if (null != numberInfo)
										{
											string numbersFriendlyName = numberInfo.FriendlyName;

											if (!string.IsNullOrEmpty(numbersFriendlyName))
											{
												lineNumber = numberInfo.FriendlyName;

												if (!string.IsNullOrEmpty(lineNumber))
												{
                                                    callee.Text = lineNumber;

													int colorId = numberInfo.ColorId;

													int textColorId = LineColorsUtils.Instance.TextColorId(colorId);

													Android.Graphics.Color textColor =
														new Android.Graphics.Color(ContextCompat.GetColor(callRow.Context,
																										 textColorId));
                                                    callee.SetTextColor(textColor);
												}
											}
										}

                                        callee.Text = lineNumber;
									}
									else
									{
                                        callee.Text = callRow.Context?.GetString(Resource.String.main_number_default_name);
									}
                                }
								
                                //
                                // On user's select
                                //
                                callRow.SetOnClickListener(this);

                                _callsTableLayout.AddView(callRow);
                            }
                        }
                    }
                }

            });
        }


        /// <summary>
        /// Wires the three navigation buttons found during InitializeControls. A button that was
        /// not found is left without a handler.
        /// </summary>
        private void HandleControls()
        {
            if (null != _extendLineButton)
            {
                _extendLineButton.Click += (object sender, System.EventArgs e) =>
                {
                    // Opens the settings for this line. This screen stays open underneath, unlike
                    // the two buttons below, which finish it.
                    ShowNumberSettingsActivity(_number);
                };
            }

            if (null != _allMessagesButton)
            {
                _allMessagesButton.Click += (object sender, System.EventArgs e) =>
                {
                    UiManager.Instance.ShowMessagesTabOnMainActivity(_number);
                    this.Finish();
                };
            }

            if (null != _allCallsButton)
            {
                _allCallsButton.Click += (object sender, System.EventArgs e) =>
                {
                    UiManager.Instance.ShowCallsTabOnMainActivity(_number);
                    this.Finish();
                };
            }
        }


        /// <summary>
        /// For a line with automatic renewal, the whole container becomes Invisible. Otherwise the
        /// expiry text is rebuilt from ValidTo by Utils.FormatExpiresLine, whose out flag picks the
        /// expired or the regular color. If AppCore does not know the line, or the container is
        /// missing, the views stay as they were.
        /// </summary>
        private void UpdateExtendLineContainer()
        {
            NumbersListEventArgs args = AppCore.Instance.GetNumberInfo(_number);

            if (null != args && null != _extendLineContainer)
            {
                bool isAutomaticRenewal = args.AutomaticRenewal;

                if (isAutomaticRenewal)
                {
                    _extendLineContainer.Visibility = ViewStates.Invisible;
                }
                else
                {
                    if (null != _extendLineText)
                    {
                        _extendLineText.Visibility = ViewStates.Invisible;

                        var dateTo = args.ValidTo;
                        bool isExpired = false;
                        string expiresLine = Utils.FormatExpiresLine(dateTo, out isExpired);

                        _extendLineText.Text = expiresLine;
                        var expiresColor = GetExpiresTextColor(isExpired);
                        _extendLineText.SetTextColor(expiresColor);
                        _extendLineText.Visibility = ViewStates.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the expired color when isExpired is true and the regular expiry color otherwise.
        /// The default Color created first is replaced in both branches.
        /// </summary>
        private Android.Graphics.Color GetExpiresTextColor(bool isExpired)
        {
            Android.Graphics.Color textColor = new Android.Graphics.Color();
            if (isExpired)
            {
                textColor = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.expires_expired_color));
            }
            else
            {
                textColor = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.expires_even_color));
            }

            return textColor;
        }

        private void UpdateLineNameText()
        {
            TextView lineName = FindViewById<TextView>(Resource.Id.lineNumberTitle);
            if (null != lineName)
            {
                lineName.Text = LineName(_number);
            }
        }

        /// <summary>
        /// Finds the position of _number in AppCore's numbers list and uses that position to pick
        /// the header's background, text color and icon from LineColorsUtils, so each line is
        /// styled by its place in that list. An unknown number or a null list falls back to index
        /// 0, which uses the first line's colors.
        /// </summary>
        private void UpdatedLineNameColors()
        {
            int index = 0;

            List<NumbersListEventArgs> numbersList = AppCore.Instance.GetNumbersList();
            if (null != numbersList)
            {
                for (int i = 0; i < numbersList.Count; i++)
                {
                    string pn = numbersList[i].PhoneNumber;
                    if (pn == _number)
                    {
                        index = i;
                        break;
                    }
                }
            }

            LinearLayout lineNameContainer = FindViewById<LinearLayout>(Resource.Id.lineNameContainer);
            ImageView lineIconImage = FindViewById<ImageView>(Resource.Id.lineIconImage);
            TextView lineNamelabel = FindViewById<TextView>(Resource.Id.lineNumberTitle);

            int textColorId = LineColorsUtils.Instance.LineNameTextColorId(index);
            int backgroundColorId = LineColorsUtils.Instance.LineBackgroundIconId(index);
            int lineIcon = LineColorsUtils.Instance.LineIconId(index);

            if (null != lineNameContainer)
            {
                lineNameContainer.SetBackgroundResource(backgroundColorId);
            }

            Android.Graphics.Color textColor = new Android.Graphics.Color(ContextCompat.GetColor(this, textColorId));
            if (null != lineNamelabel)
            {
                lineNamelabel.SetTextColor(textColor);
            }

            if (null != lineIconImage)
            {
                lineIconImage.SetImageResource(lineIcon);
            }
        }

        /// <summary>
        /// Returns the friendly name from AppCore's info for _number when it is non-empty, and the
        /// given number otherwise. Every caller here passes _number.
        /// </summary>
        private string LineName(string number)
        {
            string lineName = number;
            NumbersListEventArgs numberInfo = AppCore.Instance.GetNumberInfo(_number);

            if (null != numberInfo)
            {
                string numbersFriendlyName = numberInfo.FriendlyName;

                if (!string.IsNullOrEmpty(numbersFriendlyName))
                {
                    lineName = numbersFriendlyName;
                }
            }

            return lineName;
        }

        private void ShowNumberSettingsActivity(string number)
        {
            Intent intent = new Intent(this, typeof(NumberSettingsActivity));
            intent.PutExtra("Number", number);
            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// The action-bar home button, enabled in OnCreate, closes this screen.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            if (Android.Resource.Id.Home == id)
            {
                this.Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

		/// <summary>
		/// Back only closes this screen, without the navigation that the two "all" buttons perform.
		/// </summary>
		public override void OnBackPressed()
		{
            this.Finish();
		}

        /// <summary>
        /// Handles taps on the rows built by the two list updates. Each branch reads its list again
        /// from SettingsManager and indexes it by the row's position in its table, so a tap maps to
        /// the right entry only while the list keeps the order it had when the rows were built. The
        /// bounds check ignores positions that no longer exist.
        /// </summary>
        public void OnClick(View v)
        {
            int id = v.Id;
            switch (id)
            {
                //
                // Incoming/outgoing/missed call
                //
                case Resource.Id.parent_view:
                    {
                        TableLayout parent = (TableLayout)v.Parent;
                        if (null != parent)
                        {
                            // pos is the row's index in the displayed grouped list.
                            int pos = parent.IndexOfChild(v);
                            // For example, tapping the third call row gives pos 2, which selects
                            // allCalls[2].
                            var allCalls = SettingsManager.Instance.GetCallsForNumberGrouped(_number);

                            if (null != allCalls)
                            {
                                int callsCount = allCalls.Count;

                                if (callsCount > 0 && pos >= 0 && pos < callsCount)
                                {
                                    string otherNumber = allCalls[pos].OtherNumber;

                                    // The call goes out on the line whose logs are shown.
                                    AppCore.Instance.SetActiveNumber(_number);
                                    // The outgoing-call screen opens only when CallToNumber
                                    // returns true. Either way, this screen stays open.
                                    if (AppCore.Instance.CallToNumber(otherNumber))
                                        ShowOutgoingCallActivity(otherNumber);
                                    return;
                                }
                            }
                        }
                    }
                    // Reached when the parent is null, the list is null, or the position is out of
                    // range. The tap is then ignored without the warning below.
                    return;
                //
                // Incoming message
                //
                case Resource.Id.message_item_view:
                    {
                        TableLayout parent = (TableLayout)v.Parent;
                        if (null != parent)
                        {
                            int pos = parent.IndexOfChild(v);
                            var conversations = SettingsManager.Instance.GetConversationsForNumber(_number);

                            if (null != conversations)
                            {
                                int conversationCount = conversations.Count;

                                if (conversationCount > 0 && pos >= 0 && pos < conversationCount)
                                {
                                    // All three values come from the same tapped entry, so the
                                    // conversation is opened with its own line and its other
                                    // party.
                                    long conversationId = conversations[pos].Id;
                                    string ownNumber = conversations[pos].OwnNumber;
                                    string otherNumber = conversations[pos].OtherNumber;

                                    OpenConversationActivity(ownNumber, otherNumber, conversationId);
                                    return;
                                }
                            }
                        }
                    }
                    return;
            }

            // Reached only for view ids that match neither case.
            System.Console.WriteLine("Warning! LogsActivity: Undefined id");
        }

        private void ShowOutgoingCallActivity(string number)
        {
            Intent intent = new Intent(this, typeof(OutgoingCallActivity));
            intent.PutExtra("Number", number);
            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// Every extra is sent as a string, with the id converted by ToString; for example, id 42
        /// is sent as "42". The defaults are an empty other number and an id of -1.
        /// </summary>
        private void OpenConversationActivity(string ownNumber, string otherNumber = "", long conversationId = -1)
        {
			Intent intent = new Intent(this, typeof(ConversationActivity));
			intent.PutExtra("OwnNumber", ownNumber);
			intent.PutExtra("OtherNumber", otherNumber);
			intent.PutExtra("ConversationId", conversationId.ToString());

			UiManager.Instance.ShowActivity(intent);
        }
    }
}
