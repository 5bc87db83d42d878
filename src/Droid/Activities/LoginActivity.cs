/*
 * Shows the sign-in screen and runs login through the shared AppCore singleton. A tap on the login
 * button, or an automatic login with restored credentials, starts a request, and the outcome comes
 * back as events. A successful login only asks for the user's phone numbers. The main screen opens
 * when the numbers list arrives, so the progress bar stays up across both steps. A failure or an
 * unreachable backend hides the progress bar and shows an alert. Event handlers are attached in
 * OnCreate and removed in OnDestroy.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Support.V7.App;
using Android.Widget;
using Android.Views;
using TelteVio.Common;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Default", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class LoginActivity : AppCompatActivity
	{
        private Button _loginButton;
        private Button _forgotButton;
        private Button _withoutAccountButton;
        private EditText _username;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_login);

            // AppCore outlives this activity, so these three handlers must be removed again in
            // OnDestroy. They are attached before any login call below so that the result events
            // reach this activity.
            AppCore.Instance.LoginSuccess += OnLoginSuccess;
            AppCore.Instance.LoginFailed += OnLoginFailed;
            AppCore.Instance.UserNumbersListUpdated += HandleUserNumbersListUpdated;

            InitializeControls();

            var loginManager = LoginManager.Instance;

            // Because && short-circuits, RestoreCredentials runs only when auto-login is enabled.
            // Both must succeed before the progress bar appears and a login starts.
            if (loginManager.IsAutologinEnabled () && loginManager.RestoreCredentials ())
            {
                UiManager.Instance.ShowProgressBar(true);

                if (null != _username)
                {
                    _username.Text = loginManager.Username;
                }

                // When the backend is unreachable, CheckIfBackendReachable has already hidden the
                // progress bar and shown an alert, so nothing more happens here.
                if (CheckIfBackendReachable())
                {
                    AppCore.Instance.AutoLogin();
                }
            }
        }

        /// <summary>
        /// Returns true when AppCore reports the backend reachable. Otherwise it hides the progress
        /// bar its callers showed just before and tells the user there is no connection, so callers
        /// only need to skip the login call.
        /// </summary>
        private bool CheckIfBackendReachable()
        {
            bool isReachable = false;

            if (AppCore.Instance.IsBackendReachable())
            {
                isReachable = true;
            }
            else
            {
                UiManager.Instance.ShowProgressBar(false);

                string title = GetString(Resource.String.error_login_header);
                string alert = GetString(Resource.String.no_internet_connection_message_title);
                UiManager.Instance.ShowAlert(title, alert);
            }

            return isReachable;
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            AppCore.Instance.LoginSuccess -= OnLoginSuccess;
            AppCore.Instance.LoginFailed -= OnLoginFailed;
            AppCore.Instance.UserNumbersListUpdated -= HandleUserNumbersListUpdated;
        }


        private void InitializeControls()
        {
            _username = FindViewById<EditText>(Resource.Id.username);
			// The password field is kept in a local variable, which the login click handler below
			// captures.
			EditText password = FindViewById<EditText>(Resource.Id.password);
			_loginButton = FindViewById<Button>(Resource.Id.submitbutton);
			_forgotButton = FindViewById<Button>(Resource.Id.forgotbutton);
			_withoutAccountButton = FindViewById<Button>(Resource.Id.withoutAccountButton);

            if (null != _loginButton)
            {
                _loginButton.Click += (object sender, System.EventArgs e) =>
                {
                    if (null != _username && null != password)
                    {
                        // An empty username or password shows an alert before the progress bar is
                        // shown or the backend is contacted.
                        if (string.IsNullOrEmpty(_username.Text) ||
                            string.IsNullOrEmpty(password.Text))
                        {
                            string alertTitle = GetString(Resource.String.error_empty_credentails_title);
                            string alertDetails = GetString(Resource.String.error_empty_credentials_details);

                            UiManager.Instance.ShowAlert(alertTitle, alertDetails);
                        }
                        else
                        {
                            UiManager.Instance.ShowProgressBar(true);

                            if (CheckIfBackendReachable())
                            {
                                AppCore.Instance.Login(_username.Text, password.Text);
                            }
                        }
                    }
                };
            }

            if (null != _forgotButton)
            {
                _forgotButton.Click += (object sender, System.EventArgs e) =>
                {
                    ShowForgotActivity();
                    // Finishing removes the login screen, so it is not left beneath the screen
                    // just started. The sign-up button below does the same.
                    this.Finish();
                };
            }

            if (null != _withoutAccountButton)
            {
                _withoutAccountButton.Click += (object sender, System.EventArgs e) =>
                {
                    ShowSignUpActivity();
                    this.Finish();
                };
            }
        }

        /// <summary>
        /// Login success is only the first step. This activity leaves only on
        /// UserNumbersListUpdated, and the progress bar stays visible until then.
        /// </summary>
        public void OnLoginSuccess(object sender, System.EventArgs args)
        {
            AppCore.Instance.RequestPhoneNumbers();
        }

        public void OnLoginFailed(object sender, RequestFailedEventArgs args)
        {
            UiManager.Instance.ShowProgressBar(false);
			
            string error = GetString(Resource.String.error_login_header);
			string message = GetString(Resource.String.error_login_message);
			UiManager.Instance.ShowAlert(error, message);
        }

        /// <summary>
        /// Final step of a login: opens the main screen, finishes this one, then hides the progress
        /// bar.
        /// </summary>
        private void HandleUserNumbersListUpdated(object sender, System.EventArgs e)
        {
            ShowMainActivity();
            UiManager.Instance.ShowProgressBar(false);
        }


        private void ShowMainActivity()
		{
			Intent intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            UiManager.Instance.ShowActivity(intent);
            this.Finish();
		}

        private void ShowForgotActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(ForgotActivity));
            UiManager.Instance.ShowActivity(intent);
        }

        private void ShowSignUpActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(SignUpActivity));
            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// Back moves the whole task to the background instead of closing this activity.
        /// </summary>
        public override void OnBackPressed()
        {
            MoveTaskToBack(true);
        }
    }
}
