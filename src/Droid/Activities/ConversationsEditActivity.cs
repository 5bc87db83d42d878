/*
 * Lets the user mark and delete stored conversations, either those for the number in the "Number"
 * extra or all conversations when no number is given. The base class supplies the list view and
 * the mark-all, unmark-all and delete buttons. Marks live in the adapter's Marks, keyed by list
 * position. Each checkbox click recomputes whether the delete button is enabled and which mark
 * button appears. Delete asks for confirmation only when every row is marked; it then removes
 * everything in scope and closes. Otherwise it removes just the marked rows and rebuilds the list.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using TelteVio.Common;
using System;
using System.Collections.Generic;
using Android.Views;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.Activities;
using Android.Support.V7.App;
using Android.Content;

namespace TelteVio.Droid.Activities
{
	[Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ConversationsEditActivity : BaseEditActivity
    {
        private string _number;
	    private ConversationEditAdapter _adapter;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A missing extra becomes an empty string, which selects all conversations instead of
            // one number's.
            _number = Intent?.GetStringExtra("Number") ?? "";
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SetToolbarTitle(GetString(Resource.String.conversations_edit_navigation_title));
            InitializeControls();
            SetUpDefaultControlsState();
            HandleControls();
            InitializeList();
        }

	    protected override void OnDestroy()
	    {
		    base.OnDestroy();
		    if (_adapter != null)
		    {
			    _adapter.CheckBoxClicked -= HandleCheckBoxClicked;
		    }
	    }

        private void InitializeList()
        {           
            List<Conversation> converstaionsList = CurrentUserConversationsList(_number);
		    UpdatedAdapter( converstaionsList);
	    }

	    /// <summary>
	    /// Replaces the adapter and rebinds the list view; deletions call it so the view matches
	    /// what SettingsManager now holds.
	    /// </summary>
	    private void UpdatedAdapter(List<Conversation> conversationsList)
	    {
		    _adapter = new ConversationEditAdapter(this, conversationsList);
		    if (_adapter != null)
		    {
			    _listView.Adapter = _adapter;
			    _adapter.CheckBoxClicked += HandleCheckBoxClicked;
		    }
	    }

	    /// <summary>
	    /// A non-empty number filters by that number, and an empty one returns every conversation.
	    /// The caller must handle a null result, which makes both removal methods skip their work.
	    /// </summary>
	    private List<Conversation> CurrentUserConversationsList(string number)
	    {
		    List<Conversation> converstaionsList = null;
		    if (!string.IsNullOrEmpty(_number))
		    {
			    converstaionsList = SettingsManager.Instance.GetConversationsForNumber(_number);
		    }
		    else
		    {
			    converstaionsList = SettingsManager.Instance.GetAllConversations();
		    }
		    return converstaionsList;
	    }

	    /// <summary>
	    /// Example: marking the last unmarked row makes HasMarkedItems true, which enables delete,
	    /// and IsMarkedAllListItem true, so ShowMarkAllButton gets false.
	    /// </summary>
	    private void HandleCheckBoxClicked(object sender, EventArgs e)
	    {
		    EnableDeleteButton(HasMarkedItems());
			ShowMarkAllButton(!IsMarkedAllListItem());
	    }

	    /// <summary>
	    /// Every position is marked, shown or not; the shown rows are bound again to show it.
	    /// </summary>
	    private void MarkAll(bool mark)
	    {
		    if (_listView != null)
		    {
			    for (int i = 0; i < _listView.Count; i++)
			    {
				    _adapter.Marks.SetMarked(i, mark);
			    }
			    _adapter.NotifyDataSetChanged();
		    }
	    }

	    /// <summary>
	    /// Stops at the first marked position; with an empty list it returns false.
	    /// </summary>
	    private bool HasMarkedItems()
	    {
		    bool has = false;
		    if (_listView != null)
		    {
			    for (int i = 0; i < _listView.Count; i++)
			    {
				    if (_adapter.Marks.IsMarked(i))
				    {
					    has = true;
					    break;
				    }
			    }
		    }
		    return has;
	    }

	    /// <summary>
	    /// A marked position i deletes the conversation at i in the list bound to the adapter.
	    /// </summary>
	    private void RemoveMarkedListItems()
	    {
			// This list is fetched only to test for null; the conversations to delete are read
			// from the adapter by position. The list is then fetched again and rebound.
			List<Conversation> converstaionsList = CurrentUserConversationsList(_number);
		    if (converstaionsList != null)
		    {
				if (_listView != null)
				{
					for (int i = 0; i < _listView.Count; i++)
					{
						if (_adapter.Marks.IsMarked(i))
						{
							Conversation conversation = _adapter[i];
							if (conversation != null)
							{
								SettingsManager.Instance.RemoveConversation(conversation);
							}
						}
					}
				}
				converstaionsList = CurrentUserConversationsList(_number);
				UpdatedAdapter(converstaionsList);
			}
	    }

	    /// <summary>
	    /// Removes every conversation in the current scope, either this number's or all of them,
	    /// whether or not it is marked.
	    /// </summary>
	    private void RemoveAllListItems()
		{
			List<Conversation> converstaionsList = CurrentUserConversationsList(_number);
			if (converstaionsList != null)
			{
				foreach (Conversation conversation in converstaionsList)
				{
					SettingsManager.Instance.RemoveConversation(conversation);
				}
				converstaionsList = CurrentUserConversationsList(_number);
				UpdatedAdapter(converstaionsList);
			}
		}

		/// <summary>
		/// Returns true for an empty list.
		/// </summary>
		private bool IsMarkedAllListItem()
	    {
		    // Starts true and ANDs in each row's mark, so one unmarked row makes the result false.
		    bool isMarkedAll = true;
			if (_listView != null)
			{
				for (int i = 0; i < _listView.Count; i++)
				{
					isMarkedAll &= _adapter.Marks.IsMarked(i);
				}
			}
		    return isMarkedAll;
	    }

        protected override void HandleControls()
        {
            if (_markAllButton != null)
            {
                // Each button flips the visible mark button and the delete state first, then sets
                // every mark to match.
                _markAllButton.Click += (a, s) =>
                {
	                ShowMarkAllButton(false);
	                EnableDeleteButton(true);
					MarkAll(true);
                };
            }

			if (_unmarkAllButton != null)
			{
				_unmarkAllButton.Click += (a, s) =>
				{
					ShowMarkAllButton(true);
					EnableDeleteButton(false);
					MarkAll(false);
				};
			}

			if (_deleteButton != null)
            {
                _deleteButton.Click += (a, s) =>
                {

					// The all-marked case, which also covers an empty list, asks first: Yes
					// deletes everything in scope and closes the screen. Any other case deletes
					// the marked rows at once, with no prompt, and turns the delete button off.
					if (IsMarkedAllListItem())
					{
						string title = GetString(Resource.String.conversation_delete_all_dialog_title);
						string message = GetString(Resource.String.conversation_delete_all_dialog_message);
						Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.DialogTheme);
						if (alert != null)
						{
							alert.SetTitle(title);
							alert.SetMessage(message);
							alert.SetPositiveButton(GetString(Resource.String.dialog_yes_button_title), (senderAlert, args) =>
							{
								RemoveAllListItems();
								Finish();
							});
							alert.SetNegativeButton(GetString(Resource.String.dialog_no_button_title), (senderAlert, args) => { });
							RunOnUiThread(() =>
							{
								alert.Show();
							});
						}
					}
					else
					{
						RemoveMarkedListItems();
						EnableDeleteButton(false);
					}
                };
            }
        }
	}
}
