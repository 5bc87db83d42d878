/*
 * Number settings screen for a new number: after the base setup it hides the delete button, turns
 * off Up navigation in the action bar and ignores the back key.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using TelteVio.Common;

namespace TelteVio.Droid
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main",
              ScreenOrientation = ScreenOrientation.Portrait,
              WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class NumberSettingsNewNumberActivity : TelteVio.Droid.Activities.NumberSettingsActivity
    {
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

            ShowDeleteNumberButton(false);

            SupportActionBar.SetDisplayHomeAsUpEnabled(false);
        }

        /// <summary>
        /// Gone rather than Invisible, so the button takes no space; nothing happens if the base
        /// class has not set _deleteNumberButton.
        /// </summary>
        public void ShowDeleteNumberButton(bool show)
		{
			if (_deleteNumberButton != null)
			{
				if (show) {
					_deleteNumberButton.Visibility = ViewStates.Visible;
				} else
					_deleteNumberButton.Visibility = ViewStates.Gone;
			}
		}

        /// <summary>
        /// Empty, and the base method is not called, so the back key does nothing on this screen.
        /// </summary>
        public override void OnBackPressed ()
        {
        }
	}
}
