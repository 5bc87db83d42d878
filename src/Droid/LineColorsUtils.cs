/*
 * Lazily created singleton that maps line colour and icon choices to Android resource ids. A
 * colour index from 0 to 7 links the methods: ColorId turns a colour option id into an index,
 * BackgroundId turns an index into a pin drawable through _colorsList, and TextColorId turns it
 * into a colour resource. The Line methods find a number by its position in AppCore's numbers list
 * and the ActiveLine methods use the active number; both read its stored ColorId or IconId and map
 * it the same way, defaulting to blue or 0. CountryFlagIconId finds a flag drawable by name
 * through reflection.
 */
using System;
using System.Collections.Generic;
using Java.Lang;

namespace TelteVio.Droid
{
	public class LineColorsUtils
	{
		/// <summary>
		/// Checked once outside and once inside the lock, so only the first caller creates the
		/// instance and fills the colour list.
		/// </summary>
		private static volatile LineColorsUtils instance;
		private static object syncRoot = new object ();
		/// <summary>
		/// Static list whose positions are the colour indexes, in the same order as ColorId,
		/// TextColorId and the drawable switches.
		/// </summary>
		private static List<int> _colorsList;

		private LineColorsUtils ()
		{
		}

		public static LineColorsUtils Instance
		{
			get
			{
				if (instance == null)
				{
					lock (syncRoot)
					{
						if (instance == null)
						{
							instance = new LineColorsUtils ();
							FillColorsList ();
						}
					}
				}

				return instance;
			}
		}

		private static void FillColorsList()
		{
			_colorsList = new List<int> ();
			if (_colorsList != null) {
				// The Resource.Drawable constants follow the generated ids when the drawables change.
				_colorsList.Add (Resource.Drawable.ic_circle_blue_pin);
				_colorsList.Add (Resource.Drawable.ic_circle_brown_pin);
				_colorsList.Add (Resource.Drawable.ic_circle_gray_pin);
				_colorsList.Add (Resource.Drawable.ic_circle_green_pin);
				_colorsList.Add (Resource.Drawable.ic_circle_magenta_pin);
				_colorsList.Add (Resource.Drawable.ic_circle_orange_pin);
				_colorsList.Add (Resource.Drawable.ic_circle_red_pin);
				_colorsList.Add (Resource.Drawable.ic_circle_yellow_pin);
			}
		}

		#region Lines colors

		/// <summary>
		/// For example OrangeColor gives 5, which BackgroundId turns into the orange pin and
		/// TextColorId into the orange colour.
		/// </summary>
		public int ColorId(int checkedId)
		{
			// An id that matches no case gives 0, the blue index.
			int id = 0;

			if (_colorsList != null)
			{
				switch (checkedId)
				{
					case Resource.Id.BlueColor:
						id = 0;
						break;
					case Resource.Id.BrownColor:
						id = 1;
						break;
					case Resource.Id.GrayColor:
						id = 2;
						break;
					case Resource.Id.GreenColor:
						id = 3;
						break;
					case Resource.Id.MagentaColor:
						id = 4;
						break;
					case Resource.Id.OrangeColor:
						id = 5;
						break;
					case Resource.Id.RedColor:
						id = 6;
						break;
					case Resource.Id.YellowColor:
						id = 7;
						break;
				}
			}

			return id;
		}

		public int BackgroundId(int colorId)
		{
			int id = 0;

			if (_colorsList != null)
			{
				// An index of 8 or more gives 0, so no drawable is set.
				if (colorId < _colorsList.Count)
				{
					id = _colorsList [colorId];
				}
			}

			return id;
		}

		public int TextColorId(int colorId)
		{
			// An index outside 0 to 7 keeps the blue default.
			int id = Resource.Color.blue;

			switch (colorId)
			{
				case 0:
					id = Resource.Color.blue;
					break;
				case 1:
					id = Resource.Color.brown;
					break;
				case 2:
					id = Resource.Color.gray;
					break;
				case 3:
					id = Resource.Color.green;
					break;
				case 4:
					id = Resource.Color.magenta;
					break;
				case 5:
					id = Resource.Color.orange;
					break;
				case 6:
					id = Resource.Color.red;
					break;
				case 7:
					id = Resource.Color.yellow;
					break;
			}

			return id;
		}

