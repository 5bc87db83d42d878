/*
 * Builds the account settings screen: it shows the login name, the account balance and the user's
 * phone numbers, offers toggles for auto login and mobile data, and opens the password, country
 * and purchase screens. OnCreate binds the views and wires their clicks. It then sets both toggles
 * to off and overwrites them with the stored settings. Finally it subscribes to AppCore balance
 * updates before requesting the balance, so the balance text is filled whenever the update event
 * arrives. The numbers table is rebuilt on every resume. Save writes the toggles back and closes;
 * back and up close without saving.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using TelteVio.Droid.Classes.ContactsManager;
using TelteVio.Portable;
using System;
using System.Collections.Generic;

namespace TelteVio.Droid.Activities
{
    /// <summary>
    /// Portrait-only screen. The activity also serves as the click listener for every number row it
    /// inflates.
    /// </summary>
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AccountSettingsActivity : BaseActivity, View.IOnClickListener
    {
        //controls
        Button _changeMyPasswordTextButton;
        Button _saveSettingsButton;
        TextView _loginTextView;
        TextView _accountBalanceTextView;
        /// <summary>
        /// Holds one inflated row per phone number. UpdateMyNumbersList clears and refills it.
        /// </summary>
        TableLayout _tableLayout;
        LinearLayout _getNewNumberLinearLayout;
        /// <summary>
        /// A LinearLayout used as a button; its click opens the purchase credit screen.
        /// </summary>
        LinearLayout _purchaseMoreCreditButton;
        ToggleButton _autoLoginButton;
        ToggleButton _useMobileDataButton;

        #region lifecycle

        protected override int LayoutResource
        {
            get { return Resource.Layout.account_settings_layout; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetToolbarTitle(GetString(Resource.String.account_settings_title));
            InitializeControls();

            // The handler is attached before the request is sent, so a balance update raised in
            // response to it is not missed; OnDestroy detaches it.
            AppCore.Instance.UserBalanceUpdated += UserBalanceUpdated;
            AppCore.Instance.RequestAccountBalance();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Rebuilding here means numbers added or changed in screens opened from this one
            // appear on return. On first show the list is built twice (here and from
            // InitializeControls), but each build clears the table first, so rows never duplicate.
            UpdateMyNumbersList();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Detaching stops the AppCore singleton from keeping a reference to this destroyed
            // activity and calling into its views.
            AppCore.Instance.UserBalanceUpdated -= UserBalanceUpdated;
        }

        #endregion

        #region controls

        void InitializeControls()
        {
            _loginTextView = (TextView)FindViewById(Resource.Id.account_settings_txt_login);
            _tableLayout = (TableLayout)FindViewById(Resource.Id.account_settings_table_layout);
            _changeMyPasswordTextButton = (Button)FindViewById(Resource.Id.account_setting_change_pass_text_button);
            _getNewNumberLinearLayout = (LinearLayout)FindViewById(Resource.Id.account_setting_new_number_linear_layout);
            _saveSettingsButton = (Button)FindViewById(Resource.Id.account_setting_save_settings);
            _purchaseMoreCreditButton = (LinearLayout)FindViewById(Resource.Id.account_settings_purchase_more_credits_button);
            _autoLoginButton = (ToggleButton)FindViewById(Resource.Id.account_settings_auto_login_button);
            _useMobileDataButton = (ToggleButton)FindViewById(Resource.Id.account_settings_use_mobile_data_button);
            _accountBalanceTextView = (TextView)FindViewById(Resource.Id.account_settings_balance_text_view);

            // Click handlers are wired once, before any content is filled.
            HandleControls();

            // Order matters: defaults switch both toggles off, then UpdateSettingsContent replaces
            // them with the stored values, so a toggle whose setting is false stays off.
            DefaultSettings();
            UpdateMyNumbersList();
            FillLoginField();
            UpdateSettingsContent();
        }

        void DefaultSettings()
        {
            if (_autoLoginButton != null)
            {
                _autoLoginButton.Checked = false;
            }
            if (_useMobileDataButton != null)
            {
                _useMobileDataButton.Checked = false;
            }
        }

        /// <summary>
        /// Called by AppCore whenever the balance changes. It reads the current value and shows it
        /// with two decimals, e.g. 12.5 becomes "$12.50". The decimal separator follows the current
        /// culture.
        /// </summary>
        void UserBalanceUpdated(object sender, EventArgs args)
        {
            decimal accountBalance = AppCore.Instance.GetAccountBalance();
            if (_accountBalanceTextView != null)
            {
                _accountBalanceTextView.Text = string.Format("${0}", accountBalance.ToString("F2"));
            }
        }

        /// <summary>
        /// Loads stored settings into the toggles. Auto login is read through SettingsManager here,
        /// but SaveSettings writes it through LoginManager.
        /// </summary>
        void UpdateSettingsContent()
        {
            if (_autoLoginButton != null)
            {
                bool isAutologinEnabled = SettingsManager.IsAutologinEnabled();
                _autoLoginButton.Checked = isAutologinEnabled;
            }

            if (_useMobileDataButton != null)
            {
                bool enableMobileData = SettingsManager.GetUseMobileData();
                _useMobileDataButton.Checked = enableMobileData;
            }
        }

        /// <summary>
        /// A null or empty username shows as blank text.
        /// </summary>
        void FillLoginField()
        {
            if (_loginTextView != null)
            {
                string username = LoginManager.Instance.Username;

                if (String.IsNullOrEmpty(username))
                {
                    _loginTextView.Text = "";
                }
                else
                {
                    _loginTextView.Text = username;
                }
            }
        }

        /// <summary>
        /// Each handler is attached only if its view exists in the layout, so a missing view
        /// silently disables that action.
        /// </summary>
        void HandleControls()
        {
            if (_getNewNumberLinearLayout != null)
            {
                _getNewNumberLinearLayout.Click += (object a, System.EventArgs c) =>
                {
                    ShowChooseCountryActivity();
                };
            }

            if (_changeMyPasswordTextButton != null)
            {
                _changeMyPasswordTextButton.Click += (object a, System.EventArgs c) =>
                {
                    ShowChangeMyPasswordActivity();
                };
            }

            if (_purchaseMoreCreditButton != null)
            {
                _purchaseMoreCreditButton.Click += (object a, System.EventArgs c) =>
                {
                    ShowPurchaseCreditActivity();
                };
            }

            if (_saveSettingsButton != null)
            {
                _saveSettingsButton.Click += (object a, System.EventArgs c) =>
                {
                    // Settings are saved before Finish. This is the only path that persists toggle
                    // changes.
                    SaveSettings();
                    Finish();
                };
            }
        }

        /// <summary>
        /// Clears the table, then inflates one row per entry returned by AppCore.GetNumbersList. If
        /// the list is null the table stays empty. Each row gets its number, the default-number
        /// marker, an optional friendly name, colors picked by the row's position and a country
        /// flag.
        /// </summary>
        void UpdateMyNumbersList()
        {
            List<NumbersListEventArgs> data = AppCore.Instance.GetNumbersList();

            if (_tableLayout != null)
            {
                int childCount = _tableLayout.ChildCount;
                if (childCount > 0)
                {
                    _tableLayout.RemoveAllViews();
                }

                if (data != null)
                {
                    int numbersListCount = data.Count;
                    for (int i = 0; i < numbersListCount; i++)
                    {
                        // Inflated without a parent and not attached; the row is added to the
                        // table explicitly at the end of the loop.
                        View view = LayoutInflater.From(this).Inflate(Resource.Layout.account_settings_number_item, null, false);

                        if (view != null)
                        {
                            TextView friendlyNameTextView = (TextView)view.FindViewById(Resource.Id.account_settings_number_item_friendly_name_textView);
                            TextView phoneNumberTextView = (TextView)view.FindViewById(Resource.Id.account_settings_number_item_number);
                            string phoneNumber = data[i].PhoneNumber;
                            string countryIso = data[i].Country;

                            View defaultPointIndicator = view.FindViewById(Resource.Id.account_settings_default_point_id);
                            if (defaultPointIndicator != null)
                            {
                                bool isDefault = data[i].DefaultNumber;
                                if (isDefault)
                                {
                                    defaultPointIndicator.Visibility = ViewStates.Visible;
                                }
                                else
                                {
                                    // Invisible rather than Gone, so non-default rows keep the
                                    // marker's space and stay aligned with the default row.
                                    defaultPointIndicator.Visibility = ViewStates.Invisible;
                                }
                            }

                            // The friendly name comes from a separate lookup by phone number, not
                            // from the list entry. If the lookup returns null or an empty name,
                            // the name view is removed from the layout.
                            NumbersListEventArgs phoneNumberInfo = AppCore.Instance.GetNumberInfo(phoneNumber);
                            if (phoneNumberInfo != null)
                            {
                                string friendlyName = phoneNumberInfo.FriendlyName;
                                if (string.IsNullOrEmpty(friendlyName))
                                {
                                    friendlyNameTextView.Visibility = ViewStates.Gone;
                                }
                                else
                                {
                                    friendlyNameTextView.Text = phoneNumberInfo.FriendlyName;
                                    friendlyNameTextView.Visibility = ViewStates.Visible;
                                }
                            }
                            else
                            {
                                friendlyNameTextView.Visibility = ViewStates.Gone;
                            }

                            phoneNumberTextView.Text = phoneNumber;

                            // The row index picks the color set, e.g. the third number uses
                            // LineColorsUtils entries for index 2.
                            UpdatedColors(ref view, i);
                            UpdateCountryFlag(ref view, countryIso);

                            // All rows share this activity as listener; OnClick tells them apart
                            // by reading the number text inside the clicked row.
                            view.SetOnClickListener(this);

                            _tableLayout.AddView(view);
                        }
                    }
                }
            }

        }
     
        /// <summary>
        /// Looks up the row's container, icon and friendly-name views and asks LineColorsUtils for
        /// three resource ids for this index. The container gets the background resource, the name
        /// text gets the color resolved through ContextCompat, and the icon gets the image. Missing
        /// views are skipped.
        /// </summary>
        void UpdatedColors(ref View view, int item)
        {
            if (view != null)
            {
                LinearLayout container = view.FindViewById<LinearLayout>(Resource.Id.account_settings_number_Item_container);
                ImageView iconImageView = view.FindViewById<ImageView>(Resource.Id.account_settings_number_Item_icon);
                TextView friendlyNameTextView = view.FindViewById<TextView>(Resource.Id.account_settings_number_item_friendly_name_textView);

                int lineNameTextColor = LineColorsUtils.Instance.LineNameTextColorId(item);
                int lineBackgroundIcon = LineColorsUtils.Instance.LineBackgroundIconId(item);
                int lineIcon = LineColorsUtils.Instance.LineIconId(item);

                if (container != null)
                {
                    container.SetBackgroundResource(lineBackgroundIcon);
                }

                Color color = new Color(ContextCompat.GetColor(view.Context, lineNameTextColor));
                if (friendlyNameTextView != null)
                {
                    friendlyNameTextView.SetTextColor(color);
                }

                if (iconImageView != null)
                {
                    iconImageView.SetImageResource(lineIcon);
                }
            }
        }

        /// <summary>
        /// Sets the flag image from LineColorsUtils for the given ISO country code. A null or empty
        /// code leaves the layout's default flag image.
        /// </summary>
        public void UpdateCountryFlag(ref View view, string isoCountry)
        {
            if (view != null && !String.IsNullOrEmpty(isoCountry))
            {
                ImageView countryFlagImageView = view.FindViewById<ImageView>(Resource.Id.account_settings_number_item_flag);

                if (countryFlagImageView != null)
                {
                    int flagResource = LineColorsUtils.Instance.CountryFlagIconId(isoCountry);
                    countryFlagImageView.SetImageResource(flagResource);
                }
            }
        }

        /// <summary>
        /// Built on the application context and started through UiManager rather than directly from
        /// this activity.
        /// </summary>
        void ShowChooseCountryActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(ChooseCountryActivity));
            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// Writes each toggle's state if that toggle exists: auto login goes to LoginManager and
        /// mobile data goes to SettingsManager.
        /// </summary>
        void SaveSettings()
        {
            if (_autoLoginButton != null)
            {
                bool shouldAutologin = _autoLoginButton.Checked;
                if (shouldAutologin)
                {
                    LoginManager.Instance.SetAutologinEnabled(true);
                }
                else
                {
                    LoginManager.Instance.SetAutologinEnabled(false);
                }
            }
            if (_useMobileDataButton != null)
            {
                bool enableMobileData = _useMobileDataButton.Checked;
                if (enableMobileData)
                {
                    SettingsManager.SetUseMobileData(true);
                }
                else
                {
                    SettingsManager.SetUseMobileData(false);
                }
            }
        }
        #endregion

        #region back

        /// <summary>
        /// Up closes the screen without saving; other items fall through to the base class.
        /// </summary>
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
        /// Finishes directly without calling the base implementation; pending toggle changes are
        /// discarded.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
        }

        #endregion

        #region intents

        void ShowChangeMyPasswordActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(ChangeMyPasswordActivity));
            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// The selected number is passed under the extra key "Number".
        /// </summary>
        void ShowNumberSettingsActivity(string number)
        {
            Intent intent = new Intent(this, typeof(NumberSettingsActivity));
            intent.PutExtra("Number", number);
            UiManager.Instance.ShowActivity(intent);
        }

        void ShowPurchaseCreditActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(PurchaseCreditActivity));
            // Started with request code 1 through UiManager.
            UiManager.Instance.StartActivityForResult(intent, 1);
        }

        #endregion

        #region View.IOnClickListener

        /// <summary>
        /// Reads the number text from the clicked row and opens that number's settings. This relies
        /// on every row laid out from account_settings_number_item, which contains that text view.
        /// </summary>
        public void OnClick(View v)
        {
            if (v != null)
            {
                TextView phoneNumber = (TextView)v.FindViewById(Resource.Id.account_settings_number_item_number);
                string number = phoneNumber.Text;
                ShowNumberSettingsActivity(number);
            }
        }

        #endregion
    }
}
