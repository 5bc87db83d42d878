/*
 * Lets the user pick a country and type a city or zip code, then asks AppCore for the phone
 * numbers available there. OnCreate first wires the controls and subscribes to AppCore's list
 * events, then requests the country list while the progress bar shows. When AppCore raises
 * AvailableCountriesListUpdated, the spinner is filled from AppCore's country list. When AppCore
 * raises AvailableNumbersListUpdated, ChooseNumberActivity opens. Each of these handlers hides the
 * progress bar again. The toggle switches the location field's hint between zip code and city.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Support.V7.AppCompat;
using TelteVio.Droid.Adapters;
using System.Collections.Generic;
using TelteVio.Common;
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class GetNewNumberActivity : BaseActivity
    {
        private Button _searchNearCurrentLocationButton;
        private Button _searchSpecificNumberButton;
        private Spinner _spinner;
        private EditText _locationEditText;
        private CustomAvailableCountriesAdapter _adapter;
        /// <summary>
        /// Backs the spinner, so each spinner position is an index into this list. It stays null
        /// until the countries reply has been handled.
        /// </summary>
        private List<AvailableCountriesEventArgs> _availableCountriesList;

        private ToggleButton _switch;

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.activity_get_new_number;
            }
        }
      
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetToolbarTitle(GetString(Resource.String.get_new_number));

            // InitializeControls must run before the request, because it subscribes to AppCore's
            // list events. That way a countries reply raised during the request still reaches
            // AvailableCountriesListUpdatedHandler.
            InitializeControls();
            MakeRequestAvailableCountries();
        }

        private void InitializeControls()
        {
            _searchNearCurrentLocationButton = FindViewById<Button>(Resource.Id.getNewNumberSearchNearCurrentLocationButton);
            _searchSpecificNumberButton = FindViewById<Button>(Resource.Id.getNewNumberSearchSpecificNumberButton);
            _spinner = FindViewById<Spinner>(Resource.Id.getNewNumberSpinner);
            _switch = FindViewById<ToggleButton>(Resource.Id.getNewNumberToggleButton);
            _locationEditText = FindViewById<EditText>(Resource.Id.getNewNumberLocationEditText);

            HandleButtonsClicks();
        }

        private void FillSpinner()
        {        
            // If AppCore.Instance is null, the list stays null and the spinner is left without an
            // adapter.
            _availableCountriesList = AppCore.Instance?.GetAvailableCountries();
            if (_availableCountriesList != null)
            { 
                _adapter = new CustomAvailableCountriesAdapter(this, _availableCountriesList);
                if (_adapter != null && _spinner != null)
                {
                    _spinner.Adapter = _adapter;
                    _spinner.ItemSelected += spinner_ItemSelected;
                }
            }

        }

        void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_availableCountriesList != null)
            {
                // e.Position indexes the same list the adapter was built from, so the toast names
                // the country the user just chose.
                Toast.MakeText(this, _availableCountriesList[e.Position].Country, ToastLength.Short).Show();
            }
        }

        private void MakeRequestAvailableCountries()
        {
            // The progress bar stays up until AvailableCountriesListUpdatedHandler hides it.
            UiManager.Instance?.ShowProgressBar(true);
            AppCore.Instance?.RequestAvailableCountries();
        }

        private void HandleButtonsClicks()
        {
            if (_searchNearCurrentLocationButton != null)
            {
                _searchNearCurrentLocationButton.Click += (object a, EventArgs c) =>
                {

                };
            }

            if (_searchSpecificNumberButton != null)
            {
                _searchSpecificNumberButton.Click += (object a, EventArgs c) =>
                {
                    // The position indexes _availableCountriesList, which is only set after the
                    // countries arrive; until a country is selected there is nothing to search.
                    int index = _spinner.SelectedItemPosition;
                    if (_availableCountriesList == null || index < 0)
                        return;

                    UiManager.Instance?.ShowProgressBar(true);

                    // If the entry is null, isoCode becomes null and is still passed on as the
                    // selected country.
                    string isoCode = _availableCountriesList[index]?.IsoCode;
                    // The same text field is sent whether it holds a city or a zip code; the
                    // toggle changes only its hint.
                    string locationString = _locationEditText?.Text;

                    var appCore = AppCore.Instance;
                    // The number screen reads the country from AppCore, as after ChooseCountryActivity.
                    appCore?.SetSelectedCountryCode(isoCode);
                    appCore?.RequestAvailablePhoneNumbers(isoCode, locationString);
                };
            }

            if (_switch != null)
            {
                _switch.Click += (object o, EventArgs e) =>
                {
                    // Checked shows the zip code hint and unchecked shows the city hint, so the
                    // state is read after the click has flipped it.
                    if (_switch.Checked)
                    {
                        _locationEditText.SetHint(Resource.String.zipcode);
                    }
                    else
                    {
                        _locationEditText.SetHint(Resource.String.city);
                    }
                };
            }

            // These handlers are attached to the shared AppCore on every OnCreate and removed in
            // OnDestroy.
            AppCore.Instance.AvailableNumbersListUpdated += AvailableNumbersListUpdatedHandler;
            AppCore.Instance.AvailableCountriesListUpdated += AvailableCountriesListUpdatedHandler;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // AppCore.Instance outlives this activity. Without removing the handlers, its events
            // would keep calling into a destroyed activity and keep it referenced.
            AppCore.Instance.AvailableNumbersListUpdated -= AvailableNumbersListUpdatedHandler;
            AppCore.Instance.AvailableCountriesListUpdated -= AvailableCountriesListUpdatedHandler;
        }

        void AvailableNumbersListUpdatedHandler(object sender, EventArgs e)
        {
            // The number list is ready, so the next screen opens before the progress bar is
            // hidden.
            ShowChooseNumberActivity();
            UiManager.Instance?.ShowProgressBar(false);
        }

        void AvailableCountriesListUpdatedHandler(object sender, EventArgs e)
        {
            // Each countries reply rebuilds the adapter from whatever list AppCore holds at that
            // moment.
            FillSpinner();
            UiManager.Instance?.ShowProgressBar(false);
        }

        private void ShowChooseNumberActivity()
        {
            var myIntent = new Intent(Application.Context, typeof(ChooseNumberActivity));
            UiManager.Instance.ShowActivity(myIntent);
        }

        // toolbar back arrow button response
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            Finish();
        }
    }
}
