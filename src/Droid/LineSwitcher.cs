/*
 * Drives a line selector strip inside a view. It shows one of the user's numbers, or an extra "All
 * lines" entry when enabled, with previous and next arrows, and reports each selection through
 * LineSwitcherUpdated. All selection state lives in _currentItem, an index into AppCore's numbers
 * list; with _showAllLines, the index equal to the list count stands for the "All lines" entry.
 * ChangeLineSwitcherItem is the one render path: the arrow handlers, SwitchOnNumber,
 * SetUpDefaultState and the AppCore event handlers only choose an index and pass it there. The
 * constructor subscribes to AppCore events, so Dispose must be called to detach them.
 */
using System;

using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Support.V4.Content;

using TelteVio.Common;

namespace TelteVio.Droid
{
	public class LineSwitcher : IDisposable
	{
		/// <summary>
		/// Raised after each render with the selected phone number, or with null when the "All
		/// lines" entry is chosen.
		/// </summary>
		public event EventHandler<string> LineSwitcherUpdated;

		private View _view;
		private LinearLayout _mainLayout;
		private ImageButton _previousButton;
		private ImageButton _nextButton;
		private LinearLayout _allLinesItem;
		private LinearLayout _linesItem;

		/// <summary>
		/// Selected position, from 0 to Count-1 for real lines, plus Count for "All lines" when
		/// _showAllLines is set; with 3 lines that gives 0 to 3.
		/// </summary>
		private int _currentItem;
		private bool _showAllLines;
		/// <summary>
		/// Mirrors the last ShowAllLinesItem call, and stays unchanged if either of the two layouts
		/// was not found.
		/// </summary>
		public bool isAllLinesShowing;

		/// <summary>
		/// Value returned by GetCurrentNumber; on "All lines" it holds the default number, or the
		/// first line when there is no default.
		/// </summary>
		private string _currentNumber;

		public LineSwitcher(View view, bool showAllLines = true)
		{
			// With a null view nothing is looked up, no default state is set and no AppCore events
			// are subscribed.
			if (view != null) {
				_view = view;
				_showAllLines = showAllLines;
				_mainLayout = view.FindViewById<LinearLayout> (Resource.Id.lineSwitcher);
				_previousButton = view.FindViewById<ImageButton> (Resource.Id.previousArrowButton);
				_nextButton = view.FindViewById<ImageButton> (Resource.Id.nextArrowButton);
				_allLinesItem = view.FindViewById<LinearLayout> (Resource.Id.allLinesItem);
				_linesItem = view.FindViewById<LinearLayout> (Resource.Id.lineItem);

				SetUpDefaultState ();
				HandleButtons ();

				// The selection follows AppCore's active number only without the "All lines"
				// entry, because in that mode ChangeLineSwitcherItem also writes the active number
				// back.
				if (!_showAllLines) {
					AppCore.Instance.ActiveNumerChanged += HandleActiveNumerChanged;
				}

				AppCore.Instance.UserNumbersListUpdated += HandleUserNumbersListUpdated;
			}
		}

		void HandleUserNumbersListUpdated (object sender, EventArgs e)
		{
			UpdatedLineSwitcher ();
		}

		public void Dispose()
		{
			// Removing a handler that was never added is a no-op in C#, so Dispose also works
			// after construction with a null view.
			if (!_showAllLines) {
				AppCore.Instance.ActiveNumerChanged -= HandleActiveNumerChanged;
			}

			AppCore.Instance.UserNumbersListUpdated -= HandleUserNumbersListUpdated;
		}

		void HandleActiveNumerChanged (object sender, EventArgs e)
		{
			var numbers = AppCore.Instance.GetNumbersList();

			if (numbers != null && numbers.Count > 0) {

				for (int i = 0; i < numbers.Count; i++) {

					var activeNumber = AppCore.Instance.GetActiveNumber ();
					var number = numbers [i].PhoneNumber;

					// The index check means a selection already on screen is not rendered again,
					// so SetActiveNumber is not called again for the number that just became
					// active.
					if (number == activeNumber) {
						if (_currentItem != i) {
							_currentItem = i;
							ChangeLineSwitcherItem (_currentItem);
						}
						return;
					}
				}
			}
		}

