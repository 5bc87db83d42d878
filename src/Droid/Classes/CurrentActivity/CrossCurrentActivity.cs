using System;

namespace TelteVio.Droid.Classes.CurrentActivity
{
	/// <summary>
	/// Access point to the activity in front, kept up to date by MainApplication.
	/// </summary>
	public static class CrossCurrentActivity
	{
		static readonly Lazy<ICurrentActivity> implementation = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation());

		public static ICurrentActivity Current => implementation.Value;
	}
}
