using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using TelteVio.Common;
using TelteVio.Droid.Fragments;

namespace TelteVio.Droid.Classes.Activities
{
	/// <summary>
	/// Conversation rows with a check box in front, for the conversations edit screen; a tap on a
	/// check box raises CheckBoxClicked. Marks holds the rows' marks.
	/// </summary>
	public class ConversationEditAdapter : ConversationAdapter
	{
		public event EventHandler CheckBoxClicked;

		public readonly RowMarks Marks = new RowMarks();

		public ConversationEditAdapter(Context context, List<Conversation> items) : base(context, items)
		{
		}

		protected override int RowLayout => Resource.Layout.conversation_edit_item;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = base.GetView(position, convertView, parent);

			// A reused row already has its handler.
			Marks.Bind(view.FindViewById<CheckBox>(Resource.Id.conversation_edit_list_item_check_box), position, convertView == null,
				() => CheckBoxClicked?.Invoke(this, EventArgs.Empty));

			return view;
		}
	}
}
