using System;
using System.Collections.Generic;

using Android.Widget;

namespace TelteVio.Droid.Classes.Activities
{
	/// <summary>
	/// The marks of an edit list's rows, kept by position: a row view reused for another position,
	/// or a row scrolled off the screen, keeps the right mark.
	/// </summary>
	public class RowMarks
	{
		readonly HashSet<int> _marked = new HashSet<int>();
		readonly Dictionary<CheckBox, int> _rowPositions = new Dictionary<CheckBox, int>();

		public bool IsMarked(int position)
		{
			return _marked.Contains(position);
		}

		public void SetMarked(int position, bool mark)
		{
			if (mark)
				_marked.Add(position);
			else
				_marked.Remove(position);
		}

		/// <summary>
		/// Shows the position's mark on a row's check box. A new row's check box gets the handler
		/// that marks the position the row shows at the time of the tap, then runs clicked.
		/// </summary>
		public void Bind(CheckBox checkBox, int position, bool newRow, Action clicked)
		{
			if (checkBox == null)
				return;

			if (newRow)
			{
				checkBox.Click += (sender, e) =>
				{
					SetMarked(_rowPositions[checkBox], checkBox.Checked);
					clicked();
				};
			}

			_rowPositions[checkBox] = position;
			checkBox.Checked = IsMarked(position);
		}
	}
}
