/*
 * Lets the user change their password. It sends the current, new and confirmation values to
 * AppCore and shows a progress bar until AppCore reports the outcome through one of two events. On
 * success the screen closes. On failure the error type is mapped to a localized message and shown
 * in an alert. Both handlers are attached in OnCreate and detached in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using System;

namespace TelteVio.Droid.Activities
{
    /// <summary>
    /// StateHidden keeps the keyboard closed when the screen opens, and AdjustPan shifts the window
    /// so the focused field stays visible instead of resizing the layout.
    /// </summary>
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class ChangeMyPasswordActivity : BaseActivity
    {
        //controls
        Button _changePassword;
        EditText _currentPasswordText;
        EditText _newPasswordText;
        EditText _confirmNewPasswordText;

        #region lifecycle

        protected override int LayoutResource
        {
            get { return Resource.Layout.change_my_password_layout; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
              
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetToolbarTitle(GetString(Resource.String.change_my_password_title));
            InitializeControls();

            // The results arrive only through these events, so they must be attached before the
            // button can trigger a request.
            AppCore.Instance.ChangePasswordRequestSuccess += ChangePasswordRequestSuccessHandler;
            AppCore.Instance.ChangePasswordRequestFailed += ChangePasswordRequestFailedHandler;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            AppCore.Instance.ChangePasswordRequestSuccess -= ChangePasswordRequestSuccessHandler;
            AppCore.Instance.ChangePasswordRequestFailed -= ChangePasswordRequestFailedHandler;
        }

        /// <summary>
        /// Hides the progress bar shown by ChangePasswordButtonPressed, then closes the screen.
        /// </summary>
        void ChangePasswordRequestSuccessHandler(object sender, EventArgs e)
        {
            UiManager.Instance.ShowProgressBar(false);
            Finish();
        }

        /// <summary>
        /// Hides the progress bar and picks a message by error type: invalid old password, invalid
        /// new password and invalid confirmation each have their own string. Any other type gets
        /// the generic change-password error. The message is shown under the service-message title.
        /// </summary>
        void ChangePasswordRequestFailedHandler(object sender, RequestFailedEventArgs args)
        {
            UiManager.Instance.ShowProgressBar(false);
            string message;
            switch (args.ErrorType)
            {
                case ServiceRequestErrorType.ChangePasswordInvalidValueOldPaasword:
                    message = GetString(Resource.String.change_password_invalid_old_password);
                    break;

                case ServiceRequestErrorType.ChangePasswordInvalidValueNewPaasword:
                    message = GetString(Resource.String.change_password_invalid_new_password);
                    break;

                case ServiceRequestErrorType.InvalidValueConfirmPasword:
                    message = GetString(Resource.String.change_password_invalid_confirmation);
                    break;

                default:
                    message = GetString(Resource.String.change_password_error);
                    break;
            }

            string title = GetString(Resource.String.teltevio_service_message);
            UiManager.Instance.ShowAlert(title, message);
        }

        #endregion

        #region controls

        void InitializeControls()
        {
            _currentPasswordText = (EditText)FindViewById(Resource.Id.change_password_current_password_edittext);
            _newPasswordText = (EditText)FindViewById(Resource.Id.change_password_new_password_edittext);
            _confirmNewPasswordText = (EditText)FindViewById(Resource.Id.change_password_confirm_password_edittext);
            _changePassword = (Button)FindViewById(Resource.Id.change_password_button);

            if (_changePassword != null)
            {
                _changePassword.Click += (object a, EventArgs c) =>
                {
                    ChangePasswordButtonPressed();
                };
            }
        }

        /// <summary>
        /// The progress bar is shown first. The request goes out only when all three fields exist.
        /// </summary>
        void ChangePasswordButtonPressed()
        {
            UiManager.Instance.ShowProgressBar(true);
            if (_currentPasswordText != null && _newPasswordText != null && _confirmNewPasswordText != null)
            {
                // The three texts are passed as typed, with no local check that the new password
                // and its confirmation match.
                AppCore.Instance.ChangePassword(_currentPasswordText.Text, _newPasswordText.Text, _confirmNewPasswordText.Text);
            }
        }

        #endregion

        #region back

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            //back button of the toolbar is pressed
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);

        }

        /// <summary>
        /// Closes without sending anything.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
        }

        #endregion
    }
}
