using System;
using System.Collections.Generic;

using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using TelteVio.Common;

namespace TelteVio.Droid.Fragments
{
	/// <summary>
	/// The user's lines as a slider: one line at a time, with its missed calls and messages, the
	/// arrows moving to the previous or next line. Call, SMS, Logs and Settings report the number of
	/// the line shown.
	/// </summary>
	public class MyNumbersFragment : Fragment
	{
		View _view;

		/// <summary>
		/// Position of the line shown in AppCore's numbers list.
		/// </summary>
		int _currentItem;

		public event EventHandler<string> CallButtonPressed;

		public event EventHandler<string> SMSButtonPressed;

		public event EventHandler<string> LogsButtonPressed;

		public event EventHandler<string> SettingsButtonPressed;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			_view = inflater.Inflate(Resource.Layout.fragment_my_numbers, container, false);

			HandleButtonsClicks();
			UpdateList();

			AppCore.Instance.UserNumbersListUpdated += HandleUserNumbersListUpdated;

			return _view;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			AppCore.Instance.UserNumbersListUpdated -= HandleUserNumbersListUpdated;
			_view = null;
		}

		void HandleUserNumbersListUpdated(object sender, EventArgs e)
		{
			Activity?.RunOnUiThread(UpdateList);
		}

		/// <summary>
		/// Shows the current line again with fresh missed counts. Does nothing before the view
		/// exists or while there is no line.
		/// </summary>
		public void UpdateList()
		{
			List<NumbersListEventArgs> numbers = AppCore.Instance.GetNumbersList();

			if (_view == null || numbers == null || numbers.Count == 0)
				return;

			// The list may have shrunk since the line was chosen.
			if (_currentItem >= numbers.Count)
				_currentItem = 0;

			NumbersListEventArgs line = numbers[_currentItem];

			TextView friendlyNameTextView = _view.FindViewById<TextView>(Resource.Id.account_settings_number_item_friendly_name_textView);
			if (friendlyNameTextView != null)
			{
				friendlyNameTextView.Text = line.FriendlyName;
				friendlyNameTextView.Visibility = string.IsNullOrEmpty(line.FriendlyName) ? ViewStates.Gone : ViewStates.Visible;
				friendlyNameTextView.SetTextColor(new Color(ContextCompat.GetColor(_view.Context, LineColorsUtils.Instance.LineNameTextColorId(_currentItem))));
			}

			TextView phoneNumberTextView = _view.FindViewById<TextView>(Resource.Id.account_settings_number_item_number);
			if (phoneNumberTextView != null)
			{
				phoneNumberTextView.Text = line.PhoneNumber;
			}

			View defaultPointIndicator = _view.FindViewById(Resource.Id.account_settings_default_point_id);
			if (defaultPointIndicator != null)
			{
				defaultPointIndicator.Visibility = line.DefaultNumber ? ViewStates.Visible : ViewStates.Invisible;
			}

			// As in the account settings rows, the position picks the line's colours and icon.
			LinearLayout container = _view.FindViewById<LinearLayout>(Resource.Id.account_settings_number_Item_container);
			if (container != null)
			{
				container.SetBackgroundResource(LineColorsUtils.Instance.LineBackgroundIconId(_currentItem));
			}

			ImageView iconImageView = _view.FindViewById<ImageView>(Resource.Id.account_settings_number_Item_icon);
			if (iconImageView != null)
			{
				iconImageView.SetImageResource(LineColorsUtils.Instance.LineIconId(_currentItem));
			}

			ImageView flagImageView = _view.FindViewById<ImageView>(Resource.Id.account_settings_number_item_flag);
			if (flagImageView != null && !string.IsNullOrEmpty(line.Country))
			{
				flagImageView.SetImageResource(LineColorsUtils.Instance.CountryFlagIconId(line.Country));
			}

			UpdateMissedCount(Resource.Id.myNumbersMissedCallsText, Resource.String.title_missed_calls_count,
				SettingsManager.Instance.GetMissedCallsCountForNumber(line.PhoneNumber));
			UpdateMissedCount(Resource.Id.myNumbersMissedMessagesText, Resource.String.title_missed_messages_count,
				SettingsManager.Instance.GetMissedMessagesCountForNumber(line.PhoneNumber));

			// With one line there is nowhere to slide.
			ViewStates arrowsVisibility = numbers.Count > 1 ? ViewStates.Visible : ViewStates.Invisible;
			SetVisibility(Resource.Id.myNumbersPreviousButton, arrowsVisibility);
			SetVisibility(Resource.Id.myNumbersNextButton, arrowsVisibility);
		}

		void UpdateMissedCount(int textViewId, int formatId, int count)
		{
			TextView textView = _view.FindViewById<TextView>(textViewId);
			if (textView != null)
			{
				textView.Text = string.Format(GetString(formatId), count);
				textView.Visibility = count > 0 ? ViewStates.Visible : ViewStates.Invisible;
			}
		}

		void SetVisibility(int viewId, ViewStates visibility)
		{
			View view = _view.FindViewById(viewId);
			if (view != null)
			{
				view.Visibility = visibility;
			}
		}

		/// <summary>
		/// Moves by step through the lines, wrapping at both ends.
		/// </summary>
		void Slide(int step)
		{
			List<NumbersListEventArgs> numbers = AppCore.Instance.GetNumbersList();

			if (numbers != null && numbers.Count > 0)
			{
				_currentItem = (_currentItem + step + numbers.Count) % numbers.Count;
				UpdateList();
			}
		}

		string CurrentNumber()
		{
			List<NumbersListEventArgs> numbers = AppCore.Instance.GetNumbersList();

			if (numbers != null && _currentItem < numbers.Count)
				return numbers[_currentItem].PhoneNumber;

			return null;
		}

		void HandleButtonsClicks()
		{
			HandleClick(Resource.Id.myNumbersPreviousButton, () => Slide(-1));
			HandleClick(Resource.Id.myNumbersNextButton, () => Slide(1));

			HandleClick(Resource.Id.myNumbersCallButton, () => CallButtonPressed?.Invoke(this, CurrentNumber()));
			HandleClick(Resource.Id.myNumbersSMSButton, () => SMSButtonPressed?.Invoke(this, CurrentNumber()));
			HandleClick(Resource.Id.myNumbersLogsButton, () => LogsButtonPressed?.Invoke(this, CurrentNumber()));
			HandleClick(Resource.Id.myNumbersSettingsButton, () => SettingsButtonPressed?.Invoke(this, CurrentNumber()));
		}

		void HandleClick(int viewId, Action action)
		{
			View view = _view.FindViewById(viewId);
			if (view != null)
			{
				view.Click += (object sender, EventArgs e) => action();
			}
		}
	}
}
