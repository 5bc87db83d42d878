/*
 * Shows an outgoing call to the number passed in the "Number" intent extra. It displays the line
 * the call goes out on, the contact name or raw number, a photo or placeholder avatar, and the
 * in-call controls. OnCreate fills these views, wires the speaker, mute, keypad and hang-up
 * controls to AppCore, and sets window flags so the screen wakes and shows over the lock screen.
 * It then subscribes to AppCore's call events. When AppCore reports CallStatus.InProgress, a
 * one-second timer shows the elapsed time, and when the connection drops the activity finishes.
 * OnDestroy stops the timer and unsubscribes.
 */
using System;
using System.Timers;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using TelteVio.Common;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.ContactsManager;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class OutgoingCallActivity : AppCompatActivity
    {
        /// <summary>
        /// Holds the dialed number, or an empty string when the extra is absent, so the Update
        /// methods can test it with IsNullOrEmpty alone.
        /// </summary>
        private string _number;
        private Timer _callTimer;
        /// <summary>
        /// Counts seconds since the call went InProgress. StartTimer and StopTimer both reset it to
        /// 0.
        /// </summary>
        private int _callDuration;

        private TextView _numberText;
        private TextView _callStatusText;
        private ToggleButton _speakerButton;
        private ToggleButton _muteButton;
        private ImageButton _keypadButton;
        private ImageButton _endCallButton;

        private LinearLayout _hideKeyPad;
        private LinearLayout _keypadLayout;
        private TextView _keypadTextView;

        private LinearLayout _keypadButton1;
        private LinearLayout _keypadButton2;
        private LinearLayout _keypadButton3;
        private LinearLayout _keypadButton4;
        private LinearLayout _keypadButton5;
        private LinearLayout _keypadButton6;
        private LinearLayout _keypadButton7;
        private LinearLayout _keypadButton8;
        private LinearLayout _keypadButton9;
        private LinearLayout _keypadButtonStar;
        private LinearLayout _keypadButton0;
        private LinearLayout _keypadButtonPound;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_outgoing_call);

            _number = Intent.GetStringExtra("Number") ?? "";

            _callStatusText = FindViewById<TextView>(Resource.Id.callStatusText);
            if (_callStatusText != null)
                _callStatusText.Visibility = ViewStates.Visible;

            UpdateLineInfo();
            // UpdateNumberText, UpdateAvatarImage and UpdateDisplayPhoto each look up the same
            // number in ContactsManager on their own.
            UpdateNumberText();
            UpdateAvatarImage();
            UpdateDisplayPhoto();

            InitializeNavigationButtons();

            // KeepScreenOn keeps the display lit for the whole call. TurnScreenOn, ShowWhenLocked
            // and DismissKeyguard wake the device and put the call screen above the lock screen.
            Window.AddFlags(
                WindowManagerFlags.KeepScreenOn
                | WindowManagerFlags.DismissKeyguard
                | WindowManagerFlags.TurnScreenOn
                | WindowManagerFlags.ShowWhenLocked);

            // The subscriptions come last, after _callStatusText is found, because the status
            // handler starts the timer that writes to that view.
            AppCore.Instance.TwilioConnectionDisconnected += HandleTwilioConnectionDisconnected;
            AppCore.Instance.CallStatusUpdated += OnCallStatusUpdatedHandler;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Disposing the timer stops its Elapsed callbacks, so nothing keeps updating this
            // destroyed activity's views.
            StopTimer();
            AppCore.Instance.TwilioConnectionDisconnected -= HandleTwilioConnectionDisconnected;
            AppCore.Instance.CallStatusUpdated -= OnCallStatusUpdatedHandler;
        }

        /// <summary>
        /// Closes the call screen whenever AppCore reports that the connection has ended.
        /// </summary>
        void HandleTwilioConnectionDisconnected(object sender, EventArgs e)
        {
            Finish();
        }

        private void UpdateNumberText()
        {
            _numberText = FindViewById<TextView>(Resource.Id.numberText);
            if (_numberText != null)
            {
                var number = _number;
                if (!string.IsNullOrEmpty(number))
                {
                    // A number that matches a contact shows that contact's DisplayName; a number
                    // with no match is shown as dialed.
                    Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(number);
                    if (contact != null)
                    {
                        number = contact.DisplayName;
                    }
                    _numberText.Text = number;
                }
                else
                {
                    // With no number, the view becomes Invisible rather than Gone, so the layout
                    // keeps its space.
                    _numberText.Visibility = ViewStates.Invisible;
                }
            }
        }

        /// <summary>
        /// Both views start hidden, and at most one is shown. The placeholder avatar appears when
        /// the number has no contact or the contact has no PhotoId, and the contact's photo appears
        /// otherwise. With an empty number, both views stay hidden.
        /// </summary>
        private void UpdateAvatarImage()
        {
            var displayPhotoView = FindViewById<ImageView>(Resource.Id.displayPhotoView);
            var avatarView = FindViewById<ImageView>(Resource.Id.avatarView);
            if (displayPhotoView != null && avatarView != null)
            {
                displayPhotoView.Visibility = ViewStates.Invisible;
                avatarView.Visibility = ViewStates.Invisible;

                var number = _number;
                if (!string.IsNullOrEmpty(number))
                {
                    Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(number);
                    if (contact != null)
                    {
                        if (contact.PhotoId == null)
                        {
                            avatarView.SetImageResource(Resource.Drawable.ic_contact_picture_holo_dark);
                            avatarView.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            var photoUri = ContactsManager.Instance.ContactPhotoUri(contact);
                            displayPhotoView.SetImageURI(photoUri);
                            displayPhotoView.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        avatarView.SetImageResource(Resource.Drawable.ic_contact_picture_holo_dark);
                        avatarView.Visibility = ViewStates.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the large background photo from the contact's photo URI, without checking PhotoId.
        /// When there is no number or no matching contact, the view is left untouched.
        /// </summary>
        private void UpdateDisplayPhoto()
        {
            var callDisplayPhoto = FindViewById<ImageView>(Resource.Id.callDisplayPhoto);
            if (callDisplayPhoto != null)
            {
                var number = _number;
                if (!string.IsNullOrEmpty(number))
                {
                    Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(number);
                    if (contact != null)
                    {
                        var photoUri = ContactsManager.Instance.ContactPhotoUri(contact);
                        callDisplayPhoto.SetImageURI(photoUri);
                    }
                }
            }
        }

        /// <summary>
        /// Shows which of the user's numbers carries the call: AppCore's active number, replaced by
        /// its FriendlyName when one is set. When number info exists, the layout is tinted with the
        /// text color LineColorsUtils maps from ColorId. Without info, the raw number is shown and
        /// the background is left as it is. With no active number, the whole layout is hidden.
        /// </summary>
        private void UpdateLineInfo()
        {
            var callLineInfoLayout = FindViewById<LinearLayout>(Resource.Id.callLineInfo);
            var callLineInfo = FindViewById<TextView>(Resource.Id.callLineInfoText);
            if (callLineInfoLayout != null && callLineInfo != null)
            {
                var myNumber = AppCore.Instance.GetActiveNumber();
                if (!string.IsNullOrEmpty(myNumber))
                {
                    var info = AppCore.Instance.GetNumberInfo(myNumber);
                    if (info != null)
                    {
                        var friendlyName = info.FriendlyName;
                        if (!string.IsNullOrEmpty(friendlyName))
                        {
                            myNumber = friendlyName;
                        }
                        var colorId = info.ColorId;
                        var textId = LineColorsUtils.Instance.TextColorId(colorId);
                        // ContextCompat.GetColor turns the color resource id into an ARGB int,
                        // which is wrapped in Color for SetBackgroundColor.
                        Color color = new Color(ContextCompat.GetColor(this, textId));
                        callLineInfoLayout.SetBackgroundColor(color);
                    }
                    // string.Format fills the first placeholder of the call_line_info text with
                    // the friendly name or the number.
                    var text = string.Format(GetString(Resource.String.call_line_info), myNumber);
                    callLineInfo.Text = text;
                }
                else
                {
                    callLineInfoLayout.Visibility = ViewStates.Invisible;
                }
            }
        }

        private void InitializeNavigationButtons()
        {
            _keypadLayout = FindViewById<LinearLayout>(Resource.Id.callCompoundButtonsKeypadLayout);
            _keypadTextView = FindViewById<TextView>(Resource.Id.callKeypadDigitTextView);
            _speakerButton = FindViewById<ToggleButton>(Resource.Id.callNavigationSpeakerButton);
            _muteButton = FindViewById<ToggleButton>(Resource.Id.callNavigationMuteButton);
            _keypadButton = FindViewById<ImageButton>(Resource.Id.callNavigationKeypadButton);
            _endCallButton = FindViewById<ImageButton>(Resource.Id.callEndCallButton);

            // The keypad is labeled and wired first and only then hidden, so the keypad button can
            // later just make it visible.
            InitializeKeyPad();
            ShowKeyPad(false);
            HandleNavigationButtonsClicks();
        }

        private void ShowKeyPad(bool show)
        {
            if (_keypadLayout != null)
            {
                if (show)
                {
                    _keypadLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Invisible rather than Gone keeps the keypad's space in the layout while it
                    // is hidden.
                    _keypadLayout.Visibility = ViewStates.Invisible;
                }
            }
        }

        private void InitializeKeyPad()
        {
            _hideKeyPad = FindViewById<LinearLayout>(Resource.Id.hideKeypadLayout);

            _keypadButton1 = FindViewById<LinearLayout>(Resource.Id.button1);
            _keypadButton2 = FindViewById<LinearLayout>(Resource.Id.button2);
            _keypadButton3 = FindViewById<LinearLayout>(Resource.Id.button3);
            _keypadButton4 = FindViewById<LinearLayout>(Resource.Id.button4);
            _keypadButton5 = FindViewById<LinearLayout>(Resource.Id.button5);
            _keypadButton6 = FindViewById<LinearLayout>(Resource.Id.button6);
            _keypadButton7 = FindViewById<LinearLayout>(Resource.Id.button7);
            _keypadButton8 = FindViewById<LinearLayout>(Resource.Id.button8);
            _keypadButton9 = FindViewById<LinearLayout>(Resource.Id.button9);
            _keypadButtonStar = FindViewById<LinearLayout>(Resource.Id.buttonStar);
            _keypadButton0 = FindViewById<LinearLayout>(Resource.Id.button0);
            _keypadButtonPound = FindViewById<LinearLayout>(Resource.Id.buttonPound);

            FillContentDialButtons();
            HandleKeyPadButtonsClicks();
        }

        private void HandleKeyPadButtonsClicks()
        {
            if (_hideKeyPad != null)
            {
                // The hide row only hides the keypad. Digits already typed stay in
                // _keypadTextView.
                _hideKeyPad.Click += (object a, EventArgs c) => 
                {
                    ShowKeyPad(false);
                };
            }

            if (_keypadButton1 != null)
            {
                _keypadButton1.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_one);
                };
            }

            if (_keypadButton2 != null)
            {
                _keypadButton2.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_two);
                };
            }

            if (_keypadButton3 != null)
            {
                _keypadButton3.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_three);
                };
            }

            if (_keypadButton4 != null)
            {
                _keypadButton4.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_four);
                };
            }

            if (_keypadButton5 != null)
            {
                _keypadButton5.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_five);
                };
            }

            if (_keypadButton6 != null)
            {
                _keypadButton6.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_six);
                };
            }

            if (_keypadButton7 != null)
            {
                _keypadButton7.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_seven);
                };
            }

            if (_keypadButton8 != null)
            {
                _keypadButton8.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_eight);
                };
            }

            if (_keypadButton9 != null)
            {
                _keypadButton9.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_nine);
                };
            }

            if (_keypadButtonStar != null)
            {
                _keypadButtonStar.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_star);
                };
            }

            if (_keypadButton0 != null)
            {
                _keypadButton0.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_zero);
                };

                // A long press on 0 enters and sends the plus symbol, which matches the "+" label
                // FillContentDialButtons gives that key.
                _keypadButton0.LongClick += (object a, View.LongClickEventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_plus);
                };
            }

            if (_keypadButtonPound != null)
            {
                _keypadButtonPound.Click += (object a, EventArgs c) =>
                {
                    AppendSymbol(Resource.String.key_pound);
                };
            }
        }

        /// <summary>
        /// Resolves the resource id to its text once, so the symbol shown on screen and the symbol
        /// sent are the same string. For example, pressing 5 appends the key_five text to the view
        /// and passes that same text to TwilioSendDigits.
        /// </summary>
        private void AppendSymbol(int symbolId)
        {
            string symbol = GetString(symbolId);
            if (_keypadTextView != null)
            {
                _keypadTextView.Append(symbol);
            }
            // The digit is sent even if the digit view is missing.
            AppCore.Instance.TwilioSendDigits(symbol);
        }

        /// <summary>
        /// Gives each key a large first label for the digit and, except for key 1, a second label
        /// from the paired resource. Key 0's second label is the plus symbol used by its long
        /// press.
        /// </summary>
        private void FillContentDialButtons()
        {
            FillDialImageButton(_keypadButton1, Resource.String.key_one);
            FillDialTextButton(_keypadButton2, Resource.String.key_two, Resource.String.key_two_content);
            FillDialTextButton(_keypadButton3, Resource.String.key_three, Resource.String.key_three_content);
            FillDialTextButton(_keypadButton4, Resource.String.key_four, Resource.String.key_four_content);
            FillDialTextButton(_keypadButton5, Resource.String.key_five, Resource.String.key_five_content);
            FillDialTextButton(_keypadButton6, Resource.String.key_six, Resource.String.key_six_content);
            FillDialTextButton(_keypadButton7, Resource.String.key_seven, Resource.String.key_seven_content);
            FillDialTextButton(_keypadButton8, Resource.String.key_eight, Resource.String.key_eght_content);
            FillDialTextButton(_keypadButton9, Resource.String.key_nine, Resource.String.key_nine_content);
            FillDialTextButton(_keypadButtonStar, Resource.String.key_star, Resource.String.key_star_content);
            FillDialTextButton(_keypadButton0, Resource.String.key_zero, Resource.String.key_plus);
            FillDialTextButton(_keypadButtonPound, Resource.String.key_pound, Resource.String.key_star_content);
        }

        private void FillDialImageButton(LinearLayout rLayoutButton, int firstTextId)
        {
            // The null-conditional calls skip keys whose layout or label view is missing, without
            // failing.
            TextView firstText = rLayoutButton?.FindViewById<TextView>(Resource.Id.firstTextKey);
            firstText?.SetText(firstTextId);
        }

        private void FillDialTextButton(LinearLayout rLayoutButton, int firstTextId, int secondTextId)
        {
            TextView firstText = rLayoutButton?.FindViewById<TextView>(Resource.Id.firstTextKey);
            TextView secondText = rLayoutButton?.FindViewById<TextView>(Resource.Id.secondTextKey);

            firstText?.SetText(firstTextId);
            secondText?.SetText(secondTextId);
        }

        private void HandleNavigationButtonsClicks()
        {
            if (_speakerButton != null)
            {
                // Both toggles are reset to off, and that state is pushed to AppCore before the
                // clicks are wired, so each call screen starts with the speaker off and the
                // microphone live.
                _speakerButton.Checked = false;
                AppCore.Instance.SetSpeakerEnabled(_speakerButton.Checked);
                _speakerButton.Click += (object o, EventArgs e) =>
                {
                    // Click fires after ToggleButton has already flipped Checked, so AppCore
                    // receives the new state.
                    AppCore.Instance.SetSpeakerEnabled(_speakerButton.Checked);
                };
            }

            if (_muteButton != null)
            {
                _muteButton.Checked = false;
                AppCore.Instance.TwilioSetMicrophoneMuted(_muteButton.Checked);
                _muteButton.Click += (object o, EventArgs e) =>
                {
                    AppCore.Instance.TwilioSetMicrophoneMuted(_muteButton.Checked);
                };
            }

            if (_keypadButton != null)
            {
                _keypadButton.Click += (object o, EventArgs e) =>
                {
                    ShowKeyPad(true);
                };
            }

            if (_endCallButton != null)
            {
                _endCallButton.Click += (object a, EventArgs c) =>
                {
                    // The call is disconnected and the screen is closed right away, without
                    // waiting for the disconnect event.
                    AppCore.Instance.TwilioDisconnect();
                    Finish();
                };
            }
        }

        /// <summary>
        /// This empty override makes the back key do nothing, so the call screen closes only by
        /// hanging up or when the connection ends.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        private void OnCallStatusUpdatedHandler(object sender, CallStatusUpdateEventArgs args)
        {
            // Only InProgress starts the timer; any other status leaves the status text unchanged.
            if (args != null && args.Status == CallStatus.InProgress)
            {
                StartTimer();
            }
        }

        private void StartTimer()
        {
            _callDuration = 0;
            // System.Timers.Timer raises Elapsed every 1000 ms on a thread-pool thread.
            _callTimer = new Timer(1000);
            if (_callTimer != null)
            {
                _callTimer.Elapsed += _callTimer_Elapsed;
                _callTimer.Start();
            }
        }

        void _callTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Android views may only be touched on the UI thread, so each tick is posted there.
            // The counter is also incremented only on that thread.
            RunOnUiThread(() => { 
                UpdateTimer();
            });
        }

        private void UpdateTimer()
        {
            _callDuration++;
            if (_callStatusText != null)
            {
                // For example, after 75 ticks, TimeSpan.FromSeconds(75).ToString() shows
                // "00:01:15".
                _callStatusText.Text = TimeSpan.FromSeconds(_callDuration).ToString();
            }
        }

        private void StopTimer()
        {
            _callDuration = 0;
            if (_callTimer != null)
            {
                _callTimer.Dispose();
                _callTimer = null;
            }
        }
	}
}
