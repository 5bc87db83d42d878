/*
 * Gives scroll directions signed integer values: up is 1, down is -1 and none is 0.
 */
namespace TelteVio.Droid.Enums
{
	public enum ScrollDirection
	{
		SCROLL_DIRECTION_UP = 1,
		SCROLL_DIRECTION_DOWN = -1,
		SCROLL_NONE = 0
	}
}
