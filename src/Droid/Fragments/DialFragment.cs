/*
 * Dial pad screen. Key presses append digit resources to a text view, and a contact chosen through
 * ContactsManager replaces that text and shows the contact's name. The clear button deletes one
 * symbol on a tap and everything on a long press. The call button is enabled only while there is
 * text, and it asks AppCore to call the number before opening the outgoing-call screen.
 * OnCreateView sets up the line switcher, the texts, then the dial keys and then the navigation
 * buttons. The contact subscription is removed in OnDestroyView and the line switcher is disposed
 * in OnDestroy.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.ContactsManager;
using TelteVio.Droid.Activities;
using Android.Provider;
using Android.Graphics;

namespace TelteVio.Droid.Fragments
{
	public class DialFragment : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// Request code passed with the contact picker intent so its result can be told apart from
		/// other activity results.
		/// </summary>
		private const int CONTACT_PICKER_RESULT = 1001;

		private View _view;

		private LineSwitcher _lineSwitcher;

		/// <summary>
		/// Holds the number being dialled; every key, the clear button and a selected contact
		/// change it.
		/// </summary>
		protected TextView _dialTextView;
		/// <summary>
		/// Shows the name of the selected contact. Any manual edit empties it, because the typed
		/// number no longer matches that contact.
		/// </summary>
		protected TextView _dialTextNameView;

		private LinearLayout _dialpadButton1;
		private LinearLayout _dialpadButton2, _dialpadButton3,
							_dialpadButton4, _dialpadButton5, _dialpadButton6,
							_dialpadButton7, _dialpadButton8, _dialpadButton9,
							_dialpadButtonStar, _dialpadButton0, _dialpadButtonPound;

		/// <summary>
		/// Found from dialNavigationButton1, 2 and 3 in that order: add contact, call and clear.
		/// </summary>
		private ImageButton _addUserButton, _callButton, _clearButton;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override void OnResume()
		{
			base.OnResume();

			// Refreshes the switcher each time the screen comes back, since lines may have changed
			// while it was away.
			if (_lineSwitcher != null)
			{
				_lineSwitcher.UpdatedLineSwitcher();
			}
		}

		void ShowDialKeyPad(bool show)
		{
			if (_view != null)
			{
				LinearLayout dialKeyPadLayout = _view.FindViewById<LinearLayout>(Resource.Id.dialKeyPadLayout);

				if (dialKeyPadLayout != null)
				{
					if (show)
					{
						dialKeyPadLayout.Visibility = ViewStates.Visible;
					}
					else
					{
						dialKeyPadLayout.Visibility = ViewStates.Invisible;
					}
				}
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_view = inflater.Inflate(Resource.Layout.fragment_dial, container, false);

			if (_view != null)
			{
				InitializeLineSwitcher();
				InitializeTexts();

				// Dial keys are set up before the navigation buttons. The TextChanged handler
				// added in HandleCallButtonState reads _callButton only when the text changes, and
				// by then InitializeNavigationButtons has found it.
				InitializeDialButtons();
				InitializeNavigationButtons();
			}

			return _view;
		}

		/// <summary>
		/// The NumberSelected subscription made in InitializeTexts goes with the view it writes to.
		/// </summary>
		public override void OnDestroyView()
		{
			base.OnDestroyView();

			ContactsManager.Instance.NumberSelected -= UpdateDialText;
		}

		/// <summary>
		/// Only the line switcher is released here.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			if (_lineSwitcher != null)
			{
				_lineSwitcher.Dispose();
			}
		}

		void InitializeLineSwitcher()
		{
			// The second argument is false here and true in ConversationsFragment.
			_lineSwitcher = new LineSwitcher(_view, false);
		}

		void InitializeTexts()
		{
			_dialTextView = _view?.FindViewById<TextView>(Resource.Id.dialTextView);
			_dialTextNameView = _view?.FindViewById<TextView>(Resource.Id.dialTextNameView);

			// Each new view subscribes to the ContactsManager singleton; OnDestroyView unsubscribes.
			ContactsManager.Instance.NumberSelected += UpdateDialText;
		}

		/// <summary>
		/// Runs when a contact number is chosen. Replaces the dial text with the formatted number
		/// and fills in the contact's name if one is found, else clears the name.
		/// </summary>
		private void UpdateDialText(Object sender, String number)
		{
            if ((_dialTextView != null) && (number != null))
			{
                // The cleaned-up form is what is displayed, while the contact lookup below still
                // uses the number as it arrived.
                var numberInCorrectFormat = ContactsManager.ClearNumberFormat(number, false);

                // An empty number leaves both the dial text and the name unchanged.
                if (String.IsNullOrEmpty(number) == false)
				{
					_dialTextView.Text = numberInCorrectFormat;

					if (_dialTextNameView != null) 
					{
						// If no contact is found or its display name is empty, the name line is
						// cleared so no earlier name is left showing.
						Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(number);

						if ((contact != null) && (string.IsNullOrEmpty(contact.DisplayName) == false))
						{
							_dialTextNameView.Text = contact.DisplayName;
						}
						else
						{
							ClearDialTextNameView();
						}
					}
				}
			}
		}

		void ClearDialTextNameView()
		{
			if (_dialTextNameView != null)
			{
				_dialTextNameView.Text = string.Empty;
			}
		}

		void InitializeNavigationButtons()
		{
			_addUserButton = _view?.FindViewById<ImageButton>(Resource.Id.dialNavigationButton1);
			_callButton = _view?.FindViewById<ImageButton>(Resource.Id.dialNavigationButton2);
			_clearButton = _view?.FindViewById<ImageButton>(Resource.Id.dialNavigationButton3);

			if (_callButton != null)
			{
				// Starts disabled because the dial text is empty; the TextChanged handler turns it
				// on once a symbol is entered.
				_callButton.Enabled = false;
			}

			handleNavigationButtonsClicks();
		}

		void InitializeDialButtons()
		{
			_dialpadButton1 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton1);
			_dialpadButton2 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton2);
			_dialpadButton3 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton3);
			_dialpadButton4 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton4);
			_dialpadButton5 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton5);
			_dialpadButton6 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton6);
			_dialpadButton7 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton7);
			_dialpadButton8 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton8);
			_dialpadButton9 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton9);
			_dialpadButtonStar = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButtonStar);
			_dialpadButton0 = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButton0);
			_dialpadButtonPound = _view?.FindViewById<LinearLayout>(Resource.Id.rLayoutDialpadButtonPound);

			// Fills the labels first, then wires the clicks, then hooks the text watcher that
			// drives the call button's enabled state.
			FillContentDialButtons();
			HandleDialButtonsClicks();
			HandleCallButtonState();
		}

		void FillContentDialButtons()
		{
			// Key 1 only gets its main symbol; every other key also gets a second line of letters
			// from a resource.
			FillDialImageButton(_dialpadButton1, Resource.String.symbol1);
			FillDialTextButton(_dialpadButton2, Resource.String.symbol2, Resource.String.letters2);
			FillDialTextButton(_dialpadButton3, Resource.String.symbol3, Resource.String.letters3);
			FillDialTextButton(_dialpadButton4, Resource.String.symbol4, Resource.String.letters4);
			FillDialTextButton(_dialpadButton5, Resource.String.symbol5, Resource.String.letters5);
			FillDialTextButton(_dialpadButton6, Resource.String.symbol6, Resource.String.letters6);
			FillDialTextButton(_dialpadButton7, Resource.String.symbol7, Resource.String.letters7);
			FillDialTextButton(_dialpadButton8, Resource.String.symbol8, Resource.String.letters8);
			FillDialTextButton(_dialpadButton9, Resource.String.symbol9, Resource.String.letters9);
			FillDialTextButton(_dialpadButtonStar, Resource.String.symbolStar, Resource.String.lettersEmpty);
			// Key 0 shows the plus resource as its second line, and a long press on it appends
			// that same resource.
			FillDialTextButton(_dialpadButton0, Resource.String.symbol0, Resource.String.lettersPlus);
			FillDialTextButton(_dialpadButtonPound, Resource.String.symbolPound, Resource.String.lettersEmpty);

			// ContextCompat.GetColor returns a packed ARGB int, which Color wraps so it can be
			// passed to SetTextColor.
			Color dialOptionsTextColor = new Color(ContextCompat.GetColor(this.Activity, Resource.Color.secondaryColor));
			// Only the star and pound main symbols are recoloured, which sets them apart from the
			// digit keys.
			UpdateDialTextColor(_dialpadButtonStar, dialOptionsTextColor);
			UpdateDialTextColor(_dialpadButtonPound, dialOptionsTextColor);
		}

		void FillDialImageButton(LinearLayout rLayoutButton, int firstTextId)
		{
			// Null-conditional lookups let a missing key or label be skipped without an error.
			TextView buttonFirstText = rLayoutButton?.FindViewById<TextView>(Resource.Id.rLayoutDialpadButtonText1);

			buttonFirstText?.SetText(firstTextId);
		}

		void FillDialTextButton(LinearLayout rLayoutButton, int firstTextId, int secondTextId)
		{
			TextView buttonFirstText = rLayoutButton?.FindViewById<TextView>(Resource.Id.rLayoutDialpadButtonText1);
			TextView buttonSecondText = rLayoutButton?.FindViewById<TextView>(Resource.Id.rLayoutDialpadButtonText2);

			buttonFirstText?.SetText(firstTextId);
			buttonSecondText?.SetText(secondTextId);
		}

		void UpdateDialTextColor(LinearLayout rLayoutButton, Color firstTextColor)
		{
			TextView buttonFirstText = rLayoutButton?.FindViewById<TextView>(Resource.Id.rLayoutDialpadButtonText1);

			if (buttonFirstText != null)
			{
				buttonFirstText.SetTextColor(firstTextColor);
			}
		}

		void AppendSymbol(int symbolId)
		{
			// The symbol is read from resources on each press, so the appended text is whatever
			// the resource holds.
			string symbol = this.GetString(symbolId);

			if (_dialTextView != null)
			{
				_dialTextView.Append(symbol);
			}

			// Typing makes the number differ from any selected contact, so the shown name is
			// removed.
			ClearDialTextNameView();
		}

		void RemoveLastDialEditTextSymbol()
		{
			if (_dialTextView != null)
			{
				String editTextData = _dialTextView.Text;

				if (editTextData != null)
				{
					if (editTextData.Length > 0)
					{
						// The index of the last character; for "1234" it is 3, leaving "123".
						// Empty text is left as it is.
						int lastIndex = editTextData.Length - 1;

						_dialTextView.Text = editTextData.Remove(lastIndex);
					}
				}
			}
		}

		void ClearDialEditText()
		{
			if (_dialTextView != null)
			{
				String editTextData = _dialTextView.Text;

				if (editTextData != null)
				{
					if (editTextData.Length > 0)
					{
						// Remove from index 0 drops everything, so "555" becomes "".
						int startIndex = 0;

						_dialTextView.Text = editTextData.Remove(startIndex);
					}
				}
			}

			// The name is cleared even when the text was already empty.
			ClearDialTextNameView();
		}

		void HandleCallButtonState()
		{
			if (_dialTextView != null)
			{
				_dialTextView.TextChanged += (object sender, TextChangedEventArgs e) =>
				{
					string currentTextData = _dialTextView?.Text;

					// Runs on every text change. For example, deleting the last digit leaves "",
					// which disables the call button again.
					if (String.IsNullOrEmpty(currentTextData))
					{
						_callButton.Enabled = false;
					}
					else
					{
						_callButton.Enabled = true;
					}
				};
			}
		}

		void HandleDialButtonsClicks()
		{
			if (_dialpadButton1 != null)
			{
				_dialpadButton1.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol1);
				};
			}

			if (_dialpadButton2 != null)
			{
				_dialpadButton2.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol2);
				};
			}

			if (_dialpadButton3 != null)
			{
				_dialpadButton3.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol3);
				};
			}

			if (_dialpadButton4 != null)
			{
				_dialpadButton4.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol4);
				};
			}

			if (_dialpadButton5 != null)
			{
				_dialpadButton5.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol5);
				};
			}

			if (_dialpadButton6 != null)
			{
				_dialpadButton6.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol6);
				};
			}

			if (_dialpadButton7 != null)
			{
				_dialpadButton7.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol7);
				};
			}

			if (_dialpadButton8 != null)
			{
				_dialpadButton8.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol8);
				};
			}

			if (_dialpadButton9 != null)
			{
				_dialpadButton9.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol9);
				};
			}

			if (_dialpadButtonStar != null)
			{
				_dialpadButtonStar.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbolStar);
				};
			}

			if (_dialpadButton0 != null)
			{
				_dialpadButton0.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbol0);
				};

				// A long press on 0 appends plus; a plain click on it appends 0.
				_dialpadButton0.LongClick += (object sender, View.LongClickEventArgs e) =>
				{
					AppendSymbol(Resource.String.lettersPlus);
				};
			}

			if (_dialpadButtonPound != null)
			{
				_dialpadButtonPound.Click += (object sender, EventArgs e) =>
				{
					AppendSymbol(Resource.String.symbolPound);
				};
			}
		}

		private void ShowIncomingCallActivity()
		{
			Android.Content.Intent activityIntent = new Android.Content.Intent(Application.Context, typeof(IncomingCallActivity));

			UiManager.Instance.ShowActivity(activityIntent);
		}

		private void ShowOutgoingCallActivity(string number)
		{
			Android.Content.Intent activityIntent = new Android.Content.Intent(Activity, typeof(OutgoingCallActivity));

			activityIntent.PutExtra("Number", number);

			UiManager.Instance.ShowActivity(activityIntent);
		}

		private void ShowContactPickerActivity()
		{
			// ActionPick on the phone content URI asks the user to pick a phone entry rather than
			// a whole contact.
			var pickContactIntent = new Intent(Intent.ActionPick, ContactsContract.CommonDataKinds.Phone.ContentUri);

			// Started through UiManager with CONTACT_PICKER_RESULT as the request code.
			UiManager.Instance.StartActivityForResult(pickContactIntent, CONTACT_PICKER_RESULT);
		}

		void handleNavigationButtonsClicks()
		{
			if (_addUserButton != null)
			{
				_addUserButton.Click += (object sender, EventArgs e) =>
				{
					ShowContactPickerActivity();
				};
			}

			if (_callButton != null)
			{
				_callButton.Click += (object sender, EventArgs e) =>
				{
					// The text is read at click time, so the call uses exactly what is currently
					// shown.
					string number = _dialTextView?.Text;

					if (number.Length > 0)
					{
						// The outgoing-call screen opens only when AppCore reports that the call
						// was started.
						if (AppCore.Instance.CallToNumber(number))
						{
							ShowOutgoingCallActivity(number);
						}
					}
				};
			}

			if (_clearButton != null)
			{
				_clearButton.Click += (object sender, EventArgs e) =>
				{
					// A tap removes one symbol and always clears the contact name, even when the
					// text was already empty.
					RemoveLastDialEditTextSymbol();
					ClearDialTextNameView();
				};

				_clearButton.LongClick += (object sender, View.LongClickEventArgs e) =>
				{
					// A long press empties the whole number; ClearDialEditText also clears the
					// name.
					ClearDialEditText();
				};
			}
		}
	}
}
