using Android.OS;
using Android.Views;
using Android.Widget;
using TelteVio.Droid.Activities;

namespace TelteVio.Droid.Classes.Activities
{
	/// <summary>
	/// Base of the edit screens: a list whose rows carry check boxes, and mark-all, unmark-all and
	/// delete buttons. Subclasses fill the list and handle the buttons.
	/// </summary>
	public abstract class BaseEditActivity : BaseActivity
	{
		protected ListView _listView;
		protected Button _markAllButton;
		protected Button _unmarkAllButton;
		protected Button _deleteButton;

		protected override int LayoutResource => Resource.Layout.edit_list_layout;

		protected abstract void HandleControls();

		protected void InitializeControls()
		{
			_listView = FindViewById<ListView>(Resource.Id.editListView);
			_markAllButton = FindViewById<Button>(Resource.Id.editMarkAllButton);
			_unmarkAllButton = FindViewById<Button>(Resource.Id.editUnmarkAllButton);
			_deleteButton = FindViewById<Button>(Resource.Id.editDeleteButton);
		}

		/// <summary>
		/// Nothing is marked at start: mark-all shows and delete is off.
		/// </summary>
		protected void SetUpDefaultControlsState()
		{
			ShowMarkAllButton(true);
			EnableDeleteButton(false);
		}

		protected void EnableDeleteButton(bool enable)
		{
			if (_deleteButton != null)
			{
				_deleteButton.Enabled = enable;
			}
		}

		/// <summary>
		/// Mark-all and unmark-all take turns: one is visible while the other is gone.
		/// </summary>
		protected void ShowMarkAllButton(bool show)
		{
			if (_markAllButton != null)
			{
				_markAllButton.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
			}

			if (_unmarkAllButton != null)
			{
				_unmarkAllButton.Visibility = show ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home)
			{
				Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
