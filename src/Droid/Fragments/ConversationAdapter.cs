using System.Collections.Generic;

using Android.Content;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using TelteVio.Droid.Classes;
using TelteVio.Droid.Classes.ContactsManager;

namespace TelteVio.Droid.Fragments
{
	/// <summary>
	/// Conversations in the given order, each row laid out as message_item. The rows hold no
	/// focusable views, so the list's ItemClick reaches them.
	/// </summary>
	public class ConversationAdapter : BaseAdapter<Conversation>
	{
		protected readonly Context _context;
		protected readonly List<Conversation> _items;

		public ConversationAdapter(Context context, List<Conversation> items)
		{
			_context = context;
			_items = items ?? new List<Conversation>();
		}

		protected virtual int RowLayout => Resource.Layout.message_item;

		public override Conversation this[int position] => _items[position];

		public override int Count => _items.Count;

		public override long GetItemId(int position)
		{
			return _items[position].Id;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView ?? LayoutInflater.From(_context).Inflate(RowLayout, parent, false);
			Conversation conversation = _items[position];

			// The other party shows by contact name when the number is in the contacts.
			TextView sender = view.FindViewById<TextView>(Resource.Id.message_sender_name);
			if (sender != null)
			{
				Contact contact = ContactsManager.Instance.GetContactDetailsByNumber(conversation.OtherNumber);
				sender.Text = contact != null ? contact.DisplayName : conversation.OtherNumber;
			}

			SetLineLabel(view.FindViewById<TextView>(Resource.Id.message_unread_count), conversation.OwnNumber);

			// Unread last messages are bold.
			MessageItem lastMessage = SettingsManager.Instance.GetLastMessageForConversation(conversation.Id);

			TextView message = view.FindViewById<TextView>(Resource.Id.message_text);
			if (message != null)
			{
				message.Text = lastMessage?.Text ?? "";
				message.SetTypeface(null, lastMessage != null && !lastMessage.IsRead ? Android.Graphics.TypefaceStyle.Bold : Android.Graphics.TypefaceStyle.Normal);
			}

			TextView date = view.FindViewById<TextView>(Resource.Id.message_time);
			if (date != null)
			{
				date.Text = lastMessage != null ? Utils.DateFormat(lastMessage.MessageAppeared) ?? "" : "";
			}

			TextView missedCount = view.FindViewById<TextView>(Resource.Id.message_missed_count);
			if (missedCount != null)
			{
				int unreadMessagesCount = SettingsManager.Instance.GetMissedMessagesCountForConversation(conversation.Id);
				missedCount.Text = unreadMessagesCount.ToString();
				missedCount.Visibility = unreadMessagesCount > 0 ? ViewStates.Visible : ViewStates.Invisible;
			}

			return view;
		}

		/// <summary>
		/// Names the user's line of a row: its friendly name in the line's colour, else the number,
		/// else the default main-number name.
		/// </summary>
		internal static void SetLineLabel(TextView label, string lineNumber)
		{
			if (label == null)
				return;

			if (string.IsNullOrEmpty(lineNumber))
			{
				label.Text = label.Context?.GetString(Resource.String.main_number_default_name);
				return;
			}

			label.Text = lineNumber;

			NumbersListEventArgs numberInfo = AppCore.Instance.GetNumberInfo(lineNumber);
			if (numberInfo != null && !string.IsNullOrEmpty(numberInfo.FriendlyName))
			{
				label.Text = numberInfo.FriendlyName;

				int textColorId = LineColorsUtils.Instance.TextColorId(numberInfo.ColorId);
				label.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(label.Context, textColorId)));
			}
		}
	}
}
