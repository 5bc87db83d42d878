/*
 * Shows the contact matching the "OtherNumber" extra, looked up through ContactsManager, and
 * offers call, message and contact-editing actions. A matched contact shows its name, photo or
 * placeholder, and a tappable list of its numbers. An unmatched number shows the raw number, a
 * blank picture and the create/add-contact panel. Tapping a listed number reports it to
 * ContactsManager.OnNumberSelected and closes the screen. The call and message buttons use both
 * the "OwnNumber" and "OtherNumber" extras, and each action checks for empty numbers before
 * acting.
 */
using Android.App;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.ContactsManager;
using System;
using System.Collections.Generic;

namespace TelteVio.Droid.Activities
{
	[Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main",ScreenOrientation = ScreenOrientation.Portrait)]
	public class ContactInfoActivity : BaseActivity
	{
		private List<string> _numbersList;
		private string _ownNumber;
		private string _otherNumber;

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.activity_contact_info;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			SetToolbarTitle(GetString(Resource.String.Dial_ContactInformation));

			InitializeControls();

			HandleButtons();
		}

		private void InitializeControls()
		{
			// Missing extras, or a null Intent, become empty strings, so later checks only need to
			// test for emptiness.
			_ownNumber = Intent?.GetStringExtra("OwnNumber") ?? "";
			_otherNumber = Intent?.GetStringExtra("OtherNumber") ?? "";

            TextView nameTextView = FindViewById<TextView>(Resource.Id.nameTextView);
			ImageView imageView = FindViewById<ImageView>(Resource.Id.contactPhotoImageView);
			ListView listView = FindViewById<ListView>(Resource.Id.listViewContactInfo);

			Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(_otherNumber);

			if (contact != null)
			{
				if (nameTextView != null)
				{
					nameTextView.Text = contact.DisplayName;
				}

				if(imageView != null)
				{
					// A null PhotoId shows the bundled placeholder. Otherwise the photo URI comes
					// from ContactsManager.
					if(contact.PhotoId == null)
					{
						imageView.SetImageResource(Resource.Drawable.blank_contact_picture);
					}
                    else
                    {
						Android.Net.Uri uri = ContactsManager.Instance.ContactPhotoUri(contact);
						imageView.SetImageURI(uri);
					}

				}

				if (listView != null)
				{
					// _numbersList is set only when a contact matched and the list view exists.
					// The item click handler checks it for null.
					_numbersList = contact.Numbers;

					ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, _numbersList);

					listView.Adapter = adapter;

					listView.ItemClick += listView_ItemClick;
				}

			}
            else
            {
				if (nameTextView != null)
				{
					nameTextView.Text = _otherNumber;
				}

				if (imageView != null)
				{
                    imageView.SetImageResource(Resource.Drawable.blank_contact_picture);
				}
			}

			LinearLayout linearLayoutCreateAddContact = FindViewById<LinearLayout>(Resource.Id.linearLayoutCreateAddContacts);
			if (linearLayoutCreateAddContact != null)
			{
				// The create/add-contact panel is visible only when no contact matched the number.
				linearLayoutCreateAddContact.Visibility = contact != null ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		private void HandleButtons()
		{
			Button audioButton = FindViewById<Button>(Resource.Id.AudioButton);
			Button messageButton = FindViewById<Button>(Resource.Id.MessageButton);
			Button createNewContactButton = FindViewById<Button>(Resource.Id.createNewContactButton);
			Button addToExistContactButton = FindViewById<Button>(Resource.Id.addToExistContactButton);

			if (audioButton != null)
			{
				// A non-empty own number is made the active number before the call is placed; an
				// empty one leaves the active number unchanged. The outgoing-call screen opens
				// only when CallToNumber returns true.
				audioButton.Click += (a, c) =>
				{
					if(!string.IsNullOrEmpty(_ownNumber))
					{
						AppCore.Instance.SetActiveNumber(_ownNumber);
					}

					if(!string.IsNullOrEmpty(_otherNumber))
					{
						bool result = AppCore.Instance.CallToNumber(_otherNumber);
						if(result)
						{
							ShowOutgoingCallActivity(_otherNumber);
						}
                    }
				};
			}

			if(messageButton != null)
			{
				// Both numbers are required. The conversation id is -1 when SettingsManager holds
				// no conversation for the pair.
				messageButton.Click += (a, c) =>
				{
                    if (!string.IsNullOrEmpty(_ownNumber) && !string.IsNullOrEmpty(_otherNumber))
                    {
                        long conversationId = -1;
                        Conversation conversation = SettingsManager.Instance.GetConversation(_ownNumber, _otherNumber);
                        if(conversation != null)
                        {
                            conversationId = conversation.Id;
                        }

                        OpenConversationActivity(_ownNumber, _otherNumber, conversationId);
                    }
                };
			}

			if(createNewContactButton != null)
			{
				createNewContactButton.Click += (a, c) => 
				{
					OpenCreateNewContactActivity();
				};
			}

			if(addToExistContactButton != null)
			{
				addToExistContactButton.Click += (a, c) => 
				{
					OpenAddExistContactActivity();
				};
			}
		}

	    private void ShowOutgoingCallActivity(string number)
        {
            Android.Content.Intent intent = new Android.Content.Intent(this, typeof(OutgoingCallActivity));

            intent.PutExtra("Number", number);

            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// The conversation id travels as a string extra, for example "-1" when there is no
        /// existing conversation.
        /// </summary>
        private void OpenConversationActivity(string ownNumber, string otherNumber = "", long conversationId = -1)
        {
            Android.Content.Intent intent = new Android.Content.Intent(this, typeof(ConversationActivity));

            intent.PutExtra("OwnNumber", ownNumber);
            intent.PutExtra("OtherNumber", otherNumber);
            intent.PutExtra("ConversationId", conversationId.ToString());

            UiManager.Instance.ShowActivity(intent);
        }

        private void OpenCreateNewContactActivity()
        {
            // ActionInsert on the Contacts content URI opens the platform's new-contact form. The
            // "phone" extra prefills the number when one is known.
            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionInsert, ContactsContract.Contacts.ContentUri);

			if(!string.IsNullOrEmpty(_otherNumber))
			{
				intent.PutExtra("phone", _otherNumber);
			}

			UiManager.Instance.ShowActivity(intent);
		}

		private void OpenAddExistContactActivity()
		{
			// Opens the platform's show-or-create contact flow for a "tel:" URI built from the
			// number, which may be empty.
			string otherNumber = string.IsNullOrEmpty(_otherNumber) ? "" : _otherNumber;

			Android.Content.Intent intent = new Android.Content.Intent("com.android.contacts.action.SHOW_OR_CREATE_CONTACT", Android.Net.Uri.Parse("tel:" + otherNumber));

			UiManager.Instance.ShowActivity(intent);
		}

		/// <summary>
		/// e.Position indexes _numbersList, the same list the ArrayAdapter displays.
		/// </summary>
		void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			if(_numbersList != null)
			{
				string number = _numbersList[e.Position];

                ContactsManager.Instance.OnNumberSelected(number);

				Finish();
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

		#endregion
	}
}
