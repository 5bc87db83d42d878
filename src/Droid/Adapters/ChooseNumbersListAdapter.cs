using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using TelteVio.Common;

namespace TelteVio.Droid.Adapters
{
	/// <summary>
	/// Numbers with their capabilities and a buy button showing the monthly price; a tap on the
	/// button reports that row's number.
	/// </summary>
	public class ChooseNumbersListAdapter : BaseAdapter<MobileNumberEventArgs>, View.IOnClickListener
	{
		public event EventHandler<MobileNumberEventArgs> BuyNumberButtonPressed;

		readonly List<MobileNumberEventArgs> _items;
		readonly Context _context;

		public ChooseNumbersListAdapter (Context context, List<MobileNumberEventArgs> items)
		{
			_items = items;
			_context = context;
		}

		public override MobileNumberEventArgs this [int position] => _items [position];

		public override int Count => _items.Count;

		public override long GetItemId (int position)
		{
			return position;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = convertView ?? LayoutInflater.From (_context).Inflate (Resource.Layout.NumberWithBuyButtonItemView, parent, false);

			MobileNumberEventArgs number = _items [position];

			TextView numberText = view.FindViewById<TextView> (Resource.Id.numberText);
			if (numberText != null)
			{
				numberText.Text = number.PhoneNumber;
			}

			MobileNumberEventArgs.CapabilityFlags capabilities = number.Capabilities;

			view.FindViewById<ImageView> (Resource.Id.voiceIcon)?.SetImageResource (capabilities.Voice ? Resource.Mipmap.img_voice412 : 0);
			view.FindViewById<ImageView> (Resource.Id.smsIcon)?.SetImageResource (capabilities.SMS ? Resource.Mipmap.img_message412 : 0);
			view.FindViewById<ImageView> (Resource.Id.mmsIcon)?.SetImageResource (capabilities.MMS ? Resource.Mipmap.img_mms412 : 0);

			Button buyNumberButton = view.FindViewById<Button> (Resource.Id.buyNumberButton);
			if (buyNumberButton != null)
			{
				buyNumberButton.Text = string.Format ("${0}", number.NumberMonthPrice.ToString ("F2"));

				// One listener, this adapter, serves every row; the row is found again in OnClick.
				buyNumberButton.SetOnClickListener (this);
			}

			return view;
		}

		#region View.IOnClickListener Implementation

		public void OnClick (View v)
		{
			// The buy button and numberText share a parent in the row layout.
			TextView numberText = ((View)v.Parent).FindViewById<TextView> (Resource.Id.numberText);

			if (numberText != null)
			{
				MobileNumberEventArgs number = _items.Find (item => item.PhoneNumber == numberText.Text);

				if (number != null)
				{
					BuyNumberButtonPressed?.Invoke (this, number);
				}
			}
		}

		#endregion
	}
}
