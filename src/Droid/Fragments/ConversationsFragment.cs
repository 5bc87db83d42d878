/*
 * Shows the conversation list for the line picked in the line switcher, or for all lines, and
 * swaps between that list and a default page when nothing is there. OnCreateView builds the view,
 * the line switcher and the controls, then subscribes to the app-wide new-message and open-edit
 * events. OnDestroyView removes those subscriptions and disposes the switcher. Each refresh,
 * whether from resume, a stored message or a line change, reloads conversations from
 * SettingsManager. UpdateListView then rebuilds the adapter on the UI thread and reports the total
 * missed-message count through AllMissedMessagesCountUpdated.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Android.Content;
using TelteVio.Common;
using TelteVio.Droid.Activities;
using Android.Content.PM;

namespace TelteVio.Droid.Fragments
{
	public class ConversationsFragment : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// Root of the inflated layout. InitializeControls and HandleControls find their children
		/// in it, and each new adapter takes its Context.
		/// </summary>
		View _view;

		ImageButton _newMessageButton;

		/// <summary>
		/// Created only in OnCreateView, so every use is null-checked. Its all-lines flag and
		/// current number decide which conversations are loaded.
		/// </summary>
		LineSwitcher _lineSwitcher;

		/// <summary>
		/// The default page and _listView are shown one at a time; UpdatePage picks which one from
		/// whether the list has an adapter.
		/// </summary>
		LinearLayout _defaultPage;
		ListView _listView;

		TextView _conversationDefaultPageTitle;

		/// <summary>
		/// Raised after every list refresh with the missed-message total across all conversations,
		/// whichever line is currently shown.
		/// </summary>
		public event EventHandler<int> AllMissedMessagesCountUpdated;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			// Disposing and unsubscribing here pairs with InitializeLineSwitcher in OnCreateView,
			// so a recreated view does not leave an old switcher still calling this fragment.
			if (_lineSwitcher != null)
			{
				_lineSwitcher.Dispose();
				_lineSwitcher.LineSwitcherUpdated -= HandleLineSwitcherUpdated;
			}

			// These singleton subscriptions are made in OnCreateView; removing them here keeps one
			// handler per live view and stops the singletons calling into a fragment whose view is
			// gone.
			AppCore.Instance.NewMessageStored -= HandlerNewMessageStoredHandler;
			UiManager.Instance.OpenConversationsEditActivity -= HandleOpenConversationsEditActivity;
		}

		public override void OnResume()
		{
			base.OnResume();

			List<NumbersListEventArgs> numbersList = AppCore.Instance.GetNumbersList();

			// A null list leaves the button's visibility unchanged; only an empty list hides it.
			if (numbersList != null)
			{
				if (numbersList.Count > 0)
				{
					ShowNewConversationButton(true);
				}
				else
				{
					ShowNewConversationButton(false);
				}
			}

			// Reloads on every resume, because conversations may have been stored or changed while
			// the fragment was paused.
			List<Conversation> conversations = CurrentConversationList();
			UpdateListView(conversations);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_view = inflater.Inflate(Resource.Layout.fragment_conversations, container, false);

			InitializeLineSwitcher();
			InitializeControls();
			HandleControls();

			// Subscribed after the controls exist, so HandlerNewMessageStoredHandler finds
			// _listView already set.
			AppCore.Instance.NewMessageStored += HandlerNewMessageStoredHandler;
			UiManager.Instance.OpenConversationsEditActivity += HandleOpenConversationsEditActivity;

			return _view;
		}

		void HandleOpenConversationsEditActivity(object sender, EventArgs e)
		{
			string ownNumber = "";

			if(_lineSwitcher != null)
			{
				// Passes false here, while the list lookups and the new-message button pass true;
				// with no switcher the extra is an empty string.
				ownNumber = _lineSwitcher.GetCurrentNumber(false);
			}

			Intent activityIntent = new Intent(Application.Context, typeof(ConversationsEditActivity));

			activityIntent.PutExtra("Number", ownNumber);

			UiManager.Instance.ShowActivity(activityIntent);
		}

		public void SetUpLineSwitcherDefaultState()
		{
			if (_lineSwitcher != null)
			{
				_lineSwitcher.SetUpDefaultState();
			}
		}

		public void SwitchLineSwitcher(string number)
		{
			if (_lineSwitcher != null)
			{
				_lineSwitcher.SwitchOnNumber(number);
			}
		}

		private void HandlerNewMessageStoredHandler(object sender, int e)
		{
			// Skips the refresh before the view exists or after InitializeControls failed to find
			// the list.
			if (_listView != null)
			{
				List<Conversation> conversationList = CurrentConversationList();
				UpdateListView(conversationList);
			}
		}

		void ShowNewConversationButton(bool show)
		{
			if (_newMessageButton != null)
			{
				if (show)
				{
					_newMessageButton.Visibility = ViewStates.Visible;
				}
				else
				{
					// Invisible keeps the button's layout space, so the surrounding layout does
					// not shift.
					_newMessageButton.Visibility = ViewStates.Invisible;
				}
			}
		}

		/// <summary>
		/// Decides from the adapter alone. UpdateListView sets the adapter to null for a null or
		/// empty list, which makes the default page show in that case.
		/// </summary>
		public void UpdatePage()
		{
			if(_listView != null)
			{
				var adapter = _listView.Adapter;

				if(adapter != null)
				{
					if(_defaultPage != null)
					{
						_defaultPage.Visibility = ViewStates.Invisible;
					}

					if(_listView != null)
					{
						_listView.Visibility = ViewStates.Visible;
					}
				}
				else
				{
					if(_defaultPage != null)
					{
						_defaultPage.Visibility = ViewStates.Visible;
					}

					if(_listView != null)
					{
						_listView.Visibility = ViewStates.Invisible;
					}
				}
			}
		}

		void InitializeLineSwitcher()
		{
			// The second argument is true here and false in DialFragment.
			_lineSwitcher = new LineSwitcher(_view, true);

			if(_lineSwitcher != null)
			{
				_lineSwitcher.LineSwitcherUpdated += HandleLineSwitcherUpdated;
			}
		}

		void InitializeControls()
		{
			if (_view != null)
			{
				_listView = _view.FindViewById<ListView>(Resource.Id.conversationsListView);
				_defaultPage = _view.FindViewById<LinearLayout>(Resource.Id.defaultPage);

				_conversationDefaultPageTitle = _view.FindViewById<TextView>(Resource.Id.conversationDefaultPageTitle);

				if (_listView != null)
				{
					_listView.ItemClick += HandleListViewItemClick;
				}

				if (_conversationDefaultPageTitle != null)
				{
					// Sets the title from a string resource in code rather than leaving it to the
					// layout.
					string conversationDefaultPageTitle = GetString(Resource.String.conversationDefaultPageTitle);

					_conversationDefaultPageTitle.Text = conversationDefaultPageTitle;
				}
			}
		}

		List<Conversation> CurrentConversationList()
		{
			List<Conversation> conversations = null;

			if (_lineSwitcher != null)
			{
				// When all lines are showing, conversations for every number are loaded; otherwise
				// only those for the switcher's current number.
				bool allLinesShowing = _lineSwitcher.isAllLinesShowing;

				if (allLinesShowing == true)
				{
					conversations = SettingsManager.Instance.GetAllConversations();
				}
				else
				{
					string currentNumber = _lineSwitcher.GetCurrentNumber(true);

					conversations = SettingsManager.Instance.GetConversationsForNumber(currentNumber);
				}
			}

			return conversations;
		}

		/// <summary>
		/// Re-queries the list rather than reading the adapter and indexes it by the clicked
		/// position, so it relies on the query returning the same order the adapter was built from.
		/// For example, position 2 opens the third conversation.
		/// </summary>
		void HandleListViewItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			List<Conversation> conversations = CurrentConversationList();

			if (conversations != null)
			{
				// The conversation's Id is passed on as the thread id, together with its own and
				// other numbers.
				Conversation item = conversations[e.Position];

				if(item != null)
				{
					long messagesThreadId = item.Id;
					string ownNumber = item.OwnNumber;
					string otherNumber = item.OtherNumber;

					OpenConversationActivity(ownNumber, otherNumber, messagesThreadId);
				}
			}
		}

		void HandleControls()
		{
			if(_view != null)
			{
				_newMessageButton = _view.FindViewById<ImageButton>(Resource.Id.newMessageButton);

				if(_newMessageButton != null)
				{
					// Opens a conversation with only the current own number, so the other number
					// and the id take their defaults.
					_newMessageButton.Click += (object sender, EventArgs e) =>
					{
						if(_lineSwitcher != null)
						{
							string number = _lineSwitcher.GetCurrentNumber(true);

							OpenConversationActivity(number);
						}
					};
				}
			}
		}
		/// <summary>
		/// Defaults of "" and -1 are used for a conversation opened from the new-message button
		/// rather than from an existing row.
		/// </summary>
		void OpenConversationActivity(string ownNumber, string otherNumber = "", long conversationId = -1)
		{
			Intent activityIntent = new Intent(Activity, typeof(ConversationActivity));

			activityIntent.PutExtra("OwnNumber", ownNumber);
			activityIntent.PutExtra("OtherNumber", otherNumber);
			// The id is sent as a string, so the default -1 arrives as "-1".
			activityIntent.PutExtra("ConversationId", conversationId.ToString());

			UiManager.Instance.ShowActivity(activityIntent);
		}

		/// <summary>
		/// A null number from the switcher means all lines are shown; any other value limits the
		/// list to that number.
		/// </summary>
		void HandleLineSwitcherUpdated(object sender, string e)
		{
			List<Conversation> conversationList = null;

			if (e != null)
			{
				conversationList = SettingsManager.Instance.GetConversationsForNumber(e);

				UpdateListView(conversationList);
			}
			else
			{
				conversationList = SettingsManager.Instance.GetAllConversations();
				UpdateListView(conversationList);
			}
		}

		void UpdateListView(List<Conversation> conversationList)
		{
			// Adapter and visibility changes are run on the UI thread, so the event handlers that
			// call this can do so from any thread.
			Activity.RunOnUiThread(() =>
			{
				if (_listView != null)
				{
					// An empty list is treated like null: the adapter is cleared, the default page
					// shows and the toolbar button for conversations is hidden.
					if (conversationList != null && conversationList.Count > 0)
                    {
						var adapter = new ConversationAdapter(_view.Context, conversationList);

						if (adapter != null)
						{
							_listView.Adapter = adapter;

							UpdatePage();

							UiManager.Instance.ShowToolbarButtonForConversations(true);
						}
					}
					else
					{
						_listView.Adapter = null;

						UpdatePage();

						UiManager.Instance.ShowToolbarButtonForConversations(false);
					}
				}

				// Runs even when _listView is null, so listeners still get the missed-message
				// count.
				int missedMessagesCount = SettingsManager.Instance.GetAllMissedMessagesCount();

				AllMissedMessagesCountUpdated?.Invoke(this, missedMessagesCount);
			});
		}
	}
}
