/*
 * Gives a spinner one row per AvailableCountriesEventArgs from the caller's list, in order. Each
 * row uses the platform's one-line item layout, reuses a recycled view when one is offered, and
 * shows the item's Country.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using TelteVio.Common;

namespace TelteVio.Droid.Adapters
{
	/// <summary>
	/// Spinner rows with the available countries' names, in list order. The drop-down shows the
	/// same rows.
	/// </summary>
	public class CustomAvailableCountriesAdapter : BaseAdapter<AvailableCountriesEventArgs>
	{
		readonly List<AvailableCountriesEventArgs> _items;
		readonly Context _context;

		public CustomAvailableCountriesAdapter (Context context, List<AvailableCountriesEventArgs> items)
		{
			// The list is kept by reference rather than copied, so the adapter sees later changes
			// to it. A null list makes Count throw.
			_items = items;
			_context = context;
		}

		public override AvailableCountriesEventArgs this [int position] => _items [position];

		public override int Count => _items.Count;

		public override long GetItemId (int position)
		{
			// The position doubles as the row id, so an item's id changes when items before it are
			// added or removed.
			return position;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = convertView ?? LayoutInflater.From (_context).Inflate (Android.Resource.Layout.SimpleListItem1, parent, false);

			view.FindViewById<TextView> (Android.Resource.Id.Text1).Text = _items [position].Country;

			return view;
		}
	}
}
