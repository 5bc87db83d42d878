/*
 * Draws areas as group rows and their numbers as child rows for the landline fragment's expandable
 * list, reading straight from the List<Areas> it shares with that fragment. A group row shows
 * "+code" and the area description; a child row shows the number, capability icons and the monthly
 * price on its buy button. The adapter is also the click listener of every buy button: OnClick
 * reads the number text from the tapped button's parent and raises BuyNumberButtonPressed with
 * that string. GetGroup and GetChild return null, because the rows are drawn from the list
 * directly.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using TelteVio.Common;

namespace TelteVio.Droid
{
	class ChooseNumbersExpandableListAdapter : BaseExpandableListAdapter, View.IOnClickListener
	{
		public event EventHandler<string> BuyNumberButtonPressed;

		/// <summary>
		/// The fragment's own list object; areas and replies it adds show once the fragment calls
		/// NotifyDataSetChanged.
		/// </summary>
		List<Areas> _items;
		readonly Context _context;

		public ChooseNumbersExpandableListAdapter (Context context, List<Areas> items)
		{
			_items = items;
			_context = context;
		}

		public override int GroupCount
		{
			get 
			{
				return _items.Count;
			}
		}

		public override bool HasStableIds
		{
			get 
			{
				// Group and child ids are their positions.
				return true;
			}
		}

		public override Java.Lang.Object GetChild (int groupPosition, int childPosition)
		{
			return null;
		}

		public override long GetChildId (int groupPosition, int childPosition)
		{
			// The child position is the id, so each child of a group has its own.
			return childPosition;
		}

		/// <summary>
		/// A group whose Numbers is still null has no children, so it opens empty until its reply
		/// arrives.
		/// </summary>
		public override int GetChildrenCount (int groupPosition)
		{
			Areas area = _items [groupPosition];

			List<MobileNumberEventArgs> list = area.Numbers;

			int childCount = 0;

			if (list != null)
			{
				childCount = list.Count;
			}

			return childCount;
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			// A recycled row is reused and its number, icons and price are overwritten below.
			View view = convertView;

			if (view == null)
			{
				LayoutInflater inflater = _context.GetSystemService (Context.LayoutInflaterService) as LayoutInflater;
				view = inflater.Inflate(Resource.Layout.NumberWithBuyButtonItemView, null);
			}

			if (_items != null)
			{
				Areas area = _items [groupPosition];

				if (area != null)
				{
					List<MobileNumberEventArgs> list = area.Numbers;

					if (list != null && list.Count > 0)
					{
						TextView numberText = view.FindViewById<TextView> (Resource.Id.numberText);

						if (numberText != null)
						{
							numberText.Text = list [childPosition].PhoneNumber;
						}

						MobileNumberEventArgs.CapabilityFlags capabilities = list [childPosition].Capabilities;

						ImageView voiceIcon = view.FindViewById<ImageView> (Resource.Id.voiceIcon);

						if (voiceIcon != null)
						{
							// Icons are cleared for a missing capability, so a recycled view keeps
							// no icon from an earlier number.
							if (capabilities.Voice)
							{
								voiceIcon.SetImageResource (Resource.Mipmap.img_voice412);
							}
							else
							{
								voiceIcon.SetImageResource (0);
							}
						}

						ImageView smsIcon = view.FindViewById<ImageView> (Resource.Id.smsIcon);

						if (smsIcon != null)
						{
							if (capabilities.SMS)
							{
								smsIcon.SetImageResource (Resource.Mipmap.img_message412);
							}
							else
							{
								smsIcon.SetImageResource (0);
							}
						}

						ImageView mmsIcon = view.FindViewById<ImageView> (Resource.Id.mmsIcon);

						if (mmsIcon != null)
						{
							if (capabilities.MMS)
							{
								mmsIcon.SetImageResource (Resource.Mipmap.img_mms412);
							}
							else
							{
								mmsIcon.SetImageResource (0);
							}
						}

						Button buyNumberButton = view.FindViewById<Button> (Resource.Id.buyNumberButton);

						if (buyNumberButton != null)
						{
							double monthPrice = list [childPosition].NumberMonthPrice;

							// Two decimals after a dollar sign, for example 1.5 becomes "$1.50";
							// the decimal separator follows the current culture.
							string price = string.Format ("${0}", monthPrice.ToString("F2"));

							buyNumberButton.Text = price;

							// One listener serves every button; OnClick finds the row from the
							// view tree.
							buyNumberButton.SetOnClickListener (this);
						}
					}
				}
			}

			return view;
		}

		public override Java.Lang.Object GetGroup (int groupPosition)
		{
			return null;
		}

		public override long GetGroupId (int groupPosition)
		{
			return groupPosition;
		}

		public override View GetGroupView (int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			View view = convertView;
					
			if (view == null)
			{
				LayoutInflater inflater = _context.GetSystemService (Context.LayoutInflaterService) as LayoutInflater;
				view = inflater.Inflate(Resource.Layout.AreaItemView, null);
			}

			TextView networkText = view.FindViewById<TextView> (Resource.Id.networkText);
			TextView areaText = view.FindViewById<TextView> (Resource.Id.areaText);

			AreaEventArgs area = _items [groupPosition].Area;

			if (area != null)
			{
				if (networkText != null)
				{
					int code = area.Code;

					// For example code 44 is shown as "+44".
					string networkCode = string.Format ("+{0}", code);

					networkText.Text = networkCode;
				}

				if (areaText != null)
				{
					areaText.Text = area.Description;
				}
			}

			return view;
		}

		public override bool IsChildSelectable (int groupPosition, int childPosition)
		{
			// Rows are not selectable; buying goes through the button.
			return false;
		}

		#region View.IOnClickListener Implementation

		public void OnClick (View v)
		{
			if (v != null)
			{
				// The number text must sit in the same container as the button; the displayed text
				// is what the fragment matches against PhoneNumber.
				View parentView = (View)v.Parent;

				if (parentView != null)
				{
					TextView numberText = parentView.FindViewById<TextView> (Resource.Id.numberText);

					if (numberText != null)
					{
						string number = numberText.Text;
						BuyNumberButtonPressed?.Invoke (this, number);
					}
				}
			}
		}

		#endregion
	}
}
