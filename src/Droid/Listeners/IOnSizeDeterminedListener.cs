namespace TelteVio.Droid.Listeners
{
    /**
     * A simple listener interface which is used for determining the pixel size
     * for a screen.
     */
    public interface IOnSizeDeterminedListener
    {
        /**
         * Called when the size for a view has been determined.
         *
         * @param size the size of the view
         */
        void OnSizeReady(int size);
    }
}
