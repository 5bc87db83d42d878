using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using TelteVio.Droid.Classes.Details;

namespace TelteVio.Droid.Classes.Adapters
{
    /// <summary>
    /// Drawer menu rows in list order, each a text with its icon on the left. The rows hold no
    /// focusable views, so the list's ItemClick reaches them.
    /// </summary>
    public class DrawerMenuListAdapter : BaseAdapter<DrawerMenuItemDetails>
    {
        readonly Context _context;
        readonly List<DrawerMenuItemDetails> _items;

        public DrawerMenuListAdapter(Context context, List<DrawerMenuItemDetails> items)
        {
            _context = context;
            _items = items;
        }

        public override DrawerMenuItemDetails this[int position] => _items[position];

        public override int Count => _items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? LayoutInflater.From(_context).Inflate(Android.Resource.Layout.SimpleListItem1, parent, false);

            DrawerMenuItemDetails item = _items[position];

            TextView text = view.FindViewById<TextView>(Android.Resource.Id.Text1);
            text.Text = item.ItemTextId;
            text.SetCompoundDrawablesWithIntrinsicBounds(item.ItemIconId, 0, 0, 0);

            return view;
        }
    }
}
