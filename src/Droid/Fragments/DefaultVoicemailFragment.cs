/*
 * Inflates the default voicemail layout and sets its greeting text from a string resource when the
 * greeting view is found; the inflated view is returned even if that lookup fails.
 */
using System;

using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace TelteVio.Droid.Fragments
{
	public class DefaultVoicemailFragment : Fragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The base result is ignored; the view returned is the one inflated below.
			base.OnCreateView(inflater, container, savedInstanceState);

			View defaultVoicemailView = inflater.Inflate(Resource.Layout.layout_default_voicemail, container, false);

			if (defaultVoicemailView != null)
			{
				TextView voicemailGreetingTextView = defaultVoicemailView.FindViewById<TextView>(Resource.Id.voicemailGreetingTextView);

				if (voicemailGreetingTextView != null)
				{
					voicemailGreetingTextView.Text = this.GetString(Resource.String.dafaultVoicemailText);
				}
			}

			return defaultVoicemailView;
		}
	}
}
