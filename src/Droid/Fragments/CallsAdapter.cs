/*
 * Binds each CallItemEx to a row, filling in four things. The row shows a direction icon chosen by
 * call type and a count for grouped missed calls. The sender is the contact's name when
 * ContactsManager finds the number, otherwise the raw number. The row also shows the formatted end
 * time and a line label from ConversationAdapter.SetLineLabel. Each child view is looked up by id
 * and skipped when the layout lacks it, so a subclass overriding RowLayout can use a layout
 * holding only some of them. Recycled rows are filled again from scratch.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.ContactsManager;

namespace TelteVio.Droid.Fragments
{
	/// <summary>
	/// Grouped calls in the given order, each row laid out as call_item. A group of missed calls
	/// shows how many calls it holds.
	/// </summary>
	public class CallsAdapter : BaseAdapter<CallItemEx>
	{
		protected readonly Context _context;
		protected readonly List<CallItemEx> _items;

		public CallsAdapter(Context context, List<CallItemEx> items)
		{
			_context = context;
			_items = items ?? new List<CallItemEx>();
		}

		/// <summary>
		/// Subclasses change the row layout here. GetView inflates it only when no recycled view is
		/// passed in.
		/// </summary>
		protected virtual int RowLayout => Resource.Layout.call_item;

		public override CallItemEx this[int position] => _items[position];

		public override int Count => _items.Count;

		public override long GetItemId(int position)
		{
			return _items[position].Id;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView ?? LayoutInflater.From(_context).Inflate(RowLayout, parent, false);
			CallItemEx call = _items[position];

			ImageView icon = view.FindViewById<ImageView>(Resource.Id.callDirection);
			if (icon != null)
			{
				int resourceImageId = 0;
				switch (call.Type)
				{
					case CallType.Incoming:
						resourceImageId = Resource.Drawable.incoming_call_icon;
						break;
					case CallType.Missed:
						resourceImageId = Resource.Drawable.missed_call_icon;
						break;
					case CallType.Outgoing:
						resourceImageId = Resource.Drawable.outgoing_call_icon;
						break;
				}

				icon.SetImageResource(resourceImageId);
			}

			TextView mergedCallsCount = view.FindViewById<TextView>(Resource.Id.callsCount);
			if (mergedCallsCount != null)
			{
				// A null GroupIndexes counts as 0. For example, a missed call whose GroupIndexes
				// holds 3 entries shows "3". An incoming call with 3, or a missed call with none,
				// gets its text set but stays invisible, which still reserves the view's space.
				int groupCount = call.GroupIndexes != null ? call.GroupIndexes.Count : 0;
				bool showCount = call.Type == CallType.Missed && groupCount > 0;

				mergedCallsCount.Text = groupCount.ToString();
				mergedCallsCount.Visibility = showCount ? ViewStates.Visible : ViewStates.Invisible;
			}

			TextView callSender = view.FindViewById<TextView>(Resource.Id.callSender);
			if (callSender != null)
			{
				// This lookup runs on every bind of a row. A null result falls back to showing
				// OtherNumber itself.
				Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(call.OtherNumber);
				callSender.Text = contact != null ? contact.DisplayName : call.OtherNumber;
			}

			TextView secondInformation = view.FindViewById<TextView>(Resource.Id.callSecondInformation);
			if (secondInformation != null)
			{
				// Gone, unlike the invisible count, removes the view from the row's layout
				// entirely.
				secondInformation.Visibility = ViewStates.Gone;
			}

			TextView callDate = view.FindViewById<TextView>(Resource.Id.callDate);
			if (callDate != null)
			{
				// A null from Utils.DateFormat shows as empty text.
				callDate.Text = Utils.DateFormat(call.TimeCallEnded) ?? "";
			}

			// The line label is derived from the call's OwnNumber. The calleeName lookup result is
			// passed on as found.
			ConversationAdapter.SetLineLabel(view.FindViewById<TextView>(Resource.Id.calleeName), call.OwnNumber);

			return view;
		}
	}
}
