/*
 * Shows and edits the settings of one phone number, named by the "Number" intent extra, and lets
 * the user release that number. OnCreate builds _currentNumberInfo from AppCore's record,
 * subscribes to AppCore's release result events, and then InitializeControls finds the views,
 * applies defaults, loads the stored values, shows capability icons and only then attaches event
 * handlers. Saving writes the control states back into _currentNumberInfo, passes it to
 * AppCore.UpdateNumberSettings and finishes. Back and Home finish without saving. Releasing asks
 * for confirmation, shows a progress bar and waits for AppCore's NumberReleased or
 * ReleasePhoneNumberFailed event to hide it.
 */
namespace TelteVio.Droid.Activities
{
    using System;
    using Android.App;
    using Android.Widget;
    using Android.Support.V4.Content;
    using Android.OS;
    using Android.Support.V7.App;
    using Android.Graphics;
    using Android.Text;
    using Android.Content;
    using Android.Content.PM;
    using Android.Views;
    using Common;

    /// <summary>
    /// The screen is locked to portrait. AdjustPan pans the window instead of resizing it when the
    /// keyboard opens, and StateHidden keeps the keyboard closed when the screen first appears.
    /// </summary>
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class NumberSettingsActivity : BaseActivity
    {
        #region Member
        /// <summary>
        /// Settings object built from AppCore's record for _number. UpdateSettingsContent reads it
        /// into the controls, and SaveSettings writes the controls back into it before handing it
        /// to AppCore.
        /// </summary>
        NumbersListEventArgs _currentNumberInfo;

        RadioGroup _numberDescriptionColorRadioGroup;
        RadioGroup _numberDescriptionIconRadioGroup;
        EditText _descriptionNameEditText;
        ImageButton _clearButton;
        ToggleButton _acceptIncomingCalls;
        ToggleButton _automaticRenewal;
        ToggleButton _defaultNumber;
        protected Button _deleteNumberButton;
        Button _saveSettingsButton;

        /// <summary>
        /// Phone number from the intent extra, or an empty string when the extra or intent is
        /// missing. It is the lookup key for both GetNumberInfo calls and is also the toolbar
        /// title.
        /// </summary>
        string _number;
        #endregion

        #region Override
        /// <summary>
        /// Layout that this activity exposes to BaseActivity. Every FindViewById lookup below
        /// expects its ids to exist in this layout.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.Activity_NumberSettings;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Enable back navi
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Get data from intent
            _number = Intent?.GetStringExtra("Number") ?? "";

            // The record is fetched once here. Edits go into this object, and nothing is stored
            // until SaveSettings passes it to AppCore.
            _currentNumberInfo = new NumbersListEventArgs(AppCore.Instance.GetNumberInfo(_number));

            // Removed in OnDestroy, so replies only reach this activity while it exists.
            AppCore.Instance.NumberReleased += OnNumberReleased;
            AppCore.Instance.ReleasePhoneNumberFailed += ReleasePhoneNumberFailed;

            // Set toolbar title
            SetToolbarTitle(_number);

            // Runs after the layout is set up by base.OnCreate, because every FindViewById lookup
            // inside it depends on that layout.
            InitializeControls();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The AppCore singleton outlives this activity. Without unsubscribing, it would keep
            // this instance reachable and could call Finish or show alerts for a destroyed screen.
            AppCore.Instance.NumberReleased -= OnNumberReleased;
            AppCore.Instance.ReleasePhoneNumberFailed -= ReleasePhoneNumberFailed;
        }
        #endregion

