/*
 * Lets the user pick a phone number to buy for the country currently selected in AppCore, on two
 * tabs: landline first, then mobile. OnCreate builds both fragments inside the view pager, then
 * asks AppCore for that country's regions and numbers while a progress bar shows. The success
 * handler hands each list, with the country flag, to its fragment. A buy press in either fragment
 * opens a price confirmation, and Yes asks AppCore to buy the number. AppCore's buy events then
 * drive the progress bar and a success dialog that leads to the new number's settings screen.
 * Every AppCore subscription is removed again in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using TelteVio.Droid.Classes.CurrentActivity;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content;
using System;
using TelteVio.Droid.Classes.Activities;
using System.Collections.Generic;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;


namespace TelteVio.Droid.Activities
{
	[Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]	
    public class ChooseNumberActivity : BaseActivity
    {
		/// <summary>
		/// Set only by the success handler; it holds the last list response as delivered, including
		/// null.
		/// </summary>
		private CountryRegionsAndNumbersListEventArgs _numbersListEventArgs;
	    /// <summary>
	    /// Both lists are taken from the response and passed by ref, so a fragment's Update that
	    /// reassigns its parameter also reassigns these fields.
	    /// </summary>
	    private List<MobileNumberEventArgs> _mobileNumbersList;
		private List<AreaEventArgs> _landlineNumbersList;
	    private TabLayout _tabLayout;
	    private ViewPager _viewPager;
		private ChooseNumberMobileFragment _mobileFragment;
		private ChooseNumberLandlineFragment _landlineFragment;
	    protected override int LayoutResource => Resource.Layout.ChooseNumber;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SetToolbarTitle(GetString(Resource.String.choose_number_navigation_title));
	        // The tabs are built before the request goes out, so the fragments exist when the
	        // response arrives; the update methods quietly skip a fragment that is still null.
	        InitializeTabs();
	        SendRequestCountryRegionsAndPhoneNumbers();
	        // The buy-flow handlers are attached for the whole life of the activity and detached
	        // in OnDestroy.
	        AppCore.Instance.BuyNumberProcessStarted += BuyNumberProcessStartedHandler;
	        AppCore.Instance.BuyNumberProcessFinished += BuyNumberProcessFinishedHandler;
            AppCore.Instance.BuyPhoneNumberSuccess += BuyPhoneNumberSuccessHandler;
        }

	    protected override void OnDestroy()
	    {
		    base.OnDestroy();
			// These two handlers are attached in SendRequestCountryRegionsAndPhoneNumbers, not in
			// OnCreate, but are detached here together with the rest.
			AppCore.Instance.GetCountryRegionsAndNumbersListRequestSuccess -= GetCountryRegionsAndNumbersListRequestSuccessHandler;
			AppCore.Instance.GetCountryRegionsAndNumbersListRequestFailed -= GetCountryRegionsAndNumbersListRequestFailedHandler;
            AppCore.Instance.BuyNumberProcessStarted -= BuyNumberProcessStartedHandler;
            AppCore.Instance.BuyNumberProcessFinished -= BuyNumberProcessFinishedHandler;
            AppCore.Instance.BuyPhoneNumberSuccess -= BuyPhoneNumberSuccessHandler;
			if (_mobileFragment != null)
		    {
				_mobileFragment.BuyNumberButtonPressed -= HandleBuyNumberButtonPressed;
			}
	    }

		private void InitializeTabs()
	    {
		    // If the container view is missing, no fragments or adapter are created, and later
		    // list updates do nothing.
		    _viewPager = FindViewById<ViewPager>(Resource.Id.container);
		    if (_viewPager != null)
		    {
			    setupViewPager(_viewPager);
			    _tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
			    if (_tabLayout != null)
			    {
				    _tabLayout.SetupWithViewPager(_viewPager);			    
			    }			    			    
		    }
		}

		private void SendRequestCountryRegionsAndPhoneNumbers()
		{
		    // The progress bar stays up until either the success handler or the failure handler
		    // hides it.
		    UiManager.Instance.ShowProgressBar(true);
			AppCore.Instance.GetCountryRegionsAndNumbersListRequestSuccess += GetCountryRegionsAndNumbersListRequestSuccessHandler;
			AppCore.Instance.GetCountryRegionsAndNumbersListRequestFailed += GetCountryRegionsAndNumbersListRequestFailedHandler;
            // The same selected country code is read again when the fragments' flags are set, so
            // both come from AppCore's current selection.
            AppCore.Instance.RequestCountryRegionsAndPhoneNumbers(AppCore.Instance.GetSelectedCountryCode());
		}

		private void GetCountryRegionsAndNumbersListRequestSuccessHandler(object sender, CountryRegionsAndNumbersListEventArgs e)
		{
			UiManager.Instance.ShowProgressBar(false);
			// With null event args the progress bar is still hidden, but the fragments keep
			// whatever they showed before.
			_numbersListEventArgs = e;
		    if (_numbersListEventArgs != null)
		    {
		        _mobileNumbersList = _numbersListEventArgs.MobileNumbers;
		        _landlineNumbersList = _numbersListEventArgs.Areas;
		        UpdateMobileFragment(ref _mobileNumbersList);
                UpdateLandlineFragment(ref _landlineNumbersList);
		    }			
		}
	    
		/// <summary>
		/// Only runs once the mobile fragment exists; it passes the list and then the flag for the
		/// selected country code.
		/// </summary>
		private void UpdateMobileFragment(ref List<MobileNumberEventArgs> mobileNumbersList)
	    {
		    if (_mobileFragment != null)
		    {
		        _mobileFragment.Update(ref mobileNumbersList);
                _mobileFragment.UpdateCountryFlag(AppCore.Instance.GetSelectedCountryCode());
            }
	    }

		private void UpdateLandlineFragment(ref List<AreaEventArgs> landlineNumbersList)
		{
		    if (_landlineFragment != null)
		    {
		        _landlineFragment.Update(ref landlineNumbersList);
                _landlineFragment.UpdateCountryFlag(AppCore.Instance.GetSelectedCountryCode());
            }
		}

		/// <summary>
		/// The error text is ignored: the bar is hidden and both tabs keep their previous contents.
		/// </summary>
		private void GetCountryRegionsAndNumbersListRequestFailedHandler(object sender, string e)
		{
			UiManager.Instance.ShowProgressBar(false);
		}

	    private void InitializeFragment()
	    {
			// Both fragments send their buy presses to one handler, which receives
			// MobileNumberEventArgs from either tab.
			_mobileFragment = new ChooseNumberMobileFragment();
			_landlineFragment = new ChooseNumberLandlineFragment();
			if (_mobileFragment != null)
			{
				_mobileFragment.BuyNumberButtonPressed += HandleBuyNumberButtonPressed;
			}

			if (_landlineFragment != null)
			{
				_landlineFragment.BuyNumberButtonPressed += HandleBuyNumberButtonPressed;
			}
		}

		public void setupViewPager(ViewPager viewPager)
		{
			if (viewPager != null)
			{
				InitializeFragment();
				ChooseNumberViewPagerAdapter adapter = new ChooseNumberViewPagerAdapter(SupportFragmentManager);
			    if (adapter != null)
			    {
				    string mobileTitle = GetString(Resource.String.mobile_number_fragment_title);
				    string landlineTitle = GetString(Resource.String.landline_number_fragment_title);
					// The order of addFragment calls sets the tab order, landline before mobile,
					// and each title goes in with its fragment.
					adapter.addFragment(_landlineFragment, landlineTitle);
					adapter.addFragment(_mobileFragment, mobileTitle);	
					viewPager.Adapter = adapter;
				}
			}
		}
		/// <summary>
		/// Builds a Yes/No confirmation. The monthly price is formatted with two decimals, so 1.5
		/// becomes "1.50", and is placed into the message format. Yes buys using the entry's phone
		/// number and area code; No does nothing. Null input shows no dialog.
		/// </summary>
		private void BuyNumber(MobileNumberEventArgs numberInfo)
		{
		    if (numberInfo != null)
		    {
		        AlertDialog.Builder alert = new AlertDialog.Builder(this);
		        if (alert != null)
		        {
		            string number = numberInfo.PhoneNumber;
		            string price = numberInfo.NumberMonthPrice.ToString("F2");
		            string dialogTitle = GetString(Resource.String.numbers_reject_dialog_title);
		            string dialogMessage = string.Format(GetString(Resource.String.choose_number_dialog_message),price);
		            alert.SetTitle(dialogTitle);
		            alert.SetMessage(dialogMessage);
		            alert.SetPositiveButton(GetString(Resource.String.dialog_yes_button_title), (senderAlert, args) => { AppCore.Instance.BuyTwilioPhoneNumber(numberInfo.PhoneNumber, numberInfo.AreaCode); });
		            alert.SetNegativeButton(GetString(Resource.String.dialog_no_button_title), (senderAlert, args) => { });
		            RunOnUiThread(() =>
		            {
		                alert.Show();
		            });
		        }
		    }			
		}

		private void HandleBuyNumberButtonPressed(object sender, MobileNumberEventArgs e)
		{
			BuyNumber(e);
		}

		/// <summary>
		/// The bought number travels to the settings screen as the "Number" extra.
		/// </summary>
		private void ShowNumberSettingsActivity(string number)
		{
			Intent intent = new Intent(this, typeof(NumberSettingsNewNumberActivity));						
			intent.PutExtra("Number", number);			
			UiManager.Instance.ShowActivity(intent);
		}

		/// <summary>
		/// The toolbar's up arrow closes this screen instead of using parent navigation.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var id = item.ItemId;
			if (id == Android.Resource.Id.Home)
			{
				Finish();
				return true;
			}		
			return base.OnOptionsItemSelected(item);
		}

		private void BuyNumberProcessStartedHandler(object sender, EventArgs e)
		{
			UiManager.Instance.ShowProgressBar(true);
		}

		private void BuyNumberProcessFinishedHandler(object sender, EventArgs args)
		{
			UiManager.Instance.ShowProgressBar(false);
		}

		/// <summary>
		/// Hides the progress bar and puts the bought number into the success message, or an empty
		/// string if the args are null. OK opens the number settings screen for that same number;
		/// Cancel only closes the dialog.
		/// </summary>
		private void BuyPhoneNumberSuccessHandler(object sender, NumbersListEventArgs numberArgs)
		{
            UiManager.Instance.ShowProgressBar(false);
		    string dialogMessage = GetString(Resource.String.choose_number_buy_number_success_message);
		    string number = "";
		    if (numberArgs != null)
		    {
                number = numberArgs.PhoneNumber;		        
		    }
		    string message = string.Format(dialogMessage, number);
			AlertDialog.Builder alert = new AlertDialog.Builder(this);
		    if (alert != null)
		    {   
                string title = GetString(Resource.String.dialog_title);
		        alert.SetTitle(title);
		        alert.SetMessage(message);
		        alert.SetPositiveButton(GetString(Resource.String.dialog_ok_button_title), (senderAlert, args) => { ShowNumberSettingsActivity(number); });
		        alert.SetNegativeButton(GetString(Resource.String.dialog_cancel_button_title), (senderAlert, args) => { });
                RunOnUiThread(() =>
                {
                    alert.Show();
                });

            }			
		}

	    /// <summary>
	    /// Back closes the activity without calling the base implementation.
	    /// </summary>
	    public override void OnBackPressed()
	    {
		    Finish();
		}
	}
}
