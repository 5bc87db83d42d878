/*
 * Shows the portrait welcome screen with login and sign-up buttons; each button opens its activity
 * through UiManager and finishes this one.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Content.PM;
using TelteVio.Droid.Activities;

namespace TelteVio.Droid
{
	[Activity(Icon="@mipmap/icon", Theme = "@style/CustomTheme.Default", ScreenOrientation = ScreenOrientation.Portrait)]	
	public class WelcomeActivity : AppCompatActivity
	{
		private Button _loginButton;
		private Button _signUpButton;
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView(Resource.Layout.WelcomeScreen);

			InitializeControls ();
		}

		void InitializeControls()
		{
			_loginButton = FindViewById<Button>(Resource.Id.loginButton);
			_signUpButton = FindViewById<Button>(Resource.Id.signUpButton);

			// A button missing from the layout is skipped rather than wired.
			if (_loginButton != null) {
				_loginButton.Click += (sender,e) =>
				{
					ShowLoginActivity();
				};
			}

			if (_signUpButton != null) {
				_signUpButton.Click += (sender,e) =>
				{
					ShowSignUpActivity();
				};
			}

		}

		private void ShowSignUpActivity()
		{

			Intent intent = new Intent (Application.Context, typeof(SignUpActivity));
			UiManager.Instance.ShowActivity (intent);
			// Because this activity finishes here, pressing back from login or sign-up does not
			// return to this screen.
			this.Finish ();
		}

		private void ShowLoginActivity()
		{
			Intent intent = new Intent (Application.Context, typeof(LoginActivity));
			UiManager.Instance.ShowActivity (intent);
			this.Finish ();
		}

		public override void OnBackPressed()
		{

			// Back sends the whole task to the background instead of finishing this activity, so
			// the app resumes where it was left.
			this.MoveTaskToBack (true);
		}
	}
}
