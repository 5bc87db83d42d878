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
	/// Call history rows with a check box in front, for the calls history edit screen; a tap on a
	/// check box raises CheckBoxClicked. Marks holds the rows' marks.
	/// </summary>
	public class CallsHistoryEditAdapter : CallsAdapter
	{
		public event EventHandler CheckBoxClicked;

		public readonly RowMarks Marks = new RowMarks();

		public CallsHistoryEditAdapter(Context context, List<CallItemEx> items) : base(context, items)
		{
		}

		protected override int RowLayout => Resource.Layout.calls_history_edit_item;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = base.GetView(position, convertView, parent);

			// A reused row already has its handler.
			Marks.Bind(view.FindViewById<CheckBox>(Resource.Id.CheckBoxEdit), position, convertView == null,
				() => CheckBoxClicked?.Invoke(this, EventArgs.Empty));

			return view;
		}
	}
}
