/*
 * Shows grouped call history, either for the number passed in the launching intent or for all
 * calls, and lets the user mark rows and delete them. OnCreate reads the number, sets up the
 * toolbar and controls, then loads the list and binds an adapter. The adapter's checkbox event
 * updates the delete and mark-all buttons. Deleting removes calls through SettingsManager by id,
 * then reloads the list from SettingsManager and binds a new adapter. When every row is marked,
 * delete first asks for confirmation, then removes every call in scope and closes the activity.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Support.V7.App;

using TelteVio.Common;
using TelteVio.Droid.Classes.Activities;
using TelteVio.Droid.Classes;

namespace TelteVio.Droid.Activities
{
	[Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]
	public class CallsHistoryEditActivity : BaseEditActivity
	{
		private string _number;

		private CallsHistoryEditAdapter _adapter;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// A missing extra becomes an empty string, which CurrentUserCallsList treats as a
			// request for all calls.
			_number = Intent?.GetStringExtra ("Number") ?? "";

			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			SetToolbarTitle (GetString (Resource.String.call_history));

			InitializeControls ();

			SetUpDefaultControlsState ();

			HandleControls ();

			InitializeList ();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			if (_adapter != null)
			{
				_adapter.CheckBoxClicked -= HandleCheckBoxClicked;
			}
		}

		private void HandleCheckBoxClicked(object sender, EventArgs e)
		{
			// Runs after each checkbox toggle: delete is enabled once at least one row is marked,
			// and mark-all is shown unless every row is marked.
			EnableDeleteButton (HasMarkedItems ());
			ShowMarkAllButton (!IsMarkedAllListItem ());
		}

		private void InitializeList()
		{
			var currentCallList = CurrentUserCallsList (_number);

			UpdatedAdapter (currentCallList);
		}

		private void UpdatedAdapter(List<CallItemEx> userCallsList)
		{
			// Runs at startup and after each deletion, so the list view is always bound to freshly
			// loaded data.
			_adapter = new CallsHistoryEditAdapter (this, userCallsList);
			if (_adapter != null)
			{
				_listView.Adapter = _adapter;
				_adapter.CheckBoxClicked += HandleCheckBoxClicked;
			}
		}

		private List<CallItemEx> CurrentUserCallsList(string number)
		{
			List<CallItemEx> userCallsList = null;

			if (!string.IsNullOrEmpty (number))
			{
				userCallsList = SettingsManager.Instance.GetCallsForNumberGrouped (number);
			}
			else
			{
				userCallsList = SettingsManager.Instance.GetAllCallsGrouped ();
			}

			return userCallsList;
		}

		private bool HasMarkedItems()
		{
			bool result = false;

			if (_listView != null)
			{
				// Stops at the first marked row, since one is enough to enable delete.
				for (int i = 0; i < _listView.Count; i++)
				{
					if (_adapter.Marks.IsMarked (i))
					{
						result = true;

						break;
					}
				}
			}

			return result;
		}

		private void RemoveMarkedListItems()
		{
			List<CallItemEx> userCallsList = CurrentUserCallsList (_number);
			if (userCallsList != null)
			{
				if (_listView != null)
				{
					for (int i = 0; i < _listView.Count; i++)
					{
						if (_adapter.Marks.IsMarked (i))
						{
							// The position i indexes the list bound to the adapter, the one the
							// user marked.
							CallItemEx callItemEx = _adapter [i];
							if (callItemEx != null)
							{
								// A non-missed entry is one stored call, removed by its Id. A
								// missed entry is a group, so each stored id in GroupIndexes is
								// removed. For example, a missed group with GroupIndexes [4, 7]
								// removes calls 4 and 7.
								if (callItemEx.Type != CallType.Missed)
								{
									SettingsManager.Instance.RemoveCallItemById (callItemEx.Id);
								}
								else
								{
									var groupIndexes = callItemEx.GroupIndexes;
									for (int j = 0; j < groupIndexes.Count; j++)
									{
										SettingsManager.Instance.RemoveCallItemById (groupIndexes [j]);
									}
								}
							}
						}
					}
				}

				// Reloads from SettingsManager so the list no longer shows the removed calls, then
				// rebinds it.
				userCallsList = CurrentUserCallsList (_number);
				UpdatedAdapter (userCallsList);
			}
		}

		private void RemoveAllListItems()
		{
			List<CallItemEx> userCallsList = CurrentUserCallsList (_number);
			if (userCallsList != null)
			{
				// Removes every call in the current scope (one number or all calls), whether or
				// not it was marked.
				foreach (var callItemEx in userCallsList)
				{
					if (callItemEx != null)
					{
						if (callItemEx.Type != CallType.Missed)
						{
							SettingsManager.Instance.RemoveCallItemById (callItemEx.Id);
						}
						else
						{
							var groupIndexes = callItemEx.GroupIndexes;
							for (int j = 0; j < groupIndexes.Count; j++)
							{
								SettingsManager.Instance.RemoveCallItemById (groupIndexes [j]);
							}
						}
					}
				}

				userCallsList = CurrentUserCallsList (_number);
				UpdatedAdapter (userCallsList);
			}
		}

		private bool IsMarkedAllListItem()
		{
			// Starts true, so an empty list counts as fully marked, and pressing delete then asks
			// for confirmation to delete everything.
			bool result = true;

			if (_listView != null)
			{
				for (int i = 0; i < _listView.Count; i++)
				{
					// One unmarked row makes the result false, and it stays false for the rest of
					// the loop.
					result = result && _adapter.Marks.IsMarked (i);
				}
			}

			return result;
		}

		private void MarkAll(bool mark)
		{
			if (_listView != null)
			{
				for (int i = 0; i < _listView.Count; i++)
				{
					// Marks are kept by position, so each row index in the view is set.
					// NotifyDataSetChanged then redraws the checkboxes.
					_adapter.Marks.SetMarked (i, mark);
				}

				_adapter.NotifyDataSetChanged ();
			}
		}

		protected override void HandleControls() 
		{
			if (_markAllButton != null)
			{
				_markAllButton.Click += (sender, e) => 
				{
					// Marking all swaps the button state directly: mark-all is hidden and delete
					// is enabled.
					ShowMarkAllButton (false);
					EnableDeleteButton (true);

					MarkAll (true);
				};
			}

			if (_unmarkAllButton != null)
			{
				_unmarkAllButton.Click += (sender, e) => 
				{
					ShowMarkAllButton (true);
					EnableDeleteButton (false);

					MarkAll (false);
				};
			}

			if (_deleteButton != null)
			{
				_deleteButton.Click += (sender, e) => 
				{
					//Delete all checked calls

					if (IsMarkedAllListItem ())
					{
						string title = GetString (Resource.String.response_alert_delete_title);
						string message = GetString (Resource.String.response_alert_dekete_message);

						//Show alert fo confirm deleting
						var alert = new Android.Support.V7.App.AlertDialog.Builder (this, Resource.Style.LargeAlertDialog);
						if (alert != null)
						{
							alert.SetTitle (title);
							alert.SetMessage (message);

							alert.SetPositiveButton (GetString (Resource.String.proceed), (senderAlert, args) => 
								{
									// The whole scope is removed, so the activity closes
									// afterwards instead of showing a rebuilt list.
									RemoveAllListItems ();

									Finish ();
								});

							alert.SetNegativeButton (GetString (Resource.String.cancel), (senderAlert, args) => 
								{
								});

							RunOnUiThread(() => { alert.Show(); });
						}
					}
					else
					{
						RemoveMarkedListItems ();
						EnableDeleteButton (false);
					}
				};
			}
		}
	}
}