		public void UpdatedLineSwitcher()
		{
			var lines = AppCore.Instance.GetNumbersList ();

			if (lines != null && lines.Count > 0){

				// Renders the stored index against the refreshed list; an index now past the end
				// is reset by ChangeLineSwitcherItem to the default state.
				ShowAllLinesItem (_showAllLines);
				ChangeLineSwitcherItem (_currentItem);
			}else{
				
				if (_mainLayout != null) {
					_mainLayout.Visibility = ViewStates.Gone;
				}
			}
		}

		public string GetCurrentNumber(bool returnDefaultNumber = true)
		{
			if (!returnDefaultNumber) {
				var lines = AppCore.Instance.GetNumbersList();

				if (lines != null && lines.Count > 0) {
					var linesCount = lines.Count;

					// An index equal to the count is the "All lines" entry, for which an empty
					// string is returned instead of the default number.
					if (_currentItem == linesCount) {
						return "";
					}
				}
			}

			return _currentNumber;
		}

		public void SetUpDefaultState()
		{
			var lines = AppCore.Instance.GetNumbersList();

			if (lines != null && lines.Count > 0) {

				// Starts on "All lines"; with 3 lines that entry is index 3.
				if (_showAllLines) {
					ShowAllLinesItem (true);

					var count = lines.Count;
					ChangeLineSwitcherItem (count);
					_currentItem = count;

				} else {

					// Scans for the line flagged DefaultNumber, rendering index 0 for each line
					// before it, so if no line is flagged the strip shows the first line.
					for (int i = 0; i < lines.Count; i++) {

						if (lines[i].DefaultNumber) {
							_currentItem = i;
							ChangeLineSwitcherItem (_currentItem);
							return;
						} else {
							ChangeLineSwitcherItem (0);
						}
					}
				}

			} else {
				
				if (_mainLayout != null) {
					_mainLayout.Visibility = ViewStates.Gone;
				}
			}
		}

		public void SwitchOnNumber(string number)
		{
			if (!string.IsNullOrEmpty (number)) {
				
				var lines = AppCore.Instance.GetNumbersList ();

				if (lines != null && lines.Count > 0) {

					for (int i = 0; i < lines.Count; i++) {
						// Every match renders, so with duplicate numbers the last one stays
						// selected; an unknown number leaves the selection as it was.
						if (lines[i].PhoneNumber == number) {
							_currentItem = i;
							ChangeLineSwitcherItem (_currentItem);
						}
					}	
				}
			}
		}

		private void ChangeLineSwitcherItem(int item)
		{
			var lines = AppCore.Instance.GetNumbersList ();

			if (lines != null) {
				var countLines = lines.Count;

				// Counts the virtual "All lines" entry as one more position.
				if (_showAllLines) {
					countLines++;
				}
					
				if (item < 0) {
					item = 0;
				}

				// An index past the last position, for example after the list shrank, resets to
				// the default state and continues with _currentItem as that reset left it.
				if (item > countLines - 1) {
					SetUpDefaultState ();
					item = _currentItem;
				}

				//Hide everything in the case, when there are no lines available

				if (countLines == 0) {

					if (_mainLayout != null) {
						_mainLayout.Visibility = ViewStates.Invisible;
					}

					return;
				}

				if (countLines > 0) {

					if (_mainLayout != null) {
						_mainLayout.Visibility = ViewStates.Visible;
					}
				}
					
				//Change arrows visibility depending on the lines found

				if (countLines > 1) {

					if (_previousButton != null) {
						_previousButton.Visibility = ViewStates.Visible;
					}

					if (_nextButton != null) {
						_nextButton.Visibility = ViewStates.Visible;
					}
				}

				//Hide arrows, because there is only one item

				if (countLines == 1) {

					ShowAllLinesItem (false);

					if (_previousButton != null) {
						_previousButton.Visibility = ViewStates.Invisible;
					}

					if (_nextButton != null) {
						_nextButton.Visibility = ViewStates.Invisible;
					}
				}
					
				// With "All lines", the last position shows that entry, sets _currentNumber from
				// the default number or else the first line, raises the event with null, and
				// returns before text, colours or the active number change.
				if (_showAllLines) {

					//Check, is it an "All lines" Item or not

					if (item < countLines - 1) {
						
						ShowAllLinesItem (false);
					} else if (item == countLines - 1) {
						
						ShowAllLinesItem (true);

						var defaultNumber = AppCore.Instance.GetDefaultNumberInfo ();
						if (defaultNumber != null) {
							_currentNumber = defaultNumber.PhoneNumber;
						} else {
							_currentNumber = lines [0].PhoneNumber;
						}

						LineSwitcherUpdated?.Invoke(this,null);
						return;
					}
				} else {

					if (item < countLines) {
						ShowAllLinesItem (false);
					}
				}
					
				// Text and colours come from the line at this index; LineColorsUtils picks colours
				// by position, so they follow list order rather than the number.
				UpdateText (item);
				UpdatedColors (item);

				// AppCore's active number changes with the selection only in single-line mode.
				if (!_showAllLines) {
					UpdateActiveNumber (item);
				}

				var selectedNumber = lines [item].PhoneNumber;

				_currentNumber = selectedNumber;
				LineSwitcherUpdated?.Invoke(this,selectedNumber);
			}
		}

