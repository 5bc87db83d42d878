using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

namespace TelteVio.Droid.Classes.UI.Controls.AlphabetList
{
    /// <summary>
    /// The alphabet list of countries: position i shows item i, a letter for a section item and
    /// the country name otherwise. Each row's Tag is its view holder, so a click handler tells a
    /// country row (ViewHolderName) from a header (ViewHolderSection).
    /// </summary>
    public class ChooseCountryAdapter : BaseAdapter<Item>
    {
        const int ViewTypeCountry = 0;
        const int ViewTypeSection = 1;

        readonly List<Item> _items;
        readonly Context _context;

        public ChooseCountryAdapter(Context context, List<Item> items)
        {
            _items = items;
            _context = context;
        }

        public override Item this[int position] => _items[position];

        public override int Count => _items.Count;

        public override int ViewTypeCount => 2;

        public override int GetItemViewType(int position)
        {
            return _items[position].IsSectionItem() ? ViewTypeSection : ViewTypeCountry;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Item item = _items[position];
            View view = convertView ?? LayoutInflater.From(_context).Inflate(Android.Resource.Layout.SimpleListItem1, parent, false);

            // A reused view comes from a row of the same type, so it already has its holder.
            if (item.IsSectionItem())
            {
                ViewHolderSection holder = view.Tag as ViewHolderSection;
                if (holder == null)
                {
                    holder = new ViewHolderSection { Letter = view.FindViewById<TextView>(Android.Resource.Id.Text1) };
                    view.Tag = holder;
                }

                holder.Letter.Text = ((ItemsSections)item).GetSectionLetter().ToString();
            }
            else
            {
                ViewHolderName holder = view.Tag as ViewHolderName;
                if (holder == null)
                {
                    holder = new ViewHolderName { Name = view.FindViewById<TextView>(Android.Resource.Id.Text1) };
                    view.Tag = holder;
                }

                holder.Name.Text = ((Items)item).GetCountry().Country;
            }

            return view;
        }

        public class ViewHolderName : Java.Lang.Object
        {
            public TextView Name { get; set; }
        }

        public class ViewHolderSection : Java.Lang.Object
        {
            public TextView Letter { get; set; }
        }
    }
}
