/*
 * Lists landline areas as groups of an expandable list and fetches an area's available numbers
 * through AppCore the first time its group is expanded without numbers. Update appends the areas
 * and binds an adapter on the first call for a view. OnGroupExpand records the position, sends the
 * request and shows the progress bar, and the success handler stores the reply in that area's
 * entry and in a flat list of all numbers. A buy tap arrives from the adapter as number text, is
 * matched to its record in the flat list and is raised again as BuyNumberButtonPressed. The
 * AppCore reply events are subscribed while a view exists and removed with it.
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
	public class ChooseNumberLandlineFragment : Android.Support.V4.App.Fragment , ExpandableListView.IOnGroupExpandListener
	{		
		/// <summary>
		/// Inflated in OnCreateView; InitializeControls, Update and UpdateCountryFlag look up
		/// controls in it, and Update takes the adapter's context from it.
		/// </summary>
		private View _view;
		private ExpandableListView _expandableListView;

		private ChooseNumbersExpandableListAdapter _adapter;

		/// <summary>
		/// One entry per area, in the order Update received them; a group position is an index into
		/// this list, and the adapter holds this same list object.
		/// </summary>
		private List<Areas> _areasList;
		/// <summary>
		/// Every number received across all areas, so a tapped row's number text can be turned back
		/// into its full record.
		/// </summary>
		private List<MobileNumberEventArgs> _mobileNumbersList;

		/// <summary>
		/// Position of the group expanded last, set by OnGroupExpand and used for a reply that
		/// carries no numbers.
		/// </summary>
		private int _groupPosition;

		/// <summary>
		/// Raised with the full record of the tapped number, or with null when its text matches no
		/// record.
		/// </summary>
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
			_view = inflater.Inflate(Resource.Layout.ChooseNumberLandlineFragment, container, false);

			// Both lists are recreated with each view, so Update must run again to fill the new
			// one.
			_areasList = new List<Areas> ();

			_mobileNumbersList = new List<MobileNumberEventArgs> ();

			InitializeControls ();

			// Paired with the removals in OnDestroyView, so replies only reach the fragment while
			// it has a view.
			AppCore.Instance.GetAvailableNumbersListForRegionRequestSuccess += GetAvailableNumbersListForRegionRequestSuccessHandler;
			AppCore.Instance.GetAvailableNumbersListForRegionRequestFailed += GetAvailableNumbersListForRegionRequestFailedHandler;

			return _view;
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();

			AppCore.Instance.GetAvailableNumbersListForRegionRequestSuccess -= GetAvailableNumbersListForRegionRequestSuccessHandler;
			AppCore.Instance.GetAvailableNumbersListForRegionRequestFailed -= GetAvailableNumbersListForRegionRequestFailedHandler;

			if (_adapter != null)
			{
				_adapter.BuyNumberButtonPressed -= HandleBuyNumberButtonPressed;
				// The next view gets its own adapter on the next Update.
				_adapter = null;
			}
		}

		#endregion

		#region Handlers

		private void GetAvailableNumbersListForRegionRequestSuccessHandler (object sender, List<MobileNumberEventArgs> e)
		{			
			if (e != null)
			{
                // Added before the group is updated so buy taps in this group can find their
                // records; a record that appears in several replies is stored again, and the
                // lookup returns the first match.
                _mobileNumbersList.AddRange(e);

				// The reply's numbers name their area, so a reply that comes back after a newer
				// expansion still goes to its own group; an empty reply goes to the group expanded last.
				int groupPosition = e.Count > 0 ? _areasList.FindIndex (a => a.Area.Code == e [0].AreaCode) : _groupPosition;
				// Once Numbers is set, even to an empty list, OnGroupExpand no longer requests
				// this area.
				_areasList [groupPosition].Numbers = e;

				if (_adapter != null)
				{
					// Redraws the list so the new children exist before ExpandGroup opens the
					// answered group; a reply whose first number matches area entry 2, for
					// example, expands group 2.
					_adapter.NotifyDataSetChanged ();

					if (_expandableListView != null)
					{
						_expandableListView.ExpandGroup (groupPosition);
					}
				}
			}

			// Hidden whether or not the reply held numbers, balancing the show in OnGroupExpand.
			UiManager.Instance.ShowProgressBar (false);
		}

		/// <summary>
		/// Only the progress bar changes; the group's Numbers stays null, so expanding the group
		/// again sends a new request.
		/// </summary>
		private void GetAvailableNumbersListForRegionRequestFailedHandler (object sender, String e)
		{			
			UiManager.Instance.ShowProgressBar (false);
		}

		#endregion

		#region Private methods

		private void InitializeControls()
		{
			if (_view != null)
			{
				_expandableListView = _view.FindViewById<ExpandableListView> (Resource.Id.landlineNumbersExpandableList);

				if (_expandableListView != null)
				{
					// The fragment itself receives expansions through OnGroupExpand.
					_expandableListView.SetOnGroupExpandListener (this);
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Areas are appended on every call; only the first call for a view creates the adapter.
		/// </summary>
		public void Update(ref List<AreaEventArgs> landlineNumbersList)
		{
			FillAreasList (ref landlineNumbersList);

			// On later calls only _areasList grows; the adapter already shares that list object.
			if (_adapter == null && _expandableListView != null && _areasList != null)
			{
				_adapter = new ChooseNumbersExpandableListAdapter (_view.Context, _areasList);

				if (_adapter != null)
				{
					_expandableListView.SetAdapter (_adapter);
					// The adapter reports only the number text; HandleBuyNumberButtonPressed maps
					// it back to a record.
					_adapter.BuyNumberButtonPressed += HandleBuyNumberButtonPressed;
				}
			}
		}

		private void FillAreasList(ref List<AreaEventArgs> landlineNumbersList)
		{
			foreach (AreaEventArgs area in landlineNumbersList)
			{
				// Numbers starts null, which OnGroupExpand reads as not yet requested.
				_areasList.Add (new Areas () { Area = area });
			}
		}

		#endregion

		#region ExpandableListView.IOnGroupExpandListener

		public void OnGroupExpand (int groupPosition)
		{			
			// Stored before the checks so an empty reply to this request lands in this group.
			_groupPosition = groupPosition;

			if (_areasList != null && _areasList.Count > 0)
			{
				AreaEventArgs area = _areasList [groupPosition].Area;
				List<MobileNumberEventArgs> areaNumbers = _areasList [groupPosition].Numbers;

				if (areaNumbers == null)
				{
					// The area code is sent as its decimal text with the selected country code,
					// for example code 212 becomes "212".
					int code = area.Code;

					string areaCode = code.ToString ();

					AppCore.Instance.RequestAvailablePhoneNumbersForRegion (
						AppCore.Instance.GetSelectedCountryCode (), areaCode);

					// Stays visible until the success or failure handler hides it.
					UiManager.Instance.ShowProgressBar (true);
				}
			}
		}

		#endregion

		#region Public methods

		public void UpdateCountryFlag(string isoCountry)
		{
			// Nothing changes without a view or a country code.
			if (_view != null && !string.IsNullOrEmpty(isoCountry))
			{
				ImageView countryFlagImage = _view.FindViewById<ImageView> (Resource.Id.countryFlagImage);

				if (countryFlagImage != null)
				{
					// 0 when no flag resource matches the code.
					int flagIcon = LineColorsUtils.Instance.CountryFlagIconId (isoCountry);

					countryFlagImage.SetImageResource (flagIcon);
				}
			}
		}

		#endregion

		#region Handlers

		private void HandleBuyNumberButtonPressed (object sender, string e)
		{			
			MobileNumberEventArgs number = GetGetNumberInfoByNumber (e);
			BuyNumberButtonPressed?.Invoke (this, number);
		}

		/// <summary>
		/// Linear search over every number received; returns the first record whose PhoneNumber
		/// equals the text exactly, or null.
		/// </summary>
		private MobileNumberEventArgs GetGetNumberInfoByNumber (string number)
		{
			MobileNumberEventArgs numberInfo = null;

			if (_mobileNumbersList != null && _mobileNumbersList.Count > 0)
			{				
				for (int i = 0; i < _mobileNumbersList.Count; i++)
				{
					numberInfo = _mobileNumbersList [i];

					if (numberInfo != null && numberInfo.PhoneNumber == number)
					{						
						return numberInfo;
					}
				}
			}

			return null;
		}

		#endregion
	}

	/// <summary>
	/// Pairs an area with its numbers; Numbers stays null until a reply for that area arrives.
	/// </summary>
	public class Areas
	{
		public AreaEventArgs Area { get; set; }
		public List<MobileNumberEventArgs> Numbers { get; set; }
	}
}
