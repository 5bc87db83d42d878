/*
 * Password reset screen. The send button passes the typed username to AppCore. When AppCore
 * reports success, a dialog appears whose OK returns to login. Back and the "remember" button also
 * go straight to LoginActivity and close this screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Support.V7.App;
using Android.Widget;
using Java.IO;
using TelteVio.Common;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.CurrentActivity;
using System;
using Android.Views;

namespace TelteVio.Droid.Activities
{
	[Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Default", ScreenOrientation = ScreenOrientation.Portrait)]	
	public class ForgotActivity : AppCompatActivity
	{
	    private Button _sendButton;
		private Button _rememberPasswordButton;
		private EditText _username;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.Forgot);
			InitializeControls();
			// The success handler is attached here and detached in OnDestroy; no failure event is
			// handled on this screen.
			AppCore.Instance.ForgotPasswordRequestSuccess += OnForgotPasswordRequestSuccess;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			AppCore.Instance.ForgotPasswordRequestSuccess -= OnForgotPasswordRequestSuccess;
		}

		private void OnForgotPasswordRequestSuccess(object sender, EventArgs args)
		{
			ShowInfoDioalog("Info", "Your request was sent. Please check your mail to restore password and try login again.");
		}

		private void InitializeControls()
		{
		    _sendButton = FindViewById<Button>(Resource.Id.SendButton);
		    _rememberPasswordButton = FindViewById<Button>(Resource.Id.RememberButton);
		    _username = FindViewById<EditText>(Resource.Id.ForgotUsernameEditText);
		    if (_sendButton != null)
		    {
		        _sendButton.Click += (a, c) => {
		            // The username text is sent exactly as typed.
		            AppCore.Instance.PerformForgotPasswordRequest(_username.Text);
		        };
		    }
		    if (_rememberPasswordButton != null)
			{
				_rememberPasswordButton.Click += (a, c) => {
					OnBackPressed();
				};
			}
		}

		/// <summary>
		/// Back always opens LoginActivity before finishing, rather than returning to whatever came
		/// before.
		/// </summary>
		public override void OnBackPressed()
		{
			ShowLoginActivity();
			Finish();
		}

		private void ShowInfoDioalog(string title, string message)
		{
			// The dialog is built on whichever activity CrossCurrentActivity reports as current;
			// if that is null, no dialog appears. Its OK still calls this activity's
			// OnBackPressed.
			Activity activity = CrossCurrentActivity.Current.Activity;
			if (activity != null)
			{
				Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(activity);
				if (alert != null)
				{
					alert.SetTitle(title);
					alert.SetMessage(message);
					alert.SetPositiveButton(activity.GetString(Resource.String.dialog_ok_button_title), (senderAlert, args) => { OnBackPressed(); });
					activity.RunOnUiThread(() =>
					{
						alert.Show();
					});
				}
			}			
		}

		private void ShowLoginActivity()
	    {
			Intent intent = new Intent(Application.Context, typeof(LoginActivity));
			UiManager.Instance.ShowActivity(intent);
		}	    
	}
}
