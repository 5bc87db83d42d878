/*
 * Shows each Contact from the given list as one platform one-line row with its DisplayName,
 * reusing recycled views. The contact's own Id serves as the row id.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

namespace TelteVio.Droid.Classes.Adapters
{
    /// <summary>
    /// Contacts' names in list order.
    /// </summary>
    public class ContactsAdapter : BaseAdapter<Contact>
    {
        readonly Context _context;
        readonly List<Contact> _items;

        public ContactsAdapter(Context context, List<Contact> items)
        {
            _context = context;
            // A null list becomes an empty one, so Count is 0 instead of throwing.
            _items = items ?? new List<Contact>();
        }

        public override Contact this[int position] => _items[position];

        public override int Count => _items.Count;

        public override long GetItemId(int position)
        {
            // Row ids come from Contact.Id, so an id follows its contact rather than its position
            // and stays the same when the list is reordered.
            return _items[position].Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? LayoutInflater.From(_context).Inflate(Android.Resource.Layout.SimpleListItem1, parent, false);

            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = _items[position].DisplayName;

            return view;
        }
    }
}
