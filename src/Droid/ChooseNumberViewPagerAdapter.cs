/*
 * Holds the pages of the choose-number screen as an ordered list of fragments and a parallel list
 * of titles. addFragment appends to both in step, so page i shows fragment i under title i, and
 * Count, GetItem and the title lookup read those lists by position.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Java.Lang;

namespace TelteVio.Droid
{
	public class ChooseNumberViewPagerAdapter : FragmentPagerAdapter
	{
		List<Android.Support.V4.App.Fragment> _fragmentList = new List<Android.Support.V4.App.Fragment> ();
		List<string> _fragmentTitleList = new List<string>();

		public ChooseNumberViewPagerAdapter (Android.Support.V4.App.FragmentManager manager) : base (manager) {}

		public override int Count
		{
			get 
			{
				return _fragmentList.Count;
			}
		}

		public override Android.Support.V4.App.Fragment GetItem (int postion)
		{
			return _fragmentList[postion];
		}

		public override Java.Lang.ICharSequence GetPageTitleFormatted (int position)
		{
			// The title is lower-cased with the current culture and wrapped as a Java string for
			// the pager.
			return new Java.Lang.String (_fragmentTitleList[position].ToLower());
		}

		/// <summary>
		/// Both lists grow together so their indexes stay matched.
		/// </summary>
		public void addFragment(Android.Support.V4.App.Fragment fragment, string title)
		{
			_fragmentList.Add (fragment);
			_fragmentTitleList.Add (title);
		}
	}
}
