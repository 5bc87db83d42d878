namespace TelteVio.Droid.Classes.Details
{
    /// <summary>
    /// One entry of the drawer menu.
    /// </summary>
    public class DrawerMenuItemDetails
    {
        /// <summary>
        /// A Resource.String id that tells the entries apart.
        /// </summary>
        public int Tag { get; set; }

        /// <summary>
        /// A Resource.Drawable id.
        /// </summary>
        public int ItemIconId { get; set; }

        /// <summary>
        /// The text shown.
        /// </summary>
        public string ItemTextId { get; set; }
    }
}