		/// <summary>
		/// item is a position in AppCore's numbers list; that number's record is fetched again by
		/// phone number and its ColorId mapped, and an empty list or unknown number gives blue.
		/// </summary>
		public int LineNameTextColorId(int item)
		{
			int id = Resource.Color.blue;

			List<TelteVio.Common.NumbersListEventArgs> list = AppCore.Instance.GetNumbersList ();
			if (list != null && list.Count > 0)
			{
				string phoneNumber = list [item].PhoneNumber;

				TelteVio.Common.NumbersListEventArgs info = AppCore.Instance.GetNumberInfo (phoneNumber);
				if (info != null)
				{
					switch (info.ColorId)
					{
						case 0:
							id = Resource.Color.blue;
							break;
						case 1:
							id = Resource.Color.brown;
							break;
						case 2:
							id = Resource.Color.gray;
							break;
						case 3:
							id = Resource.Color.green;
							break;
						case 4:
							id = Resource.Color.magenta;
							break;
						case 5:
							id = Resource.Color.orange;
							break;
						case 6:
							id = Resource.Color.red;
							break;
						case 7:
							id = Resource.Color.yellow;
							break;
					}
				}
			}

			return id;
		}


		/// <summary>
		/// The list is only checked for being non-empty; the active number comes from AppCore, not
		/// from the list.
		/// </summary>
		public int ActiveLineNameTextColorId()
		{
			int id = Resource.Color.blue;

			List<TelteVio.Common.NumbersListEventArgs> list = AppCore.Instance.GetNumbersList ();
			if (list != null && list.Count > 0)
			{
				string phoneNumber = AppCore.Instance.GetActiveNumber ();

				TelteVio.Common.NumbersListEventArgs info = AppCore.Instance.GetNumberInfo (phoneNumber);
				if (info != null)
				{
					switch (info.ColorId)
					{
						case 0:
							id = Resource.Color.blue;
							break;
						case 1:
							id = Resource.Color.brown;
							break;
						case 2:
							id = Resource.Color.gray;
							break;
						case 3:
							id = Resource.Color.green;
							break;
						case 4:
							id = Resource.Color.magenta;
							break;
						case 5:
							id = Resource.Color.orange;
							break;
						case 6:
							id = Resource.Color.red;
							break;
						case 7:
							id = Resource.Color.yellow;
							break;
					}
				}
			}

			return id;
		}

		/// <summary>
		/// Same order as _colorsList; an unknown number or a ColorId outside 0 to 7 gives 0.
		/// </summary>
		public int LineBackgroundIconId(int item)
		{
			int id = 0;

			List<TelteVio.Common.NumbersListEventArgs> list = AppCore.Instance.GetNumbersList ();
			if (list != null && list.Count > 0)
			{
				string phoneNumber = list [item].PhoneNumber;

				TelteVio.Common.NumbersListEventArgs info = AppCore.Instance.GetNumberInfo (phoneNumber);
				if (info != null)
				{
					switch (info.ColorId)
					{
						case 0:
							id = Resource.Drawable.ic_circle_blue_pin;
							break;
						case 1:
							id = Resource.Drawable.ic_circle_brown_pin;
							break;
						case 2:
							id = Resource.Drawable.ic_circle_gray_pin;
							break;
						case 3:
							id = Resource.Drawable.ic_circle_green_pin;
							break;
						case 4:
							id = Resource.Drawable.ic_circle_magenta_pin;
							break;
						case 5:
							id = Resource.Drawable.ic_circle_orange_pin;
							break;
						case 6:
							id = Resource.Drawable.ic_circle_red_pin;
							break;
						case 7:
							id = Resource.Drawable.ic_circle_yellow_pin;
							break;
					}
				}
			}

			return id;
		}

