/*
 * Exposes one read-write property holding the current Android Activity.
 */
using Android.App;

namespace TelteVio.Droid.Classes.CurrentActivity
{
	public interface ICurrentActivity
	{
		Activity Activity { get; set; }
	}
}
