/*
 * Collects an e-mail, a password and the password entered again, and passes them to
 * AppCore.RegisterAccount with the progress bar shown. Either AccountRegisterSuccess or
 * AccountRegisterFailed then hides the bar and shows an alert; the failure alert shows the
 * description from the event args. The screen stays open after success, so the user goes on
 * through the "already" button, which opens login and closes this screen. Another button opens the
 * terms screen. The subscriptions made in OnCreate are removed in OnDestroy.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using TelteVio.Common;
using Android.Support.V7.App;
using System;
using Android.Content;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Default", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SignUpActivity : AppCompatActivity
    {
        private Button _alreadyButton;
        private Button _termsAndPolicyButton;
        private Button _signUpButton;

        private EditText _username;
        private EditText _password;
        private EditText _reenterPassword;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_sign_up);

            InitializeControls();

            // These subscriptions go to the long-lived AppCore singleton, so OnDestroy must remove
            // them to stop it from calling a destroyed activity.
            AppCore.Instance.AccountRegisterSuccess += AccountRegisterSuccessHandler;
            AppCore.Instance.AccountRegisterFailed += AccountRegisterFailedHandler;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppCore.Instance.AccountRegisterSuccess -= AccountRegisterSuccessHandler;
            AppCore.Instance.AccountRegisterFailed -= AccountRegisterFailedHandler;
        }

        private void InitializeControls()
        {
            _alreadyButton = FindViewById<Button>(Resource.Id.signupAlreadyButton);
            _termsAndPolicyButton = FindViewById<Button>(Resource.Id.signupTermsPolicyButton);
            _signUpButton = FindViewById<Button>(Resource.Id.signupSignupButton);
            _username = FindViewById<EditText>(Resource.Id.signupEmail);
            _password = FindViewById<EditText>(Resource.Id.loginPassword);
            _reenterPassword = FindViewById<EditText>(Resource.Id.signupReenterPassword);

            if (_alreadyButton != null)
            {
                _alreadyButton.Click += (object a, EventArgs c) =>
                {
                    ShowLoginActivity();
                    // Finishing after starting login keeps the sign-up screen off the back stack.
                    Finish();
                };
            }

            if (_termsAndPolicyButton != null)
            {
                _termsAndPolicyButton.Click += (object a, EventArgs c) =>
                {
                    ShowTermsPolicyActivity();
                };
            }

            if (_signUpButton != null)
            {
                _signUpButton.Click += (object a, EventArgs c) =>
                {
                    signUpButtonPressed();
                };
            }
        }

        public override void OnBackPressed()
        {
            // The back key sends the whole task to the background instead of closing this screen.
            MoveTaskToBack(true);
        }

        private void signUpButtonPressed()
        {
            UiManager.Instance.ShowProgressBar(true);
            // The three fields are not checked here; they go to RegisterAccount exactly as typed.
            // The progress bar stays up until one of the two result handlers hides it.
            AppCore.Instance.RegisterAccount(_username.Text, _password.Text, _reenterPassword.Text);
        }

        private void AccountRegisterSuccessHandler(object sender, EventArgs e)
        {
            UiManager.Instance.ShowProgressBar(false);

            UiManager.Instance.ShowAlert("Info", "Account was succefully registetred!\n Please try to login using your e-mail and password.");
        }

        private void AccountRegisterFailedHandler(object sender, RequestFailedEventArgs args)
        {
            UiManager.Instance.ShowProgressBar(false);

            // The alert text comes straight from the failure event's Description.
            UiManager.Instance.ShowAlert("Error", args.Description);
        }

        private void ShowLoginActivity()
        {
            var myIntent = new Intent(Application.Context, typeof(LoginActivity));
            UiManager.Instance.ShowActivity(myIntent);
        }

        private void ShowTermsPolicyActivity()
        {
            var myIntent = new Intent(Application.Context, typeof(TermsAndPolicyActivity));
            UiManager.Instance.ShowActivity(myIntent);
        }
    }
}
