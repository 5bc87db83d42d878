using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using TelteVio.Droid.Activities;

namespace TelteVio.Droid.Fragments
{
	/// <summary>
	/// The calls tab: call history for the line currently selected, or for all lines. A row calls
	/// its number back; the total missed-call count is reported after each refresh.
	/// </summary>
	public class CallsFragment : Android.Support.V4.App.Fragment
	{
		View _view;

		LineSwitcher _lineSwitcher;

		ListView _listView;
		ImageButton _dialButton;

		/// <summary>
		/// Raised when the user asks for the dial pad.
		/// </summary>
		public event EventHandler DialButtonPressed;

		/// <summary>
		/// Raised on the UI thread after every list refresh with the total count across all lines.
		/// </summary>
		public event EventHandler<int> AllMissedCallsCountUpdated;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_view = inflater.Inflate(Resource.Layout.fragment_calls, container, false);

			InitializeLineSwitcher();
			InitializeControls();

			AppCore.Instance.CallsListUpdated += HandleCallsListUpdated;
			UiManager.Instance.OpenCallsHistoryEditActivity += HandleOpenCallsHistoryEditActivity;

			return _view;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			if (_lineSwitcher != null)
			{
				_lineSwitcher.Dispose();
				_lineSwitcher.LineSwitcherUpdated -= HandleLineSwitcherUpdated;
			}

			AppCore.Instance.CallsListUpdated -= HandleCallsListUpdated;
			UiManager.Instance.OpenCallsHistoryEditActivity -= HandleOpenCallsHistoryEditActivity;
		}

		public override void OnResume()
		{
			base.OnResume();

			UpdateListView(CurrentCallsList());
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

		/// <summary>
		/// Runs when the tab is shown: the missed calls of the lines shown count as seen, and the
		/// list is read again.
		/// </summary>
		public void UpdateContent()
		{
			if (_lineSwitcher == null)
				return;

			if (_lineSwitcher.isAllLinesShowing)
			{
				SettingsManager.Instance.ResetAllMissedCallsViewedFlag();
			}
			else
			{
				SettingsManager.Instance.ResetAllMissedCallsViewedFlagForNumber(_lineSwitcher.GetCurrentNumber(true));
			}

			UpdateListView(CurrentCallsList());
		}

		void InitializeLineSwitcher()
		{
			_lineSwitcher = new LineSwitcher(_view, true);
			_lineSwitcher.LineSwitcherUpdated += HandleLineSwitcherUpdated;
		}

		void InitializeControls()
		{
			_listView = _view.FindViewById<ListView>(Resource.Id.callsListView);
			_dialButton = _view.FindViewById<ImageButton>(Resource.Id.callsDialButton);

			if (_listView != null)
			{
				_listView.ItemClick += HandleListViewItemClick;
			}

			if (_dialButton != null)
			{
				_dialButton.Click += (object sender, EventArgs e) =>
				{
					DialButtonPressed?.Invoke(this, EventArgs.Empty);
				};
			}
		}

		/// <summary>
		/// The grouped calls of the line shown, or of all lines.
		/// </summary>
		List<CallItemEx> CurrentCallsList()
		{
			if (_lineSwitcher == null)
				return null;

			if (_lineSwitcher.isAllLinesShowing)
				return SettingsManager.Instance.GetAllCallsGrouped();

			return SettingsManager.Instance.GetCallsForNumberGrouped(_lineSwitcher.GetCurrentNumber(true));
		}

		void HandleCallsListUpdated(object sender, EventArgs e)
		{
			UpdateListView(CurrentCallsList());
		}

		/// <summary>
		/// A null number means the switcher is showing all lines.
		/// </summary>
		void HandleLineSwitcherUpdated(object sender, string e)
		{
			UpdateListView(e != null ? SettingsManager.Instance.GetCallsForNumberGrouped(e) : SettingsManager.Instance.GetAllCallsGrouped());
		}

		void HandleListViewItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			List<CallItemEx> calls = CurrentCallsList();

			if (calls != null && e.Position < calls.Count)
			{
				string number = calls[e.Position].OtherNumber;

				// The call screen opens only if AppCore accepts the call.
				if (AppCore.Instance.CallToNumber(number))
				{
					Intent intent = new Intent(Activity, typeof(OutgoingCallActivity));
					intent.PutExtra("Number", number);
					UiManager.Instance.ShowActivity(intent);
				}
			}
		}

		void HandleOpenCallsHistoryEditActivity(object sender, EventArgs e)
		{
			// An empty number opens the history of all lines.
			string number = _lineSwitcher?.GetCurrentNumber(false) ?? "";

			Intent intent = new Intent(Application.Context, typeof(CallsHistoryEditActivity));
			intent.PutExtra("Number", number);
			UiManager.Instance.ShowActivity(intent);
		}

		void UpdateListView(List<CallItemEx> calls)
		{
			// CallsListUpdated may come off the UI thread, and before the fragment is attached.
			Activity?.RunOnUiThread(() =>
			{
				bool hasCalls = calls != null && calls.Count > 0;

				if (_listView != null)
				{
					_listView.Adapter = hasCalls ? new CallsAdapter(_view.Context, calls) : null;
				}

				// The edit button is offered only when there is a call to edit.
				UiManager.Instance.ShowToolbarButtonForCallsHistory(hasCalls);

				AllMissedCallsCountUpdated?.Invoke(this, SettingsManager.Instance.GetAllMissedCallsCount());
			});
		}
	}
}
