/*
 * Shows a flat list of available mobile numbers passed in by the caller and forwards buy-button
 * taps from its list adapter as its own BuyNumberButtonPressed. Update stores the list and binds
 * an adapter the first time it runs after OnCreateView has found the list view. OnDestroyView
 * unhooks and drops the adapter so a new view gets a fresh one. Unlike the landline fragment, it
 * sends no requests of its own.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

using Android.OS;
using Android.Support.V4.App;

using TelteVio.Droid.Adapters;
using TelteVio.Common;

namespace TelteVio.Droid
{
	public class ChooseNumberMobileFragment : Android.Support.V4.App.Fragment
	{
		private View _view;
		private ListView _listView;

		private ChooseNumbersListAdapter _adapter;

		/// <summary>
		/// The list object passed to Update itself; the adapter is built on it.
		/// </summary>
		private List<MobileNumberEventArgs> _mobileNumbersList;

		public event EventHandler<MobileNumberEventArgs> BuyNumberButtonPressed;

		#region Lifecycle

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (Android.Views.LayoutInflater inflater, 
			Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{	
			base.OnCreateView (inflater, container, savedInstanceState);
			_view = inflater.Inflate(Resource.Layout.ChooseMobileNumberFragment, container, false);

			InitializeControls ();

			return _view;
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();

			if (_adapter != null)
			{
				// Unhooks the adapter so a destroyed view does not keep forwarding taps; the next view
				// gets its own adapter on the next Update.
				_adapter.BuyNumberButtonPressed -= HandleBuyNumberButtonPressed;
				_adapter = null;
			}
		}

		#endregion

		#region Private methods

		private void InitializeControls()
		{
			if (_view != null)
			{
				_listView = _view.FindViewById<ListView> (Resource.Id.mobileNumbersListView);
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Nothing changes without a view or a country code; the flag id is 0 when no resource
		/// matches.
		/// </summary>
		public void UpdateCountryFlag(string isoCountry)
		{
			if (_view != null && !string.IsNullOrEmpty(isoCountry))
			{
				ImageView countryFlagImage = _view.FindViewById<ImageView> (Resource.Id.countryFlagImage);

				if (countryFlagImage != null)
				{
					int flagIcon = LineColorsUtils.Instance.CountryFlagIconId (isoCountry);

					countryFlagImage.SetImageResource (flagIcon);
				}
			}
		}

		/// <summary>
		/// The adapter is built once per view; later calls replace the stored reference but do not
		/// rebind the list view, so _listView must already exist.
		/// </summary>
		public void Update(ref List<MobileNumberEventArgs> mobileNumbersList)
		{
			_mobileNumbersList = mobileNumbersList;

			// If Update runs before OnCreateView, _listView is null and no adapter is made, so
			// Update has to run again once the view exists.
			if (_adapter == null && _listView != null && _mobileNumbersList != null)
			{
				_adapter = new ChooseNumbersListAdapter (_view.Context, _mobileNumbersList);

				if (_adapter != null)
				{
					_listView.Adapter = _adapter;
					// This adapter's event already carries the full record, so no lookup is
					// needed.
					_adapter.BuyNumberButtonPressed += HandleBuyNumberButtonPressed;
				}
			}
		}

		#endregion

		#region Handlers

		private void HandleBuyNumberButtonPressed (object sender, MobileNumberEventArgs e)
		{			
			// Raised again with the fragment as sender.
			BuyNumberButtonPressed?.Invoke (this, e);
		}

		#endregion
	}
}
