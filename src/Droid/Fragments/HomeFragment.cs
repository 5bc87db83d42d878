/*
 * Chooses the home screen's child fragment: a welcome screen when AppCore reports no numbers,
 * otherwise the my-numbers list, placed in the homeFragmentContent container. The choice is remade
 * on every view creation and resume, so getting a first number switches the screen the next time
 * it shows. Call, SMS, logs and settings presses from the my-numbers fragment are raised again on
 * this fragment's own events, with this fragment as sender and the same string passed through.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using TelteVio.Common;

namespace TelteVio.Droid.Fragments
{
	public class HomeFragment : Fragment
	{
		/// <summary>
		/// Created once and reused on later switches back to the welcome screen.
		/// </summary>
		WelcomeFragment _welcomeFragment;
		/// <summary>
		/// Reset to null in OnDestroyView, so the next ShowMyNumbersFragment creates and subscribes
		/// to a fresh one.
		/// </summary>
		MyNumbersFragment _myNumbersFragment;

		/// <summary>
		/// Each of these four events relays the matching press from the my-numbers fragment,
		/// passing its string value through unchanged.
		/// </summary>
		public event EventHandler<string> MyNumbersSliderCallButtonPressed;

		public event EventHandler<string> MyNumbersSliderSMSButtonPressed;

		public event EventHandler<string> MyNumbersSliderLogsButtonPressed;

		public event EventHandler<string> MyNumbersSliderSettingsButtonPressed;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override void OnResume()
		{
			base.OnResume();

			// Runs ShowFragment again on every resume, so a number added elsewhere replaces the
			// welcome screen with the list.
			ShowFragment();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			View homeView = inflater.Inflate(Resource.Layout.fragment_home, container, false);

			ShowFragment();

			return homeView;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			// The child fragment's handlers are removed here and the instance is dropped, so a
			// later ShowMyNumbersFragment makes a new one and subscribes to it.
			if (_myNumbersFragment != null)
			{
				_myNumbersFragment.CallButtonPressed -= HandleCallButtonPressed;
				_myNumbersFragment.SMSButtonPressed -= HandleSMSButtonPressed;
				_myNumbersFragment.LogsButtonPressed -= HandleLogsButtonPressed;
				_myNumbersFragment.SettingsButtonPressed -= HandleSettingsButtonPressed;
				_myNumbersFragment = null;
			}
		}

		public void UpdateMyNumbersList()
		{
			// Does nothing while the welcome screen is shown, because the numbers fragment is then
			// null.
			if (_myNumbersFragment != null)
			{
				_myNumbersFragment.UpdateList();
			}
		}

		public void ShowFragment()
		{
			List<NumbersListEventArgs> numberList = AppCore.Instance.GetNumbersList();

			// A null list and an empty list both lead to the welcome screen.
			if (numberList != null && numberList.Count > 0)
			{
				ShowMyNumbersFragment();
			}
			else
			{
				ShowGetNewNumberFragment();
			}
		}

		public void ShowGetNewNumberFragment()
		{
			if (_welcomeFragment == null)
			{
				_welcomeFragment = new WelcomeFragment();
			}

			if (_welcomeFragment != null)
			{
				// Replace removes whatever fragment is in the container before adding this one, so
				// only one child is ever shown.
				FragmentManager.BeginTransaction().Replace(Resource.Id.homeFragmentContent, _welcomeFragment).Commit();
			}
		}

		public void ShowMyNumbersFragment()
		{
			if (_myNumbersFragment == null)
			{
				// Handlers are attached only when the instance is created, so repeated calls on
				// resume do not add them twice.
				_myNumbersFragment = new MyNumbersFragment();

				if (_myNumbersFragment != null)
				{
					_myNumbersFragment.CallButtonPressed += HandleCallButtonPressed;
					_myNumbersFragment.SMSButtonPressed += HandleSMSButtonPressed;
					_myNumbersFragment.LogsButtonPressed += HandleLogsButtonPressed;
					_myNumbersFragment.SettingsButtonPressed += HandleSettingsButtonPressed;
				}
			}

			if (_myNumbersFragment != null)
			{
				FragmentManager.BeginTransaction().Replace(Resource.Id.homeFragmentContent, _myNumbersFragment).Commit();
			}
		}

		void HandleCallButtonPressed(object sender, string e)
		{
			// The sender becomes this fragment rather than the child, and the string from the
			// child is forwarded as it is.
			MyNumbersSliderCallButtonPressed?.Invoke(this, e);
		}

		void HandleSMSButtonPressed(object sender, string e)
		{
			MyNumbersSliderSMSButtonPressed?.Invoke(this, e);
		}

		void HandleLogsButtonPressed(object sender, string e)
		{
			MyNumbersSliderLogsButtonPressed?.Invoke(this, e);
		}

		void HandleSettingsButtonPressed(object sender, string e)
		{
			MyNumbersSliderSettingsButtonPressed?.Invoke(this, e);
		}
	}
}
