using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Provider;

namespace TelteVio.Droid.Classes.ContactsManager
{
    /// <summary>
    /// Reads the device's contacts with their phone numbers through the ContentResolver, and passes
    /// a number chosen on a contacts screen on to whoever listens.
    /// </summary>
    public sealed class ContactsManager
    {
        private static volatile ContactsManager instance;
        private static object syncRoot = new Object();

        /// <summary>
        /// Raised with the number the user picked from the contacts.
        /// </summary>
        public event EventHandler<string> NumberSelected;

        public static ContactsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ContactsManager();
                    }
                }

                return instance;
            }
        }

        private ContactsManager() { }

        public void OnNumberSelected(string number)
        {
            NumberSelected?.Invoke(this, number);
        }

        /// <summary>
        /// Every contact that has at least one phone number, ordered by display name.
        /// </summary>
        public List<Contact> GetContacts()
        {
            List<Contact> contacts = new List<Contact>();
            Dictionary<long, Contact> contactsById = new Dictionary<long, Contact>();

            string[] projection =
            {
                ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId,
                ContactsContract.Contacts.InterfaceConsts.DisplayName,
                ContactsContract.Contacts.InterfaceConsts.PhotoId,
                ContactsContract.CommonDataKinds.Phone.Number
            };

            // One row per phone number; the rows of one contact are gathered into one Contact.
            ICursor cursor = Application.Context.ContentResolver.Query(ContactsContract.CommonDataKinds.Phone.ContentUri, projection, null, null, null);
            if (cursor != null)
            {
                while (cursor.MoveToNext())
                {
                    long contactId = cursor.GetLong(0);

                    Contact contact;
                    if (!contactsById.TryGetValue(contactId, out contact))
                    {
                        contact = new Contact
                        {
                            Id = contactId,
                            DisplayName = cursor.GetString(1),
                            PhotoId = cursor.IsNull(2) ? (long?)null : cursor.GetLong(2)
                        };

                        contactsById.Add(contactId, contact);
                        contacts.Add(contact);
                    }

                    contact.Numbers.Add(cursor.GetString(3));
                }

                cursor.Close();
            }

            contacts.Sort((a, b) => string.Compare(a.DisplayName, b.DisplayName, StringComparison.CurrentCultureIgnoreCase));

            return contacts;
        }

        /// <summary>
        /// The contact one of whose numbers is the given number, both compared without formatting;
        /// null when there is none.
        /// </summary>
        public Contact GetContactDetailsByNumber(string number)
        {
            string clearNumber = ClearNumberFormat(number, true);

            if (clearNumber.Length == 0)
                return null;

            foreach (Contact contact in GetContacts())
            {
                foreach (string contactNumber in contact.Numbers)
                {
                    if (ClearNumberFormat(contactNumber, true) == clearNumber)
                        return contact;
                }
            }

            return null;
        }

        /// <summary>
        /// The first contact with exactly this display name; null when there is none.
        /// </summary>
        public Contact GetContactDetailsByDisplayName(string displayName)
        {
            return GetContacts().Find(contact => contact.DisplayName == displayName);
        }

        /// <summary>
        /// The URI of the contact's photo; null when the contact has none.
        /// </summary>
        public Android.Net.Uri ContactPhotoUri(Contact contact)
        {
            if (contact == null || contact.PhotoId == null)
                return null;

            Android.Net.Uri contactUri = ContentUris.WithAppendedId(ContactsContract.Contacts.ContentUri, contact.Id);

            return Android.Net.Uri.WithAppendedPath(contactUri, ContactsContract.Contacts.Photo.ContentDirectory);
        }

        /// <summary>
        /// Drops the formatting of a phone number (spaces, dashes, brackets, dots): digits stay, and
        /// so do '+', '*' and '#' unless digitsOnly is set. Returns "" when no digit is left, for
        /// example "+1 (555) 123-4567" gives "+15551234567", or "15551234567" with digitsOnly.
        /// </summary>
        public static string ClearNumberFormat(string number, bool digitsOnly)
        {
            StringBuilder result = new StringBuilder();
            bool hasDigit = false;

            foreach (char symbol in number ?? "")
            {
                if (char.IsDigit(symbol))
                {
                    result.Append(symbol);
                    hasDigit = true;
                }
                else if (!digitsOnly && (symbol == '+' || symbol == '*' || symbol == '#'))
                {
                    result.Append(symbol);
                }
            }

            return hasDigit ? result.ToString() : "";
        }
    }
}
