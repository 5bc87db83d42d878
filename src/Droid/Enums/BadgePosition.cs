using System;

namespace TelteVio.Droid.Enums
{
    /**
    * Enum representing the different background badge positions for a
    * BottomBarTab.
    */
    public enum BadgePosition
    {
        /**
         * The background badge should be positioned right above the icon.
         */
        Right = 0x00000001,

        /**
         * The background badge should be positioned left above the icon.
         */
        Left = 0x00000002
    }
}
