/*
 * Shows one contact, found by the display name passed in the "DisplayName" intent extra: its name,
 * its photo or a placeholder, and a list of its numbers. Tapping a number reports it to
 * ContactsManager.OnNumberSelected and closes the screen. Up and back both open the contacts
 * screen before closing.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.ContactsManager;
using System;
using System.Collections.Generic;
using Android.Provider;
using TelteVio.Droid.Dialogs;
using TelteVio.Common;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ContactDetailsActivity : BaseActivity
    {
        protected override int LayoutResource
        {
            get { return Resource.Layout.contact_details_layout; }
        }

        /// <summary>
        /// The same list instance is given to the adapter, so a clicked row's position indexes
        /// straight into it.
        /// </summary>
        List<string> _numbersList;

        #region lifecycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetToolbarTitle(GetString(Resource.String.contact_details_title));

            InitializeControls();
        }

        #endregion

        #region controls

        void InitializeControls()
        {
            // A missing extra becomes an empty name. If no contact is found for it, every view
            // keeps its layout defaults.
            string displayName = Intent?.GetStringExtra("DisplayName") ?? "";
            Contact contact = ContactsManager.Instance.GetContactDetailsByDisplayName(displayName);
            
            if (contact != null)
            {
                TextView userNameTextView = (TextView)FindViewById(Resource.Id.contact_details_username);
                ImageView photoImageView = (ImageView)FindViewById(Resource.Id.details_user_photo_image_view);
                ListView listView = FindViewById<ListView>(Resource.Id.contact_details_numbers_list_view);

                if (userNameTextView != null)
                {
                    userNameTextView.Text = contact.DisplayName;
                }

                if (photoImageView != null)
                {
                    // A contact with no photo id gets the placeholder avatar; otherwise the photo
                    // is loaded from the URI that ContactsManager builds.
                    if (contact.PhotoId == null)
                    {
                        photoImageView.SetImageResource(Resource.Mipmap.contactAvatarPlaceholder);
                    }
                    else
                    {
                        Android.Net.Uri photoUri = ContactsManager.Instance.ContactPhotoUri(contact);
                        photoImageView.SetImageURI(photoUri);
                    }
                }

                if (listView != null)
                {
                    _numbersList = contact.Numbers;
                    ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, _numbersList);

                    listView.Adapter = adapter;
                    listView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(listView_ItemClick);
                }
            }
        }

        #endregion
             
        #region numbers list view delegates

        /// <summary>
        /// e.Position selects the number, e.g. tapping the third row sends _numbersList[2]. The
        /// guard covers the case where no contact or list view was set up.
        /// </summary>
        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (_numbersList != null)
            {
                string number = _numbersList[e.Position];
                ContactsManager.Instance.OnNumberSelected(number);
                Finish();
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
                // The contacts screen is opened before this one finishes.
                ShowContactsActivity();
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            ShowContactsActivity();
            Finish();
        }

        void ShowContactsActivity()
        {
            Intent intent = new Intent(this, typeof(ContactsActivity));
            UiManager.Instance.ShowActivity(intent);
        }

        #endregion
    }
}
