/*
 * Full-screen incoming call screen. The caller's number comes from the "Number" extra and is
 * replaced by the contact's name and photo when ContactsManager knows it. A bar shows the active
 * line, coloured by that line's colour id. Accept opens the outgoing call screen and accepts the
 * connection through AppCore; reject rejects it; either one closes this screen. The window flags
 * wake the device and show the screen over the lock screen. A disconnect event or a button press
 * closes it, and Back is ignored.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.ContactsManager;
using System;
using Android.Support.V4.Content;
using Android.Text;
using Android.Provider;
using Android.Graphics;

namespace TelteVio.Droid.Activities
{
	[Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme", ScreenOrientation = ScreenOrientation.Portrait)]	
	public class IncomingCallActivity : AppCompatActivity
	{
		private string _number;
        private TextView _numberText;
		private ImageButton _callButton;
		private ImageButton _endCallButton;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.IncomingCall);
		    // A missing extra becomes empty, which hides the number text and leaves both avatar
		    // views hidden.
		    _number = Intent.GetStringExtra("Number") ?? "";
		    UpdateLineInfo();
			UpdateNumberText();
			UpdateAvatarImage();
			UpdateDisplayPhoto();
			InitializeNavigationButtons();
			Window.AddFlags(WindowManagerFlags.KeepScreenOn | WindowManagerFlags.DismissKeyguard | WindowManagerFlags.TurnScreenOn | WindowManagerFlags.ShowWhenLocked);
			// If the call drops before the user answers, the handler closes this screen.
			AppCore.Instance.TwilioConnectionDisconnected += HandleTwilioConnectionDisconnected;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();			
			AppCore.Instance.TwilioConnectionDisconnected -= HandleTwilioConnectionDisconnected;
		}

		private void HandleTwilioConnectionDisconnected(object sender, EventArgs e)
		{
			Finish();
		}

		private void UpdateNumberText()
		{
			_numberText = FindViewById<TextView>(Resource.Id.number_text_view);
			if (_numberText != null)
			{
				string displayNumber = _number;
				if (!string.IsNullOrEmpty(displayNumber))
				{
					// A known contact's display name is shown in place of the raw number.
					Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(displayNumber);
				    if (contact != null)
				    {
				        displayNumber = contact.DisplayName;
				    }
					_numberText.Text = displayNumber;
				}
				else
				{
					_numberText.Visibility = ViewStates.Invisible;
				}
			}
		}

		/// <summary>
		/// Hides both image views first, then shows at most one. The no_avatar image appears when
		/// the caller is unknown or the contact has no PhotoId, and the contact's photo appears
		/// otherwise. An empty number leaves both hidden.
		/// </summary>
		private void UpdateAvatarImage()
		{
			ImageView avatarImage = FindViewById<ImageView>(Resource.Id.avatar_image_view);
			ImageView noAvatarImage = FindViewById<ImageView>(Resource.Id.no_avatar_image_view);
			if (avatarImage != null && noAvatarImage != null)
			{
				avatarImage.Visibility = ViewStates.Invisible;
				noAvatarImage.Visibility = ViewStates.Invisible;
				string displayNumber = _number;
				if (!string.IsNullOrEmpty(displayNumber))
				{
					Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(displayNumber);
					if (contact != null)
					{
						if (contact.PhotoId == null)
						{
							noAvatarImage.SetImageResource(Resource.Drawable.no_avatar);
							noAvatarImage.Visibility = ViewStates.Visible;
							return;
						}
						Android.Net.Uri uri = ContactsManager.Instance.ContactPhotoUri(contact);
						avatarImage.SetImageURI(uri);
						avatarImage.Visibility = ViewStates.Visible;
					}
					else
					{
						noAvatarImage.SetImageResource(Resource.Drawable.no_avatar);
						noAvatarImage.Visibility = ViewStates.Visible;
					}
				}
			}
		}

		/// <summary>
		/// The background gets the contact's photo URI whenever the contact is found; PhotoId is
		/// not checked here.
		/// </summary>
		private void UpdateDisplayPhoto()
		{
			ImageView image = FindViewById<ImageView>(Resource.Id.incoming_call_background_image_view);
			if (image != null)
			{
				string displayNumber = _number;
				if (!string.IsNullOrEmpty(displayNumber))
				{
					Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(displayNumber);
					if (contact != null)
					{
						Android.Net.Uri uri = ContactsManager.Instance.ContactPhotoUri(contact);
						image.SetImageURI(uri);
					}
				}
			}
		}

        /// <summary>
        /// Shows the active line as its friendly name when one is set, else as the raw number,
        /// formatted into active_number_text. The bar is coloured from LineColorsUtils.TextColorId
        /// of the line's ColorId. Without line info the text still shows but the colour is left
        /// unchanged. With no active number the bar is hidden.
        /// </summary>
        private void UpdateLineInfo()
        {
            LinearLayout lineBackground = FindViewById<LinearLayout>(Resource.Id.outgoing_call_line_background);
            TextView lineText = FindViewById<TextView>(Resource.Id.outgoing_call_activity_line_text);
            if (lineBackground != null && lineText != null)
            {
                string activeNumber = AppCore.Instance.GetActiveNumber();
                if (!string.IsNullOrEmpty(activeNumber))
                {
                    NumbersListEventArgs numberInfo = AppCore.Instance.GetNumberInfo(activeNumber);
                    if (numberInfo != null)
                    {
                        string friendlyName = numberInfo.FriendlyName;
                        if (!string.IsNullOrEmpty(friendlyName))
                        {
                            activeNumber = friendlyName;
                        }
                        int colorId = numberInfo.ColorId;
                        int backgroundColorId = LineColorsUtils.Instance.TextColorId(colorId);
                        Color backgroundColor = new Color(ContextCompat.GetColor(this, backgroundColorId));
                        lineBackground.SetBackgroundColor(backgroundColor); 
                    }
                    string lineString = string.Format(GetString(Resource.String.active_number_text), activeNumber);
                    lineText.Text = lineString;
                }
                else
                {
                    lineBackground.Visibility = ViewStates.Invisible;
                }
            }
        }

        private void InitializeNavigationButtons()
		{
			_callButton = FindViewById<ImageButton>(Resource.Id.incoming_call_activity_call_button);
			_endCallButton = FindViewById<ImageButton>(Resource.Id.incoming_call_activity_end_call_button);
			handleNavigationButtonsClicks();
		}

		private void handleNavigationButtonsClicks()
		{
			if (_callButton != null)
			{
				// Opens the outgoing call screen with the same number before accepting the
				// connection, then closes this screen.
				_callButton.Click += (a, c) => {
					ShowOutgoingCallActivity(_number);
					AppCore.Instance.TwilioAcceptConnection();
					Finish();
				};
			}
			if (_endCallButton != null)
			{
				_endCallButton.Click += (a, c) => {
					AppCore.Instance.TwilioRejectConnection();
					Finish();
				};
			}
		}	    

	    private void ShowOutgoingCallActivity(string number)
		{
			Intent intent = new Intent(this, typeof(OutgoingCallActivity));
			intent.PutExtra("Number", number);
			UiManager.Instance.ShowActivity(intent);
		}

		/// <summary>
		/// Left empty so Back cannot dismiss an incoming call; only the buttons or a disconnect
		/// close it.
		/// </summary>
		public override void OnBackPressed()
		{
		}
	}
}
