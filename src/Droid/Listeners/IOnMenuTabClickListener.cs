using Android.Views;

namespace TelteVio.Droid.Listeners
{
    /**
     * A {@link View.OnClickListener} which should be added to the root of
     * the MenuTab layout and know
     * how to handle the MenuTab being selected or re-selected.
     */
    public interface IOnMenuTabClickListener
    {
        /**
         * Called when the MenuTab is selected.
         *
         * @param menuItemId the same id you gave to the MenuItem what this MenuTab
         *               represents, useful for telling which tab the user selected.
         */
        void OnMenuTabSelected(int menuItemId);


        /**
         * Called when the MenuTab is re-selected.
         *
         * @param menuItemId the same id you gave to the MenuItem what this MenuTab
         *               represents, useful for telling which tab the user re-selected.
         */
        void OnMenuTabReSelected(int menuItemId);
    }

}