        #region Private
        void InitializeControls()
        {
            _numberDescriptionColorRadioGroup = FindViewById<RadioGroup>(Resource.Id.numberSettings_numberDescriptionColors);
            _numberDescriptionIconRadioGroup = FindViewById<RadioGroup>(Resource.Id.numberSettings_iconSettingsContainer);
            _descriptionNameEditText = FindViewById<EditText>(Resource.Id.numberSettings_numberDescriptionEditText);
            _clearButton = FindViewById<ImageButton>(Resource.Id.numberSettings_clearButton);
            _acceptIncomingCalls = FindViewById<ToggleButton>(Resource.Id.numberSettings_AcceptIncomingCalls);
            _automaticRenewal = FindViewById<ToggleButton>(Resource.Id.numberSettings_AutomaticRenewal);
            _defaultNumber = FindViewById<ToggleButton>(Resource.Id.numberSettings_DefaultNumber);

            // When this number is already the default, the toggle is disabled so the user cannot
            // clear the only default from this screen.
            var defaultNumberSetting = AppCore.Instance.GetDefaultNumberInfo();
            if (defaultNumberSetting != null)
            {
                bool isDefault = defaultNumberSetting.PhoneNumber == _currentNumberInfo.PhoneNumber;
                if (isDefault)
                {
                    _defaultNumber.Enabled = false;
                }
            }

            _deleteNumberButton = FindViewById<Button>(Resource.Id.numberSettings_DeleteNumberButton);
            _saveSettingsButton = FindViewById<Button>(Resource.Id.numberSettings_SaveButton);

            // Order matters. DefaultSettings gives a baseline, UpdateSettingsContent overwrites it
            // with stored values, and HandleControls attaches handlers afterwards. Because of
            // that, setting these states in code does not fire the default-number confirmation
            // dialog or the color handler. UpdateSaveSettingsButton runs last so the button
            // reflects the loaded name.
            DefaultSettings();
            UpdateSettingsContent();
            UpdatedCapabilities(_number);
            HandleControls();
            UpdateSaveSettingsButton();
        }

        /// <summary>
        /// Save is enabled only when the description is non-empty. For example, an empty name
        /// disables it and typing "Work" enables it, so the Save button can never store an empty
        /// friendly name.
        /// </summary>
        void UpdateSaveSettingsButton()
        {
            if (_saveSettingsButton != null && _descriptionNameEditText != null)
            {
                string descriptionText = _descriptionNameEditText.Text;
                if (string.IsNullOrEmpty(descriptionText))
                {
                    _saveSettingsButton.Enabled = false;
                    return;
                }
                _saveSettingsButton.Enabled = true;
            }
        }

        void HandleControls()
        {
            if (_numberDescriptionColorRadioGroup != null)
            {
                // Picking a color recolors every icon button and the name text. e.CheckedId is a
                // view id, and LineColorsUtils converts it to the color id that the helper methods
                // take.
                _numberDescriptionColorRadioGroup.CheckedChange += (sender, e) =>
                {
                    // Set current color to number description icons
                    var colorId = LineColorsUtils.Instance.ColorId(e.CheckedId);
                    UpdatedNumberDescriptionIconRadioGroupColor(colorId);

                    // Set current color to number description name (edit text)
                    UpdatedNumberDescriptionNameTextColor(colorId);
                };
            }

            if (_clearButton != null)
            {
                _clearButton.Click += (a, c) =>
                {
                    ClearDescriptionNameEditText();
                };
            }

            if (_deleteNumberButton != null)
            {
                _deleteNumberButton.Click += OnDeleteNumberButtonClicked;
            }

            if (_saveSettingsButton != null)
            {
                // Saving always closes the screen. Leaving by Back or Home does not save, so those
                // paths discard edits.
                _saveSettingsButton.Click += (a, c) =>
                {
                    SaveSettings();

                    Finish();
                };
            }

            if (_descriptionNameEditText != null)
            {
                // Re-evaluated on every edit, including the programmatic clear from the clear
                // button.
                _descriptionNameEditText.TextChanged += (a, c) => UpdateSaveSettingsButton();
            }

            if (_defaultNumber != null)
            {
                _defaultNumber.CheckedChange += DefaultNumberCheckedChange;
            }
        }

        void OnDeleteNumberButtonClicked(object sender, EventArgs e)
        {
            // Builds a yes/no dialog with the number formatted into the message template. Only Yes
            // starts the release.
            var alert = new Android.App.AlertDialog.Builder(this);
            if (alert != null)
            {
                string msg = GetString(Resource.String.alert_release_number);
                string alertMsg = string.Format(msg, _currentNumberInfo.PhoneNumber);
                alert.SetTitle("");
                alert.SetMessage(alertMsg);
                alert.SetPositiveButton(GetString(Resource.String.YesActionLabel), (senderAlert, margs) =>
                {
                    // The progress bar stays visible until OnNumberReleased or
                    // ReleasePhoneNumberFailed hides it. Those handlers run only while this
                    // activity is subscribed.
                    UiManager.Instance.ShowProgressBar(true);

                    AppCore.Instance.ReleaseTwilioPhoneNumber(_currentNumberInfo.PhoneNumber);
                });
                alert.SetNegativeButton(GetString(Resource.String.NoActionLabel), (senderAlert, margs) =>
                {
                });
                // The dialog is shown on the UI thread.
                RunOnUiThread(() =>
                {
                    alert.Show();
                });
            }
        }

