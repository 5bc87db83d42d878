// Stand-in for Android.Content.ContentResolver over the contacts provider (contacts and their phone rows, loaded by
// Android.Host.Device.LoadContacts); selections "col = ?" / "col = value" / "col LIKE ?" joined by AND; sort "col [ASC|DESC]".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Database;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        internal sealed class Contact { public long Id; public string Name; public long? PhotoId; }
        internal sealed class Phone { public long Id; public long ContactId; public string Number; }
        internal static List<Contact> Contacts = new List<Contact>();
        internal static List<Phone> Phones = new List<Phone>();

        static readonly string[] ContactColumns = { "_id", "display_name", "has_phone_number", "photo_id", "photo_uri", "lookup" };
        static readonly string[] PhoneColumns = { "_id", "contact_id", "display_name", "data1", "data2", "data4", "photo_id", "mimetype" };

        static object[] ContactRow(Contact c) => new object[]
        {
            c.Id, c.Name, Phones.Any(p => p.ContactId == c.Id) ? 1 : 0, c.PhotoId,
            c.PhotoId == null ? null : $"content://com.android.contacts/contacts/{c.Id}/photo", c.Id.ToString(),
        };

        static object[] PhoneRow(Phone p)
        {
            var c = Contacts.First(x => x.Id == p.ContactId);
            return new object[] { p.Id, p.ContactId, c.Name, p.Number, 2, p.Number, c.PhotoId, "vnd.android.cursor.item/phone_v2" };
        }

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var path = uri.ToString().Replace("content://com.android.contacts/", "").Split('/');
            string[] columns;
            IEnumerable<object[]> rows;
            if (path[0] == "contacts")
            {
                columns = ContactColumns;
                rows = Contacts.Where(c => path.Length < 2 || c.Id.ToString() == path[1]).Select(ContactRow);
            }
            else if (path[0] == "data")
            {
                columns = PhoneColumns;
                rows = Phones.Where(p => path.Length < 2 || path[1] == "phones" || p.Id.ToString() == path[1]).Select(PhoneRow);
            }
            else return null;
            var list = Filter(columns, rows, selection, selectionArgs).ToList();
            if (!string.IsNullOrEmpty(sortOrder))
            {
                var parts = sortOrder.Split(',')[0].Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                int i = Array.IndexOf(columns, parts[0]);
                if (i >= 0)
                {
                    list = list.OrderBy(r => r[i]?.ToString(), StringComparer.OrdinalIgnoreCase).ToList();
                    if (parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)) list.Reverse();
                }
            }
            if (projection != null)
            {
                var idx = projection.Select(p => Array.IndexOf(columns, p)).ToArray();
                list = list.Select(r => idx.Select(i => i >= 0 ? r[i] : null).ToArray()).ToList();
                columns = projection;
            }
            return new ListCursor(columns, list);
        }

        static IEnumerable<object[]> Filter(string[] columns, IEnumerable<object[]> rows, string selection, string[] args)
        {
            if (string.IsNullOrWhiteSpace(selection)) return rows;
            int next = 0;
            var tests = new List<Func<object[], bool>>();
            foreach (var term in Regex.Split(selection, @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                var m = Regex.Match(term.Trim().Trim('(', ')'), @"^(\w+)\s*(=|LIKE|!=|<>)\s*(.+)$", RegexOptions.IgnoreCase);
                if (!m.Success) throw new ArgumentException("selection not supported by the stand-in: " + selection);
                int col = Array.IndexOf(columns, m.Groups[1].Value);
                string op = m.Groups[2].Value.ToUpperInvariant();
                string value = m.Groups[3].Value.Trim() == "?" ? args[next++] : m.Groups[3].Value.Trim().Trim('\'');
                Func<string, bool> match = op == "LIKE"
                    ? s => s != null && Regex.IsMatch(s, "^" + Regex.Escape(value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase)
                    : op == "=" ? s => s == value : s => s != value;
                tests.Add(r => match(col < 0 ? null : r[col]?.ToString()));
            }
            return rows.Where(r => tests.All(t => t(r)));
        }
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.WithAppendedPath(contentUri, id.ToString());
        public static long ParseId(Android.Net.Uri contentUri) => long.Parse(contentUri.LastPathSegment);
    }
}
