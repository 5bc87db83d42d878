// Stand-in for Android.Content.ContentResolver over the contacts provider: contacts and their phone rows, loaded by
// Android.Host.Device.LoadContacts. Queries: all phone rows (…/data/phones) or one (…/data/<id>); selection and sort
// are not supported (the app passes none).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Database;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        internal sealed class Contact { public long Id; public string Name; }
        internal sealed class Phone { public long Id; public long ContactId; public string Number; }
        internal static List<Contact> Contacts = new List<Contact>();
        internal static List<Phone> Phones = new List<Phone>();

        static readonly string[] PhoneColumns = { "_id", "contact_id", "display_name", "data1", "photo_id" };

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // A selection or sort order throws here, while Android's provider filters and orders
            // rows by them. Selection arguments are ignored.
            if (selection != null || sortOrder != null) throw new NotSupportedException("The stand-in contacts provider takes no selection or sort order.");
            var path = uri.ToString();
            if (!path.StartsWith("content://com.android.contacts/data/")) return null;
            var key = path.Substring(path.LastIndexOf('/') + 1);
            var rows = Phones.Where(p => key == "phones" || p.Id.ToString() == key)
                .Select(p => new object[] { p.Id, p.ContactId, Contacts.First(c => c.Id == p.ContactId).Name, p.Number, null }).ToList();
            var columns = PhoneColumns;
            if (projection != null)
            {
                var idx = projection.Select(p => Array.IndexOf(columns, p)).ToArray();
                rows = rows.Select(r => idx.Select(i => i >= 0 ? r[i] : null).ToArray()).ToList();
                columns = projection;
            }
            return new ListCursor(columns, rows);
        }
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.WithAppendedPath(contentUri, id.ToString());
    }
}
