/*
 * Shows a searchable country list split into alphabetical sections and leads to the number picker.
 * OnCreate shows a progress bar, wires the list view and search box, asks AppCore for the
 * countries and subscribes to its update event. The handler sorts the countries, wraps each one in
 * an Items row and flattens the rows into _itemsSection, adding a header entry wherever the first
 * letter changes. Search rebuilds that same list from prefix matches. A tap on a country row
 * stores the country's ISO code in AppCore and opens ChooseNumberActivity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using TelteVio.Droid.Classes.UI.Controls.AlphabetList;
using System;
using System.Collections.Generic;

namespace TelteVio.Droid.Activities
{
	[Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main",ScreenOrientation = ScreenOrientation.Portrait)]
	public class ChooseCountryActivity : BaseActivity, ITextWatcher
	{
		/// <summary>
		/// _items is the full unfiltered row list and _filterArray is a reused buffer for search
		/// hits. _itemsSection holds headers and countries in display order; it backs the adapter,
		/// and click positions index into it.
		/// </summary>
		private List<AvailableCountriesEventArgs> _availableCountries;
		private List<Classes.UI.Controls.AlphabetList.Items> _items;
		private List<Classes.UI.Controls.AlphabetList.Items> _filterArray = new List<Classes.UI.Controls.AlphabetList.Items>();
		private List<Item> _itemsSection = new List<Item>();

		private ListView _chooseCountryListView;
		private EditText _chooseCountrySearch;

		string _searchString;

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.activity_choose_country;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			SetToolbarTitle(GetString(Resource.String.ChooseCountry_ChooseCountry));

            UiManager.Instance.ShowProgressBar(true);

			InitializeControls();

			AppCore.Instance.RequestAvailableCountries();

			AppCore.Instance.AvailableCountriesListUpdated += HandleAvailableCountriesListUpdated;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			AppCore.Instance.AvailableCountriesListUpdated -= HandleAvailableCountriesListUpdated;
		}

		/// <summary>
		/// If AppCore returns null, nothing is bound and the progress bar stays visible.
		/// </summary>
		private void HandleAvailableCountriesListUpdated(object sender, EventArgs e)
		{
			_availableCountries = AppCore.Instance.GetAvailableCountries();

			if(_availableCountries != null)
			{
				_availableCountries = SortAvailableCountries(_availableCountries);

				_items = ParserAvailableCountries(_availableCountries);

				if(_items != null)
				{
					SetAdapterToListview(_items);
				}

                UiManager.Instance.ShowProgressBar(false);
			}
		}

		/// <summary>
		/// Sorts the list in place by country name using culture-aware string comparison and
		/// returns the same instance. A null list passes through unchanged.
		/// </summary>
		private List<AvailableCountriesEventArgs> SortAvailableCountries(List<AvailableCountriesEventArgs> list)
		{
			List<AvailableCountriesEventArgs> availableCountries = list;

			availableCountries?.Sort(delegate(AvailableCountriesEventArgs x, AvailableCountriesEventArgs y)
			{
				return x.Country.CompareTo(y.Country);
			});

			return availableCountries;
		}

		/// <summary>
		/// Never returns null; empty or null input gives an empty list. The loop reads the
		/// _availableCountries field rather than the parameter, which matches because the handler
		/// passes that field.
		/// </summary>
		private List<Classes.UI.Controls.AlphabetList.Items> ParserAvailableCountries(List<AvailableCountriesEventArgs> availableCountries)
		{
			Classes.UI.Controls.AlphabetList.Items tmpItem = null;

			List<Classes.UI.Controls.AlphabetList.Items> list = new List<Classes.UI.Controls.AlphabetList.Items>();

			if (list != null && availableCountries != null && availableCountries.Count > 0)
			{
				for (int i = 0; i < _availableCountries.Count; i++)
				{
					tmpItem = new Classes.UI.Controls.AlphabetList.Items();

					if (tmpItem != null)
					{
						tmpItem.SetCountry(_availableCountries[i]);

						list.Add(tmpItem);
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Rebuilds _itemsSection from the given rows. Sorted Albania, Algeria, Belgium becomes [A
		/// header, Albania, Algeria, B header, Belgium]. Every country name must be non-empty,
		/// because its first character is read. Null or empty input binds an empty list, which
		/// blanks the view.
		/// </summary>
		private void SetAdapterToListview(List<Classes.UI.Controls.AlphabetList.Items> listForAdapter)
		{
			_itemsSection.Clear();

			if (listForAdapter != null && listForAdapter.Count != 0)
			{
				char lastFirstChar = ' ';

				for (int i = 0; i < listForAdapter.Count; i++)
				{
					Items item = listForAdapter[i];

					char firstChar = item.GetCountry().Country[0];

					// A space marks "no row seen yet", so the first row always gets a header.
					// After that, a header is added only when the first letter differs, compared
					// case-sensitively.
					if (' ' != lastFirstChar)
					{
						if (lastFirstChar != firstChar)
						{
							ItemsSections section = new ItemsSections();
							if (section != null)
							{
								section.SetSectionLetter(firstChar);
								_itemsSection.Add(section);
							}
						}
					}
                    else
                    {
						ItemsSections section = new ItemsSections();
						if (section != null)
						{
							section.SetSectionLetter(firstChar);
							_itemsSection.Add(section);
						}
					}

					lastFirstChar = firstChar;

					_itemsSection.Add(item);
				}
			}

            // A new adapter is bound on every rebuild, but it always wraps _itemsSection, so click
            // positions stay aligned with what is shown.
            ChooseCountryAdapter adapter = new ChooseCountryAdapter(this, _itemsSection);
            if (adapter != null)
            {
                _chooseCountryListView.Adapter = adapter;
            }
		}

        /// <summary>
        /// The activity registers itself as the search box's text watcher, so only AfterTextChanged
        /// does any work.
        /// </summary>
        private void InitializeControls()
		{
			_chooseCountryListView = FindViewById<ListView>(Resource.Id.chooseCountryListView);
			_chooseCountrySearch = FindViewById<EditText>(Resource.Id.chooseCountrySearch);

			if (_chooseCountryListView != null)
			{
				_chooseCountryListView.ItemClick += HandleItemClick;
			}

			if (_chooseCountrySearch != null)
			{
				_chooseCountrySearch.AddTextChangedListener(this);
			}
		}

        #region Events handling

        /// <summary>
        /// The toolbar's up arrow closes this screen, the same as Back.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int itemId = item.ItemId;
			switch (itemId)
			{
				case Android.Resource.Id.Home:
					Finish();
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		public override void OnBackPressed()
		{
			Finish();
		}

		/// <summary>
		/// Trim strips only the outer whitespace. String.Replace treats "\\s" as a literal
		/// backslash followed by s, so inner spaces stay. For example, " bel" becomes "bel" and
		/// matches "Belgium" through a lowercase prefix test. An empty search or no loaded items
		/// restores the full list.
		/// </summary>
		public void AfterTextChanged(IEditable s)
		{
			_filterArray.Clear();

			if (_chooseCountrySearch != null)
			{
				_searchString = _chooseCountrySearch.Text.ToString().Trim().Replace("\\s", "");

				if (_items != null && _items.Count > 0 && _searchString.Length > 0)
				{
					foreach (Classes.UI.Controls.AlphabetList.Items item in _items)
					{
						if (item.GetCountry().Country.ToString().ToLower().StartsWith(_searchString.ToLower()))
						{
							_filterArray.Add(item);
						}
					}

                    SetAdapterToListview(_filterArray);
				}
                else
				{
					_filterArray.Clear();

					SetAdapterToListview(_items);
				}
			}
		}

		public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
		{
		}

		public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
		{
		}

		/// <summary>
		/// The row's view tag Java class must have the simple name
		/// "ChooseCountryAdapter_ViewHolderName" before the item is cast to Items. Header rows
		/// therefore do nothing. A country with an empty ISO code is also ignored.
		/// </summary>
		private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			Item item = _itemsSection[e.Position];

			if (item != null) 
			{
				if(e.View.Tag.Class.SimpleName.Equals("ChooseCountryAdapter_ViewHolderName"))
				{
					Classes.UI.Controls.AlphabetList.Items countryItem = (Items)item;

					if (countryItem != null)
					{
						string isoCode = countryItem.GetCountry().IsoCode;

						if (!string.IsNullOrEmpty(isoCode))
						{
                            AppCore.Instance.SetSelectedCountryCode(isoCode);

							ShowChooseNumberActivity();
						}
                    }
				}
			}
		}

		/// <summary>
		/// This screen is not finished here, so Back from the number picker returns to it.
		/// </summary>
		private void ShowChooseNumberActivity()
		{
			Android.Content.Intent intent = new Android.Content.Intent(this, typeof(ChooseNumberActivity));

            UiManager.Instance.ShowActivity(intent);
		}

		#endregion
	}
}
