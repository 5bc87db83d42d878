using Android.App;

namespace TelteVio.Droid.Classes.CurrentActivity
{
	/// <summary>
	/// Holds the current activity; null while no activity is in front.
	/// </summary>
	public class CurrentActivityImplementation : ICurrentActivity
	{
		public Activity Activity { get; set; }
	}
}
