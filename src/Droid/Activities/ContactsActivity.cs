/*
 * Lists the device contacts from ContactsManager and closes once one is tapped. A contact with
 * several numbers opens the details screen. A contact with one number reports that number straight
 * to ContactsManager.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.Adapters;
using TelteVio.Droid.Classes.ContactsManager;
using Android.Views;
using TelteVio.Droid.Classes.Activities;
using Android.Content;

namespace TelteVio.Droid.Activities
{
	[Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]	
	public class ContactsActivity : BaseActivity
    {
        /// <summary>
        /// The adapter is built over this same list, so a tapped position indexes into it directly.
        /// </summary>
        private List<Contact> _contactList;
        private ListView _contactsListView;

        protected override int LayoutResource => Resource.Layout.Contacts;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SetToolbarTitle(GetString(Resource.String.contacts_navigation_title));
            InitializeControls();
        }

        private void InitializeControls()
        {
            _contactList = ContactsManager.Instance.GetContacts();
            ContactsAdapter adapter = new ContactsAdapter(this, _contactList);
            _contactsListView = FindViewById<ListView>(Resource.Id.contactsListView);
            if (_contactsListView != null)
            {
                _contactsListView.Adapter = adapter;
                _contactsListView.ItemClick += listView_ItemClick;
            }
        }

	    /// <summary>
	    /// With more than one number, only the display name is passed on to ContactDetailsActivity.
	    /// With exactly one, that number goes to OnNumberSelected. Both paths finish this activity.
	    /// A contact with zero numbers or a null list leaves the screen open and does nothing.
	    /// </summary>
	    private void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
	    {
		    if (_contactList != null)
		    {
			    List<string> numbers = _contactList[e.Position].Numbers;
				if (numbers != null)
				{
					int count = numbers.Count;
					if (count > 1)
					{
						string displayName = _contactList[e.Position].DisplayName;
						Intent intent = new Intent(this, typeof(ContactDetailsActivity));
						intent.PutExtra("DisplayName", displayName);
						UiManager.Instance.ShowActivity(intent);
						Finish();
					}
					else if (count == 1)
					{
						string number = numbers[0];
						ContactsManager.Instance.OnNumberSelected(number);
						Finish();
					}
				}
		    }
	    }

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

	    /// <summary>
	    /// Back just closes; nothing is selected.
	    /// </summary>
	    public override void OnBackPressed()
	    {
		    Finish();
	    }
    }
}