		public int ActiveLineBackgroundIconId()
		{
			int id = 0;

			List<TelteVio.Common.NumbersListEventArgs> list = AppCore.Instance.GetNumbersList ();
			if (list != null && list.Count > 0)
			{
				string phoneNumber = AppCore.Instance.GetActiveNumber ();

				TelteVio.Common.NumbersListEventArgs info = AppCore.Instance.GetNumberInfo (phoneNumber);
				if (info != null)
				{
					switch (info.ColorId)
					{
						case 0:
							id = Resource.Drawable.ic_circle_blue_pin;
							break;
						case 1:
							id = Resource.Drawable.ic_circle_brown_pin;
							break;
						case 2:
							id = Resource.Drawable.ic_circle_gray_pin;
							break;
						case 3:
							id = Resource.Drawable.ic_circle_green_pin;
							break;
						case 4:
							id = Resource.Drawable.ic_circle_magenta_pin;
							break;
						case 5:
							id = Resource.Drawable.ic_circle_orange_pin;
							break;
						case 6:
							id = Resource.Drawable.ic_circle_red_pin;
							break;
						case 7:
							id = Resource.Drawable.ic_circle_yellow_pin;
							break;
					}
				}
			}

			return id;
		}

		/// <summary>
		/// IconId values 1 to 6 pick a letter icon; 0 or any other value gives 0, meaning no icon.
		/// </summary>
		public int LineIconId(int item)
		{
			int id = 0;

			List<TelteVio.Common.NumbersListEventArgs> list = AppCore.Instance.GetNumbersList ();
			if (list != null && list.Count > 0)
			{
				string phoneNumber = list [item].PhoneNumber;

				TelteVio.Common.NumbersListEventArgs info = AppCore.Instance.GetNumberInfo (phoneNumber);
				if (info != null)
				{
					switch (info.IconId)
					{
						case 1:
							id = Resource.Mipmap.letter_a;
							break;
						case 2:
							id = Resource.Mipmap.letter_l;
							break;
						case 3:
							id = Resource.Mipmap.letter_m;
							break;
						case 4:
							id = Resource.Mipmap.letter_s;
							break;
						case 5:
							id = Resource.Mipmap.letter_w;
							break;
						case 6:
							id = Resource.Mipmap.letter_Z;
							break;
					}
				}
			}

			return id;
		}

		public int ActiveLineIconId()
		{
			int id = 0;

			List<TelteVio.Common.NumbersListEventArgs> list = AppCore.Instance.GetNumbersList ();
			if (list != null && list.Count > 0)
			{
				string phoneNumber = AppCore.Instance.GetActiveNumber ();

				TelteVio.Common.NumbersListEventArgs info = AppCore.Instance.GetNumberInfo (phoneNumber);
				if (info != null)
				{
					switch (info.IconId)
					{
						case 1:
							id = Resource.Mipmap.letter_a;
							break;
						case 2:
							id = Resource.Mipmap.letter_l;
							break;
						case 3:
							id = Resource.Mipmap.letter_m;
							break;
						case 4:
							id = Resource.Mipmap.letter_s;
							break;
						case 5:
							id = Resource.Mipmap.letter_w;
							break;
						case 6:
							id = Resource.Mipmap.letter_Z;
							break;
					}
				}
			}

			return id;
		}
		#endregion

		#region Country flags

		/// <summary>
		/// Looks up the flag by reflection on a field named "flag_" plus the code, for example
		/// "flag_us"; isoCountry is lower-cased to match the field name.
		/// </summary>
		public int CountryFlagIconId(string isoCountry)
		{
			int id = 0;

			// ToLowerInvariant keeps the letters the same under any culture.
			string propertyName = "flag_" + isoCountry.ToLowerInvariant();

			if (!string.IsNullOrEmpty (propertyName))
			{
                // GetField finds only public fields, and the static value is read with a null
                // target; a missing field or a value that is not an int gives 0.
                id = (typeof(Resource.Mipmap).GetField(propertyName)?.GetValue(null) as int?) ?? 0;
			}

			return id;
		}
		#endregion
	}
}
