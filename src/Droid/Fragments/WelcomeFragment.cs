/*
 * Welcome screen shown when there are no numbers. It inflates its layout and wires the
 * get-new-number button to open ChooseCountryActivity through UiManager, built on the application
 * context rather than this fragment's activity.
 */
using System;

using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using TelteVio.Droid.Activities;

namespace TelteVio.Droid.Fragments
{
	public class WelcomeFragment : Fragment
	{
		Button _getNewNumberButton;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			View welcomeView = inflater.Inflate(Resource.Layout.layout_welcome, container, false);

			// If the layout has no such button, handleButtonsClicks skips the click wiring.
			_getNewNumberButton = welcomeView.FindViewById<Button>(Resource.Id.getNewNumberButton);

			handleButtonsClicks();

			return welcomeView;
		}

		void handleButtonsClicks()
		{
			if (_getNewNumberButton != null)
			{
				_getNewNumberButton.Click += (object sender, EventArgs e) =>
				{
					ShowChooseCountryActivity();
				};
			}
		}

		private void ShowChooseCountryActivity()
		{
			// The intent uses the application context, so it does not depend on the fragment still
			// being attached to an activity.
			Android.Content.Intent activityIntent = new Android.Content.Intent(Android.App.Application.Context, typeof(ChooseCountryActivity));

			UiManager.Instance.ShowActivity(activityIntent);
		}
	}
}