		private void UpdateActiveNumber(int item)
		{
			var lines = AppCore.Instance.GetNumbersList ();

			if (lines != null && lines.Count > 0) {
				var number = lines [item].PhoneNumber;
				AppCore.Instance.SetActiveNumber (number);
			}
		}

		private void UpdateText(int item)
		{
			if (_view != null) {
				
				var lines = AppCore.Instance.GetNumbersList ();

				if (lines != null && lines.Count > 0) {
					var phoneNumber = lines [item].PhoneNumber;
					var line = AppCore.Instance.GetNumberInfo (phoneNumber);

					if (line != null) {

						var friendlyName = line.FriendlyName;

						// A non-empty friendly name replaces the phone number as the shown label.
						if (!string.IsNullOrEmpty (friendlyName)) {

							phoneNumber = friendlyName;
						}

					}

					var textView = _view.FindViewById<TextView> (Resource.Id.lineItemText);

					if (textView != null) {
						textView.Text = phoneNumber;
					}
				}

			}
		}

		private void ShowAllLinesItem(bool show)
		{
			if (_allLinesItem != null && _linesItem != null) {
				
				if (show) {
					_allLinesItem.Visibility = ViewStates.Visible;
					_linesItem.Visibility = ViewStates.Invisible;
				} else {
					_allLinesItem.Visibility = ViewStates.Invisible;
					_linesItem.Visibility = ViewStates.Visible;
				}

				isAllLinesShowing = show;
			}
		}

		private void HandleButtons()
		{
			if (_previousButton != null) {

				_previousButton.Click += (sender, e) => {
					
					// Previous wraps from 0 to the last position; with 3 lines plus "All lines" it
					// goes from 0 to 3.
					_currentItem--;

					var lines = AppCore.Instance.GetNumbersList ();

					if (lines != null && lines.Count > 0) {

						int countLines = lines.Count;

						if (_showAllLines) {
							countLines++;
						}

						if (_currentItem < 0) {
							_currentItem = countLines - 1;
						}
							
						//Change item

						ChangeLineSwitcherItem (_currentItem);
					}
				};

			}


			if (_nextButton != null) {

				_nextButton.Click += (sender, e) => {

					_currentItem++;

					var lines = AppCore.Instance.GetNumbersList ();

					if (lines != null && lines.Count > 0) {

						var countLines = lines.Count;

						if (_showAllLines) {
							countLines++;
						}
							
						// Next wraps from the last position back to 0.
						if (_currentItem > countLines - 1) {
							_currentItem = 0;
						}

						ChangeLineSwitcherItem (_currentItem);
					}
				};

			}

		}

		private void UpdatedColors(int item)
		{
			if (_view != null) {

				var lineItem = _view.FindViewById<LinearLayout> (Resource.Id.lineItem);
				var icon = _view.FindViewById<ImageView> (Resource.Id.lineItemIcon);
				var lineName = _view.FindViewById<TextView> (Resource.Id.lineItemText);

				var lineNameColorId = LineColorsUtils.Instance.LineNameTextColorId (item);
				var backgroundResId = LineColorsUtils.Instance.LineBackgroundIconId (item);
				var iconResId = LineColorsUtils.Instance.LineIconId (item);

				if (lineItem != null) {
					lineItem.SetBackgroundResource (backgroundResId);
				}

				var color = new Color(ContextCompat.GetColor(_view.Context, lineNameColorId));
				if (lineName != null) {
					lineName.SetTextColor (color);
				}

				if (icon != null) {
					icon.SetImageResource (iconResId);
				}
			}
		}
	}
}