        /// <summary>
        /// On success the number list is requested again from AppCore and the screen closes,
        /// because the number it shows no longer exists.
        /// </summary>
        void OnNumberReleased(object sender, string number)
        {
            UiManager.Instance.ShowProgressBar(false);

            AppCore.Instance.RequestPhoneNumbers();

            Finish();
        }

        /// <summary>
        /// On failure the screen stays open with an error alert, so the user can try again.
        /// </summary>
        void ReleasePhoneNumberFailed(object sender, RequestFailedEventArgs e)
        {
            UiManager.Instance.ShowProgressBar(false);

            string title = GetString(Resource.String.alert_error_alert_title);
            string description = GetString(Resource.String.alert_request_phone_numbers_failed);
            UiManager.Instance.ShowAlert(title, description);
        }

        /// <summary>
        /// Asks for confirmation only when another number is currently the default and the toggle
        /// was just turned on. Turning it off, or turning it on for the current default, shows no
        /// dialog.
        /// </summary>
        void DefaultNumberCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs args)
        {
            var defaultNumberSetting = AppCore.Instance.GetDefaultNumberInfo();
            if (defaultNumberSetting != null)
            {
                bool notDefault = defaultNumberSetting.PhoneNumber != _currentNumberInfo.PhoneNumber;
                if (notDefault && args.IsChecked)
                {
                    var alert = new Android.App.AlertDialog.Builder(this);
                    if (alert != null)
                    {
                        string title = GetString(Resource.String.alert_change_default_number);
                        // The message names the current default number, the one this choice would
                        // replace.
                        string alertMsg = string.Format(GetString(Resource.String.alert_change_default_number_to), defaultNumberSetting.PhoneNumber);
                        alert.SetTitle(title);
                        alert.SetMessage(alertMsg);
                        // Accepting leaves the toggle checked, so a later SaveSettings records
                        // DefaultNumber as true.
                        alert.SetPositiveButton(GetString(Resource.String.YesActionLabel), (senderAlert, margs) =>
                        {

                        });
                        alert.SetNegativeButton(GetString(Resource.String.NoActionLabel), (senderAlert, margs) =>
                        {
                            // Declining sets the toggle back to unchecked. That fires this handler
                            // again with IsChecked false, which fails the check above, so no
                            // second dialog appears.
                            if (_defaultNumber != null)
                            {
                                _defaultNumber.Checked = false;
                            }
                        });
                        RunOnUiThread(() =>
                        {
                            alert.Show();
                        });
                    }
                }
            }
        }

        void ClearDescriptionNameEditText()
        {
            if (_descriptionNameEditText != null)
            {
                var text = _descriptionNameEditText.Text;
                if (text != null && text.Length > 0)
                {
                    // string.Remove(0) drops everything from index 0 to the end. For example,
                    // "Home" becomes "", and the resulting TextChanged disables the Save button.
                    _descriptionNameEditText.Text = text.Remove(0);
                }
            }
        }

        void UpdatedNumberDescriptionIconRadioGroupColor(int colorId)
        {
            if (_numberDescriptionIconRadioGroup != null)
            {
                // Gives every RadioButton child the same background for the chosen color. Children
                // that are not RadioButtons are skipped.
                int numColumns = _numberDescriptionIconRadioGroup.ChildCount;
                for (int column = 0; column < numColumns; column++)
                {
                    var radioButton = _numberDescriptionIconRadioGroup.GetChildAt(column) as RadioButton;
                    if (radioButton != null)
                    {
                        int drawableId = LineColorsUtils.Instance.BackgroundId(colorId);
                        radioButton.SetBackgroundResource(drawableId);
                    }
                }
            }
        }

        void UpdatedNumberDescriptionNameTextColor(int colorId)
        {
            if (_descriptionNameEditText != null)
            {
                int resColorId = LineColorsUtils.Instance.TextColorId(colorId);
                // ContextCompat.GetColor resolves the color resource to an ARGB int, and Color
                // wraps it for SetTextColor.
                Color currentColor = new Color(ContextCompat.GetColor(this, resColorId));
                _descriptionNameEditText.SetTextColor(currentColor);
            }
        }

        /// <summary>
        /// Re-reads the record by number. Icons and label colors change only for capabilities that
        /// are true. A false capability, or a missing record or capabilities object, leaves the
        /// layout's own appearance.
        /// </summary>
        void UpdatedCapabilities(string number)
        {
            var numberData = AppCore.Instance.GetNumberInfo(number);
            if (numberData != null)
            {
                var capabilities = numberData.Capabilities;
                if (capabilities != null)
                {
                    bool voiceCapability = capabilities.Voice;
                    bool smsCapability = capabilities.SMS;
                    bool mmsCapability = capabilities.MMS;

                    var numberCapabilities = FindViewById<ImageView>(Resource.Id.numberSettings_NumberCapabilitiesIcon);
                    if (numberCapabilities != null)
                    {
                        if (voiceCapability)
                        {
                            numberCapabilities.SetImageResource(Resource.Drawable.do_voice);
                        }
                    }
                    var smsCapabilities = FindViewById<ImageView>(Resource.Id.numberSettings_SMSCapabilitiesIcon);
                    if (smsCapabilities != null)
                    {
                        if (smsCapability)
                        {
                            smsCapabilities.SetImageResource(Resource.Drawable.do_sms);
                        }
                    }
                    var mmsCapabilities = FindViewById<ImageView>(Resource.Id.numberSettings_MMSCapabilitiesIcon);
                    if (mmsCapabilities != null)
                    {
                        if (mmsCapability)
                        {
                            mmsCapabilities.SetImageResource(Resource.Drawable.do_mms);
                        }
                    }
                    var numberCapabilitiesText = FindViewById<TextView>(Resource.Id.numberSettings_NumberCapabilitiesDescription);
                    if (numberCapabilitiesText != null)
                    {
                        if (voiceCapability)
                        {
                            Color color = new Color(ContextCompat.GetColor(this, Resource.Color.default_line_color));
                            numberCapabilitiesText.SetTextColor(color);
                        }
                    }
                    var smsCapabilitiesText = FindViewById<TextView>(Resource.Id.numberSettings_SMSCapabilitiesDescription);
                    if (smsCapabilitiesText != null)
                    {
                        if (smsCapability)
                        {
                            Color color = new Color(ContextCompat.GetColor(this, Resource.Color.default_line_color));
                            smsCapabilitiesText.SetTextColor(color);
                        }
                    }
                    var mmsCapabilitiesText = FindViewById<TextView>(Resource.Id.numberSettings_MMSCapabilitiesDescription);
                    if (mmsCapabilitiesText != null)
                    {
                        if (mmsCapability)
                        {
                            Color color = new Color(ContextCompat.GetColor(this, Resource.Color.default_line_color));
                            mmsCapabilitiesText.SetTextColor(color);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Baseline state: first color and first icon selected, color index 0 applied, and both
        /// calls and renewal toggles on. UpdateSettingsContent later overwrites these wherever a
        /// stored value and a matching child exist.
        /// </summary>
        void DefaultSettings()
        {
            if (_numberDescriptionColorRadioGroup != null)
            {
                var radioButtonBackgroundColor = _numberDescriptionColorRadioGroup.GetChildAt(0) as RadioButton;
                if (radioButtonBackgroundColor != null)
                {
                    radioButtonBackgroundColor.Checked = true;
                }

                int defaultNumberColorId = 0;
                UpdatedNumberDescriptionIconRadioGroupColor(defaultNumberColorId);
                UpdatedNumberDescriptionNameTextColor(defaultNumberColorId);
            }

            if (_numberDescriptionIconRadioGroup != null)
            {
                var radioButtonBackgroundIcon = _numberDescriptionIconRadioGroup.GetChildAt(0) as RadioButton;
                if (radioButtonBackgroundIcon != null)
                {
                    radioButtonBackgroundIcon.Checked = true;
                }
            }

            if (_acceptIncomingCalls != null)
            {
                _acceptIncomingCalls.Checked = true;
            }

            if (_automaticRenewal != null)
            {
                _automaticRenewal.Checked = true;
            }

            if (_defaultNumber != null)
            {
                // Default-number toggle baseline from the number count. For example, with 1 number
                // it is checked, and with 3 numbers it is unchecked.
                if (AppCore.Instance.GetNumbersCount() > 1)
                {
                    _defaultNumber.Checked = false;
                } else
                {
                    _defaultNumber.Checked = true;
                }               
            }
        }
        
        void UpdateSettingsContent()
        {
            if (_currentNumberInfo != null)
            {
                string name = _currentNumberInfo.FriendlyName;
                int colorId = _currentNumberInfo.ColorId;
                int iconId = _currentNumberInfo.IconId;
                bool allowIncomingCalls = _currentNumberInfo.AllowIncomingCalls;
                bool allowAutomaticRenewal = _currentNumberInfo.AutomaticRenewal;
                bool defaultNumber = _currentNumberInfo.DefaultNumber;

                // This is the same view as _descriptionNameEditText. A null stored name leaves
                // whatever text the field already has.
                var phoneNumberDescription = FindViewById<EditText>(Resource.Id.numberSettings_numberDescriptionEditText);
                if (name != null)
                {
                    phoneNumberDescription.Text = name;
                }

                if (_numberDescriptionColorRadioGroup != null)
                {
                    // ColorId is a child position, as written by SaveSettings through
                    // IndexOfChild. For example, a stored 2 selects the third child. An index with
                    // no RadioButton returns null and keeps the default selection.
                    var radioButtonBackgroundColor = _numberDescriptionColorRadioGroup.GetChildAt(colorId) as RadioButton;
                    if (radioButtonBackgroundColor != null)
                    {
                        radioButtonBackgroundColor.Checked = true;
                    }
                }

                if (_numberDescriptionIconRadioGroup != null)
                {
                    var radioButtonBackgroundIcon = _numberDescriptionIconRadioGroup.GetChildAt(iconId) as RadioButton;
                    if (radioButtonBackgroundIcon != null)
                    {
                        radioButtonBackgroundIcon.Checked = true;
                        // Icons are recolored only when a stored icon button exists. The name text
                        // color is applied separately below.
                        UpdatedNumberDescriptionIconRadioGroupColor(colorId);
                    }
                }

                if (_descriptionNameEditText != null)
                {
                    UpdatedNumberDescriptionNameTextColor(colorId);
                }

                if (_acceptIncomingCalls != null)
                {
                    _acceptIncomingCalls.Checked = allowIncomingCalls;
                }

                if (_automaticRenewal != null)
                {
                    _automaticRenewal.Checked = allowAutomaticRenewal;
                }

                if (_defaultNumber != null)
                {
                    _defaultNumber.Checked = defaultNumber;
                }
            }
        }

        void SaveSettings()
        {
            if (_currentNumberInfo != null)
            {
                var phoneNumberDescription = FindViewById<EditText>(Resource.Id.numberSettings_numberDescriptionEditText);
                // Stored as typed. The Save button is disabled while this text is empty.
                _currentNumberInfo.FriendlyName = phoneNumberDescription?.Text;

                if (_numberDescriptionColorRadioGroup != null)
                {
                    // CheckedRadioButtonId is -1 when nothing is checked. FindViewById then
                    // returns null, and the previous ColorId is kept.
                    int radiobuttonid = _numberDescriptionColorRadioGroup.CheckedRadioButtonId;
                    var radiobutton = FindViewById<RadioButton>(radiobuttonid);
                    if (radiobutton != null)
                    {
                        // Stores the position, not the view id, so UpdateSettingsContent can
                        // reselect it with GetChildAt. For example, the third button stores 2.
                        int index = _numberDescriptionColorRadioGroup.IndexOfChild(radiobutton);
                        _currentNumberInfo.ColorId = index;
                    }
                }

                if (_numberDescriptionIconRadioGroup != null)
                {
                    int radiobuttonid = _numberDescriptionIconRadioGroup.CheckedRadioButtonId;
                    var radiobutton = FindViewById<RadioButton>(radiobuttonid);
                    if (radiobutton != null)
                    {
                        int index = _numberDescriptionIconRadioGroup.IndexOfChild(radiobutton);
                        _currentNumberInfo.IconId = index;
                    }
                }

                if (_acceptIncomingCalls != null)
                {
                    _currentNumberInfo.AllowIncomingCalls = _acceptIncomingCalls.Checked;
                }

                if (_automaticRenewal != null)
                {
                    _currentNumberInfo.AutomaticRenewal = _automaticRenewal.Checked;
                }

                if (_defaultNumber != null)
                {
                    _currentNumberInfo.DefaultNumber = _defaultNumber.Checked;
                }

                // AppCore receives the same object that was loaded in OnCreate, now holding the
                // edited values.
                AppCore.Instance.UpdateNumberSettings(_currentNumberInfo);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            switch (id)
            {
                // The up arrow enabled in OnCreate. It closes the screen without saving, the same
                // as Back.
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
                default:
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Closes directly, like the up arrow, and unsaved edits are dropped.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
        }
        #endregion
    }
}
